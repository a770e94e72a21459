using UnityEngine;

namespace ZendaRa.StrategyGameKit
{
    /// <summary>
    /// One way a unit can move. The Character collects the movements on its object and children,
    /// runs the one in control each frame and shows that one's animation state. A movement takes
    /// control when the Character's State is set to its characterState.
    /// </summary>
    public abstract class Movement : MonoBehaviour
    {
        /// <summary>
        /// The state that hands control to this movement; each movement sets its own in Init.
        /// </summary>
        [HideInInspector] public CharacterState characterState;

        protected Character character;

        /// <summary>
        /// The animation to show while this movement is in control.
        /// </summary>
        public abstract AnimationState AnimationState { get; }

        public virtual int AnimationPriority
        {
            get { return 0; }
        }

        public virtual int FacingDirection
        {
            get { return character.LastFacedDirection; }
        }

        /// <summary>
        /// Whether the unit is pulled down onto the ground it stands just above.
        /// </summary>
        public virtual bool ShouldSnapToGround
        {
            get { return false; }
        }

        public virtual void Init(Character character)
        {
            this.character = character;
        }

        /// <summary>
        /// Runs once a frame while this movement is in control.
        /// </summary>
        public abstract void DoMove();

        /// <summary>
        /// Another movement asks for control; returning true keeps it here.
        /// </summary>
        public virtual bool LosingControl()
        {
            return false;
        }

        public virtual void GainingControl()
        {
        }

        /// <summary>
        /// True keeps control here whatever the State is.
        /// </summary>
        public virtual bool ForceMaintainControl()
        {
            return false;
        }

        /// <summary>
        /// The unit turned round.
        /// </summary>
        public virtual void SwitchDirection()
        {
        }
    }
}
