namespace ZendaRa.StrategyGameKit
{
    /// <summary>
    /// Standing and walking on the ground. The unit walks the way its moveDirection says, turning
    /// to face it, and hands over to the air when there is no ground under it.
    /// </summary>
    public class GroundMovement : Movement
    {
        /// <summary>
        /// Walking speed in world units per second.
        /// </summary>
        public float speed;

        protected bool walking;

        public override AnimationState AnimationState
        {
            get { return walking ? AnimationState.WALK : AnimationState.IDLE; }
        }

        public override bool ShouldSnapToGround
        {
            get { return true; }
        }

        public override void Init(Character character)
        {
            base.Init(character);
            characterState = CharacterState.GROUND;
        }

        public override void DoMove()
        {
            walking = false;
            if (!character.Grounded)
            {
                character.State = CharacterState.AIR;
                return;
            }

            int direction = 0;
            if (character.moveDirection.horizontalDirection == Direction.Right)
            {
                direction = 1;
            }
            else if (character.moveDirection.horizontalDirection == Direction.Left)
            {
                direction = -1;
            }

            if (direction == 0)
            {
                return;
            }

            if (direction != character.LastFacedDirection)
            {
                character.SwitchDirection();
            }

            walking = true;
            character.Translate(direction * speed * TimeManager.FrameTime, 0f, false);
        }
    }
}
