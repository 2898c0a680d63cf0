/*
 * Shows a crop disease's name, its picture and the products recommended against it, and opens a
 * product's detail when its row is tapped. OnCreateView reads the disease id and name from the
 * DiseaseInfo shared preferences and fills the header views. It then downloads the picture and the
 * product list off the UI thread. GetDiseaseDetail fills the shared ProductList field with one
 * delimited string per product. BindDiseaseDetails runs only after that download finishes and
 * turns each entry into table rows. tr1_Click hands the tapped row's product id to
 * Product_Description through preferences and a bundle.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Net;
using System;
using System.Linq;
using System.Threading.Tasks;
using QuariRix.WEBAPIMETHOD;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Android.Graphics;
using Android.Text;

namespace QuariRix
{

    [Activity(Label = "Peldenia Kisan", MainLauncher = false)]
    public class CropDiseaseNew : Android.App.Fragment
    {
        /// <summary>
        /// Incremented once for each product whose rows BindDiseaseDetails adds to the table.
        /// </summary>
        int iRowCount;
        /// <summary>
        /// Each entry is product name, dosage and product id joined by the U+001F unit separator;
        /// GetDiseaseDetail writes it on a worker thread and BindDiseaseDetails reads it afterwards
        /// on the UI thread.
        /// </summary>
        List<string> ProductList = new List<string>();
        /// <summary>
        /// Both come from the DiseaseInfo preferences and are empty strings when the keys are
        /// absent.
        /// </summary>
        string CropDiseaseId, Diseasename;
        TableLayout tblProductsList;
        ImageView image;
        TextView txtName, txtDes;
        KisanappWebMethod webConnetor;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override async void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
          Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.CropDiseaseDescription, container, false);
            // Must be created here, before the background GetDiseaseDetail call that uses it.
            webConnetor = new KisanappWebMethod();

            ISharedPreferences diseaseinfo = Android.App.Application.Context.GetSharedPreferences("DiseaseInfo", FileCreationMode.Private);
            CropDiseaseId = diseaseinfo.GetString("CropDiseaseId", String.Empty);
            Diseasename = diseaseinfo.GetString("DiseaseName", String.Empty);

            tblProductsList = view.FindViewById<TableLayout>(Resource.Id.grdCropDiseaseNew);
            image = view.FindViewById<ImageView>(Resource.Id.cropDiseaseImage);
            txtName = view.FindViewById<TextView>(Resource.Id.txtDiseaseName);
            txtDes = view.FindViewById<TextView>(Resource.Id.txtDiseaseDes);
            txtName.Text = Diseasename;
            txtDes.Text = "Recomended Products";


            // Already on the UI thread, this runs at once up to its first await; the downloads
            // run off it.
            Activity.RunOnUiThread(async () =>
            {
                try
                {
                    // The picture is named after the disease id, so an id of 12 gives the path
                    // KisanImage/12.jpg.
                    string imgurl = "http://images.example/KisanImage/" + CropDiseaseId + ".jpg";
                    // GetImageBitmapFromUrl returns null instead of throwing when the download or
                    // decoding fails.
                    Bitmap bit = await Task.Run(() => GetImageBitmapFromUrl(imgurl));
                    image.SetImageBitmap(bit);

                    // Awaiting keeps BindDiseaseDetails from running before ProductList is filled,
                    // and the continuation returns to the UI thread, where creating views is
                    // allowed.
                    await Task.Run(() => GetDiseaseDetail(CropDiseaseId));
                    BindDiseaseDetails();


                }
                catch (Exception ex)
                { }
            });

            return view;

        }
        /// <summary>
        /// Builds four rows per entry: a bold clickable name row tagged with the product id, a
        /// 5-pixel spacer, a dosage row and a 1-pixel divider. Entries that split into only one
        /// part are skipped.
        /// </summary>
        public void BindDiseaseDetails()
        {
            try
            {
                for (int i = 0; i < ProductList.Count; i++)
                {
                    string productEntry = ProductList[i];
                    // An entry built as name, U+001F, dosage, U+001F, id splits back into those
                    // three parts, in the order GetDiseaseDetail joined them.
                    string[] productParts = productEntry.Split('\u001f');
                    if (productParts.Count() > 1)
                    {

                        var trhead = new TableRow(this.Activity);
                        trhead.SetBackgroundColor(Color.White);
                        trhead.LayoutParameters = new TableRow.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                        trhead.SetPadding(5, 5, 4, 4);

                        // The link markup only styles the text; navigation comes from the row's
                        // Click handler, not from the empty href.
                        var productNamehead = new TextView(this.Activity) { TextFormatted = Html.FromHtml(productParts[0] + " <a href=\"\" style=\"color: blue\">More Detail</a>") };
                        productNamehead.SetTypeface(null, Android.Graphics.TypefaceStyle.Bold);
                        productNamehead.SetTextColor(Color.ParseColor("#000000"));
                        productNamehead.TextSize = 30;
                        productNamehead.LayoutParameters = new TableRow.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

                        trhead.AddView(productNamehead);
                        tblProductsList.AddView(trhead, new TableLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
                        // tr1_Click reads this product id back from the tag.
                        trhead.Tag = productParts[2];
                        trhead.Click += tr1_Click;

                        var trSpacer = new TableRow(this.Activity);
                        trSpacer.SetBackgroundColor(Color.White);
                        trSpacer.LayoutParameters = new TableRow.LayoutParams(ViewGroup.LayoutParams.MatchParent, 5);
                        trSpacer.SetPadding(5, 5, 4, 4);

                        var txtSpacer = new TextView(this.Activity) { Text = "" };
                        txtSpacer.LayoutParameters = new TableRow.LayoutParams(ViewGroup.LayoutParams.MatchParent, 5);

                        trSpacer.AddView(txtSpacer);
                        tblProductsList.AddView(trSpacer, new TableLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 5));

                        var trDosage = new TableRow(this.Activity);
                        trDosage.SetBackgroundColor(Color.White);
                        trDosage.LayoutParameters = new TableRow.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                        trDosage.SetPadding( 5, 5, 4, 4);

                        var txtDosage = new TextView(this.Activity) { Text = "Dosage : "+ productParts[1]};
                        txtDosage.SetTypeface(null, Android.Graphics.TypefaceStyle.Bold);
                        
                        txtDosage.TextSize = 14;
                        txtDosage.LayoutParameters = new TableRow.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

                        trDosage.AddView(txtDosage);
                        tblProductsList.AddView(trDosage, new TableLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));

                     
                        

                        var trLine = new TableRow(this.Activity);
                        trLine.SetBackgroundColor(Color.ParseColor("#617c9e"));
                        trLine.LayoutParameters = new TableRow.LayoutParams(ViewGroup.LayoutParams.MatchParent, 1);
                        trLine.SetPadding( 5, 5, 4, 4);

                        var txtLine = new TextView(this.Activity) { Text = "" };
                        txtLine.LayoutParameters = new TableRow.LayoutParams(ViewGroup.LayoutParams.MatchParent, 1);

                        trLine.AddView(txtLine);
                        tblProductsList.AddView(trLine, new TableLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 1));

                        iRowCount = iRowCount + 1;
                    }
                }
            }
            catch (Exception e) { }

        }


        /// <summary>
        /// Highlights the tapped name row and stores its product id, with the origin marker CDIS,
        /// in the ProductDescription preferences. It also passes the id as a ProductId bundle
        /// argument, then puts Product_Description in place of this fragment inside frameLayout.
        /// </summary>
        public void tr1_Click(object sender, EventArgs e)
        {
            TableRow tablerow = sender as TableRow;

            tablerow.Selected=true;
             tablerow.SetBackgroundColor(Android.Graphics.Color.Cyan);
          
            string productId = tablerow.Tag.ToString();
            Bundle bundle = new Bundle();
            bundle.PutString("ProductId", productId);

            ISharedPreferences productInfo = Android.App.Application.Context.GetSharedPreferences("ProductDescription", FileCreationMode.Private);
            ISharedPreferencesEditor productEditor = productInfo.Edit();
            productEditor.PutString("ProductId", productId);
            productEditor.PutString("From", "CDIS");
            // Apply updates the in-memory preferences at once and writes them to disk in the
            // background, so the next fragment can read the values immediately.
            productEditor.Apply();

            FragmentTransaction trans = FragmentManager.BeginTransaction();
            Product_Description myFragment = new Product_Description();

            trans.Add(Resource.Id.frameLayout, myFragment);
            // Adding the new fragment and removing this one in the same transaction swaps the
            // screens, and the transaction is not put on the back stack.
            trans.Remove(this);
            trans.Commit();
            myFragment.Arguments = bundle;
        }
        /// <summary>
        /// Runs on a worker thread. It fetches the products for a disease id as a JSON array and
        /// rebuilds ProductList from each item's Productname, Dosage and Productid fields. Clearing
        /// first stops repeat calls from duplicating entries. A parse or field error leaves only
        /// the entries added before it.
        /// </summary>
        public void GetDiseaseDetail(string Id)
        {

            try
            {

                ProductList.Clear();
                string products = webConnetor.GetProductCropDisease(Id);
                JArray jsonProductResponse = JArray.Parse(products);
                for (int i = 0; i < jsonProductResponse.Count; i++)
                {
                    string productEntry = jsonProductResponse[i]["Productname"].ToString() + "\u001f" + jsonProductResponse[i]["Dosage"].ToString() + "\u001f" + jsonProductResponse[i]["Productid"].ToString();
                    ProductList.Add(productEntry);
                }
            }
            catch (Exception e) { }

        }

        /// <summary>
        /// Downloads the URL synchronously and decodes the bytes. It returns null when the download
        /// throws, the body is empty or decoding fails.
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
            { }

            return imageBitmap;
        }




    }
}
