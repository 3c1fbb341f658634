/*
 * An ArrayAdapter of Item that shows each entry's text with its icon at the start of the row's
 * text view. The base adapter builds the row and fills its text from Item.ToString, which returns
 * Text. GetView then uses the row position to fetch the icon from Items and adds padding between
 * icon and text. Items must hold the same entries, in the same order, as the base adapter's list.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;

namespace DALRITRO.App2.Droid.Helpers
{
    class DialogWithIconsListAdapter : ArrayAdapter<Item>
    {
        /// <summary>
        /// GetView indexes this by row position. Only the constructors that take objects set it, to
        /// the same list they pass to the base.
        /// </summary>
        public IList<Item> Items { get; set; }

        public DialogWithIconsListAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public DialogWithIconsListAdapter(Context context, int textViewResourceId) : base(context, textViewResourceId)
        {
        }

        public DialogWithIconsListAdapter(Context context, int resource, int textViewResourceId) : base(context, resource, textViewResourceId)
        {
        }

        public DialogWithIconsListAdapter(Context context, int textViewResourceId, Item[] objects) : base(context, textViewResourceId, objects)
        {
            Items = objects;
        }

        public DialogWithIconsListAdapter(Context context, int resource, int textViewResourceId, Item[] objects) : base(context, resource, textViewResourceId, objects)
        {
            Items = objects;
        }

        public DialogWithIconsListAdapter(Context context, int textViewResourceId, IList<Item> objects) : base(context, textViewResourceId, objects)
        {
            Items = objects;
        }

        public DialogWithIconsListAdapter(Context context, int resource, int textViewResourceId, IList<Item> objects) : base(context, resource, textViewResourceId, objects)
        {
            Items = objects;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // User super class to create the View
            View v = base.GetView(position, convertView, parent);
            // The row layout must contain a TextView with the Android.Resource.Id.Text1 id, or the
            // cast fails.
            TextView tv = (TextView)v.FindViewById(Android.Resource.Id.Text1);

            // Icon is a drawable resource id placed at the start side, left in left-to-right
            // layouts and right in right-to-left ones. The zeros leave the other sides empty.
            tv.SetCompoundDrawablesRelativeWithIntrinsicBounds(Items[position].Icon, 0, 0, 0);

            // Converts 5 dp to pixels, rounding to nearest.
            int dp5 = (int)(5 * Android.Content.Res.Resources.System.DisplayMetrics.Density + 0.5f);
            // For example, a density of 2.0 gives 10.5, which truncates to 10 pixels.
            tv.CompoundDrawablePadding = dp5;

            return v;
        }

    }

    public class Item
    {
        public string Text { get; set; }
        public int Icon { get; set; }

        public Item(string text, int icon)
        {
            Text = text;
            Icon = icon;
        }

        public override string ToString()
        {
            // ArrayAdapter fills each row's text from ToString, so Text is what the row displays.
            return Text;
        }
    }
}
