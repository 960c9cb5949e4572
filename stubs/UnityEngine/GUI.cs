// Stand-in for the Unity engine's immediate-mode GUI: controls are recorded for the host, and a mouse
// click released inside a control's rect presses a button, focuses a text field or flips a toggle;
// typed characters reach the focused field through Event.current.character, and backspace, a key
// rather than a character, removes its last one; the wheel scrolls the scroll view under the mouse.
// Not Unity's code; written from what the scripts call.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, MiddleCenter }

    public class GUIStyleState
    {
        public Color textColor;
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState(), active = new GUIStyleState();
        public TextAnchor alignment;
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
            active = new GUIStyleState { textColor = other.active.textColor, background = other.active.background };
            alignment = other.alignment;
        }
    }

    public class Event
    {
        public char character;
        /// <summary>
        /// Event.current here is one shared instance that is never null, so scripts may read it at
        /// any time; in Unity it is null outside GUI event handling.
        /// </summary>
        public static Event current = new Event();
    }

    public static class GUIUtility
    {
        /// <summary>The id of the text field that has the keyboard focus, 0 when none has it.</summary>
        public static int keyboardControl { get { return GUI.focus == null ? 0 : GUI.focus.GetHashCode() | 1; } }
    }

    public static class GUI
    {
        public static Color color = Color.white;
        public static bool enabled = true;
        public static bool changed;
        static Vector2 offset;
        static Rect clip;
        static readonly Stack<KeyValuePair<Vector2, Rect>> stack = new Stack<KeyValuePair<Vector2, Rect>>();
        internal static string focus;
        static bool backspace;
        internal static readonly Queue<char> typed = new Queue<char>();

        internal static void BeginFrame()
        {
            Host.Gui.Clear();
            if (Input.GetMouseButtonUp(0)) focus = null;
            char c = typed.Count > 0 ? typed.Dequeue() : '\0';
            backspace = c == '\b';
            Event.current.character = backspace ? '\0' : c;
        }

        internal static void BeginCall()
        {
            changed = false;
            offset = Vector2.zero;
            clip = new Rect(0, 0, Screen.width, Screen.height);
            stack.Clear();
        }

        static Rect Screenwise(Rect r) { return new Rect(r.x + offset.x, r.y + offset.y, r.width, r.height); }

        static Rect Record(string kind, Rect r, string text)
        {
            r = Screenwise(r);
            Host.Gui.Add(new Host.GuiItem { kind = kind, rect = r, text = text });
            return r;
        }

        static bool Over(Rect r)
        {
            Vector2 p = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
            return clip.Contains(p) && r.Contains(p);
        }

        static bool Clicked(Rect r) { return enabled && Input.GetMouseButtonUp(0) && Over(r); }

        public static void Label(Rect position, string text) { Record("label", position, text); }
        /// <summary>
        /// The style argument is ignored in this stub: the label is recorded just as the plain
        /// overload records it, whereas Unity draws it with the style's colours, background and
        /// alignment.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) { Label(position, text); }

        public static void DrawTexture(Rect position, Texture image) { Record("texture", position, image ? image.name : "null"); }

        public static bool Button(Rect position, string text) { return Button(position, text, null); }
        public static bool Button(Rect position, string text, GUIStyle style)
        {
            if (!Clicked(Record("button", position, text))) return false;
            changed = true;
            return true;
        }

        public static bool Toggle(Rect position, bool value, string text)
        {
            if (Clicked(Record("toggle", position, text + (value ? " [x]" : " [ ]"))))
            {
                changed = true;
                return !value;
            }
            return value;
        }

        public static string TextField(Rect position, string text) { return TextField(position, text, int.MaxValue); }
        /// <summary>Backspace ('\b') removes the last character; others are added up to the length.</summary>
        public static string TextField(Rect position, string text, int maxLength)
        {
            Rect r = Screenwise(position);
            // Focus is tied to the field's screen rect written as text, so two fields drawn at the
            // same rect share focus here; Unity tells fields apart by control ids instead.
            string key = r.ToString();
            if (Clicked(r)) focus = key;
            char c = Event.current.character;
            if (focus == key && (c != '\0' || backspace) && enabled)
            {
                if (backspace) text = text.Length > 0 ? text.Substring(0, text.Length - 1) : text;
                else if (text.Length < maxLength) text += c;
                changed = true;
            }
            Record("field", position, text);
            return text;
        }

        public static void BeginGroup(Rect position) { Push(position, Vector2.zero); }
        public static void EndGroup() { Pop(); }

        /// <summary>The wheel over the view scrolls it a page per unit, within its content.</summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            float wheel = Input.GetAxis("Mouse ScrollWheel");
            if (wheel != 0 && Over(Screenwise(position)))
                scrollPosition.y = Mathf.Clamp(scrollPosition.y - wheel * position.height, 0, Mathf.Max(0, viewRect.height - position.height));
            Push(position, scrollPosition);
            return scrollPosition;
        }
        public static void EndScrollView() { Pop(); }

        static void Push(Rect position, Vector2 scroll)
        {
            stack.Push(new KeyValuePair<Vector2, Rect>(offset, clip));
            Rect r = Screenwise(position);
            float x = Mathf.Clamp(r.x, clip.x, clip.x + clip.width), y = Mathf.Clamp(r.y, clip.y, clip.y + clip.height);
            clip = new Rect(x, y, Mathf.Clamp(r.x + r.width, x, clip.x + clip.width) - x, Mathf.Clamp(r.y + r.height, y, clip.y + clip.height) - y);
            offset = new Vector2(r.x - scroll.x, r.y - scroll.y);
        }

        static void Pop()
        {
            KeyValuePair<Vector2, Rect> top = stack.Pop();
            offset = top.Key;
            clip = top.Value;
        }
    }
}
