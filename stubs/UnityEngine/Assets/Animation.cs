// Stand-in for UnityEngine legacy Animation and the particle components (Unity engine): timing and state in game time, nothing animated or drawn.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationClip : Object
    {
        // Settable here (read-only in Unity) so scene builders can give a clip its real length.
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
    }

    [Serializable]
    public class AnimationState
    {
        Animation owner;
        [NonSerialized] bool on;
        [NonSerialized] float t, stamp;
        float spd = 1f;
        WrapMode? wrap;
        public AnimationClip clip { get; private set; }
        public string name { get; set; }
        public float weight { get; set; }
        public int layer { get; set; }

        internal AnimationState(Animation owner, AnimationClip clip, string name) { this.owner = owner; this.clip = clip; this.name = name; }

        // Advances time with game time; a non-looping state stops and rewinds when it reaches its end.
        void Advance()
        {
            if (on)
            {
                t += (Time.time - stamp) * spd;
                var w = wrapMode;
                if ((w == WrapMode.Once || w == WrapMode.Default) && (spd >= 0 ? t >= length : t <= 0)) { on = false; t = 0; }
            }
            stamp = Time.time;
        }

        public bool enabled { get { Advance(); return on; } set { Advance(); on = value; } }
        public float time { get { Advance(); return t; } set { Advance(); t = value; } }
        public float speed { get => spd; set { Advance(); spd = value; } }
        public float normalizedTime { get => time / length; set => time = value * length; }
        public float length => clip != null ? clip.length : 1f;
        public WrapMode wrapMode
        {
            get => wrap ?? (clip != null && clip.wrapMode != WrapMode.Default ? clip.wrapMode : owner.wrapMode);
            set => wrap = value;
        }

        internal void Start() { Advance(); on = true; t = spd < 0 ? length : 0f; weight = 1f; }
        internal void Halt() { Advance(); on = false; t = 0f; }
    }

    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> states = new List<AnimationState>();
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool animatePhysics { get; set; }

        // States are made on first use (1 s clip) since no animation data exists here.
        AnimationState State(string name)
        {
            var s = states.Find(x => x.name == name);
            if (s == null) states.Add(s = new AnimationState(this, new AnimationClip { name = name }, name));
            return s;
        }

        /// <summary>
        /// Unlike Unity, an unknown name never fails: the indexer, GetClip, Stop(name) and
        /// Play(name) all add a new 1 s state. Unity's indexer gives null for a name with no state,
        /// and Play returns false for it. Each such lookup also raises GetClipCount.
        /// </summary>
        public AnimationState this[string name] => State(name);
        public IEnumerator GetEnumerator() => states.GetEnumerator();
        public int GetClipCount() => states.Count;
        public AnimationClip GetClip(string name) => State(name).clip;

        // The first clip added becomes the default clip, as the editor would set it.
        public void AddClip(AnimationClip clip, string newName)
        {
            states.RemoveAll(x => x.name == newName);
            states.Add(new AnimationState(this, clip, newName));
            if (this.clip == null) this.clip = clip;
        }

        public void RemoveClip(string clipName) => states.RemoveAll(x => x.name == clipName);

        public bool isPlaying => states.Exists(s => s.enabled);
        public bool IsPlaying(string name) => states.Exists(s => s.name == name && s.enabled);

        public bool Play() => Play(PlayMode.StopSameLayer);
        public bool Play(PlayMode mode)
        {
            if (clip == null) return false;
            if (!states.Exists(s => s.clip == clip)) AddClip(clip, clip.name);
            return Play(states.Find(s => s.clip == clip).name, mode);
        }

        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            var target = State(animation);
            foreach (var s in states)
                if (s != target && (mode == PlayMode.StopAll || s.layer == target.layer)) s.Halt();
            target.Start();
            return true;
        }

        /// <summary>
        /// Switches at once, as Play does. fadeLength is ignored and no weights blend over time,
        /// unlike Unity's cross-fade.
        /// </summary>
        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) => Play(animation, mode);
        public void Stop() { foreach (var s in states) s.Halt(); }
        public void Stop(string name) => State(name).Halt();
        public void Rewind() { foreach (var s in states) s.time = 0f; }
        public void Rewind(string name) => State(name).time = 0f;
        public void Sample() { }
    }

    public class ParticleSystem : Component
    {
        // Play state is not copied by Instantiate: a copy starts as if just awoken.
        [NonSerialized] float started = Time.time, pausedAt;
        [NonSerialized] bool playing = true, paused, touched;
        [NonSerialized] int emitted;
        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public float startDelay { get; set; }
        public float startLifetime { get; set; } = 5f;
        public float startSpeed { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public float emissionRate { get; set; } = 10f;
        public bool enableEmission { get; set; } = true;
        public float playbackSpeed { get; set; } = 1f;
        public int maxParticles { get; set; } = 1000;

        // Playing from Play() (or from creation with playOnAwake) until delay + duration + lifetime has
        // passed in game time, or for ever when looping.
        public bool isPlaying
        {
            get
            {
                bool on = touched ? playing : playOnAwake;
                return on && gameObject.activeInHierarchy && (loop || Time.time - started < (startDelay + duration + startLifetime) / Mathf.Max(playbackSpeed, 0.0001f));
            }
        }
        public bool isPaused => paused;
        public bool isStopped => !isPlaying && !paused;
        public float time => isPlaying ? (Time.time - started) * playbackSpeed : paused ? (pausedAt - started) * playbackSpeed : 0f;
        /// <summary>
        /// Only an estimate, as no particles exist. For example, with emissionRate 10 and
        /// startLifetime 5, it gives 20 at time 2 and holds at 50 from time 5 on. Particles added
        /// through Emit never die here, unlike Unity, where each dies after its lifetime. They stay
        /// counted until Clear.
        /// </summary>
        public int particleCount =>
            Mathf.Min(maxParticles, emitted + (isPlaying && enableEmission ? (int)(emissionRate * Mathf.Min(time, startLifetime)) : 0));

        IEnumerable<ParticleSystem> Targets(bool withChildren) =>
            withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };

        public void Play(bool withChildren = true)
        {
            foreach (var p in Targets(withChildren))
            {
                p.started = p.paused ? Time.time - (p.pausedAt - p.started) : Time.time;
                p.playing = p.touched = true;
                p.paused = false;
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (var p in Targets(withChildren)) { p.playing = p.paused = false; p.touched = true; }
        }

        public void Pause(bool withChildren = true)
        {
            foreach (var p in Targets(withChildren))
                if (p.isPlaying) { p.paused = p.touched = true; p.playing = false; p.pausedAt = Time.time; }
        }

        /// <summary>
        /// Only drops the Emit count. While playing, the rate part of particleCount remains,
        /// whereas Unity's Clear removes every live particle.
        /// </summary>
        public void Clear(bool withChildren = true) { foreach (var p in Targets(withChildren)) p.emitted = 0; }
        public void Emit(int count) => emitted = Mathf.Min(maxParticles, emitted + count);
    }

    public class ParticleEmitter : Component
    {
        public bool enabled { get; set; } = true;
        public bool emit { get; set; } = true;
        public float minEmission { get; set; } = 50f;
        public float maxEmission { get; set; } = 50f;
        public float minEnergy { get; set; } = 3f;
        public float maxEnergy { get; set; } = 3f;
        public float minSize { get; set; } = 0.1f;
        public float maxSize { get; set; } = 0.1f;
        /// <summary>
        /// Changes only through Emit, ClearParticles and Simulate. Particles never run out of
        /// energy here, unlike Unity's legacy emitter.
        /// </summary>
        public int particleCount { get; private set; }
        public void Emit() => particleCount += (int)Random.Range(minEmission, maxEmission);
        public void Emit(int count) => particleCount += count;
        public void ClearParticles() => particleCount = 0;
        public void Simulate(float deltaTime) { if (emit) particleCount = (int)(Random.Range(minEmission, maxEmission) * Mathf.Min(deltaTime, maxEnergy)); }
    }

    public class ParticleAnimator : Component
    {
        public bool autodestruct { get; set; }
        public bool doesAnimateColor { get; set; } = true;
        public float sizeGrow { get; set; }
        public float damping { get; set; } = 1f;
    }
}
