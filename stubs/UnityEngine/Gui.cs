// Stand-in for Unity's immediate-mode GUI and GUIText. Nothing is drawn: each GUI call of a frame is
// recorded for PlayerLoop.Show. GUI.Button is true in the frame the mouse is released inside its rect.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    public class GUIText : Behaviour
    {
        public string text;
        public Font font;
        public Vector2 pixelOffset;
        public TextAnchor anchor;
        public Material material = new Material(null);
    }

    public class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyle
    {
        /// <summary>A fixed-pitch measure: 8 pixels a character, 16 a line.</summary>
        public Vector2 CalcSize(GUIContent content) => new Vector2(8 * (content.text ?? string.Empty).Length, 16);
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle();
    }

    public static class GUI
    {
        public static Color color = Color.white;
        public static GUISkin skin = new GUISkin();
        internal static readonly List<string> calls = new List<string>();

        public static void Label(Rect r, string text) => calls.Add("Label " + r + " \"" + text + "\"");

        public static void Box(Rect r, string text) => calls.Add("Box " + r + " \"" + text + "\"");

        public static bool Button(Rect r, string text)
        {
            calls.Add("Button " + r + " \"" + text + "\"");
            var p = Input.mousePosition;
            return Input.releasedThisFrame && r.Contains(new Vector2(p.x, Screen.height - p.y));
        }

        public static void DrawTexture(Rect r, Texture image, ScaleMode mode, bool alphaBlend) =>
            calls.Add("DrawTexture " + r + " " + image?.name + " " + mode + " alpha " + color.a.ToString("0.00"));
    }
}
