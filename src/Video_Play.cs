/*
 * Inflates the VideoPlay layout, sets the heading text and loads the URL in a WebView with
 * JavaScript turned on.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace QuariRix
{
    /// <summary>
    /// Plays the video VideosEvt passes in Arguments "URL", under its "Heading".
    /// </summary>
    public class Video_Play : Fragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.VideoPlay, container, false);
            view.FindViewById<TextView>(Resource.Id.txtVideoHeading).Text = Arguments.GetString("Heading");
            WebView web = view.FindViewById<WebView>(Resource.Id.webVideo);
            web.Settings.JavaScriptEnabled = true;
            // A plain WebViewClient makes link navigation load inside this WebView rather than
            // going to another app.
            web.SetWebViewClient(new WebViewClient());
            web.LoadUrl(Arguments.GetString("URL"));
            return view;
        }
    }
}
