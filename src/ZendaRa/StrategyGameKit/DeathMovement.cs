namespace ZendaRa.StrategyGameKit
{
    /// <summary>
    /// Dead: the unit no longer moves, and keeps this movement whatever its state becomes.
    /// </summary>
    public class DeathMovement : Movement
    {
        public override AnimationState AnimationState
        {
            get { return AnimationState.NONE; }
        }

        public override bool ShouldSnapToGround
        {
            get { return true; }
        }

        public override void Init(Character character)
        {
            base.Init(character);
            characterState = CharacterState.DEAD;
        }

        public override void DoMove()
        {
        }

        public override bool ForceMaintainControl()
        {
            return true;
        }
    }
}
