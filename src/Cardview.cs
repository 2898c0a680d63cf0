/*
 * Holds the name, mobile, address and image views of one list item. Each is looked up once from
 * the item view, so a recycler adapter can fill them on every bind without searching again.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace QuariRix
{
    class Cardview : RecyclerView.ViewHolder
    {
        public TextView txtName { get; private set; }

        public TextView txtAddress { get; private set; }

        public TextView txtMobile { get; private set; }

        public ImageView imgPortfolio { get; private set; }

        public Cardview(View view) : base(view)
        {
            txtName = view.FindViewById<TextView>(Resource.Id.SName);
            txtMobile = view.FindViewById<TextView>(Resource.Id.SMobile);
            txtAddress = view.FindViewById<TextView>(Resource.Id.SAddress);
            imgPortfolio = view.FindViewById<ImageView>(Resource.Id.PImage);
        }
    }
}
