using Android.Content;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using System.Collections.Generic;
using SQLite;
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Preferences;
using System.Linq;
using PopupMenu = AndroidX.AppCompat.Widget.PopupMenu;

namespace com.jalletix.prog
{
    /// <summary>
    /// Carries the adapter position together with the raw touch event.
    /// </summary>
    public class TouchEventArgsItem : System.EventArgs
    {
        // Можно хранить какой-либо бит информации, следящий за нажатием
        // Например, пользовательский ввод, в дополнение к специально
        // заданному тексту.
        // В этом примере вы передаем целочисленную позицию, которая была
        // сохранена во время жеста касания для широковещательной передачи.
        public int Position { get; set; }

        public View.TouchEventArgs TouchEvent { get; set; }
    }

    public class MenuItemEventArgsItem : System.EventArgs
    {
        // Можно хранить какой-либо бит информации, следящий за нажатием
        // Например, пользовательский ввод, в дополнение к специально
        // заданному тексту.
        // В этом примере вы передаем целочисленную позицию, которая была
        // сохранена во время жеста касания для широковещательной передачи.
        public int Position { get; set; }

        public PopupMenu.MenuItemClickEventArgs ItemEventArgsItem { get; set; }
    }

    public class ClicktArgsItem : System.EventArgs
    {
        // Можно хранить какой-либо бит информации, следящий за нажатием
        // Например, пользовательский ввод, в дополнение к специально
        // заданному тексту.
        // В этом примере вы передаем целочисленную позицию, которая была
        // сохранена во время жеста касания для широковещательной передачи.
        public int Position { get; set; }

        public EventArgs EventArgsItem { get; set; }
    }

    /// <summary>
    /// Lists History rows newest first. Layout and popup anchor depend on the layout manager
    /// orientation captured at construction.
    /// </summary>
    public class RecyclerAdapterHistory : RecyclerView.Adapter
    {
        // Определим событие, к которому подключиться нашему Activity
        public event System.EventHandler<TouchEventArgsItem> ItemClick;

        // Определим событие, к которому подключиться нашему Activity
        public event System.EventHandler<MenuItemEventArgsItem> MenuItemClick;

        // Определим событие, к которому подключиться нашему Activity
        public event System.EventHandler<ClicktArgsItem> ClickItem;

        readonly Context mContext;

        public List<History> ListItems { get; set; }

        public int orientation;

        ISharedPreferences prefs;

        [Obsolete]
        public RecyclerAdapterHistory(Context mContext, LinearLayoutManager layoutManager)
        {
            try
            {
                this.orientation = layoutManager.Orientation;
                // Loaded once; later database changes show only after ListItems is replaced. If
                // this throws, ListItems stays null and ItemCount reports 0.
                ListItems = new DataWork().database.Table<History>().OrderByDescending(x => x.DateOpen).ToList();
                this.mContext = mContext;

                prefs = PreferenceManager.GetDefaultSharedPreferences(this.mContext);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message, Console.OutputEncoding.CodePage);
            }
        }
        // Необходимо переопределить следующие три метода,
        // чтобы этот класс был полезен.
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {

            View itemView;
            PopupMenu popup1;

            // Horizontal items have no description or option views. These detached views keep the
            // holder fields non-null so binding can still assign to them.
            TextView txtTitle = new TextView(mContext);
            TextView txtDescription = new TextView(mContext);
            TextView txtOptionDigit = new TextView(mContext);
            ImageView imageView1 = null;

            if (orientation == AndroidX.RecyclerView.Widget.LinearLayoutManager.Vertical)
            {
                itemView = LayoutInflater.From(parent.Context).
                       Inflate(Resource.Layout.HistoryItemRecyclerView, parent, false);

                txtTitle = itemView.FindViewById<TextView>(Resource.Id.textViewTitle);
                txtDescription = itemView.FindViewById<TextView>(Resource.Id.textViewDescription);
                txtOptionDigit = itemView.FindViewById<TextView>(Resource.Id.textViewOption);

                imageView1 = itemView.FindViewById<ImageView>(Resource.Id.imageView1);

                popup1 = new PopupMenu(itemView.Context, txtOptionDigit);

                txtOptionDigit.Click += delegate
                {
                    popup1.Show();
                };
            }
            else
            {
                itemView = LayoutInflater.From(parent.Context).
                   Inflate(Resource.Layout.HistoryItemRecyclerViewHor, parent, false);

                txtTitle = itemView.FindViewById<TextView>(Resource.Id.textViewTitleHor);
                imageView1 = itemView.FindViewById<ImageView>(Resource.Id.imageViewHor);

                popup1 = new PopupMenu(itemView.Context, imageView1);

                imageView1.Click += (sender, e) =>
                {
                    // Position comes from the Tag written in OnBindViewHolder, so it reflects the
                    // latest bind of this recycled view.
                    OnClickItem(new ClicktArgsItem { Position = (int)((View)sender).Tag, EventArgsItem = e });
                };
            }

            popup1.Inflate(Resource.Menu.OpenedBook);
            // Done once per holder, because the popup is reused across every bind of it.
            foreach (AndroidX.AppCompat.View.Menu.MenuItemImpl item in ((AndroidX.AppCompat.View.Menu.MenuBuilder)popup1.Menu).VisibleItems)
            {
                if (item.Icon != null)
                {
                    item.SetTitle(new ICharTitle(item.Icon,
                        item.Title).CharSequence);
                }
            }

            var vh = new MyViewHolder(itemView, OnClick, MenuOnClick, popup1)
            {
                txtTitle = txtTitle,
                txtDescription = txtDescription,
                txtOptionDigit = txtOptionDigit,
                imageView = imageView1,
            };

            return vh;
        }

        // Подготовка содержимого в точках
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            MyViewHolder holderCat = holder as MyViewHolder;

            // Both items are reset to visible first because holders are recycled and would
            // otherwise keep a previous book's visibility.
            holderCat.popupMenu.Menu.FindItem(Resource.Id.itemChapter).SetVisible(true);
            holderCat.popupMenu.Menu.FindItem(Resource.Id.itemDev).SetVisible(true);

            // PDFs, or no stored AccUser, hide both items. Downloaded fb2/epub/txt books hide
            // itemDev. Local ones hide itemChapter, and other types keep both.
            if (ListItems[position].TypeName == ".pdf" || prefs.GetString("AccUser", "") == "")
            {
                holderCat.popupMenu.Menu.FindItem(Resource.Id.itemChapter).SetVisible(false);
                holderCat.popupMenu.Menu.FindItem(Resource.Id.itemDev).SetVisible(false);
            }
            else if (ListItems[position].DirName == "Https" && prefs.GetString("AccUser", "") != "")
            {
                if (ListItems[position].TypeName == ".fb2" || ListItems[position].TypeName == ".epub" || ListItems[position].TypeName == ".txt")
                {
                    holderCat.popupMenu.Menu.FindItem(Resource.Id.itemDev).SetVisible(false);
                }
            }

            // Not an else branch, but a PDF or no-user case already hid both items, so nothing
            // here conflicts.
            if (ListItems[position].DirName != "Https" && prefs.GetString("AccUser", "") != "")
            {
                if (ListItems[position].TypeName == ".fb2" || ListItems[position].TypeName == ".epub" || ListItems[position].TypeName == ".txt")
                {
                    holderCat.popupMenu.Menu.FindItem(Resource.Id.itemChapter).SetVisible(false);
                }
            }


            // Only an empty string falls back to KeyBook; a null NameBook does not.
            if (ListItems[position].NameBook == "")
            {
                holderCat.txtTitle.Text = ListItems[position].KeyBook;
            }
            else
            {
                holderCat.txtTitle.Text = ListItems[position].NameBook;
            }

            holderCat.imageView.Tag = position;

            if (orientation == AndroidX.RecyclerView.Widget.LinearLayoutManager.Vertical)
            {
                holderCat.txtDescription.Text = ListItems[position].DateOpen.ToString("F");
                holderCat.txtOptionDigit.Visibility = ViewStates.Visible;
                holderCat.imageView.SetScaleType(ImageView.ScaleType.CenterCrop);
            }
            else
            {
                holderCat.imageView.SetScaleType(ImageView.ScaleType.FitCenter);
                // Reset on every bind because a cover image hides the title below on a recycled
                // holder.
                holderCat.txtTitle.Visibility = ViewStates.Visible;
            }

            if (ListItems[position].ImageBook != null)
            {
                Drawable dw = new BitmapDrawable(mContext.Resources, BitmapFactory.DecodeByteArray(ListItems[position].ImageBook, 0, ListItems[position].ImageBook.Length));

                holderCat.imageView.SetImageDrawable(dw);
                if (orientation != AndroidX.RecyclerView.Widget.LinearLayoutManager.Vertical)
                {
                    holderCat.txtTitle.Visibility = ViewStates.Invisible;
                }

            }
            else
            {
                if (ListItems[position].TypeName == ".pdf")
                {
                    holderCat.imageView.SetImageResource(Resource.Drawable.defaultbg_pdf);
                }
                else
                {
                    holderCat.imageView.SetImageResource(Resource.Drawable.defaultbg);
                }
            }
        }
        // Необходимо переопределить ItemCount, возвращающий значение, 
        // на которое указывает Count в нашем источнике данных.
        // Значение возвращается вызывающему объекту базой RecyclerView для того,
        // чтобы он знал, на каком конечном индексе прекратить выделять
        // Ячейки (ViewHolder) - они будут созданы.
        public override int ItemCount
        {
            get
            {
                try
                {
                    // Covers ListItems being null after a failed constructor.
                    return ListItems.Count;
                }
                catch
                {
                    return 0;
                }
            }
        }

        public void OnClickItem(ClicktArgsItem position)
        {
            ClickItem?.Invoke(this, position);
        }

        public void OnClick(TouchEventArgsItem position)
        {
            ItemClick?.Invoke(this, position);
        }

        public void MenuOnClick(MenuItemEventArgsItem position)
        {
            MenuItemClick?.Invoke(this, position);
        }


        // ViewHolder и Adapter попросит ViewHolder
        // сохранить дескриптор для объекта View, выводящего данную 
        // ячейку ListItem. Фактически, он хранит их внутри
        // метода Holder.ItemView.
        // В этом методе конструктор предполагает, 
        // что источник данных будет доступен в конструируемом 
        // объекте "Источник".
        // Передавая индекс, мы сможем определить который конкретно 
        // TextView элемент нам потребуется настраивать для каждой 
        // ячейки ListItem в методе BindViewHolder ниже.
        public class MyViewHolder : RecyclerView.ViewHolder
        {
            public View mMainView;
            public TextView txtTitle;
            public TextView txtDescription;
            public TextView txtOptionDigit;
            public ImageView imageView;
            public PopupMenu popupMenu;

            /// <summary>
            /// AdapterPosition is read when the event fires, not at creation, so moved items report
            /// their current position.
            /// </summary>
            public MyViewHolder(View view, Action<TouchEventArgsItem> listener, Action<MenuItemEventArgsItem> menulistener,
                PopupMenu popupMenu1) : base(view)
            {
                // Зафиксируем объект View, представляющий ячейку ListItem
                mMainView = view;
                // Зарегистрируем дочернее событие Touch области просмотра и
                // внутри него вызовем делегат, который мы передали этому 
                // методу конструктора ViewHolder.
                mMainView.Touch += (s, e) => {
                    // Touch fires for every action of a gesture (down, move, up), so ItemClick is
                    // raised several times per tap. Handlers must filter on the event action.
                    listener(new TouchEventArgsItem { Position = AdapterPosition, TouchEvent = e });
                };
                this.popupMenu = popupMenu1;
                // Subscribed once per holder, matching the one popup created for it in
                // OnCreateViewHolder.
                this.popupMenu.MenuItemClick += (s, e) =>
                {
                    menulistener(new MenuItemEventArgsItem { Position = AdapterPosition, ItemEventArgsItem = e });
                };
            }
        }
    }
}
