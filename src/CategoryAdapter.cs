/*
 * Binds a JavaList of Categorycraft to a list view with one CategoryRow per item, showing its Name
 * and its Image resource; GetItem gives the name and GetItemId the position.
 */
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace QuariRix
{
    class CategoryAdapter : BaseAdapter
    {
        private readonly Activity context;
        private readonly JavaList<Categorycraft> categorycrafts;

        public CategoryAdapter(Activity context, JavaList<Categorycraft> categorycrafts)
        {
            this.context = context;
            this.categorycrafts = categorycrafts;
        }

        public override int Count => categorycrafts.Count;

        public override Java.Lang.Object GetItem(int position) => categorycrafts[position].Name;

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled row is reused as it is and only its text and image are reset, so every
            // row given back here must be a CategoryRow layout.
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.CategoryRow, parent, false);
            view.FindViewById<TextView>(Resource.Id.txtCategoryRow).Text = categorycrafts[position].Name;
            view.FindViewById<ImageView>(Resource.Id.imgCategoryRow).SetImageResource(categorycrafts[position].Image);
            return view;
        }
    }
}
