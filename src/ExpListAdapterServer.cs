/*
 * Adapts a tree of ObjectWorkNode for an ExpandableListView in which a group is a folder and its
 * children are its subfolders and files. A folder child is drawn as a nested list whose expansion
 * moves the main list into that folder and adds a breadcrumb button. Collapsing a group or
 * clicking a breadcrumb removes buttons and points the adapter back at the parent folder. The
 * parent is looked up in a static history of opened nodes that every adapter shares. Group 0 is
 * expanded again and again so that the single visible folder stays open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using com.jalletix.prog;

namespace com.jalletix.prog
{
    public class ExpListAdapterServer : BaseExpandableListAdapter, System.Collections.IEnumerable
    {
        IList<ObjectWorkNode> groups;
        Activity context;
        /// <summary>
        /// Shared by all adapter instances and filled by the constructor. OnGroupCollButton reads
        /// it to restore parent folders, and collapsing the root clears it.
        /// </summary>
        public static List<ObjectWorkNode> historyOpen = new List<ObjectWorkNode> { };
        readonly ExpandableListView expandable;
        LinearLayout gridLayout;
        /// <summary>
        /// When true, the first collapsed group view gets the smaller padding, and the flag is then
        /// cleared.
        /// </summary>
        bool expRoot;
        public ExpListAdapterServer(Activity context, IList<ObjectWorkNode> groups, ExpandableListView expandable, LinearLayout grid, bool exp)
        {
            this.context = context;
            // ToList makes the adapter own its list, so clearing it later leaves the caller's list
            // intact. Folders sort before files when IsFile is 0 for folders, and then by name.
            this.groups = groups.OrderBy(obj => obj.IsFile).ThenBy(obj => obj.NameContent).ToList();

            // groups[0] throws on an empty list. Each ID is recorded only once, so a folder's
            // first snapshot is the one kept.
            if (!historyOpen.Exists(n => n.ID == this.groups[0].ID))
            {
                historyOpen.Add(this.groups[0]);
            }
            this.expandable = expandable;
            this.gridLayout = grid;
            this.expRoot = exp;
        }
        /// <summary>
        /// A runnable whose Run does nothing.
        /// </summary>
        public sealed class IRunnableExp : Java.Lang.Object, Java.Lang.IRunnable
        {
            public ExpandableListView Expandable { get; set; }

            public void Run()
            {
            }

        }

        public override void OnGroupExpanded(int groupPosition)
        {
            base.OnGroupExpanded(groupPosition);
        }

        public override void OnGroupCollapsed(int groupPosition)
        {

            // A ParentID of -1 marks the root. Collapsing it ends the activity instead of moving
            // up.
            if (groups[groupPosition].ParentID != -1)
            {
                OnGroupCollButton(gridLayout.ChildCount - 1, groupPosition, false);
            }
            else
            {
                // The history is cleared before Finish.
                historyOpen.Clear();
                context.Finish();
            }

            base.OnGroupCollapsed(groupPosition);
        }


        /// <summary>
        /// With click true, every button after index is removed and the clicked one stays. With
        /// click false, only the button at index is removed, as OnGroupCollapsed does with the last
        /// one. The layout is then reweighted, and the adapter switches to the parent of
        /// groups[groupPosition].
        /// </summary>
        public void OnGroupCollButton(int index,int groupPosition, bool click)
        {


            if (click)
            {
                // The loop runs from the end so that removals do not shift the positions still to
                // be visited.
                for (int i = gridLayout.ChildCount - 1; i > index; i--)
                {
                    gridLayout.RemoveViewAt(i);
                }
            }
            else
            {
                gridLayout.RemoveViewAt(index);
            }

            // With only button 0 left, it shrinks to its content width.
            if (gridLayout.ChildCount - 1 == 0)
            {
                LinearLayout.LayoutParams LLParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent);
                gridLayout.GetChildAt(0).LayoutParameters = LLParams;
            }
            else
            {
                // As in NewGroupExpand, the buttons after the first share 900 by integer division,
                // for example 450 each when two are left.
                LinearLayout.LayoutParams LLParams = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent) { Weight = 900 / (gridLayout.ChildCount - 1) };

                for (int i = 1; i < gridLayout.ChildCount; i++)
                {
                    gridLayout.GetChildAt(i).LayoutParameters = LLParams;
                }

            }

            // The parent folder is the ListObject entry whose ID equals this group's ParentID and
            // whose IsFile is 0.
            int root = this.groups[groupPosition].ParentID;
            var result = this.groups[groupPosition].ListObject.Where(r => r.ID == root && r.IsFile == 0);

            // The list must be read before it is cleared, because result is evaluated lazily from
            // this.groups[groupPosition] inside the loop below.
            this.groups.Clear();

            foreach (var listTr in result)
            {
                // Uses the stored history node rather than the ListObject entry. If none has that
                // ID, null is added.
                this.groups.Add(ExpListAdapterServer.historyOpen.Find(n => n.ID == listTr.ID));
            }

            // This reopens the parent so that its children show at once.
            expandable.ExpandGroup(0);
        }

        //дети группы в порядке показа: папки, затем файлы, по имени
        public List<ObjectWorkNode> ChildNodes(int groupPosition)
        {
            // This is computed anew on each call, so GetChildrenCount and GetChildView always see
            // the current ArrayNode.
            return groups[groupPosition].ArrayNode.Where(obj => obj.ParentID == groups[groupPosition].ID).OrderBy(obj => obj.IsFile).ThenBy(obj => obj.NameContent).ToList();
        }

        void GetChildViewHelper(int groupPosition, int childPosition, out int id, out string Value, out int isFile, out string newType)
        {
            var arrayChild = ChildNodes(groupPosition);

            id = arrayChild[childPosition].ID;
            Value = arrayChild[childPosition].NameContent;
            isFile = arrayChild[childPosition].IsFile;

            // This becomes the second line of a file row: its Description, followed by the Dir
            // resource string and TypeFileName in brackets.
            newType = $"{arrayChild[childPosition].Description} ({context.GetString(Resource.String.Dir)} {arrayChild[childPosition].TypeFileName})";


        }

        public override Android.Views.View GetGroupView(int groupPosition, bool isExpanded, Android.Views.View convertView, ViewGroup parent)
        {

            View view = convertView;

            try
            {
                if (convertView == null)
                {
                    view = context.LayoutInflater.Inflate(Resource.Layout.node_file_type, null);
                }

                RelativeLayout rel = view.FindViewById<RelativeLayout>(Resource.Id.rel);

                TextView text = view.FindViewById<TextView>(Resource.Id.txt);
                text.SetMinimumHeight(50);

                ImageView img = view.FindViewById<ImageView>(Resource.Id.imgNode);

                text.SetTypeface(Typeface.Serif, TypefaceStyle.Bold);

                // Both branches use the same bullet. They differ only in padding: 70 when
                // expanded, 90 when collapsed, apart from the one expRoot case.
                if (isExpanded)
                {
                    rel.SetPadding(70, 1, 1, 1);

                    img.SetImageResource(Resource.Drawable.bullet_verygood);
                }
                else
                {
                    if (expRoot)
                    {
                        rel.SetPadding(70, 1, 1, 1);
                        expRoot = false;
                    }
                    else
                        rel.SetPadding(90, 1, 1, 1);

                    img.SetImageResource(Resource.Drawable.bullet_verygood);
                }
                text.SetText(groups[groupPosition].NameContent, TextView.BufferType.Editable);




                // This is called on every group redraw and keeps the one group open.
                expandable.ExpandGroup(0);
            }
            catch (System.Exception e)
            {
                Toast.MakeText(context, e.Message, ToastLength.Short).Show();
            }

            return view;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            View view = convertView;


            int id;
            string Value;

            int isFile = 0;

            string newType = "";

            var arrayChild = ChildNodes(groupPosition);

            // A folder child becomes a whole nested list rather than a row, so a new
            // CustExpListViewServer is built on each call and convertView is not reused.
            if (arrayChild[childPosition].IsFile == 0)
            {

                IList<ObjectWorkNode> childresult = new List<ObjectWorkNode> { arrayChild[childPosition] };
                CustExpListViewServer SecondLevelexplv = new CustExpListViewServer(context);
                SecondLevelexplv.SetAdapter(new ExpListAdapterServer(context, childresult, expandable, gridLayout, false));

                // Expanding the nested list moves the main list into this folder.
                // groups[groupPosition] is read when the event fires, not when the handler is
                // attached.
                SecondLevelexplv.GroupExpand += (sender, e) => SecondLevelexplv.NewGroupExpand(sender, e, childresult, expandable, groups[groupPosition], gridLayout);

                return SecondLevelexplv;

            }
            else
            {
                // File rows are inflated anew on every call.
                GetChildViewHelper(groupPosition, childPosition, out id, out Value, out isFile, out newType);


                view = context.LayoutInflater.Inflate(Resource.Layout.node_file, null);
                LinearLayout ln = view.FindViewById<LinearLayout>(Resource.Id.linl);

                TextView text = view.FindViewById<TextView>(Resource.Id.txt);
                TextView text2 = view.FindViewById<TextView>(Resource.Id.txt2);

                ImageView img = view.FindViewById<ImageView>(Resource.Id.imgNode);

                if (isFile == 0)
                {
                    img.SetImageResource(Resource.Drawable.bullet_verygood);
                    text.SetTextSize(Android.Util.ComplexUnitType.Px, 14);
                    view.SetPadding(70, 1, 1, 1);
                }
                else
                {
                    img.SetImageResource(Resource.Drawable.bullet_green);
                    text.SetTextSize(Android.Util.ComplexUnitType.Px, 12);
                    text2.SetTextSize(Android.Util.ComplexUnitType.Px, 10);
                    text2.SetText(newType, TextView.BufferType.Editable);
                    text2.SetTypeface(Typeface.Serif, TypefaceStyle.Bold);
                    img.SetPadding(60,1,1,1);
                }

                text.SetText(Value, TextView.BufferType.Editable);
                text.SetTypeface(Typeface.Serif, TypefaceStyle.Bold);
                text.SetMinimumHeight(50);
            }


            return view;
        }



        public override int GetChildrenCount(int groupPosition)
        {
            var arrayChild = ChildNodes(groupPosition);
            return arrayChild.Count;
        }
        public override int GroupCount
        {
            get { return groups.Count; }
        }
        public IList<ObjectWorkNode> ArrayNode
        {
            get { return groups; }
            set { groups = value; }
        }
        /// <summary>
        /// Positions stand in for both objects and IDs, which is why HasStableIds is false.
        /// </summary>
        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return groupPosition;
        }
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return childPosition;
        }
        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }
        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }
        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }
        public override bool HasStableIds
        {
            get { return false; }
        }
        public System.Collections.IEnumerator GetEnumerator()
        {
            return groups.GetEnumerator();
        }
    }
}
