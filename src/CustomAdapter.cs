/*
 * Adapts a list of Spacecraft entries for a list view, one row of the model layout per entry,
 * showing its Name, Address and Mobile through a Cardview made over the row.
 */
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace QuariRix
{
    class CustomAdapter : BaseAdapter
    {
        private readonly Activity context;
        private readonly JavaList<Spacecraft> spacecrafts;

        public CustomAdapter(Activity context, JavaList<Spacecraft> spacecrafts)
        {
            this.context = context;
            this.spacecrafts = spacecrafts;
        }

        public override int Count => spacecrafts.Count;

        public override Java.Lang.Object GetItem(int position) => spacecrafts[position].Name;

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.model, parent, false);
            // Built anew on every call, recycled row or not; all three texts are set again, so a
            // reused row keeps nothing from before.
            var holder = new Cardview(view);
            holder.txtName.Text = spacecrafts[position].Name;
            holder.txtAddress.Text = spacecrafts[position].Address;
            holder.txtMobile.Text = spacecrafts[position].Mobile;
            return view;
        }
    }
}
