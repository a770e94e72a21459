namespace ZendaRa.StrategyGameKit
{
    /// <summary>
    /// Off the ground: the Character's gravity pulls the unit down, and on landing control goes
    /// back to the ground.
    /// </summary>
    public class AirMovement : Movement
    {
        public override AnimationState AnimationState
        {
            get { return AnimationState.IDLE; }
        }

        public override void Init(Character character)
        {
            base.Init(character);
            characterState = CharacterState.AIR;
        }

        public override void DoMove()
        {
            if (character.Grounded)
            {
                character.State = CharacterState.GROUND;
            }
        }
    }
}
