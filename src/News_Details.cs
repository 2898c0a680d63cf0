/*
 * Displays one news item: the activity takes a Base64 image string and an HTML body from the
 * Intent that started it, decodes the image into a bitmap for the ImageView, and renders the HTML
 * in a WebView.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using System.Net.Http;
using Android.Graphics;
using Android.Content.Res;
using Font = Android.Graphics.Typeface;
using Android.Webkit;

namespace QuariRix
{
    [Activity(Label = "IxdeTra", MainLauncher = false)]
    public class News_Details : Activity
    {
        WebView txtTableDesc;
        ImageView IMG;
        string Images, News;
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.News_Details);
            txtTableDesc = FindViewById<WebView>(Resource.Id.txtTableDesc);
            IMG = FindViewById<ImageView>(Resource.Id.News_Img);

            Images = Intent.GetStringExtra("Image");
            News = Intent.GetStringExtra("News");
            // Any decoding error is swallowed, so a missing or malformed image leaves the
            // ImageView empty while the HTML still loads.
            try { IMG.SetImageBitmap(BaseStringToBitmap(Images)); } catch (Exception) { }

           
            txtTableDesc.LoadData(News, "text/html", null);
        }
        public Bitmap BaseStringToBitmap(string imagedata)
        {
            // Throws on null or non-Base64 input; OnCreate catches this.
            var imageArr = Convert.FromBase64String(imagedata);
            return BitmapFactory.DecodeByteArray(imageArr, 0, imageArr.Length);
        }
    }
}
