// Stand-in of the Android platform (Android, Android.Util, .Webkit, .Media, .Locations,
// .Telephony, .Provider, Java.Util, Java.Lang.ICharSequence) for running the app here.
using System;
using Android.Content;
using Android.Graphics;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string AccessMockLocation = "android.permission.ACCESS_MOCK_LOCATION";
            public const string AccessNetworkState = "android.permission.ACCESS_NETWORK_STATE";
            public const string AccessWifiState = "android.permission.ACCESS_WIFI_STATE";
            public const string Camera = "android.permission.CAMERA";
            public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
            public const string RequestIgnoreBatteryOptimizations = "android.permission.REQUEST_IGNORE_BATTERY_OPTIMIZATIONS";
        }
    }
}

namespace Java.Lang
{
    public interface ICharSequence
    {
    }
}

namespace Android.Util
{
    // Log lines go to standard error, apart from the screen the device prints.
    public static class Log
    {
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);

        static int Write(string level, string tag, string msg)
        {
            Console.Error.WriteLine(level + "/" + tag + ": " + msg);
            return 0;
        }
    }
}

namespace Android.Webkit
{
    // Nothing is rendered: the view keeps what it was asked to load, for the device to show.
    public class WebView : Android.Views.View
    {
        public WebView(Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        public string Data { get; private set; }
        public WebViewClient WebViewClient { get; private set; }
        public WebChromeClient WebChromeClient { get; private set; }

        public void LoadUrl(string url)
        {
            Url = url;
            Data = null;
        }

        public void LoadData(string data, string mimeType, string encoding)
        {
            Url = "data:" + mimeType;
            Data = data;
        }

        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;
        public void SetWebChromeClient(WebChromeClient client) => WebChromeClient = client;
    }

    public class WebSettings
    {
        public bool JavaScriptEnabled { get; set; }
    }

    public class WebViewClient
    {
    }

    public class WebChromeClient
    {
    }
}

namespace Android.Media
{
    // No video decoder here: no frame is ever extracted.
    public class MediaMetadataRetriever
    {
        string source;

        public void SetDataSource(string path) => source = path;

        public Bitmap GetFrameAtTime(long timeUs) => null;

        public void Release() => source = null;
    }
}

// The app only imports the namespaces below.
namespace Android.Locations
{
    public class Location
    {
    }
}

namespace Android.Telephony
{
    public class TelephonyManager
    {
    }
}

namespace Android.Provider
{
    public static class Settings
    {
    }
}

namespace Java.Util
{
    public class Locale
    {
    }
}
