/*
 * Feeds a tree of NodeBuildObject entries into Android expandable lists, showing each group's name
 * and path with its direct children beneath it. A node counts as a child of a group when its
 * Parent equals the group's Path; non-file nodes sort before files, and each kind is ordered by
 * Name. When a child node has children of its own, GetChildView returns a nested
 * CustExpListViewObject whose adapter covers just that node, so the tree deepens one level per
 * row. Expanding that nested group rebinds the shared outer ExpandableListView to an adapter over
 * the node and opens its first group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Object = Java.Lang.Object;
using StringBuilder = System.Text.StringBuilder;
using Android.Util;
using static Android.Views.ViewGroup;
using System.Collections;

namespace com.jalletix.prog
{
    public class ExpListAdapterObject : BaseExpandableListAdapter, System.Collections.IEnumerable
    {
        /// <summary>
        /// The constructor stores the caller's list reference, and the ArrayNode property can swap
        /// it; enumeration and GroupCount both read it directly.
        /// </summary>
        private IList<NodeBuildObject> groups;
        private Activity context;
        /// <summary>
        /// The outer list view. Every nested adapter receives this same instance, so group
        /// rendering and nested expansion act on it rather than on their own list.
        /// </summary>
        private ExpandableListView expandable;

        public ExpListAdapterObject(Activity context, IList<NodeBuildObject> groups, ExpandableListView expandable)
        {
            this.context = context;
            this.groups = groups;
            this.expandable = expandable;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {

            // A recycled group row is reused when one is passed in; otherwise a new row is
            // inflated without a parent.
            var view = convertView;
            if (view == null)
                view = context.LayoutInflater.Inflate(Resource.Layout.people_layout2, null);
            TextView Name = view.FindViewById<TextView>(Resource.Id.name);
            TextView Path = view.FindViewById<TextView>(Resource.Id.path);
            ImageView Imvf = view.FindViewById<ImageView>(Resource.Id.iconfirs2);


            Name.SetTypeface(Typeface.Serif, TypefaceStyle.Bold);
            Name.SetMinimumHeight(50);

       

            // Expanded groups get red, larger text and an indent of 10; collapsed groups get an
            // indent of 20.
            if (isExpanded == true)
            {
                Name.SetTextColor(Color.Red);
                Name.SetTextSize(ComplexUnitType.Dip, 14);
                Name.SetPadding(10, 1, 1, 1);
                Path.SetPadding(10, 1, 1, 1);

            }
            else
            {
                Name.SetTextColor(Color.WhiteSmoke);
                Name.SetTextSize(ComplexUnitType.Dip, 12);
                Name.SetPadding(20, 1, 1, 1);
                Path.SetPadding(20, 1, 1, 1);
            }
            Name.SetText(groups[groupPosition].Name, TextView.BufferType.Editable);
            Path.SetText(groups[groupPosition].Path, TextView.BufferType.Editable);
            Path.SetTextSize(ComplexUnitType.Dip, 11);
            Imvf.SetImageResource(Resource.Mipmap.ic_korzina24);
            // This runs on every group render, including rows inside nested lists, so the outer
            // list's first group is re-expanded whenever any group row is drawn.
            expandable.ExpandGroup(0);
          
            return view;
        }
        public override void OnGroupCollapsed(int groupPosition)
        {
            base.OnGroupCollapsed(groupPosition);

        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)

        {
            View view = convertView;
            string Path = "";
            string Value = "";
            long Lenght = 0;
            bool IsFile = false;
        
            // Takes the node at childPosition from the group's unfiltered ArrayNode and gathers
            // that node's own children. These are the entries whose Parent equals its Path,
            // non-files first because false sorts before true, then by Name.
            var children = groups[groupPosition].ArrayNode[childPosition].ArrayNode.FindAll(obj => obj.Parent == groups[groupPosition].ArrayNode[childPosition].Path).OrderBy(obj => obj.IsFile).ThenBy(obj => obj.Name).ToList();

            if (children.Count != 0)
            {
                // The nested list has a single group, the node itself. Its group row therefore
                // shows that node, and its rows come from the node's own ArrayNode.
                IList<NodeBuildObject> childresult = new List<NodeBuildObject>
                {
                    groups[groupPosition].ArrayNode[childPosition]
                };


                CustExpListViewObject SecondLevelexplv = new CustExpListViewObject(context);

       

              

                SecondLevelexplv.SetAdapter(new ExpListAdapterObject(context, childresult, expandable));
                // The handler captures childresult and the outer list, so expanding the nested
                // group replaces the outer adapter instead of opening the nested list in place.
                SecondLevelexplv.GroupExpand += (sender, e)=> SecondLevelexplv.NewGroupExpand(sender, e,childresult,
                    expandable);
                return SecondLevelexplv;
            }
            else
            {
                // Leaf values come from the filtered, sorted child list, the same order that
                // GetChildrenCount counts.
                GetChildViewHelper(groupPosition, childPosition, out Path, out Value, out IsFile, out Lenght);
            }

            // A fresh leaf layout is inflated on every call; convertView is not reused on this
            // path.
            view = context.LayoutInflater.Inflate(Resource.Layout.people_layout, null);
            TextView Namef = view.FindViewById<TextView>(Resource.Id.filename);
            TextView Pathf = view.FindViewById<TextView>(Resource.Id.filepath);
            TextView Lenghtf = view.FindViewById<TextView>(Resource.Id.filelenght);
            ImageView Imvf = view.FindViewById<ImageView>(Resource.Id.iconfirs);


            // Non-file nodes get the bookpad icon, while files show their Lenght value as text.
            if (IsFile == false)
            {
                Imvf.SetImageResource(Resource.Mipmap.ic_bookpad);
                Namef.SetPadding(20, 1, 1, 1);
                Pathf.SetPadding(20, 1, 1, 1);

            }   
            else
            {
                Namef.SetPadding(40, 0, 1, 1);
                Pathf.SetPadding(40, 0, 1, 1);
                Lenghtf.SetPadding(5, 0, 10, 1);
                Lenghtf.SetText(Lenght.ToString(), TextView.BufferType.Editable);
                Lenghtf.SetTextSize(ComplexUnitType.Dip, 11);
            }

            Namef.SetText(Value, TextView.BufferType.Editable);
            Pathf.SetText(Path, TextView.BufferType.Editable);
            Pathf.SetTextSize(ComplexUnitType.Dip, 11);
            Namef.SetMinimumHeight(50);
            Namef.SetTypeface(Typeface.Serif, TypefaceStyle.Normal);
            Namef.SetTextSize(ComplexUnitType.Dip, 12);
            Namef.SetTextColor(Color.Brown);

            Namef.SetPadding(20, 1, 1, 1);
            Pathf.SetPadding(20, 1, 1, 1);
            return view;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            // For example, if a group's Path is "/a" and its nodes have Parent values "/a", "/a"
            // and "/a/b", the count is 2.
            var Count = groups[groupPosition].ArrayNode.FindAll(obj => obj.Parent == groups[groupPosition].Path).OrderBy(obj => obj.IsFile).ThenBy(obj => obj.Name).ToList();
            return Count.Count;
        }

        
        /// <summary>
        /// Rebuilds the filtered list on every call, so childPosition indexes the same sequence
        /// GetChildrenCount measured. An index past the end throws ArgumentOutOfRangeException.
        /// </summary>
        private void GetChildViewHelper(int groupPosition, int childPosition,out string path,  out string Value , out bool isFile, out long lenght)
        {
            var children = groups[groupPosition].ArrayNode.FindAll(obj => obj.Parent == groups[groupPosition].Path).OrderBy(obj => obj.IsFile).ThenBy(obj => obj.Name).ToList();
            path = children[childPosition].Path;
            Value = children[childPosition].Name;
            isFile = children[childPosition].IsFile;
            lenght= children[childPosition].Lenght;

        }

        public IEnumerator GetEnumerator()
        {
            return groups.GetEnumerator();
        }
        /// <summary>
        /// Setting this replaces the group list without notifying the list view.
        /// </summary>
        public IList<NodeBuildObject> ArrayNode { get => groups; set => groups = value; }








        public override int GroupCount => groups.Count();
        
        /// <summary>
        /// Returns the position itself rather than the node, and GetChild does the same.
        /// </summary>
        public override Object GetGroup(int groupPosition)
        {
            return groupPosition;
        }

        public override Object GetChild(int groupPosition, int childPosition)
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
        /// <summary>
        /// Ids are plain positions, so they change whenever the list changes.
        /// </summary>
        public override bool HasStableIds => false;

    }





    public class CustExpListViewObject : ExpandableListView
    {
        private Activity activity;
        public CustExpListViewObject(Context context) : base(context)
        {
            // The cast throws InvalidCastException if the context is not an Activity.
            activity = (Activity)context;
        }
        public Activity Activity { get => activity; set => activity = value; }

        /// <summary>
        /// Ignores sender and e. It rebinds the given list to an adapter whose only group is the
        /// node and then expands that group at index 0.
        /// </summary>
        public void NewGroupExpand(object sender, ExpandableListView.GroupExpandEventArgs e, IList<NodeBuildObject> childresult, ExpandableListView expandable)
        {
            {
                expandable.SetAdapter(new ExpListAdapterObject(Activity, childresult, expandable));
                expandable.ExpandGroup(0);

            }
        }
    }
}
