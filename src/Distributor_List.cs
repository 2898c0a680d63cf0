using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Net;
using Java.Net;
using Java.Util;
using Android.Text;
using QuariRix.WEBAPIMETHOD;
using Newtonsoft.Json.Linq;

namespace QuariRix
{
    [Activity(Label = "Peldenia Kisan", MainLauncher = false)]
    public class Distributor_List : Fragment
    {
        private List<String> DistributorList = new List<String>();
        private ListView lv;
        private CustomAdapter adapter;
        /// <summary>
        /// Set by GetSpacecrafts to the same list object that is given to the adapter, so
        /// lv_ItemClick can index it by row position.
        /// </summary>
        private JavaList<Spacecraft> spacecrafts;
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
            var view = inflater.Inflate(Resource.Layout.Distributor_List, container, false);
            webConnetor = new KisanappWebMethod();
            lv = view.FindViewById<ListView>(Resource.Id.listView1);
            // The spinner stays up until the list is bound. The thread below only posts work back
            // to the UI thread; the network call itself runs inside Task.Run.
            ProgressDialog pd = ProgressDialog.Show(this.Activity, "", "Getting product list...", true);
            {
                pd.SetProgressStyle(ProgressDialogStyle.Spinner);
                new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                {
                    Activity.RunOnUiThread((async () =>
                    {
                        // The fetch is awaited first, so the adapter below is built from a fully
                        // filled DistributorList.
                        await Task.Run(() => GetDistributorList());
                        adapter = new CustomAdapter(this.Activity, GetSpacecrafts());
                        lv.Adapter = adapter;
                        // A short pause after binding, before the dialog closes.
                        await Task.Delay(100);
                        pd.Dismiss();
                    }));
                })).Start();
            };
            lv.ItemClick += lv_ItemClick;
            return view;
        }

        private void lv_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The lookup only works if GetSpacecrafts has already run, because that is what sets
            // spacecrafts.
            Toast.MakeText(this.Activity, spacecrafts[(e.Position)].Name, ToastLength.Short).Show();
        }

        private JavaList<Spacecraft> GetSpacecrafts()
        {
            spacecrafts = new JavaList<Spacecraft>();

            for (int i = 0; i < DistributorList.Count; i++)
            {
                String distributorEntry = DistributorList[i];
                var distributorParts = distributorEntry.Split('\u001f');
                Spacecraft spacecraft = new Spacecraft(distributorParts[0], distributorParts[1], distributorParts[2]);
                spacecrafts.Add(spacecraft);
            }

            return spacecrafts;
        }


        public void GetDistributorList()
        {
            // If either key is missing, an empty string is passed on to GetDistributor.
            var prefs = Application.Context.GetSharedPreferences("UserInfo", FileCreationMode.Private);

            string state = prefs.GetString("State", String.Empty);
            string District = prefs.GetString("District", String.Empty);
            try
            {
                string result;
                // Clearing first means a repeated call replaces the entries instead of adding to
                // them.
                DistributorList.Clear();
                result = webConnetor.GetDistributor(state, District);
                JArray array = JArray.Parse(result);
                for (int i = 0; i <= array.Count - 1; i++)
                {
                    // If a record lacks one of the three keys, ToString throws. The catch below
                    // then ends the loop and keeps only the entries added so far.
                    string distributorEntry = ((array[i]["Name"])).ToString() + "\u001f" + ((array[i]["Address"])).ToString() + "\u001f" + ((array[i]["Mobile"])).ToString();
                    DistributorList.Add(distributorEntry);
                }
            }
            catch (Exception ex)
            { }
        }



    }

}
