/*
 * Feeds a ListView from a JavaList of Spacecraft_New records, one row per record. GetView reuses
 * the recycled row the ListView hands back or inflates the model layout, then wraps the row in a
 * CustomAdapterViewHolder_New and copies the record's name, address, mobile and image into it. The
 * inflater is looked up from the context on the first GetView and kept for every later call.
 */
using System;

using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Runtime;
using Android.App;
using Android.Graphics.Drawables;

namespace QuariRix
{
    class CustomAdapter_New : BaseAdapter
    {
        Context c;
        JavaList<Spacecraft_New> spacecrafts;
        LayoutInflater inflater;
        public CustomAdapter_New(Activity c, JavaList<Spacecraft_New> spacecrafts)
        {
            this.c = c;
            this.spacecrafts = spacecrafts;
        }
        public override Java.Lang.Object GetItem(int position)
        {
            return spacecrafts[position];
        }

        public override long GetItemId(int position)
        {
            // The id is just the position, so it follows the row slot rather than the record.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (inflater == null)
            {
                // get system service, We used one activity for all Cell layout,So we dont have to inflate again and agian 
                inflater = (LayoutInflater)c.GetSystemService(Context.LayoutInflaterService);
            }
            // Only a null convertView costs an inflate; parent supplies layout parameters, and
            // false leaves attaching the row to the ListView.
            if (convertView == null)
            {
                // inflate cell layout
                convertView = inflater.Inflate(Resource.Layout.model, parent, false);
            }
            //bind data and views

            //setting view
            CustomAdapterViewHolder_New holder = new CustomAdapterViewHolder_New(convertView)

            {
                NameTxt = { Text = spacecrafts[position].Name },
                AddressTxt = { Text = spacecrafts[position].Address },

                MobileTxt = { Text = spacecrafts[position].Mobile }
            };
            // Image holds a drawable resource id, not a bitmap.
            holder.Img.SetImageResource(spacecrafts[position].Image);
            return convertView;

        }
        public override int Count
        {
            get
            {
                return spacecrafts.Size();
            }
        }
    }
}
