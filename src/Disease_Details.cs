/*
 * Lists the disease entries the service returns for the crop and disease saved in the
 * "DiseaseDetail" preferences, under a "crop - disease" heading. Picking a row saves its
 * CropDiseaseId and name to "DiseaseInfo" and replaces frameLayout with CropDiseaseNew on the back
 * stack. DiseaseIds and DiseaseNames are parallel lists filled together, so one row position
 * indexes both.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json.Linq;
using QuariRix.WEBAPIMETHOD;

namespace QuariRix
{
    public class Disease_Details : Fragment
    {
        ListView lvDiseaseDetails;
        List<string> DiseaseIds = new List<string>();
        List<string> DiseaseNames = new List<string>();
        KisanappWebMethod webConnetor;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.DiseaseDetails, container, false);
            webConnetor = new KisanappWebMethod();
            ISharedPreferences details = Application.Context.GetSharedPreferences("DiseaseDetail", FileCreationMode.Private);
            // A missing key gives an empty string, which is still sent to the service as an empty
            // query value.
            string CropId = details.GetString("CROPID", string.Empty);
            string CropName = details.GetString("CROPNAME", string.Empty);
            string Disease = details.GetString("DISEASE", string.Empty);
            view.FindViewById<TextView>(Resource.Id.txtDiseaseGroup).Text = CropName + " - " + Disease;
            lvDiseaseDetails = view.FindViewById<ListView>(Resource.Id.lvDiseaseDetails);
            // Already on the UI thread, this runs at once up to its await; the service call runs off it.
            Activity.RunOnUiThread(async () =>
            {
                try
                {
                    // The answer must be a JSON array of objects with CropDiseaseId and
                    // DiseaseName. An exception anywhere ends the loop and is swallowed, and the
                    // entries added before it stay. If it comes from DiseaseName, DiseaseIds
                    // already holds that entry's id and so has one item more.
                    JArray array = JArray.Parse(await Task.Run(() => webConnetor.GetCropDiseaseDetails(CropId, Disease)));
                    for (int i = 0; i < array.Count; i++)
                    {
                        DiseaseIds.Add(array[i]["CropDiseaseId"].ToString());
                        DiseaseNames.Add(array[i]["DiseaseName"].ToString());
                    }
                }
                catch (Exception ex)
                { }
                // The adapter is set even after a failure, so the list shows whatever names were
                // read.
                lvDiseaseDetails.Adapter = new ArrayAdapter<string>(Activity, Resource.Layout.SpinnerList, DiseaseNames);
            });
            lvDiseaseDetails.ItemClick += lvDiseaseDetails_ItemClick;
            return view;
        }

        private void lvDiseaseDetails_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            ISharedPreferencesEditor prefEditor = Application.Context.GetSharedPreferences("DiseaseInfo", FileCreationMode.Private).Edit();
            // e.Position matches the adapter built from DiseaseNames, so it picks the id and the
            // name of the tapped row.
            prefEditor.PutString("CropDiseaseId", DiseaseIds[e.Position]);
            prefEditor.PutString("DiseaseName", DiseaseNames[e.Position]);
            prefEditor.Apply();
            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            transaction.Replace(Resource.Id.frameLayout, new CropDiseaseNew()).AddToBackStack(null).Commit();
        }
    }
}
