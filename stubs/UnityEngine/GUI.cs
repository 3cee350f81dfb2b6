// Stand-in for the Unity engine (not Unity itself): immediate-mode GUI. Nothing is drawn: each OnGUI pass
// records the controls it met (the host's "show" lists them), and a click the host made answers the
// control whose rect holds it in the next pass. GUI coordinates count from the top-left.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public partial class GUIStyleState
    {
        public Texture2D background;
    }

    public partial class RectOffset
    {
        public int left, right, top, bottom;
    }

    public partial class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyleState active = new GUIStyleState();
        public GUIStyleState hover = new GUIStyleState();
        public RectOffset padding = new RectOffset();
    }

    public partial class GUISkin : Object
    {
        public Font font;
    }

    public static partial class GUI
    {
        public delegate void WindowFunction(int id);

        static readonly GUISkin s_skin = new GUISkin();
        static Vector2? s_click;
        static bool s_clickUsed;
        internal static List<string> LastControls = new List<string>();
        static List<string> s_controls = new List<string>();

        /// <summary>
        /// The setter ignores its value, so GUI.skin always stays this one built-in skin; in Unity,
        /// assigning a skin makes it the active one.
        /// </summary>
        public static GUISkin skin { get { return s_skin; } set { } }
        public static bool changed { get; set; }

        /// <summary>The host clicks a point; the control under it answers in the next pass.</summary>
        internal static void Click(float x, float y) { s_click = new Vector2(x, y); }

        internal static void RunPass(List<MonoBehaviour> behaviours)
        {
            s_controls = new List<string>();
            s_clickUsed = false;
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb.m_destroyed || !mb.isActiveAndEnabled) continue;
                changed = false;
                Engine.CallMessage(mb, "OnGUI", null, false);
            }
            s_click = null;
            LastControls = s_controls;
        }

        static string Describe(string kind, Rect r, string text)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} \"{1}\" at {2:F0},{3:F0} {4:F0}x{5:F0}", kind, text, r.x, r.y, r.width, r.height);
        }

        static bool Hit(Rect r)
        {
            if (s_clickUsed || s_click == null || !r.Contains(s_click.Value)) return false;
            s_clickUsed = true;
            return true;
        }

        public static void Label(Rect position, string text) { s_controls.Add(Describe("label", position, text)); }

        public static bool Button(Rect position, string text)
        {
            s_controls.Add(Describe("button", position, text));
            return Hit(position);
        }

        public static bool RepeatButton(Rect position, Texture image) { return RepeatButton(position, image == null ? "" : image.name); }

        /// <summary>
        /// Returns true only in the one pass after a host click inside the rect, while Unity's
        /// RepeatButton keeps returning true on every frame that the mouse is held down over it.
        /// </summary>
        public static bool RepeatButton(Rect position, string text)
        {
            s_controls.Add(Describe("repeat button", position, text));
            return Hit(position);
        }

        public static bool Toggle(Rect position, bool value, string text)
        {
            s_controls.Add(Describe(value ? "toggle [x]" : "toggle [ ]", position, text));
            if (!Hit(position)) return value;
            changed = true;
            return !value;
        }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            s_controls.Add(Describe("slider " + value.ToString(CultureInfo.InvariantCulture), position, leftValue + ".." + rightValue));
            if (s_clickUsed || s_click == null || !position.Contains(s_click.Value)) return value;
            s_clickUsed = true;
            changed = true;
            return leftValue + (s_click.Value.x - position.x) / position.width * (rightValue - leftValue);
        }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb)
        {
            return HorizontalSlider(position, value, leftValue, rightValue);
        }

        /// <summary>
        /// The rect always comes back as clientRect, unchanged, while Unity returns the window's
        /// current rect, which can differ once the window has been dragged.
        /// </summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            s_controls.Add(Describe("window", clientRect, text));
            func(id);
            return clientRect;
        }
    }
}
