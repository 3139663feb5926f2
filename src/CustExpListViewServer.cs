/*
 * Turns a folder tree into a navigable list with a breadcrumb bar. Opening a folder replaces the
 * shared ExpandableListView's adapter with a one-group adapter for that folder and adds a button
 * for it to a LinearLayout. ExpandMove reopens a whole path of node IDs by calling NewGroupExpand
 * once per level.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;

using Android.Views;
using Android.Widget;
using com.jalletix.prog;
using AndroidX.RecyclerView.Widget;
using System;
using Android.Views.Animations;

namespace com.jalletix.prog
{
    public class CustExpListViewServer : ExpandableListView
    {

        Activity activity;
        public CustExpListViewServer(Context context)
            : base(context)
        {
            // The cast requires an Activity; any other Context throws InvalidCastException.
            activity = (Activity)context;
        }


        public override void SetSelectionFromTop(int position, int y)
        {
            base.SetSelectionFromTop(position, y);
        }

        public Activity Activity
        {
            get { return activity; }
            set { activity = value; }
        }

        public void ExpandMove(List<int> ListPosition, ExpandableListView expandable, LinearLayout gridLayout, ObjectWorkNode groups)
        {

            // Finds the position of the node whose ID is the first path entry. ToArray()[0] throws
            // if no node in groups.ArrayNode has that ID.
            int index = groups.ArrayNode.IndexOf(groups.ArrayNode.Where(x => x.ID == ListPosition[0]).ToArray()[0]);

            IList<ObjectWorkNode> childresult = new List<ObjectWorkNode> { groups.ArrayNode[index] };

            CustExpListViewServer SecondLevelexplv = new CustExpListViewServer(Activity);
            SecondLevelexplv.SetAdapter(new ExpListAdapterServer(Activity, childresult, expandable, gridLayout, false));
            SecondLevelexplv.NewGroupExpand(null, null, childresult, expandable, groups, gridLayout);

            // The caller's list is consumed and is empty when the recursion ends. For the path [5,
            // 9], node 5 is opened under groups and then node 9 under node 5.
            ListPosition.RemoveAt(0);
            if (ListPosition.Count > 0)
            {


                ExpandMove(ListPosition, expandable, gridLayout, groups.ArrayNode[index]);

            }

        }






        public void NewGroupExpand(object sender, ExpandableListView.GroupExpandEventArgs e, IList<ObjectWorkNode> childresult, ExpandableListView expandable, ObjectWorkNode root, LinearLayout gridLayout)
        {
            expandable.SetAdapter(new ExpListAdapterServer(Activity, childresult, expandable, gridLayout, false));

            MyButton btn = (MyButton)Activity.LayoutInflater.Inflate(Resource.Layout.selectbutton3, null);
            btn.Text = childresult[0].NameContent;
            btn.ID = childresult[0].ID;
            btn.ParentID = childresult[0].ParentID;
            // Index is the child count before AddView, so it equals the button's own position in
            // gridLayout. On click it is passed to OnGroupCollButton, which removes every button
            // after this one.
            btn.Index = gridLayout.ChildCount;

            btn.SetTextSize(Android.Util.ComplexUnitType.Px, 12);
            btn.Gravity = GravityFlags.Left | GravityFlags.CenterVertical;


            btn.Click += (senderBut, eBut) =>
                        {
                            ((ExpListAdapterServer)expandable.ExpandableListAdapter).OnGroupCollButton(((MyButton)senderBut).Index, 0, true);
                            expandable.SetAdapter(new ExpListAdapterServer(Activity, childresult, expandable, gridLayout, true));
                        };

            gridLayout.AddView(btn);


            if (gridLayout.ChildCount - 1 != 0)
            {
                // This uses integer division. With 4 children the 3 buttons after the first get
                // weight 300 each, and with 8 children they get 128. One LayoutParams object is
                // shared by all of them.
                LinearLayout.LayoutParams LLParams = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent) { Weight = 900 / (gridLayout.ChildCount - 1) };

                for (int i = 1; i < gridLayout.ChildCount; i++)
                {
                    gridLayout.GetChildAt(i).LayoutParameters = LLParams;
                }

            }

            // Child 0 always gets weight 100, against the 900 shared by the rest.
            LinearLayout.LayoutParams LLParams2 = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent) { Weight = 100 };
            gridLayout.GetChildAt(0).LayoutParameters = LLParams2;

            expandable.ExpandGroup(0);

        }
    }
}
