/*
 * Feeds a list of DateSpinner entries to an Android adapter view, showing each entry's DateUpdate
 * as a text label. Count comes from Gridinfo. GetView builds or reuses a two-column GridLayout and
 * puts one inflated platform dropdown row in it for the requested position. GetItem returns null,
 * so callers read data from Gridinfo by position.
 */
using System;
using System.Collections.Generic;

using Android.Widget;
using Android.Content;
using Android.App;
using Android.Views;

namespace com.jalletix.prog
{
    public class SpinnerAdapter : BaseAdapter
    {
        private Activity context;
        public List<DateSpinner> Gridinfo { get; set; }

        public SpinnerAdapter(Activity c, List<DateSpinner> listString)
        {
            context = c;
            // The list is kept, not copied, so Count and GetView read its current contents.
            this.Gridinfo = listString;
        }

        public override int Count { get { return this.Gridinfo.Count; } }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            // The position doubles as the row id.
            return position;
        }

        // re-usable views in list
        // create a new GridView for each item referenced by the Adapter
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            GridLayout gridView;

            if (convertView == null)  // if it's not recycled, initialize some attributes
            {
                var layoutParamsGrid = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
                layoutParamsGrid.SetMargins(0, 0, 0, 2);
                gridView = new GridLayout(this.context);
                gridView.LayoutParameters = layoutParamsGrid;
                gridView.ColumnCount = 2;
            }
            else
            {
                gridView = (GridLayout)convertView;
                // Reused views still hold the previous row's label, which would pile up without
                // this clear.
                gridView.RemoveAllViews();
            }

            //  LeftView
            View viewSimpleStr =
            context.LayoutInflater.Inflate(Android.Resource.Layout.SimpleSpinnerDropDownItem, null);
            // Formats as two-digit day and month and four-digit year, separated by dots.
            var str = this.Gridinfo[position].DateUpdate.ToString("dd.MM.yyyy").Trim();
            viewSimpleStr.FindViewById<TextView>(Android.Resource.Id.Text1).Text = str;
            viewSimpleStr.FindViewById<TextView>(Android.Resource.Id.Text1).SetTextSize(Android.Util.ComplexUnitType.Dip, 11f);
            viewSimpleStr.FindViewById<TextView>(Android.Resource.Id.Text1).SetTextColor(Android.Graphics.Color.Brown);

            // The value is in pixels, not dips.
            viewSimpleStr.SetMinimumHeight(18);

            // The label goes in column 0, row 1 of the grid.
            gridView.AddView(viewSimpleStr, new GridLayout.LayoutParams()
            { ColumnSpec = GridLayout.InvokeSpec(0), RowSpec = GridLayout.InvokeSpec(1) });

            return gridView;
        }
    }
}
