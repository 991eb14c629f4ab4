// Stand-in for Android.Views (views, window, key and motion events), Android.Widget (text views),
// Android.Webkit (web view), Android.Text (text watchers) and Android.Graphics (colours, drawables):
// plain objects that keep what is set on them; nothing is drawn.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Views
{
    public enum Keycode
    {
        Back = 4,
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
    }

    public class KeyEvent : Java.Lang.Object
    {
        internal KeyEvent(KeyEventActions action) => Action = action;
        public KeyEventActions Action { get; }
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        private readonly float _x;
        internal MotionEvent(MotionEventActions action, float x) { Action = action; _x = x; }
        public MotionEventActions Action { get; }
        public float GetX() => _x;
    }

    [Flags]
    public enum WindowManagerFlags
    {
        TranslucentStatus = 0x4000000,
        DrawsSystemBarBackgrounds = int.MinValue,
    }

    public class Window : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; private set; } = WindowManagerFlags.TranslucentStatus;
        public Color StatusBarColor { get; private set; }

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
        public void SetStatusBarColor(Color color) => StatusBarColor = color;
    }

    public class View : Java.Lang.Object
    {
        private IOnTouchListener _touch;

        public View()
        {
        }

        public View(Context context)
        {
        }

        public bool Clickable { get; set; }
        public bool LongClickable { get; set; }
        public bool VerticalScrollBarEnabled { get; set; } = true;
        public int Left { get; set; }
        public int Right { get; set; }
        public int Width => Right - Left;
        public Drawable Background { get; set; }

        /// <summary>
        /// Nothing in this stub raises these events, since no input reaches a view; on Android the
        /// platform raises them when the view is tapped, long-pressed or gains or loses focus.
        /// </summary>
        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        /// <summary>
        /// The listener is only stored and never called here, whereas Android passes each touch
        /// event on the view to it.
        /// </summary>
        public void SetOnTouchListener(IOnTouchListener l) => _touch = l;

        public interface IOnTouchListener : Runtime.IJavaObject
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) => Handled = handled;
            public bool Handled { get; set; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) => HasFocus = hasFocus;
            public bool HasFocus { get; }
        }
    }

    public class ViewGroup : View
    {
        public ViewGroup()
        {
        }

        public ViewGroup(Context context) : base(context)
        {
        }
    }
}

namespace Android.Text
{
    public interface IEditable : Java.Lang.ICharSequence
    {
    }

    public interface ITextWatcher : Runtime.IJavaObject
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after);
        void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
    }
}

namespace Android.Widget
{
    using Android.Text;

    public class TextView : Views.View
    {
        private readonly List<ITextWatcher> _watchers = new List<ITextWatcher>();
        private readonly Drawable[] _compound = new Drawable[4];
        private string _text = string.Empty;

        public TextView()
        {
        }

        public TextView(Context context) : base(context)
        {
        }

        public string Text
        {
            get => _text;
            set
            {
                var old = _text;
                _text = value ?? string.Empty;
                var s = new Editable(_text);
                foreach (var w in _watchers.ToArray()) w.BeforeTextChanged(new Java.Lang.String(old), 0, old.Length, _text.Length);
                foreach (var w in _watchers.ToArray()) w.OnTextChanged(s, 0, old.Length, _text.Length);
                foreach (var w in _watchers.ToArray()) w.AfterTextChanged(s);
            }
        }

        public void AddTextChangedListener(ITextWatcher watcher) => _watchers.Add(watcher);
        public void RemoveTextChangedListener(ITextWatcher watcher) => _watchers.Remove(watcher);
        public Drawable[] GetCompoundDrawables() => (Drawable[])_compound.Clone();

        /// <summary>Resource ids 0 clear a place; other ids get a drawable of its intrinsic size (24 dp at 3x).</summary>
        public void SetCompoundDrawablesRelativeWithIntrinsicBounds(int start, int top, int end, int bottom)
        {
            var ids = new[] { start, top, end, bottom };
            for (var i = 0; i < 4; i++) _compound[i] = ids[i] == 0 ? null : new Drawable { Bounds = new Rect(0, 0, 72, 72) };
        }

        /// <summary>
        /// Empty here: Android's TextView keeps its text to one line.
        /// </summary>
        public void SetSingleLine(bool singleLine)
        {
        }

        /// <summary>
        /// Empty here: Android's TextView sizes itself to this many lines.
        /// </summary>
        public void SetLines(int lines)
        {
        }

        private sealed class Editable : Java.Lang.Object, IEditable
        {
            private readonly string _s;
            public Editable(string s) => _s = s;
            public override string ToString() => _s;
        }
    }

    public class EditText : TextView
    {
        public EditText()
        {
        }

        public EditText(Context context) : base(context)
        {
        }
    }
}

namespace Android.Webkit
{
    public class WebView : Views.ViewGroup
    {
        public WebView()
        {
        }

        public WebView(Context context) : base(context)
        {
        }

        /// <summary>
        /// Settable here and zero until set; Android's WebView only reports it, from the height of
        /// the loaded page.
        /// </summary>
        public int ContentHeight { get; set; }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a = 255) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }
        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public int ToArgb() => A << 24 | R << 16 | G << 8 | B;
        public override string ToString() => $"#{ToArgb():X8}";
    }

    public sealed class Rect : Java.Lang.Object
    {
        public Rect(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int Left { get; }
        public int Top { get; }
        public int Right { get; }
        public int Bottom { get; }
        public int Width() => Right - Left;
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public Rect Bounds { get; set; } = new Rect(0, 0, 0, 0);
    }

    public class GradientDrawable : Drawable
    {
        /// <summary>
        /// Orientation and colours are dropped here; Android's GradientDrawable keeps them and
        /// paints the gradient.
        /// </summary>
        public GradientDrawable(Orientation orientation, int[] colors)
        {
        }

        public sealed class Orientation : Java.Lang.Object
        {
            private readonly string _name;
            private Orientation(string name) => _name = name;
            public static Orientation BlTr { get; } = new Orientation("BL_TR");
            public static Orientation BottomTop { get; } = new Orientation("BOTTOM_TOP");
            public static Orientation BrTl { get; } = new Orientation("BR_TL");
            public static Orientation LeftRight { get; } = new Orientation("LEFT_RIGHT");
            public static Orientation RightLeft { get; } = new Orientation("RIGHT_LEFT");
            public static Orientation TlBr { get; } = new Orientation("TL_BR");
            public static Orientation TopBottom { get; } = new Orientation("TOP_BOTTOM");
            public static Orientation TrBl { get; } = new Orientation("TR_BL");
            public override string ToString() => _name;
        }
    }
}
