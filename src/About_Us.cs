using Android.App;
using Android.OS;
using Android.Views;

namespace QuariRix
{
    /// <summary>
    /// The company's about page, opened from the drawer.
    /// </summary>
    public class About_Us : Fragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.AboutUs, container, false);
        }
    }
}
