using Android.App;
using Android.OS;
using Android.Views;

namespace QuariRix
{
    /// <summary>
    /// The company's contact page, opened from the drawer and the home tile.
    /// </summary>
    public class Contactus : Fragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.ContactUs, container, false);
        }
    }
}
