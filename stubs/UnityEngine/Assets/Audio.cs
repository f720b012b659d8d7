// Stand-in for UnityEngine audio (Unity engine): sources track play state in game time, no sound is made.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        // Settable here (read-only in Unity) so scene builders can give a clip its real length.
        public float length { get; set; } = 1f;
        public int frequency { get; set; } = 44100;
        public int channels { get; set; } = 1;
        public int samples => (int)(length * frequency);
        public bool isReadyToPlay => true;
    }

    public class AudioSource : Behaviour
    {
        // Play state is not copied by Instantiate. Until Play/Stop is called, a playOnAwake source with a
        // clip counts as playing since its creation.
        [NonSerialized] float start = Time.time, pausedOffset, oneShotEnd = float.MinValue;
        [NonSerialized] bool paused, touched;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public int priority { get; set; } = 128;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;

        float Length => clip != null ? clip.length : 0f;
        bool MainPlaying => (touched || playOnAwake) && enabled && gameObject.activeInHierarchy && !paused && !float.IsNaN(start) && clip != null && (loop || Time.time - start < Length);

        // Playing for the clip's length of game time after Play (for ever when looping), or while a one-shot lasts.
        public bool isPlaying => MainPlaying || Time.time < oneShotEnd;

        public float time
        {
            get
            {
                if (paused) return pausedOffset;
                if (!MainPlaying) return 0f;
                float t = Mathf.Max(0f, Time.time - start);
                return loop && Length > 0f ? t % Length : t;
            }
            set { if (paused) pausedOffset = value; else { start = Time.time - value; touched = true; } }
        }

        public void Play()
        {
            start = paused ? Time.time - pausedOffset : Time.time;
            paused = false;
            touched = true;
        }

        public void PlayDelayed(float delay) { start = Time.time + delay; paused = false; touched = true; }
        public void Stop() { start = float.NaN; paused = false; touched = true; oneShotEnd = float.MinValue; }
        public void Pause() { if (MainPlaying) { pausedOffset = time; paused = true; } }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null) oneShotEnd = Mathf.Max(oneShotEnd, Time.time + clip.length);
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
