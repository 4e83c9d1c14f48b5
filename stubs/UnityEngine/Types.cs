// Stand-in for the Unity engine (UnityEngine.dll), a host that is not rebuilt: it runs, it does not draw.
// Value types, enums, the immediate-mode GUI (which draws nothing) and SerializeField.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        KeypadDivide = 267,
        KeypadMultiply = 268,
        KeypadMinus = 269,
        KeypadPlus = 270,
        KeypadEnter = 271,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F8 = 289,
        F9 = 290,
        F10 = 291,
        F11 = 292,
        F12 = 293
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public static class Mathf
    {
        public static int Min(int a, int b)
        {
            return a < b ? a : b;
        }

        public static float Min(float a, float b)
        {
            return a < b ? a : b;
        }

        public static int Max(int a, int b)
        {
            return a > b ? a : b;
        }

        public static float Round(float f)
        {
            return (float)Math.Round(f);
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero
        {
            get { return new Vector2(0f, 0f); }
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }

    public struct Rect
    {
        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float x { get; set; }

        public float y { get; set; }

        public float width { get; set; }

        public float height { get; set; }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b) : this(r, g, b, 1f)
        {
        }

        public static Color white
        {
            get { return new Color(1f, 1f, 1f, 1f); }
        }

        public static Color black
        {
            get { return new Color(0f, 0f, 0f, 1f); }
        }

        public static Color clear
        {
            get { return new Color(0f, 0f, 0f, 0f); }
        }
    }

    public class GUIContent
    {
        public GUIContent()
        {
            text = "";
        }

        public GUIContent(string text)
        {
            this.text = text;
        }

        public string text { get; set; }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }

        public Texture2D background { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyle()
        {
            normal = new GUIStyleState();
        }

        /// <summary>
        /// Copies only the font size, the alignment and the normal state's text colour and
        /// background, whereas Unity's copy constructor takes over every setting of the style.
        /// </summary>
        public GUIStyle(GUIStyle other) : this()
        {
            if (other != null)
            {
                fontSize = other.fontSize;
                alignment = other.alignment;
                normal.textColor = other.normal.textColor;
                normal.background = other.normal.background;
            }
        }

        public int fontSize { get; set; }

        public TextAnchor alignment { get; set; }

        public GUIStyleState normal { get; set; }

        // Height of the wrapped text: a line is fontSize + 4 pixels high (16 by default) and a
        // character half a line wide.
        public float CalcHeight(GUIContent content, float width)
        {
            float lineHeight = fontSize > 0 ? fontSize + 4 : 16;
            int perLine = Math.Max(1, (int)(width / (lineHeight / 2)));
            int lines = 0;
            string text = content != null && content.text != null ? content.text : "";
            foreach (string line in text.Split('\n'))
            {
                lines += Math.Max(1, (line.Length + perLine - 1) / perLine);
            }
            return lines * lineHeight;
        }
    }

    public class GUISkin : Object
    {
        public GUISkin()
        {
            box = new GUIStyle();
        }

        public GUIStyle box { get; set; }
    }

    public static class GUI
    {
        private static GUISkin s_Skin;

        public static GUISkin skin
        {
            get { return s_Skin ?? (s_Skin = new GUISkin()); }
            set { s_Skin = value; }
        }

        /// <summary>
        /// Draws nothing in this stub; in Unity, GUI.Box draws a box holding the text.
        /// </summary>
        public static void Box(Rect position, string text)
        {
        }

        public static void Box(Rect position, string text, GUIStyle style)
        {
        }

        /// <summary>
        /// Draws nothing here, unlike Unity's GUI.Label.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style)
        {
        }

        /// <summary>
        /// Returns the text it was given, whereas Unity returns the text as the user has edited it
        /// during that event.
        /// </summary>
        public static string TextArea(Rect position, string text, GUIStyle style)
        {
            return text;
        }

        /// <summary>
        /// Returns scrollPosition unchanged, while Unity returns the position as moved by the
        /// user's scrolling.
        /// </summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            return scrollPosition;
        }

        public static void EndScrollView()
        {
        }
    }
}
