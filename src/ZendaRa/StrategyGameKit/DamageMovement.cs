namespace ZendaRa.StrategyGameKit
{
    /// <summary>
    /// Hit: the unit stands still for a moment, then control goes back to the ground.
    /// </summary>
    public class DamageMovement : Movement
    {
        /// <summary>
        /// Seconds the unit stays still.
        /// </summary>
        public float duration;

        protected float timeLeft;

        public override AnimationState AnimationState
        {
            get { return AnimationState.IDLE; }
        }

        public override bool ShouldSnapToGround
        {
            get { return true; }
        }

        public override void Init(Character character)
        {
            base.Init(character);
            characterState = CharacterState.DAMAGED;
        }

        public override void GainingControl()
        {
            timeLeft = duration;
        }

        public override void DoMove()
        {
            timeLeft -= TimeManager.FrameTime;
            if (timeLeft <= 0f)
            {
                character.State = CharacterState.GROUND;
            }
        }
    }
}
