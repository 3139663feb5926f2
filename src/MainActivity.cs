/*
 * Start screen that shows the reading history twice, as a horizontal strip and a vertical list,
 * each a RecyclerView with its own RecyclerAdapterHistory. OnCreate stores the screen height in
 * shared preferences once, and OnResume rebuilds both lists so that entries added while another
 * activity was in front appear. Tapping an entry reopens the book: a book whose folder contains
 * "android_asset" goes to StartApp, and any other goes through OpenBook with its saved type. The
 * options menu leads to the file tree, the bundled catalogue, the server library and the settings.
 */
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using AlertDialog = Android.App.AlertDialog;

namespace com.jalletix.prog
{
    [Activity(Label = "@string/app_name", MainLauncher = true, Icon = "@mipmap/icon", Theme = "@style/myDarkActionBar")]
    public class MainActivity : AppCompatActivity
    {
        RecyclerView recyclerHor;
        RecyclerView recyclerHistory;

        [Obsolete]
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_main);

            //высота экрана для страниц книг
            ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(this);
            // The height is written only when the key is missing, so the value from the first run
            // is kept through later rotations.
            if (!prefs.All.ContainsKey("AvailHeight"))
            {
                prefs.Edit().PutInt("AvailHeight", Resources.DisplayMetrics.HeightPixels).Commit();
            }

            recyclerHor = FindViewById<RecyclerView>(Resource.Id.recyclerHor);
            recyclerHistory = FindViewById<RecyclerView>(Resource.Id.recyclerHistory);
        }

        [Obsolete]
        protected override void OnResume()
        {
            base.OnResume();
            // Each resume builds new adapters and layout managers, which replace the ones from the
            // previous visit.
            ShowHistory();
        }

        [Obsolete]
        private void ShowHistory()
        {
            ShowHistory(recyclerHor, LinearLayoutManager.Horizontal);
            ShowHistory(recyclerHistory, LinearLayoutManager.Vertical);
        }

        [Obsolete]
        private void ShowHistory(RecyclerView recycler, int orientation)
        {
            // Each list gets its own LinearLayoutManager because Android refuses to attach one
            // layout manager to two RecyclerViews.
            LinearLayoutManager layoutManager = new LinearLayoutManager(this, orientation, false);
            RecyclerAdapterHistory adapter = new RecyclerAdapterHistory(this, layoutManager);
            if (orientation == LinearLayoutManager.Horizontal)
            {
                // The two lists use different adapter events: the strip opens on ClickItem, and
                // the vertical list opens on a touch event.
                adapter.ClickItem += (sender, e) => OpenItem(adapter.ListItems[e.Position]);
            }
            else
            {
                adapter.ItemClick += (sender, e) =>
                {
                    // Only the Up action of a touch opens the book, so one tap opens it once, on
                    // release, and not again on the Down and Move events.
                    if (e.TouchEvent.Event.Action == MotionEventActions.Up)
                    {
                        OpenItem(adapter.ListItems[e.Position]);
                    }
                };
            }
            // After a delete by Id, both lists are rebuilt so that the other list does not keep
            // showing the removed entry.
            adapter.MenuItemClick += (sender, e) =>
            {
                if (e.ItemEventArgsItem.Item.ItemId == Resource.Id.itemDelete)
                {
                    new DataWork().DeleteItem(adapter.ListItems[e.Position].Id);
                    ShowHistory();
                }
            };
            recycler.SetLayoutManager(layoutManager);
            recycler.SetAdapter(adapter);
        }

        //книгу открывает та читалка, которая её сохранила
        private void OpenItem(History item)
        {
            if (item.DirName.Contains("android_asset"))
            {
                Intent intent = new Intent(this, typeof(StartApp));
                intent.PutExtra("fileName", item.KeyBook);
                intent.PutExtra("filePath", item.DirName);
                StartActivity(intent);
            }
            else
            {
                // When TypeName is empty, the type comes from the key's extension, including the
                // dot: "book.fb2" gives ".fb2".
                new OpenBook(this, item.KeyBook, item.DirName, string.IsNullOrEmpty(item.TypeName) ? Path.GetExtension(item.KeyBook) : item.TypeName).Run();
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.main, menu);
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.itemFiles:
                    StartActivity(new Intent(this, typeof(TreeView)));
                    break;
                case Resource.Id.itemCatalogue:
                    ShowCatalogue();
                    break;
                case Resource.Id.itemLibrary:
                    StartActivity(new Intent(this, typeof(LibraryActivity)));
                    break;
                case Resource.Id.itemSettings:
                    StartActivity(new Intent(this, typeof(SettingsApp)));
                    break;
            }
            // The base result is returned whether or not an item above was handled.
            return base.OnOptionsItemSelected(item);
        }

        //каталог книг приложения
        private void ShowCatalogue()
        {
            // The catalogue is read from the "catalogue" XML resource with OrderId 0, giving one
            // theme with its list of books.
            ThemaBooks thema = new ReadXml { FileXml = "catalogue", OrderId = 0, Res = Resources, PackageName = PackageName }.ReaderBooksXml();
            AlertDialog.Builder alert = new AlertDialog.Builder(this);
            alert.SetTitle(thema.Name);
            // Select keeps the order of books, so e.Which in the handler is also the index into
            // thema.books.
            alert.SetItems(thema.books.Select(x => x.GetTitle()).ToArray(), (sender, e) =>
            {
                Intent intent = new Intent(this, typeof(StartApp));
                // The name is joined with a backslash: folder "Tales" and file "a.fb2" give
                // "Tales\a.fb2", and the asset URL goes separately as filePath.
                intent.PutExtra("fileName", thema.NameFolder + "\\" + thema.books[e.Which].NameFile);
                intent.PutExtra("filePath", "file:///android_asset/Content/");
                StartActivity(intent);
            });
            alert.Show();
        }
    }
}
