// Stand-in for DOTween (DG.Tweening): scale, move and local-rotate tweens on transforms. They are
// advanced every frame by a component on a "[DOTween]" object that outlives scene loads, eased
// out quadratically, and killed when their target is destroyed; OnComplete runs at the end.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only Fast exists here, unlike DOTween, whose RotateMode also has FastBeyond360, WorldAxisAdd
    /// and LocalAxisAdd.
    /// </summary>
    public enum RotateMode { Fast }

    public class Tween
    {
        internal Transform target;
        internal float duration;
        internal float elapsed;
        internal bool started;
        internal TweenCallback onComplete;
        internal System.Action begin;
        internal System.Action<float> apply;
    }

    public class Tweener : Tween { }

    /// <summary>
    /// Only OnComplete is offered here; DOTween's SetEase, SetDelay, SetLoops and Kill are absent,
    /// so each tween keeps the fixed out-quad ease, starts at once and runs to its end unless its
    /// target is destroyed.
    /// </summary>
    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            var end = Vector3.one * endValue;
            return DOTweenComponent.Add(target, duration, () => from = target.localScale, t => target.localScale = Vector3.Lerp(from, end, t));
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return DOTweenComponent.Add(target, duration, () => from = target.position, t => target.position = Vector3.Lerp(from, endValue, t));
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Quaternion from = Quaternion.identity;
            Quaternion end = Quaternion.Euler(endValue);
            return DOTweenComponent.Add(target, duration, () => from = target.localRotation, t => target.localRotation = Quaternion.Lerp(from, end, t));
        }
    }

    public class DOTweenComponent : MonoBehaviour
    {
        private static DOTweenComponent instance;
        private readonly List<Tween> tweens = new List<Tween>();

        internal static Tweener Add(Transform target, float duration, System.Action begin, System.Action<float> apply)
        {
            if (instance == null)
            {
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<DOTweenComponent>();
            }
            var tween = new Tweener { target = target, duration = duration, begin = begin, apply = apply };
            instance.tweens.Add(tween);
            return tween;
        }

        private void Update()
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.target == null)
                {
                    tweens.Remove(tween);
                    continue;
                }
                if (!tween.started)
                {
                    tween.started = true;
                    tween.begin();
                }
                tween.elapsed += Time.deltaTime;
                float t = tween.duration <= 0f ? 1f : Mathf.Clamp01(tween.elapsed / tween.duration);
                tween.apply(t * (2f - t));
                if (t >= 1f)
                {
                    tweens.Remove(tween);
                    tween.onComplete?.Invoke();
                }
            }
        }
    }
}
