namespace ZendaRa.StrategyGameKit
{
    /// <summary>
    /// Thrown up into the air: the unit leaves the ground at speed, the Character's gravity brings
    /// it back, and on landing control goes back to the ground.
    /// </summary>
    public class BlastUpMovement : Movement
    {
        /// <summary>
        /// The upward speed of the throw, in world units per second.
        /// </summary>
        public float speed;

        public override AnimationState AnimationState
        {
            get { return AnimationState.BLASTUP; }
        }

        public override void Init(Character character)
        {
            base.Init(character);
            characterState = CharacterState.BLASTUP;
        }

        public override void GainingControl()
        {
            character.SetVelocityY(speed);
        }

        public override void DoMove()
        {
            if (!character.Grounded)
            {
                return;
            }

            // Gravity only moves a unit that is off the ground, so the throw lifts it off itself.
            if (character.Velocity.y > 0f)
            {
                character.Translate(0f, character.Velocity.y * TimeManager.FrameTime, false);
            }
            else
            {
                character.State = CharacterState.GROUND;
            }
        }
    }
}
