// Stand-in for the Spine runtime's Unity components (Spine.Unity.SkeletonAnimation for world
// objects, SkeletonGraphic for UI). The skeleton is a placeholder JSON file in Resources that the
// skeletonDataAsset field names: { "animations": { "NAME": { "duration": seconds,
// "events": [ { "name": "...", "time": seconds } ] } } }. Playback advances every frame by
// deltaTime times timeScale; nothing is drawn.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Spine.Unity
{
    internal static class SkeletonData
    {
        internal static Dictionary<string, Animation> Read(TextAsset asset)
        {
            var animations = new Dictionary<string, Animation>();
            if (asset == null)
            {
                return animations;
            }
            using (JsonDocument document = JsonDocument.Parse(asset.text))
            {
                foreach (JsonProperty clip in document.RootElement.GetProperty("animations").EnumerateObject())
                {
                    var animation = new Animation { name = clip.Name, duration = clip.Value.GetProperty("duration").GetSingle() };
                    if (clip.Value.TryGetProperty("events", out JsonElement events))
                    {
                        foreach (JsonElement e in events.EnumerateArray())
                        {
                            animation.events.Add((e.GetProperty("time").GetSingle(), e.GetProperty("name").GetString()));
                        }
                    }
                    animations[clip.Name] = animation;
                }
            }
            return animations;
        }
    }

    public class SkeletonAnimation : MonoBehaviour
    {
        public TextAsset skeletonDataAsset;
        [SerializeField] protected string _animationName;
        public bool loop;
        public float timeScale = 1f;

        public Spine.AnimationState state;

        /// <summary>Setting a new name starts that clip on track 0 at once.</summary>
        public string AnimationName
        {
            get
            {
                TrackEntry entry = state?.GetCurrent(0);
                return entry == null ? null : entry.animation.name;
            }
            set
            {
                TrackEntry entry = state.GetCurrent(0);
                if (entry != null && entry.animation.name == value && entry.loop == loop)
                {
                    return;
                }
                _animationName = value;
                if (string.IsNullOrEmpty(value))
                {
                    // An empty or null name clears every track here, while the Spine runtime's
                    // setter clears only track 0.
                    state.ClearTracks();
                }
                else
                {
                    state.SetAnimation(0, value, loop);
                }
            }
        }

        protected void Awake()
        {
            state = new Spine.AnimationState(SkeletonData.Read(skeletonDataAsset));
            if (!string.IsNullOrEmpty(_animationName))
            {
                state.SetAnimation(0, _animationName, loop);
            }
        }

        protected void Update()
        {
            state.Update(Time.deltaTime * timeScale);
        }
    }

    public class SkeletonGraphic : MonoBehaviour
    {
        public TextAsset skeletonDataAsset;
        public string startingAnimation;
        public bool startingLoop;

        public Spine.AnimationState AnimationState { get; private set; }

        protected void Awake()
        {
            AnimationState = new Spine.AnimationState(SkeletonData.Read(skeletonDataAsset));
            if (!string.IsNullOrEmpty(startingAnimation))
            {
                AnimationState.SetAnimation(0, startingAnimation, startingLoop);
            }
        }

        protected void Update()
        {
            AnimationState.Update(Time.deltaTime);
        }
    }
}
