// Stand-in for the Spine runtime's animation state (Spine.AnimationState, TrackEntry, Animation,
// Event): it plays the named animations of a skeleton's data, track by track, in simulated time,
// and raises Event and Complete as the clips pass their keyed events and their ends. Nothing is
// drawn.
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public string name;
        public float duration;
        internal readonly List<(float time, string name)> events = new List<(float, string)>();
    }

    public class EventData
    {
        public string name;
    }

    public class Event
    {
        public Event(EventData data) { Data = data; }
        public EventData Data { get; }
    }

    public class TrackEntry
    {
        public Animation animation;
        public bool loop;
        public float delay;
        public float trackTime;
        internal bool completed;
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Spine.Event e);

        public event TrackEntryDelegate Complete;
        public event TrackEntryEventDelegate Event;

        private readonly Dictionary<string, Animation> animations;
        private readonly Dictionary<int, TrackEntry> current = new Dictionary<int, TrackEntry>();
        private readonly Dictionary<int, Queue<TrackEntry>> queued = new Dictionary<int, Queue<TrackEntry>>();

        internal AnimationState(Dictionary<string, Animation> animations)
        {
            this.animations = animations;
        }

        private TrackEntry NewEntry(string animationName, bool loop, float delay)
        {
            if (!animations.TryGetValue(animationName, out Animation animation))
            {
                throw new System.ArgumentException("Animation not found: " + animationName);
            }
            return new TrackEntry { animation = animation, loop = loop, delay = delay };
        }

        /// <summary>Starts the animation on the track at once, dropping what was queued there.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = NewEntry(animationName, loop, 0f);
            Queue(trackIndex).Clear();
            current[trackIndex] = entry;
            return entry;
        }

        /// <summary>Plays after what the track plays now, or at once on an empty track.</summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry entry = NewEntry(animationName, loop, delay);
            if (GetCurrent(trackIndex) == null)
            {
                current[trackIndex] = entry;
                entry.trackTime = -delay;
            }
            else
            {
                Queue(trackIndex).Enqueue(entry);
            }
            return entry;
        }

        public void ClearTracks()
        {
            current.Clear();
            queued.Clear();
        }

        public TrackEntry GetCurrent(int trackIndex) => current.TryGetValue(trackIndex, out TrackEntry entry) ? entry : null;

        private Queue<TrackEntry> Queue(int trackIndex)
        {
            if (!queued.TryGetValue(trackIndex, out Queue<TrackEntry> queue))
            {
                queue = new Queue<TrackEntry>();
                queued[trackIndex] = queue;
            }
            return queue;
        }

        /// <summary>Advances every track by delta seconds.</summary>
        public void Update(float delta)
        {
            foreach (int track in new List<int>(current.Keys))
            {
                UpdateTrack(track, delta);
            }
        }

        private void UpdateTrack(int track, float delta)
        {
            TrackEntry entry = GetCurrent(track);
            if (entry == null)
            {
                return;
            }
            float before = entry.trackTime;
            float after = before + delta;
            entry.trackTime = after;
            float duration = entry.animation.duration;
            if (duration <= 0f)
            {
                Finish(track, entry, 0f);
                return;
            }
            float first = !entry.loop || before < 0f ? 0f : (float)System.Math.Floor(before / duration) * duration;
            for (float cycle = first; cycle < after; cycle += duration)
            {
                foreach ((float time, string name) in entry.animation.events)
                {
                    float at = cycle + time;
                    if (at >= before && at < after && GetCurrent(track) == entry)
                    {
                        Event?.Invoke(entry, new Spine.Event(new EventData { name = name }));
                    }
                }
                if (cycle + duration <= after && cycle + duration > before && GetCurrent(track) == entry)
                {
                    Finish(track, entry, after - (cycle + duration));
                }
                if (!entry.loop)
                {
                    break;
                }
            }
        }

        /// <summary>The clip reached its end: Complete, then the next queued clip takes over.</summary>
        private void Finish(int track, TrackEntry entry, float overflow)
        {
            if (!entry.loop)
            {
                if (entry.completed)
                {
                    return;
                }
                entry.completed = true;
            }
            Complete?.Invoke(entry);
            // A queued clip takes over only once the current clip reaches its end, and its delay
            // then counts from that moment. In the Spine runtime, a queued entry's delay counts
            // from the start of the previous entry, so a looping clip ahead of it is not held to a
            // loop end.
            if (GetCurrent(track) == entry && Queue(track).Count > 0)
            {
                TrackEntry next = Queue(track).Dequeue();
                next.trackTime = -next.delay;
                current[track] = next;
            }
        }
    }
}
