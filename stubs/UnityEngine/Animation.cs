// Stand-in for the Unity engine (not Unity itself): legacy Animation. A clip has a name and a length and
// may carry a pose (local positions of named descendants) that holds while it plays and is undone when it
// stops. Nothing is interpolated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public partial class AnimationClip : Object
    {
        public float length { get; internal set; }
        public WrapMode wrapMode = WrapMode.Default;
        internal Dictionary<string, Vector3> m_pose = new Dictionary<string, Vector3>();
    }

    public partial class AnimationState
    {
        internal bool m_playing;
        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public int layer;
        public float speed = 1f;
        public float time;
        public WrapMode wrapMode;
        public float length { get { return clip.length; } }
    }

    public partial class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> m_states = new List<AnimationState>();
        Dictionary<Transform, Vector3> m_posed = new Dictionary<Transform, Vector3>();
        public WrapMode wrapMode = WrapMode.Default;

        internal void AddClip(string clipName, List<string> args)
        {
            var clip = new AnimationClip { name = clipName, length = float.Parse(args[0], CultureInfo.InvariantCulture) };
            foreach (string a in args.Skip(1))
            {
                if (a == "loop") { clip.wrapMode = WrapMode.Loop; continue; }
                string[] kv = a.Split('=');
                clip.m_pose[kv[0]] = (Vector3)Prefab.Convert(kv[1], typeof(Vector3));
            }
            m_states.Add(new AnimationState { name = clipName, clip = clip, wrapMode = clip.wrapMode });
        }

        public AnimationClip clip { get { return m_states.Count > 0 ? m_states[0].clip : null; } }

        public AnimationState this[string name] { get { return m_states.FirstOrDefault(s => s.name == name); } }

        public IEnumerator GetEnumerator() { return m_states.ToList().GetEnumerator(); }

        public bool isPlaying { get { return m_states.Any(s => s.m_playing); } }

        public bool IsPlaying(string name) { return this[name] != null && this[name].m_playing; }

        public bool Play() { return clip != null && Play(m_states[0].name); }

        /// <summary>Plays the clip and stops the others of its layer.</summary>
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null) return false;
            foreach (AnimationState s in m_states)
                if (s != state && s.layer == state.layer) s.m_playing = false;
            state.m_playing = true;
            // Play always rewinds the clip to its start here. Unity leaves a clip that is already
            // playing at its current time and only stops the others.
            state.time = 0;
            ApplyPoses();
            return true;
        }

        /// <summary>
        /// There is no fade: the clip starts at once and the others of its layer stop at once.
        /// Unity blends them over a fade time.
        /// </summary>
        public void CrossFade(string animation) { Play(animation); }

        public void Stop()
        {
            foreach (AnimationState s in m_states) { s.m_playing = false; s.time = 0; }
            ApplyPoses();
        }

        public void Rewind() { foreach (AnimationState s in m_states) s.time = 0; }
        /// <summary>
        /// Does nothing here, whereas Unity synchronises the playback speed of the layer's clips.
        /// </summary>
        public void SyncLayer(int layer) { }

        WrapMode EffectiveWrap(AnimationState s)
        {
            if (s.wrapMode != WrapMode.Default) return s.wrapMode;
            return wrapMode;
        }

        void Advance(float dt)
        {
            bool changed = false;
            foreach (AnimationState s in m_states.Where(s => s.m_playing))
            {
                s.time += dt * s.speed;
                if (s.length <= 0 || s.time < s.length) continue;
                WrapMode wrap = EffectiveWrap(s);
                // PingPong wraps forward as Loop does. In Unity it plays the clip back and forth.
                if (wrap == WrapMode.Loop || wrap == WrapMode.PingPong) s.time %= s.length;
                else if (wrap == WrapMode.ClampForever) s.time = s.length;
                else { s.m_playing = false; s.time = 0; changed = true; }
            }
            if (changed) ApplyPoses();
        }

        /// <summary>Puts posed descendants where the playing clips say (higher layers win) and restores the rest.</summary>
        void ApplyPoses()
        {
            var wanted = new Dictionary<Transform, Vector3>();
            foreach (AnimationState s in m_states.Where(s => s.m_playing).OrderBy(s => s.layer))
                foreach (var bone in s.clip.m_pose)
                {
                    Transform t = transform.FindDeep(bone.Key);
                    if (t != null) wanted[t] = bone.Value;
                }
            foreach (var posed in m_posed.ToList())
                if (!wanted.ContainsKey(posed.Key))
                {
                    posed.Key.localPosition = posed.Value;
                    m_posed.Remove(posed.Key);
                }
            foreach (var w in wanted)
            {
                if (!m_posed.ContainsKey(w.Key)) m_posed[w.Key] = w.Key.localPosition;
                w.Key.localPosition = w.Value;
            }
        }

        internal static void UpdateAll(float dt)
        {
            foreach (Animation a in Engine.SceneObjects().SelectMany(g => g.m_components.OfType<Animation>()).ToList())
                if (!a.m_destroyed && a.isActiveAndEnabled) a.Advance(dt);
        }

        internal override void CopyTo(Component copy, Func<object, object> remap)
        {
            var a = (Animation)copy;
            a.m_enabled = m_enabled;
            a.wrapMode = wrapMode;
            a.m_states = m_states.Select(s => new AnimationState { name = s.name, clip = s.clip, layer = s.layer, speed = s.speed, wrapMode = s.wrapMode }).ToList();
        }
    }
}
