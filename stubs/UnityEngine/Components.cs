// Stand-in for the Unity engine (not Unity itself): cameras, renderers, lights and audio as plain state;
// nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float orthographicSize = 5f;
        public int cullingMask = -1;

        public static Camera main
        {
            get { return allCameras.FirstOrDefault(c => c.gameObject.tag == "MainCamera"); }
        }

        public static Camera[] allCameras
        {
            get
            {
                return Engine.SceneObjects().SelectMany(g => g.m_components.OfType<Camera>())
                    .Where(c => !c.m_destroyed && c.isActiveAndEnabled).OrderBy(c => c.m_order).ToArray();
            }
        }

        static int s_order;
        internal int m_order = s_order++;

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>A screen point (pixels from the bottom-left, z = distance along the view) to the world.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // Always a perspective projection from fieldOfView, and orthographicSize is never
            // read. Unity maps the points of an orthographic camera with its orthographic size.
            float halfH = p.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float halfW = halfH * aspect;
            float nx = p.x / Screen.width * 2f - 1f, ny = p.y / Screen.height * 2f - 1f;
            Vector3 local = new Vector3(nx * halfW, ny * halfH, p.z);
            return transform.position + transform.rotation * local;
        }
    }

    public partial class Renderer : Component
    {
        public bool enabled = true;
        Material[] m_materials;

        /// <summary>
        /// Gives the shared first material itself, whereas Unity's material gives a copy made for
        /// this renderer on first use.
        /// </summary>
        public Material material { get { return materials[0]; } set { materials[0] = value; } }

        public Material[] materials
        {
            get { return m_materials ?? (m_materials = new[] { new Material() }); }
            set { m_materials = value; }
        }

        internal override void CopyTo(Component copy, Func<object, object> remap)
        {
            base.CopyTo(copy, remap);
            ((Renderer)copy).m_materials = m_materials?.Select(m => new Material()).ToArray();
        }
    }

    public partial class MeshRenderer : Renderer { }

    /// <summary>The mesh is only its bounds (size); a collider added later is fitted to them.</summary>
    public partial class MeshFilter : Component
    {
        public Vector3 size = Vector3.one;
    }

    public partial class LineRenderer : Renderer
    {
        Vector3[] m_positions = new Vector3[2];
        public float startWidth = 1f, endWidth = 1f;
        public Color startColor = Color.white, endColor = Color.white;

        public int positionCount
        {
            get { return m_positions.Length; }
            set { Array.Resize(ref m_positions, value); }
        }

        public void SetPosition(int index, Vector3 position) { m_positions[index] = position; }
    }

    public partial class TrailRenderer : Renderer { }

    public enum LightType { Spot, Directional, Point, Area }

    public partial class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public float intensity = 1f;
    }

    public partial class AudioListener : Behaviour { }

    /// <summary>Plays nothing: keeps the state the game reads (clip, playing, mute, loop, volume).</summary>
    public partial class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        public bool loop;
        public float volume = 1f;
        public bool playOnAwake = true;
        bool m_playing;
        float m_startTime;

        public bool isPlaying
        {
            get { return m_playing && (loop || clip == null || Time.unscaledTime - m_startTime < clip.length + Engine.FrameTime); }
        }

        public void Play()
        {
            m_playing = true;
            m_startTime = Time.unscaledTime;
        }

        public void Stop() { m_playing = false; }
    }
}
