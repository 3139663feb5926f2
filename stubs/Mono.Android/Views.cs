// Stand-in for Android.Views, Android.Util, Android.Text and Android.Graphics of Mono.Android: views keep their state, layouts come from the app's XML.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using AndroidX.AppCompat.View.Menu;

namespace Android.Util
{
    public interface IAttributeSet
    {
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// Fixed at 720 by 1280 pixels and density 2; Android reports the device's real display.
        /// </summary>
        public int WidthPixels => 720;
        public int HeightPixels => 1280;
        public float Density => 2;
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2
    }

    public enum Base64Flags
    {
        Default = 0
    }

    public static class Base64
    {
        // Android's Default: lines of 76 characters, each ended by a line feed.
        public static string EncodeToString(byte[] input, Base64Flags flags)
        {
            return Convert.ToBase64String(input, Base64FormattingOptions.InsertLineBreaks).Replace("\r\n", "\n") + "\n";
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int a, int r, int g, int b)
        {
            A = (byte)a;
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
        }

        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        public static Color Argb(int alpha, int red, int green, int blue) => new Color(alpha, red, green, blue);

        public static Color Black => new Color(255, 0, 0, 0);
        public static Color White => new Color(255, 255, 255, 255);
        public static Color Gray => new Color(255, 128, 128, 128);
        public static Color Red => new Color(255, 255, 0, 0);
        public static Color Brown => new Color(255, 165, 42, 42);
        public static Color DarkGreen => new Color(255, 0, 100, 0);
        public static Color WhiteSmoke => new Color(255, 245, 245, 245);
        public static Color Transparent => new Color(0, 0, 0, 0);
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1
    }

    public class Typeface : Java.Lang.Object
    {
        public static Typeface Serif { get; } = new Typeface();
    }

    public class Bitmap : Java.Lang.Object
    {
        public byte[] Data { get; internal set; }
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// Keeps the chosen bytes without decoding them; Android's DecodeByteArray decodes the
        /// image and returns null when the data cannot be decoded.
        /// </summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => new Bitmap { Data = data.Skip(offset).Take(length).ToArray() };
    }

    public class Matrix : Java.Lang.Object
    {
        public bool PreTranslate(float dx, float dy) => true;

        public bool PostTranslate(float dx, float dy) => true;
    }

    public class Camera : Java.Lang.Object
    {
        public void Save()
        {
        }

        public void Restore()
        {
        }

        public void RotateY(float deg)
        {
        }

        public void GetMatrix(Matrix matrix)
        {
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        /// <summary>
        /// -1, meaning no intrinsic size, even for a BitmapDrawable, which on Android reports its
        /// bitmap's size.
        /// </summary>
        public int IntrinsicWidth => -1;
        public int IntrinsicHeight => -1;

        public void SetBounds(int left, int top, int right, int bottom)
        {
        }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
        }
    }
}

namespace Android.Views.Animations
{
    public class Transformation : Java.Lang.Object
    {
        public Android.Graphics.Matrix Matrix { get; } = new Android.Graphics.Matrix();
    }

    public class Animation : Java.Lang.Object
    {
        public virtual void Initialize(int width, int height, int parentWidth, int parentHeight)
        {
        }

        protected virtual void ApplyTransformation(float interpolatedTime, Transformation t)
        {
        }
    }
}

namespace Android.Text
{
    public enum SpanTypes
    {
        ExclusiveExclusive = 33
    }

    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    public interface ISpannable : ISpanned
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
    }

    public class SpannableString : Java.Lang.Object, ISpannable
    {
        readonly string text;

        public SpannableString(string text)
        {
            this.text = text ?? "";
        }

        public int Length() => text.Length;

        /// <summary>
        /// Spans are dropped; Android keeps them for GetSpans and for drawing the text.
        /// </summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
        }

        public override string ToString() => text;
    }
}

namespace Android.Text.Style
{
    public enum SpanAlign
    {
        Baseline = 1
    }

    public class RelativeSizeSpan : Java.Lang.Object
    {
        public RelativeSizeSpan(float proportion)
        {
        }
    }

    public class ForegroundColorSpan : Java.Lang.Object
    {
        public ForegroundColorSpan(Color color)
        {
        }
    }

    public class ImageSpan : Java.Lang.Object
    {
        public ImageSpan(Drawable drawable, SpanAlign verticalAlignment)
        {
        }
    }
}

namespace Android.Text.Util
{
    [Flags]
    public enum MatchOptions
    {
        All = 15
    }

    // No links are drawn on the stand-in screen, so there is nothing to mark.
    public static class Linkify
    {
        public static bool AddLinks(ISpannable text, MatchOptions mask) => false;

        public static bool AddLinks(TextView text, MatchOptions mask) => false;
    }
}

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    [Flags]
    public enum GravityFlags
    {
        Left = 3,
        CenterVertical = 16,
        Center = 17
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1
    }

    public class MotionEvent : Java.Lang.Object
    {
        public MotionEvent(MotionEventActions action, float x, float y)
        {
            Action = action;
            RawX = x;
            RawY = y;
        }

        public MotionEventActions Action { get; }
        public float RawX { get; }
        public float RawY { get; }
    }

    public class View : Java.Lang.Object
    {
        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public interface IOnScrollChangeListener
        {
            void OnScrollChange(View v, int scrollX, int scrollY, int oldScrollX, int oldScrollY);
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public MotionEvent Event { get; }
            public bool Handled { get; set; }
        }

        public class ScrollChangeEventArgs : EventArgs
        {
        }

        int scrollY;
        IOnTouchListener touchListener;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public Context Context { get; }
        public int Id { get; set; }
        public ViewGroup Parent { get; internal set; }
        public virtual ViewStates Visibility { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public event EventHandler Click;
        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<ScrollChangeEventArgs> ScrollChange;

        public int ScrollY
        {
            get => scrollY;
            set
            {
                Phone.CheckUiThread("Only the original thread that created a view hierarchy can touch its views.");
                int old = scrollY;
                scrollY = value;
                if (old != value)
                {
                    OnScrollChanged(0, value, 0, old);
                }
            }
        }

        protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
            ScrollChange?.Invoke(this, new ScrollChangeEventArgs());
        }

        /// <summary>
        /// The listener is ignored, so only the ScrollChange event hears a scroll; on Android the
        /// listener is called on each scroll change.
        /// </summary>
        public virtual void SetOnScrollChangeListener(IOnScrollChangeListener listener)
        {
        }

        public void SetOnTouchListener(IOnTouchListener listener) => touchListener = listener;

        public void SetPadding(int left, int top, int right, int bottom)
        {
        }

        public void SetMinimumHeight(int minHeight)
        {
        }

        public T FindViewById<T>(int id) where T : View => (T)Find(id);

        internal virtual View Find(int id) => Id == id ? this : null;

        // What the stand-in screen prints for this view, or null.
        protected internal virtual string Describe() => null;

        public bool HasClick => Click != null;
        public bool HasTouch => Touch != null || touchListener != null;

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        /// <summary>
        /// A touch that no listener handles goes no further here; on Android it reaches the view's
        /// OnTouchEvent, which can perform the click on Up.
        /// </summary>
        public bool DispatchTouchEvent(MotionEvent e)
        {
            bool handled = touchListener?.OnTouch(this, e) ?? false;
            if (Touch != null)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                handled |= args.Handled;
            }
            return handled;
        }
    }

    public class ViewGroup : View
    {
        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
            }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public void SetMargins(int left, int top, int right, int bottom)
            {
            }
        }

        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int ChildCount => children.Count;

        // The views the screen shows inside this one; lists build them from their adapters.
        public virtual IEnumerable<View> Shown => children;

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public void AddView(View child) => AddView(child, -1);

        public void AddView(View child, LayoutParams layoutParams)
        {
            child.LayoutParameters = layoutParams;
            AddView(child, -1);
        }

        public void AddView(View child, int index)
        {
            // A child that already has a parent is moved here; Android throws
            // IllegalStateException and asks that it be removed from its parent first.
            child.Parent?.children.Remove(child);
            children.Insert(index < 0 ? children.Count : index, child);
            child.Parent = this;
            OnViewAdded(child);
        }

        public void RemoveViewAt(int index)
        {
            children[index].Parent = null;
            children.RemoveAt(index);
        }

        public void RemoveAllViews()
        {
            while (children.Count > 0)
            {
                RemoveViewAt(0);
            }
        }

        public virtual void OnViewAdded(View child)
        {
        }

        internal override View Find(int id) => base.Find(id) ?? Shown.Select(c => c.Find(id)).FirstOrDefault(v => v != null);
    }

    public interface IMenuItemOnMenuItemClickListener
    {
        bool OnMenuItemClick(IMenuItem item);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        string Title { get; }
        Drawable Icon { get; }
        IMenuItem SetTitle(Java.Lang.ICharSequence title);
        IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener listener);
        IMenuItem SetVisible(bool visible);
    }

    public interface IMenu
    {
        IMenuItem Add(string title);
        IMenuItem FindItem(int id);
    }

    public class MenuInflater : Java.Lang.Object
    {
        public void Inflate(int menuRes, IMenu menu)
        {
            // Reads only the id and title of each item; Android's MenuInflater also applies icon,
            // visibility, order and the other item attributes.
            foreach (var item in XDocument.Load(Phone.ResourceFile(menuRes)).Root.Elements("item"))
            {
                ((MenuBuilder)menu).Add(LayoutInflater.Id(LayoutInflater.Attr(item, "id")), Phone.Value(LayoutInflater.Attr(item, "title")));
            }
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        readonly Context context;

        LayoutInflater(Context context)
        {
            this.context = context;
        }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        internal static string Attr(XElement element, string name) => (string)element.Attribute(android + name);

        internal static int Id(string reference) => reference == null ? 0 : Phone.Id("id", reference.Substring(reference.IndexOf('/') + 1));

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Build(XDocument.Load(Phone.ResourceFile(resource)).Root);
            if (attachToRoot)
            {
                root.AddView(view);
            }
            // Returns the inflated view even when it was attached; Android returns root in that
            // case.
            return view;
        }

        View Build(XElement element)
        {
            string name = element.Name.LocalName;
            var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()).First(t =>
                name.Contains('.') ? string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase)
                : t.Name == name && (t.Namespace == "Android.Widget" || t.Namespace == "Android.Views" || t.Namespace == "Android.Webkit"));
            // Only the id, visibility and text attributes are read; Android applies every
            // attribute the view supports and handles include and merge elements, which throw here
            // since no type matches them.
            var view = (View)Activator.CreateInstance(type, context, null);
            view.Id = Id(Attr(element, "id"));
            if (Attr(element, "visibility") != null)
            {
                view.Visibility = Enum.Parse<ViewStates>(Attr(element, "visibility"), true);
            }
            if (view is TextView text && Attr(element, "text") != null)
            {
                text.Text = Phone.Value(Attr(element, "text"));
            }
            foreach (var child in element.Elements())
            {
                ((ViewGroup)view).AddView(Build(child));
            }
            return view;
        }
    }
}
