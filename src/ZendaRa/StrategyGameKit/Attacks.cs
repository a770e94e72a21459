using UnityEngine;

namespace ZendaRa.StrategyGameKit
{
    /// <summary>
    /// Attacking a unit of the other side. The Character starts an attack when WantsAttack says
    /// so; the unit stands and plays its attack clip, and the AnimationBridge calls FinishAttack
    /// when the clip is over.
    /// </summary>
    public class Attacks : Movement
    {
        /// <summary>
        /// How far ahead of the unit's front a unit of the other side can be hit.
        /// </summary>
        public float reach;

        public override AnimationState AnimationState
        {
            get { return AnimationState.ATTACK; }
        }

        public override bool ShouldSnapToGround
        {
            get { return true; }
        }

        /// <summary>
        /// A unit of the other side is within reach in front, at the unit's side height.
        /// </summary>
        public virtual bool WantsAttack()
        {
            RaycastHit2D hit = Physics2D.Raycast(character.RightSidesPosition,
                new Vector2(character.LastFacedDirection, 0f), reach, character.sideLayerMask);
            return hit.collider != null;
        }

        public virtual void Attack()
        {
            character.AddAnimationState(AnimationState.ATTACK);
        }

        public override void DoMove()
        {
        }

        /// <summary>
        /// The unit goes back to its default animation, so that the next attack starts its clip
        /// again, and control goes back to the ground.
        /// </summary>
        public virtual void FinishAttack()
        {
            character.AnimationState = character.defaultAnimationState;
            character.FinishedAttack();
        }
    }
}
