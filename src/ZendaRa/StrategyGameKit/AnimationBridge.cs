/*
 * Connects a Character to the Spine SkeletonAnimation on this GameObject. On Start it finds the
 * Character on this object or a parent, subscribes to its ChangeAnimationState event and registers
 * itself as that character's AnimationBridge. Each state change plays the Spine animation with the
 * same name as the enum value. An ATTACK state also schedules Attacks.FinishAttack after the
 * clip's duration. Spine events whose name contains "tone" are parsed into a ToneType and played
 * through AudioManager, and SetTimeScale briefly randomizes playback speed.
 */
using System;
using System.Collections;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace ZendaRa.StrategyGameKit
{
    /// <summary>
    /// 动画桥，管理动画状态，此脚本挂载到hredo Root上
    /// </summary>
    public class AnimationBridge : MonoBehaviour
    {
        /// <summary>
        /// hredo身上的skeletonAnimation
        /// </summary>
        protected SkeletonAnimation skeletonAnimation;

        /// <summary>
        /// Hredo的引用
        /// </summary>
        protected Character character;

        public SkeletonAnimation SkeletonAnimation
        {
            get { return skeletonAnimation; }
        }

        /// <summary>
        /// Start needs a Character on this object or a parent and a SkeletonAnimation on this same
        /// object. If either is missing, a NullReferenceException is thrown when it is first used
        /// below.
        /// </summary>
        private void Start()
        {
            character = GetComponent<Character>();
            if (character == null)
            {
                character = GetComponentInParent<Character>();
            }

            character.ChangeAnimationState += AnimationStateChanged;

            if (skeletonAnimation == null)
            {
                skeletonAnimation = GetComponent<SkeletonAnimation>();
            }

            character.AnimationBridge = this;

            // The whole event name is parsed, not just the "tone" part, so it must match a
            // ToneType member exactly. Otherwise Enum.Parse throws ArgumentException inside the
            // Spine event callback.
            skeletonAnimation.state.Event += delegate(TrackEntry trackEntry, Spine.Event e)
            {
                if (e.Data.name.Contains("tone"))
                {
                    AudioManager.Instance.PlayTone(
                        (ToneType) Enum.Parse(typeof(ToneType), e.Data.name));
                }
            };
        }

        private void OnDestroy()
        {
            // Unsubscribing here stops the character's event from calling into a destroyed bridge.
            // The null check covers a bridge destroyed before Start ran.
            if (character != null)
            {
                character.ChangeAnimationState -= AnimationStateChanged;
            }
        }

        /// <summary>
        /// 当动画状态改变的时候调用
        /// </summary>
        protected void AnimationStateChanged(object sender, AnimationEventArgs args)
        {
            // Loop is set before AnimationName so the new clip starts with the right loop flag:
            // true for IDLE and WALK, false otherwise.
            skeletonAnimation.loop = args.Loop;
            switch (args.State)
            {
                case AnimationState.ATTACK:
                    skeletonAnimation.AnimationName = args.State.ToString();
                    // GetCurrent(0) is read after AnimationName is set, so it returns the attack
                    // clip just started on track 0. Its duration in seconds becomes the wait
                    // before the attack is finished.
                    StartCoroutine(
                        CountAnimationStop(skeletonAnimation.state.GetCurrent(0).animation.duration));
                    break;
                case AnimationState.IDLE:
                case AnimationState.WALK:
                // Any state not listed here, such as NONE, leaves the current Spine animation
                // playing unchanged.
                case AnimationState.BLASTUP:
                    skeletonAnimation.AnimationName = args.State.ToString();
                    break;
            }
        }

        private IEnumerator CountAnimationStop(float time)
        {
            yield return new WaitForSeconds(time);
            character.Attacks.FinishAttack();
        }

        /// <summary>
        /// 给敌人用的，制造速度改变的假象
        /// </summary>
        public void SetTimeScale()
        {
            StartCoroutine(ChangeTimeScale());
        }

        private IEnumerator ChangeTimeScale()
        {
            if (skeletonAnimation == null)
            {
                skeletonAnimation = GetComponent<SkeletonAnimation>();
            }

            // The speed is drawn from 0.5 to 10. For example, 4 plays the skeleton four times
            // faster for a random 0 to 0.2 seconds, and then normal speed 1 is restored.
            skeletonAnimation.timeScale = UnityEngine.Random.Range(0.5f, 10f);

            yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 0.2f));
            skeletonAnimation.timeScale = 1f;
        }
    }
}
