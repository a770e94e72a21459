// Stand-in for the Unity engine's AudioSource: no sound comes out; what it plays is recorded so
// that the player stand-in's "screen" command can print the music.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;

        public bool isPlaying { get; private set; }

        /// <summary>The clips PlayOneShot has started, newest last.</summary>
        internal readonly List<AudioClip> oneShots = new List<AudioClip>();

        public void Play() => isPlaying = clip != null;

        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip oneShot)
        {
            if (oneShot != null)
            {
                oneShots.Add(oneShot);
            }
        }
    }
}
