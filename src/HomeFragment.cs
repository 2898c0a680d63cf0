/*
 * Builds the home screen. One UI-thread task looks up the city from an IP lookup service, then
 * fetches that city's weather and icon. Temperature and humidity are fixed text, and the date
 * comes from the device clock. A second posted task shows the first news item under a progress
 * dialog. The image buttons either swap in another fragment in frameLayout or open a dialer or web
 * intent. GetrWeatherInfo also runs on a pool thread and fills openWeatherMap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Java.Net;
using System.Net;
using System.IO;
using Java.Util;
using Android.Graphics.Drawables;
using Android.Locations;
using Android.Text;
using Android.Text.Style;
using Android.Support.V7.Widget;
using DorveVex;
using QuariRix.WEBAPIMETHOD;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Android.Telephony;

namespace QuariRix
{
    public class HomeFragment : Fragment
    {
        ImageView imgNews1;
        private static double lat;
        private static double lng;

        ImageButton imgProduct, imgCropDisease, imgVideo, imgDistributor, imgContactUs, imgFacebook, imgLinkedIn, imgConatct;
        private TextView txtDate1, txtDate2, txtDate3, MarqueeText, txtNewsHeader1, txtNewsHeader2, txtNewsHeader3, txtNewsDetail1, txtNewsDetail2, txtNewsDetail3;
        LinearLayout lnrLyt1, lnrLyt2, lnrLyt3;
        ImageView imgWeather;
        TextView nameTxt, txtNameWeather, txtNameWeather1, humidityValue, nameHumidity, nameHumidity1;
        private KisanappWebMethod webConnetor;
        /// <summary>
        /// Starts as an empty object; GetrWeatherInfo replaces it from a pool thread when its
        /// request succeeds.
        /// </summary>
        private OpenWeatherMap openWeatherMap = new OpenWeatherMap();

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
            var view = inflater.Inflate(Resource.Layout.Home, container, false);
            imgNews1 = view.FindViewById<ImageView>(Resource.Id.imgNews1);

            imgProduct = view.FindViewById<ImageButton>(Resource.Id.imgProducts);
            imgCropDisease = view.FindViewById<ImageButton>(Resource.Id.imgCropDisease);
            imgVideo = view.FindViewById<ImageButton>(Resource.Id.imgVideos);
            imgDistributor = view.FindViewById<ImageButton>(Resource.Id.imgDistributor);
            imgContactUs = view.FindViewById<ImageButton>(Resource.Id.imgContactInfo);
            imgFacebook = view.FindViewById<ImageButton>(Resource.Id.imgfacebook);
            imgLinkedIn = view.FindViewById<ImageButton>(Resource.Id.imglinkedin);
            imgConatct = view.FindViewById<ImageButton>(Resource.Id.imgContact);
            imgWeather = view.FindViewById<ImageView>(Resource.Id.imgWeatherIcon);
            nameTxt = view.FindViewById<TextView>(Resource.Id.NameTxt);
            txtNameWeather = view.FindViewById<TextView>(Resource.Id.txtNameWeather);
            txtNameWeather1 = view.FindViewById<TextView>(Resource.Id.txtNameWeather1);
            humidityValue = view.FindViewById<TextView>(Resource.Id.humidityValue);
            nameHumidity = view.FindViewById<TextView>(Resource.Id.nameHumidity);
            nameHumidity1 = view.FindViewById<TextView>(Resource.Id.nameHumidity1);

            // Already on the UI thread, this runs at once up to its first await; the requests run
            // off it.
            Activity.RunOnUiThread(async () =>
            {
                // Stays empty if the lookup fails, and the weather request below then uses an
                // empty city.
                string strCity = "";

                // getting city name 
                try
                {
                    WebClient wc1 = new WebClient();
                    var response1 = await Task.Run(() => wc1.DownloadString("https://geoip-db.com/json/geoip.php"));
                    // The city is taken as the fourth ':'-separated piece, cut at the next ','
                    // with its quotes removed. For example,
                    // {"k1":"v1","k2":"v2","k3":"Town","k4":1} gives text[3] = "Town","k4", then
                    // text1[0] = "Town" with quotes, and the result is Town. A ':' inside an
                    // earlier value would shift which piece is taken.
                    string[] text = response1.Split(':');
                    string[] text1 = text[3].Split(',');
                    strCity = text1[0].Substring(1, text1[0].Length - 2);
                    txtNameWeather1.Text = strCity;
                }catch(Exception)
                {
                    txtNameWeather1.Text = "";
                }

                // Getting climate type and climate icon from Weather API
                // An unknown or empty city, or a failed request, leaves the weather empty.
                try
                {
                    var strWeatherresponse = await Task.Run(() => get_web_content("http://api.openweathermap.org/data/2.5/weather?q=" + strCity + "&appid=YOUR_OPENWEATHERMAP_APP_ID"));
                    var responseObj = JObject.Parse(strWeatherresponse);
                    // Each entry overwrites the icon and the label, so the last entry in "weather"
                    // is the one shown.
                    foreach (var weather in responseObj["weather"])
                    {
                        var src = "http://openweathermap.org/img/w/" + (string)weather["icon"] + ".png";
                        // This overload has no catch of its own, so a failed icon download ends
                        // the loop in the catch below.
                        Bitmap image = await Task.Run(() => GetImageBitmapFromUrl(src));
                        imgWeather.SetImageBitmap(image);
                        txtNameWeather.Text = (string)weather["main"];
                    }
                }
                catch (Exception)
                {
                }
            });

            // hardcoded humidity and temperature data
            nameTxt.Text = "34.0℃";
            humidityValue.Text = "21%";
            nameHumidity.Text = "Humidity";
            var dt = DateTime.Now;
            // Shows the day and the abbreviated month, such as "07 Mar" in an English culture. The
            // month name follows the current culture.
            nameHumidity1.Text =dt.ToString("dd")+ " "+ dt.ToString("MMM");

            txtDate1 = view.FindViewById<TextView>(Resource.Id.txtDate1);
            webConnetor = new KisanappWebMethod();
            // The thread only posts back to the UI thread. GetNewsDetails runs there and pushes
            // its network calls into Task.Run.
            ProgressDialog pd = ProgressDialog.Show(this.Activity, "", "Please wait...", true);
            {
                pd.SetProgressStyle(ProgressDialogStyle.Spinner);
                new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                {
                    Activity.RunOnUiThread((async () =>
                    {
                        await GetNewsDetails();
                        await Task.Delay(100);
                        pd.Dismiss();
                    }));
                })).Start();
            };

            imgProduct.Click += imgProduct_Click;
            imgCropDisease.Click += imgCropDisease_Click;
            imgVideo.Click += imgVideo_Click;
            imgDistributor.Click += imgDistributor_Click;
            imgContactUs.Click += imgContactUs_Click;
            imgFacebook.Click += imgFacebook_Click;
            imgLinkedIn.Click += imgLinkedIn_Click;
            imgConatct.Click += imgConatct_Click;
            // Not awaited; it runs on a pool thread and any failure is absorbed inside
            // GetrWeatherInfo.
            Task.Run(() => GetrWeatherInfo());
            return view;
        }

        public void GetrWeatherInfo()
        {
            try
            {
                string result = null;
                string url = "";
                Helper h = new Helper();
                // PropertyClass.APIRequest builds the request URL from the two fixed arguments.
                url = PropertyClass.APIRequest("28", "77");
                result = h.GetHTTPData(url);
                // A failed fetch gives null, and deserializing null throws. The catch then leaves
                // openWeatherMap at its earlier value.
                openWeatherMap = global::Newtonsoft.Json.JsonConvert.DeserializeObject<OpenWeatherMap>(result);
            }
            catch (Exception ex)
            { }
        }
        /// <summary>
        /// Performs a blocking GET and returns the whole body. An error status or a network failure
        /// surfaces as an exception, which the weather block's catch absorbs.
        /// </summary>
        public string get_web_content(string url)
        {
            Uri u = new Uri(url);
            var request = (HttpWebRequest)WebRequest.Create(u);
            request.Method = "GET";
            using var response = (HttpWebResponse)request.GetResponse();
            using var reader = new StreamReader(response.GetResponseStream());
            var responseString = reader.ReadToEnd();
            response.Close();
            return responseString;
        }

        /// <summary>
        /// Each navigation handler adds its target fragment to frameLayout and removes this one in
        /// the same transaction.
        /// </summary>
        public void imgProduct_Click(object sender, EventArgs e)
        {
            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            Category_list fragment = new Category_list();
            transaction.Add(Resource.Id.frameLayout, fragment);
            transaction.Remove(this);
            transaction.Commit();
        }

        public void imgConatct_Click(object sender, EventArgs e)
        {
            var uri = Android.Net.Uri.Parse("tel:5550100123");
            // ActionDial opens the dialer with the number filled in, but does not place the call.
            Intent i = new Intent(Intent.ActionDial, uri);
            StartActivity(i);
        }

        public void imgCropDisease_Click(object sender, EventArgs e)
        {
            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            Disease_Master fragment = new Disease_Master();
            transaction.Add(Resource.Id.frameLayout, fragment);
            transaction.Remove(this);
            transaction.Commit();
        }
        public void imgVideo_Click(object sender, EventArgs e)
        {
            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            VideosEvt fragment = new VideosEvt();
            transaction.Add(Resource.Id.frameLayout, fragment);
            transaction.Remove(this);
            transaction.Commit();
        }
        public void imgDistributor_Click(object sender, EventArgs e)
        {
            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            Distributor_List fragment = new Distributor_List();
            transaction.Add(Resource.Id.frameLayout, fragment);
            transaction.Remove(this);
            transaction.Commit();
        }
        public void imgContactUs_Click(object sender, EventArgs e)
        {
            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            Contactus fragment = new Contactus();
            transaction.Add(Resource.Id.frameLayout, fragment);
            transaction.Remove(this);
            transaction.Commit();
        }

        public void imgFacebook_Click(object sender, EventArgs e)
        {
            // Opens the page in whatever app handles ACTION_VIEW for this URI.
            var uri = Android.Net.Uri.Parse("https://www.facebook.com/examplefarmsupply");
            Intent intent = new Intent(Intent.ActionView, uri);
            StartActivity(intent);
        }
        public void imgLinkedIn_Click(object sender, EventArgs e)
        {
            var uri = Android.Net.Uri.Parse("https://www.linkedin.com/company/example-farm-supply/");
            Intent intent = new Intent(Intent.ActionView, uri);
            StartActivity(intent);
        }

        public Bitmap BaseStringToBitmap(string imagedata)
        {
            // Expects plain base64 with no "data:" prefix; invalid input throws FormatException.
            byte[] bytearray = Convert.FromBase64String(imagedata);
            return BitmapFactory.DecodeByteArray(bytearray, 0, bytearray.Length);
        }

        /// <summary>
        /// Uses only the first news record. An empty array sets nothing, and any other records are
        /// ignored.
        /// </summary>
        public async Task GetNewsDetails()
        {
            try
            {
                string result;
                result = await Task.Run(() => webConnetor.GetNews_Event());
                JArray array = JArray.Parse(result);
                for (int i = 0; i <= array.Count - 1; i++)
                {
                    if (i==0)
                    {
                        // An empty "Image" falls back to a fixed demo picture downloaded from the
                        // image server.
                        if(Convert.ToString((array[i]["Image"]))=="")
                        {
                            var src = "http://app.kisanimages.example/KisanImage/Demo.jpg";
                            Bitmap image = await Task.Run(() => GetImageBitmapFromUrl(src));
                            imgNews1.SetImageBitmap(image);

                        }
                        else
                        {
                            string text1 = Convert.ToString((array[i]["Image"]));
                            // Drops everything up to the first comma, so
                            // "data:image/png;base64,AAAA" becomes "AAAA". With no comma, IndexOf
                            // returns -1 and the whole string is kept.
                            string text = text1.Substring(text1.IndexOf(',') + 1);
                            imgNews1.SetImageBitmap(BaseStringToBitmap(text));
                        }
                        txtDate1.Text = ((array[i]["Heading"])).ToString();
                    }
                }
            }
            catch (Exception ex)
            { }
        }
        
        /// <summary>
        /// Unlike the copy in Fungicides_List, exceptions here reach the caller. Both callers wrap
        /// the call in try blocks. It returns null when no bytes arrive or decoding fails.
        /// </summary>
        private Android.Graphics.Bitmap GetImageBitmapFromUrl(string url)
        {
            Android.Graphics.Bitmap imageBitmap = null;
            using (var webClient = new WebClient())
            {
                var imageBytes = webClient.DownloadData(url);
                if (imageBytes != null && imageBytes.Length > 0)
                {
                    imageBitmap = Android.Graphics.BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
                }
            }
            return imageBitmap;
        }
    }
}
