using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QuariRix.WEBAPIMETHOD;
using Newtonsoft.Json.Linq;

namespace QuariRix
{
    [Activity(Label = "Peldenia Kisan", MainLauncher =false)]
    public class Fungicides_List : Fragment
    {
        /// <summary>
        /// Filled by GetProductList and read only by BindProductlist, so the fetch must finish
        /// before binding.
        /// </summary>
        private List<string> ProductList = new List<string>();
        /// <summary>
        /// Goes up by one for each product row added and is never reset, including when the table
        /// is cleared.
        /// </summary>
        int iRowCount;
        string CatId;
        TableLayout tblProductsList;
        private ProgressDialog progress;
        private KisanappWebMethod webConnetor;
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
            var view = inflater.Inflate(Resource.Layout.Fungicides_List, container, false);
            webConnetor = new KisanappWebMethod();

            var prefs = Application.Context.GetSharedPreferences("CategoryId", FileCreationMode.Private);
            CatId = prefs.GetString("CATID", String.Empty);
            tblProductsList = view.FindViewById<TableLayout>(Resource.Id.tblProductsList);

            // The spinner covers both the fetch and the picture downloads, because the binding is
            // awaited before the dialog is dismissed.
            ProgressDialog pd = ProgressDialog.Show(this.Activity, "", "Getting product list...", true);
            {
                pd.SetProgressStyle(ProgressDialogStyle.Spinner);
                new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                {
                    Activity.RunOnUiThread((async () =>
                    {
                        // CatId is read once in OnCreateView, so a category saved later is only
                        // picked up when the view is created again.
                        await Task.Run(() => GetProductList(CatId));
                        await BindProductlist();
                        await Task.Delay(100);
                        pd.Dismiss();
                    }));
                })).Start();
            };
            return view;
        }

        public async Task BindProductlist()
        {
            // Clearing first keeps a second bind from adding the rows twice.
            tblProductsList.RemoveAllViews();
            try
            {
                for (int i = 0; i < ProductList.Count; i++)
                {
                    string productEntry = ProductList[i];
                    var productParts = productEntry.Split('\u001f');
                    // Entries with no separator are skipped. Entries from GetProductList always
                    // have three parts.
                    if (productParts.Count() > 1)
                    {
                        TableRow tr1 = new TableRow(this.Activity);
                        tr1.LayoutParameters = new TableRow.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                        tr1.SetPadding(-30, 13, 2, 2);
                        tr1.SetBackgroundColor(Android.Graphics.Color.White);
                        // This replaces the padding set two lines above, leaving only a 4-pixel
                        // bottom gap.
                        tr1.SetPadding(0, 0, 0, 4);
                        ImageView im = new ImageView(this.Activity);
                        string src = "http://app.kisanimages.example/KisanImage/" + productParts[0] + ".jpg";
                        // Each picture is awaited in turn, so rows appear one at a time. A failed
                        // download gives null, which sets no picture.
                        Bitmap image = await Task.Run(() => GetImageBitmapFromUrl(src));
                        im.SetImageBitmap(image);
                        im.SetPadding(0, 40, 0, 0);
                        // Both sizes are in pixels, so the thumbnail is 250 by 250 pixels at any
                        // screen density.
                        im.LayoutParameters = new TableRow.LayoutParams(250, 250);
                        tr1.AddView(im);

                        TextView txt1 = new TextView(this.Activity);
                        txt1.Text = productParts[1] + "\n\n" + productParts[2];
                        txt1.LayoutParameters = new TableRow.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                        txt1.SetPadding(30, 80, 0, 0);
                        txt1.SetTypeface(null, Android.Graphics.TypefaceStyle.Bold);
                        tr1.AddView(txt1);
                        // The product id stored here is what tr_Click reads back.
                        tr1.Tag = productParts[0];
                        tr1.Click += new EventHandler(tr_Click);
                        tblProductsList.AddView(tr1, new TableLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));

                        // This divider row has zero height in the table, and its 1-pixel text view
                        // draws the line in the row's background colour.
                        TableRow trLine = new TableRow(this.Activity);
                        trLine.SetBackgroundColor(Android.Graphics.Color.ParseColor("#E5DEDD"));
                        trLine.LayoutParameters = new TableRow.LayoutParams(ViewGroup.LayoutParams.MatchParent, 0);
                        trLine.SetPadding(5, 5, 4, 4);
                        TextView txtLine = new TextView(this.Activity);
                        txtLine.Text = "";
                        txtLine.LayoutParameters = new TableRow.LayoutParams(ViewGroup.LayoutParams.MatchParent, 1);
                        trLine.AddView(txtLine);
                        tblProductsList.AddView(trLine, new TableLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 0));
                        iRowCount = iRowCount + 1;
                    }
                }
            }
            catch (Exception ex)
            { }
        }

        public void tr_Click(object sender, EventArgs e)
        {
            // The sender is always a row, because this handler is attached only in
            // BindProductlist.
            TableRow trRow = sender as TableRow;
            trRow.Selected = true;
            trRow.SetBackgroundColor(Android.Graphics.Color.Cyan);
            string productId = trRow.Tag.ToString();
            Bundle bundle = new Bundle();
            bundle.PutString("ProductId", productId);
            // The product id goes both into the fragment's arguments and into the
            // "ProductDescription" preferences. "From" is set to "PLIST" to record that this list
            // was the origin.
            var prefs = Application.Context.GetSharedPreferences("ProductDescription", FileCreationMode.Private);
            var prefEditor = prefs.Edit();
            prefEditor.PutString("ProductId", productId);
            prefEditor.PutString("From", "PLIST");
            prefEditor.Apply();
            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            Product_Description fragment = new Product_Description();
            // Adding the new fragment and removing this one in a single transaction swaps the
            // content of frameLayout.
            transaction.Add(Resource.Id.frameLayout, fragment);
            transaction.Remove(this);
            transaction.Commit();
            fragment.Arguments = bundle;
        }
        public void GetProductList(string ID)
        {
            try
            {
                string result;
                // Cleared first so each call reflects only the latest response.
                ProductList.Clear();
                result = webConnetor.GetProductDetails(ID);
                JArray array = JArray.Parse(result);
                for (int i = 0; i <= array.Count - 1; i++)
                {
                    string productEntry = ((array[i]["ProductId"])).ToString() + "\u001f" + ((array[i]["Productname"])).ToString() + "\u001f" + ((array[i]["TechName"])).ToString();
                    ProductList.Add(productEntry);
                }
            }
            catch (Exception ex)
            { }
        }

        private Android.Graphics.Bitmap GetImageBitmapFromUrl(string url)
        {
            Android.Graphics.Bitmap imageBitmap = null;
            try
            {
                using (var webClient = new WebClient())
                {
                    // This is a synchronous download, so it is only called from inside Task.Run.
                    var imageBytes = webClient.DownloadData(url);
                    if (imageBytes != null && imageBytes.Length > 0)
                    {
                        imageBitmap = Android.Graphics.BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
                    }
                }
            }
            catch (Exception ex)
            { }
            // Returns null when the download throws, when no bytes come back, or when
            // BitmapFactory cannot decode the bytes.
            return imageBitmap;
        }

    }
}
