// Stand-in for the Unity engine (UnityEngine): not the engine; only what this project's scripts call, so they can run without it.
// Audio without sound: a source counts as playing for as long as its clip lasts.
using System;

namespace UnityEngine {
    public class AudioClip : Object {
        /// <summary>
        /// For the engine's part: a clip of length seconds.
        /// </summary>
        public AudioClip(string name, float length) {
            this.name = name;
            this.length = length;
        }

        public float length { get; }
    }

    public class AudioSource : Behaviour {
        [NonSerialized] float startedAt;
        [NonSerialized] bool played;

        public AudioClip clip { get; set; }
        public float pitch { get; set; } = 1;
        public float volume { get; set; } = 1;
        public float pan { get; set; }

        /// <summary>
        /// Starts the clip, when there is one.
        /// </summary>
        public void Play() {
            played = clip != null;
            startedAt = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// True until clip.length / |pitch| seconds of Time.realtimeSinceStartup have passed since
        /// Play.
        /// </summary>
        public bool isPlaying {
            get { return played && clip != null && Time.realtimeSinceStartup - startedAt < clip.length / Math.Abs(pitch); }
        }
    }
}
