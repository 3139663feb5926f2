// Stand-in for Android.Widget of Mono.Android: widgets keep their state; lists ask their adapters for the rows the screen shows.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0
    }

    public class Toast : Java.Lang.Object
    {
        string text;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };

        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast { text = context.GetString(resId) };

        /// <summary>
        /// Records the text in Phone.Toasts and the log instead of showing anything on screen; the
        /// duration is ignored.
        /// </summary>
        public void Show()
        {
            Phone.Toasts.Add(text);
            Phone.Log("Toast: " + text);
        }
    }

    public class TextView : View
    {
        public enum BufferType
        {
            Spannable = 1,
            Editable = 2
        }

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public string Text { get; set; } = "";
        public GravityFlags Gravity { get; set; }
        public bool LinksClickable { get; set; }

        public Java.Lang.ICharSequence TextFormatted
        {
            // Formatting is lost: the getter wraps the plain Text in a new SpannableString and the
            // setter keeps only ToString(), unlike Android, which keeps the spans.
            get => new Android.Text.SpannableString(Text);
            set => Text = value?.ToString() ?? "";
        }

        /// <summary>
        /// The buffer type is ignored.
        /// </summary>
        public void SetText(string text, BufferType type) => Text = text ?? "";

        /// <summary>
        /// This setter and the next three have empty bodies, so colour, size, typeface and
        /// selectability are dropped, unlike Android, which applies them.
        /// </summary>
        public void SetTextColor(Color color)
        {
        }

        public void SetTextSize(ComplexUnitType unit, float size)
        {
        }

        public void SetTypeface(Typeface tf, TypefaceStyle style)
        {
        }

        public void SetTextIsSelectable(bool selectable)
        {
        }

        protected internal override string Describe() => Text;
    }

    public class Button : TextView
    {
        public Button(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected internal override string Describe() => "[" + Text + "]";
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }

        protected internal override string Describe() => "[edit: " + Text + "]";
    }

    public class ImageView : View
    {
        public sealed class ScaleType : Java.Lang.Object
        {
            public static readonly ScaleType FitCenter = new ScaleType();
            public static readonly ScaleType CenterCrop = new ScaleType();
        }

        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        // The picture shown: a resource name or the size of a bitmap.
        public string Image { get; private set; }

        public void SetImageResource(int resId) => Image = Phone.Name(resId, out _);

        public void SetImageBitmap(Bitmap bm) => Image = $"bitmap {bm.Data.Length} bytes";

        public void SetImageDrawable(Drawable drawable) => Image = drawable is BitmapDrawable bd ? $"bitmap {bd.Bitmap.Data.Length} bytes" : "drawable";

        /// <summary>
        /// Empty body: the scale type is not kept.
        /// </summary>
        public void SetScaleType(ScaleType scaleType)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public float Weight { get; set; }
        }

        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Empty body: the gravity is not applied.
        /// </summary>
        public void SetGravity(GravityFlags gravity)
        {
        }
    }

    public class GridLayout : ViewGroup
    {
        public class Spec : Java.Lang.Object
        {
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams() : base(WrapContent, WrapContent)
            {
            }

            public Spec ColumnSpec { get; set; }
            public Spec RowSpec { get; set; }
        }

        public GridLayout(Context context) : base(context)
        {
        }

        public int ColumnCount { get; set; }

        /// <summary>
        /// Ignores start, so the spec carries no row or column position, unlike Android's
        /// GridLayout spec.
        /// </summary>
        public static Spec InvokeSpec(int start) => new Spec();
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IExpandableListAdapter
    {
        int GroupCount { get; }
        int GetChildrenCount(int groupPosition);
        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        void OnGroupCollapsed(int groupPosition);
        void OnGroupExpanded(int groupPosition);
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        public abstract int GroupCount { get; }
        public abstract bool HasStableIds { get; }

        public abstract Java.Lang.Object GetGroup(int groupPosition);

        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);

        public abstract long GetGroupId(int groupPosition);

        public abstract long GetChildId(int groupPosition, int childPosition);

        public abstract int GetChildrenCount(int groupPosition);

        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);

        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);

        public abstract bool IsChildSelectable(int groupPosition, int childPosition);

        public virtual void OnGroupCollapsed(int groupPosition)
        {
        }

        public virtual void OnGroupExpanded(int groupPosition)
        {
        }
    }

    public class ExpandableListView : ViewGroup
    {
        public class ChildClickEventArgs : EventArgs
        {
            public ChildClickEventArgs(int groupPosition, int childPosition)
            {
                GroupPosition = groupPosition;
                ChildPosition = childPosition;
            }

            public int GroupPosition { get; }
            public int ChildPosition { get; }
        }

        public class GroupCollapseEventArgs : EventArgs
        {
        }

        public class GroupExpandEventArgs : EventArgs
        {
        }

        readonly HashSet<int> expanded = new HashSet<int>();
        readonly List<(View Row, int Group, int Child)> rows = new List<(View, int, int)>();

        public ExpandableListView(Context context) : base(context)
        {
        }

        public IExpandableListAdapter ExpandableListAdapter { get; private set; }

        public event EventHandler<ChildClickEventArgs> ChildClick;
        public event EventHandler<GroupCollapseEventArgs> GroupCollapse;
        public event EventHandler<GroupExpandEventArgs> GroupExpand;

        public void SetAdapter(IExpandableListAdapter adapter)
        {
            ExpandableListAdapter = adapter;
            expanded.Clear();
        }

        public bool ExpandGroup(int groupPosition)
        {
            bool changed = expanded.Add(groupPosition);
            if (changed)
            {
                ExpandableListAdapter.OnGroupExpanded(groupPosition);
            }
            GroupExpand?.Invoke(this, new GroupExpandEventArgs());
            return changed;
        }

        public bool CollapseGroup(int groupPosition)
        {
            bool changed = expanded.Remove(groupPosition);
            if (changed)
            {
                ExpandableListAdapter.OnGroupCollapsed(groupPosition);
            }
            GroupCollapse?.Invoke(this, new GroupCollapseEventArgs());
            return changed;
        }

        /// <summary>
        /// Empty body: no scrolling or selection happens, unlike Android.
        /// </summary>
        public virtual void SetSelectionFromTop(int position, int y)
        {
        }

        // The rows the list shows now: each group, and the children of an expanded group.
        public override IEnumerable<View> Shown
        {
            get
            {
                for (int pass = 0; pass < 3; pass++)
                {
                    var before = string.Join(",", expanded);
                    rows.Clear();
                    var adapter = ExpandableListAdapter;
                    for (int g = 0; adapter != null && g < adapter.GroupCount; g++)
                    {
                        // Every row is built fresh with a null convertView, so adapters never get
                        // a view to reuse, unlike Android, which passes recycled rows.
                        rows.Add((adapter.GetGroupView(g, expanded.Contains(g), null, this), g, -1));
                        int count = expanded.Contains(g) ? adapter.GetChildrenCount(g) : 0;
                        for (int c = 0; c < count; c++)
                        {
                            rows.Add((adapter.GetChildView(g, c, c == count - 1, null, this), g, c));
                        }
                    }
                    if (before == string.Join(",", expanded) && adapter == ExpandableListAdapter)
                    {
                        break;
                    }
                }
                foreach (var row in rows)
                {
                    row.Row.Parent = this;
                }
                return rows.Select(r => r.Row).ToList();
            }
        }

        // A tap on one of the rows shown: a group expands or collapses, a child is clicked.
        public void Click(View row)
        {
            var (_, group, child) = rows.First(r => r.Row == row);
            if (child < 0)
            {
                if (expanded.Contains(group))
                {
                    CollapseGroup(group);
                }
                else
                {
                    ExpandGroup(group);
                }
            }
            else
            {
                ChildClick?.Invoke(this, new ChildClickEventArgs(group, child));
            }
        }
    }
}
