/*
 * Event data for animation state changes, carrying the new state, the previous state and a Loop
 * flag derived from the new state. Character keeps one instance and refills it through
 * UpdateAnimationEventArgs on each change, instead of allocating a new one.
 */
using System;

namespace ZendaRa.StrategyGameKit
{
    public class AnimationEventArgs : EventArgs
    {
        public AnimationState State { get; protected set; }
        public AnimationState PreviousState { get; protected set; }
        public bool Loop { get; protected set; }

        public AnimationEventArgs(AnimationState state, AnimationState previousState)
        {
            UpdateAnimationEventArgs(state, previousState);
        }

        public virtual void UpdateAnimationEventArgs(AnimationState state, AnimationState previousState)
        {
            State = state;
            PreviousState = previousState;
            // Only IDLE and WALK loop. For example, ATTACK gives Loop false, so the attack clip
            // plays once.
            if (state == AnimationState.IDLE || state == AnimationState.WALK)
            {
                Loop = true;
            }
            else
            {
                Loop = false;
            }
        }
    }
}
