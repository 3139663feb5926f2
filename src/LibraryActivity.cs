/*
 * Shows the server's book tree as an expandable list and opens a tapped book. OnCreate adds an
 * ExpandableListView to the libraryList layout, sends a "Tree" query, turns the answer into a flat
 * node list and hands the node whose ParentID is -1, together with the whole list, to an
 * ExpListAdapterServer. Tapping a child sends a "Book" query with that child's ID and passes the
 * answer on to DataWork.ReadFb2Open. When either request gives null, a short toast appears and
 * nothing else happens.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Preferences;
using Android.Widget;
using Newtonsoft.Json;

namespace com.jalletix.prog
{
    [Activity(Label = "@string/menuLibrary", Theme = "@style/myDarkActionBar", MainLauncher = false)]
    public class LibraryActivity : Activity
    {
        ExpandableListView expandable;

        [Obsolete]
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.library);
            expandable = new ExpandableListView(this);
            FindViewById<LinearLayout>(Resource.Id.libraryList).AddView(expandable);

            // OnCreate returns at this await, so the list stays empty until the server answers.
            string json = await new ConnectServer(new Dictionary<string, string> { { "Query", "Tree" } }, this).JsonContent();
            if (json == null)
            {
                Toast.MakeText(this, GetString(Resource.String.errorOpen), ToastLength.Short).Show();
                return;
            }
            List<TreeViewBookServer> list = JsonConvert.DeserializeObject<List<TreeViewBookServer>>(json);
            TreeViewBookServer root = list.Find(x => x.ParentID == -1);
            // The root's fields are copied into one ObjectWorkNode, and the whole flat list goes
            // along with them, so the adapter starts from this single node.
            ObjectWorkNode node = new ObjectWorkNode(root.ID, root.ParentID, root.NameContent, root.IsFile, root.TypeFile, root.TypeFileName, root.Description, list, root.DeleteBook, 1);
            // historyOpen is a static list on the adapter type, so it is emptied here before each
            // new adapter is built.
            ExpListAdapterServer.historyOpen.Clear();
            expandable.SetAdapter(new ExpListAdapterServer(this, new List<ObjectWorkNode> { node }, expandable, FindViewById<LinearLayout>(Resource.Id.linearButtons), true));
            expandable.ChildClick += OpenBook;
        }

        //книга с сервера сохраняется в истории
        [Obsolete]
        private async void OpenBook(object sender, ExpandableListView.ChildClickEventArgs e)
        {
            // The group and child positions from the event index into the adapter's child nodes of
            // that group.
            ObjectWorkNode book = ((ExpListAdapterServer)expandable.ExpandableListAdapter).ChildNodes(e.GroupPosition)[e.ChildPosition];
            string content = await new ConnectServer(new Dictionary<string, string> { { "Query", "Book" }, { "ID", book.ID.ToString() } }, this).JsonContent();
            if (content == null)
            {
                Toast.MakeText(this, GetString(Resource.String.errorOpen), ToastLength.Short).Show();
                return;
            }
            // The answer is passed twice, once parsed as JsonRead and once as the raw JSON string.
            new DataWork().ReadFb2Open(JsonConvert.DeserializeObject<JsonRead>(content), content, this, PreferenceManager.GetDefaultSharedPreferences(this));
        }
    }
}
