/*
 * Shows one product's image, name, technical name, description and HTML table, using the product
 * id read from the ProductDescription shared preferences. OnCreateView inflates the views, opens a
 * spinner dialog and starts a thread that immediately posts its work back to the UI thread. That
 * work downloads the image and calls GetProductDescription off the UI thread, to fill
 * ProductDescription with records joined by the unit separator (U+001F), and then calls
 * BindDetails to split them into the views. It dismisses the dialog after a 100 ms delay.
 * GetProductDescription must run before BindDetails, because the list is their only link.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using QuariRix.WEBAPIMETHOD;
using System.Threading;
using System.Threading.Tasks;
using System.Net;
using Android.Graphics;
using Android.Webkit;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace QuariRix
{
    [Activity(Label = "Peldenia Kisan", MainLauncher = false)]
    public class Product_Description : Android.App.Fragment
    {
        /// <summary>
        /// Read in OnCreateView and used both for the image file name and for the web call.
        /// </summary>
        string ProductId;

        KisanappWebMethod webConnetor;
        ImageView IMG;
        private TextView txtName;
        private TextView txtTechnicalname;
        private TextView txtDescription;
        WebView txtTableDesc;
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
            View view = inflater.Inflate(Resource.Layout.Product_DescriptionLayout, container, false);
            var prefProductDescription = global::Android.App.Application.Context.GetSharedPreferences("ProductDescription", FileCreationMode.Private);
            ProductId = prefProductDescription.GetString("ProductId", String.Empty);
            webConnetor = new KisanappWebMethod();
            IMG = view.FindViewById<ImageView>(Resource.Id.image_view_of_plant);
          
                txtName = view.FindViewById<TextView>(Resource.Id.PdName);
                txtTechnicalname = view.FindViewById<TextView>(Resource.Id.PdTechName);
                txtDescription = view.FindViewById<TextView>(Resource.Id.PdDesc);
                txtTableDesc = view.FindViewById<WebView>(Resource.Id.PdDescTable);
            ProgressDialog progressDialog = ProgressDialog.Show(this.Activity, "", "Getting product description...", true);
            // set the style of the dialog to be a spinner
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            new Thread(new ThreadStart(delegate () {
            // RunOnUiThread queues the block on the UI thread, so the view updates inside it are
            // allowed; the download and web call run off it.
            this.Activity.RunOnUiThread(async () => {
                
                // The image address is the product id with a .jpg suffix.
                var webUrl = "http://app.products.example/KisanImage/" + ProductId + ".jpg";
                Bitmap bitmap = await Task.Run(() => GetImageBitmapFromUrl(webUrl));
                IMG.SetImageBitmap(bitmap);
                 await Task.Run(() => GetProductDescription(ProductId));
                 BindDetails();
                
               await System.Threading.Tasks.Task.Delay(100);
                progressDialog.Dismiss();

            });
            })).Start();
        
            return view;
            }
           
        public void BindDetails()
        {
            try
            {


                // Every record overwrites the same views, so when there are several records the
                // last one is what stays on screen.
                for (int i = 0; i < ProductDescription.Count; i++)
                {
                    
                    var str = ProductDescription[i];
                    // Splitting reverses the join in GetProductDescription: parts 0 to 3 are the
                    // name, technical name, description and table HTML; the separator is a
                    // control character, so underscores in the fields keep them aligned.
                    string[] ProdD = str.Split('\u001f');
                    if (ProdD.Count() > 1)
                    {
                        
                        txtName.Text = ProdD[0];
                        txtTechnicalname.Text = ProdD[1];
                        txtDescription.Text = ProdD[2];
                        // A style block is prepended so the table and its cells span the full
                        // width with 1px black borders.
                        var HTMLDATA = "<style>table, th, td{" +
                        "font-family:arial,sans-serif;" +
                        "border-collapse:collapse;" +
                        "width:100%;" +
                        "border: 1px solid black;" +
                        "}</style >" + ProdD[3];
                        // Setting a plain WebViewClient keeps any link navigation inside this
                        // WebView rather than handing it to another app.
                        txtTableDesc.SetWebViewClient(new WebViewClient());
                        
                        txtTableDesc.LoadData(HTMLDATA, "text/html", null);
                        

                    }
                }
            }
            catch(Exception ex)
            {

            }

        }     
        public void GetProductDescription(string Productid)
        {
            try
            {
                // Clearing first stops records from an earlier call from being bound again.
                ProductDescription.Clear();


                var data = webConnetor.GetProductDescription(Productid);
                JArray jObject = JArray.Parse(data);
               
                for (int i = 0; i < jObject.Count; i++)
                {
                  
                    // Each array element becomes one string, with Productname, TechName,
                    // Description and DescriptionTable joined by the unit separator U+001F, which
                    // no field holds.
                    string Prod = (jObject[i]["Productname"]).ToString() + "\u001f"
                    + (jObject[i]["TechName"]).ToString() + "\u001f"
                    + (jObject[i]["Description"]).ToString() + "\u001f"
                    
                    +( jObject[i]["DescriptionTable"]).ToString();
                    ProductDescription.Add(Prod);
                   
                }


            }
            catch (Exception exc)
            {
                
            }

        }

        List<string> ProductDescription = new List<string>();
        /// <summary>
        /// Downloads the bytes synchronously and returns null when the download fails, nothing
        /// came back or BitmapFactory cannot decode them.
        /// </summary>
        private Bitmap GetImageBitmapFromUrl(string url)
        {
            Bitmap imageBitmap = null;

            try
            {
                using (var webClient = new WebClient())
                {
                    var imageBytes = webClient.DownloadData(url);
                    if (imageBytes != null && imageBytes.Length > 0)
                    {
                        imageBitmap = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return imageBitmap;
        }

     
        }
    }
