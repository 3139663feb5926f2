// Stand-in for the AndroidX bindings (AppCompat, RecyclerView, Core's FileProvider) on the stand-in device.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}

namespace AndroidX.Core.Content
{
    // Hands other apps a content: address of a file under the storage, as the manifest's provider (external-path "storage") shares it.
    public static class FileProvider
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            string root = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
            if (!file.AbsolutePath.StartsWith(root + "/"))
            {
                throw new Java.Lang.Exception("Failed to find configured root that contains " + file.AbsolutePath);
            }
            return Android.Net.Uri.Parse("content://" + authority + "/storage" + file.AbsolutePath.Substring(root.Length));
        }
    }
}

namespace AndroidX.AppCompat.View.Menu
{
    public class MenuItemImpl : Java.Lang.Object, IMenuItem
    {
        IMenuItemOnMenuItemClickListener listener;

        public MenuItemImpl(int id, string title)
        {
            ItemId = id;
            Title = title;
        }

        public int ItemId { get; }
        public string Title { get; private set; }
        public Drawable Icon => null;
        public bool IsVisible { get; private set; } = true;

        public IMenuItem SetTitle(Java.Lang.ICharSequence title)
        {
            Title = title.ToString();
            return this;
        }

        public IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener listener)
        {
            this.listener = listener;
            return this;
        }

        public IMenuItem SetVisible(bool visible)
        {
            IsVisible = visible;
            return this;
        }

        // What a tap on the item does: its own listener first, else the activity's OnOptionsItemSelected.
        public bool Invoke() => listener?.OnMenuItemClick(this) ?? false;
    }

    public class MenuBuilder : Java.Lang.Object, IMenu
    {
        readonly List<MenuItemImpl> items = new List<MenuItemImpl>();

        public IList<MenuItemImpl> VisibleItems => items.Where(i => i.IsVisible).ToList();

        public IMenuItem Add(string title) => Add(0, title);

        public IMenuItem Add(int id, string title)
        {
            var item = new MenuItemImpl(id, title);
            items.Add(item);
            return item;
        }

        public IMenuItem FindItem(int id) => items.FirstOrDefault(i => i.ItemId == id);
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class PopupMenu : Java.Lang.Object
    {
        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(IMenuItem item)
            {
                Item = item;
            }

            public IMenuItem Item { get; }
        }

        public PopupMenu(Context context, Android.Views.View anchor)
        {
        }

        public IMenu Menu { get; } = new AndroidX.AppCompat.View.Menu.MenuBuilder();

        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        public void Inflate(int menuRes) => new MenuInflater().Inflate(menuRes, Menu);

        /// <summary>
        /// Nothing is drawn: the popup is only stored in Phone.Popup, and Click later clears it and
        /// raises MenuItemClick.
        /// </summary>
        public void Show() => Phone.Popup = this;

        public void Click(IMenuItem item)
        {
            Phone.Popup = null;
            MenuItemClick?.Invoke(this, new MenuItemClickEventArgs(item));
        }
    }
}

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : Android.Views.ViewGroup
    {
        public abstract class LayoutManager : Java.Lang.Object
        {
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(Android.Views.View itemView)
            {
                ItemView = itemView;
            }

            public Android.Views.View ItemView { get; }
            public int AdapterPosition { get; internal set; }
        }

        public abstract class Adapter : Java.Lang.Object
        {
            public abstract int ItemCount { get; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);
        }

        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        Adapter adapter;
        List<Android.Views.View> rows = new List<Android.Views.View>();
        int rowsFor = -1;

        public void SetLayoutManager(LayoutManager layout)
        {
        }

        public void SetAdapter(Adapter adapter)
        {
            this.adapter = adapter;
            rowsFor = -1;
        }

        // The rows of the adapter, each bound to its holder, as the screen shows them.
        public override IEnumerable<Android.Views.View> Shown
        {
            get
            {
                // Unlike RecyclerView, which binds only the rows in view and recycles holders,
                // every position gets a fresh holder here, and the rows are rebuilt only when the
                // adapter's hash plus item count changes.
                if (adapter != null && rowsFor != adapter.GetHashCode() + adapter.ItemCount)
                {
                    rows = new List<Android.Views.View>();
                    for (int i = 0; i < adapter.ItemCount; i++)
                    {
                        var holder = adapter.OnCreateViewHolder(this, 0);
                        holder.AdapterPosition = i;
                        adapter.OnBindViewHolder(holder, i);
                        holder.ItemView.Parent = this;
                        rows.Add(holder.ItemView);
                    }
                    rowsFor = adapter.GetHashCode() + adapter.ItemCount;
                }
                return rows;
            }
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
            Orientation = orientation;
        }

        public int Orientation { get; }
    }
}
