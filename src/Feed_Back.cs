/*
 * Shows the Feedback layout and nothing else. No view is looked up and no handler is attached, so
 * any input on that screen goes nowhere in the code shown.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace QuariRix
{
    [Activity(Label = "Peldenia Kisan", MainLauncher =false)]
    public class Feed_Back : Fragment
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override async void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The inflated view is returned without attaching it to the container.
            var view = inflater.Inflate(Resource.Layout.Feedback, container, false);
            return view;
        }
    }
}
