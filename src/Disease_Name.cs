/*
 * Lists the problem groups the web service reports for the crop chosen on the previous screen and
 * opens Disease_Details for the group tapped. OnCreateView reads Crop and CropId from the
 * "DiseaseName" shared preferences, then GetSpacecrafts calls the service with that id, parses the
 * JSON array it returns and keeps one row per recognised group name. A tap writes the crop and
 * group to the "DiseaseDetail" preferences and to a bundle, then replaces this fragment with
 * Disease_Details in the same container. The txt*_Click handlers do the same for one fixed group
 * each, under different key names.
 */
using Android.Views;
using Android.OS;
using Android.App;
using Android.Widget;
using Android.Net;
using System;
using Android.Support.V7.App;
using Android.Locations;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Runtime;
using Android.Content;
using QuariRix.WEBAPIMETHOD;
using Newtonsoft.Json.Linq;

using Android.Content.Res;
using Android.Graphics;
using Java.Lang;

namespace QuariRix
{
    [Activity(Label = "IxdeTra", MainLauncher = false)]
    public class Disease_Name : Fragment
    {
        FrameLayout frmInsect, frmWeed, frmDisease, frmGrowth;
        TextView txtInsect, txtWeed, txtDisease, txtGrowth;
        /// <summary>
        /// Filled from shared preferences in OnCreateView; both fall back to an empty string when
        /// the previous screen never stored them.
        /// </summary>
        string CropId, CropName;
        ListView lvdiseasename;
        CategoryAdapter adapter;
        /// <summary>
        /// Rebuilt from the service response by GetSpacecrafts; tapped positions index straight
        /// into it.
        /// </summary>
        JavaList<Categorycraft> spacecrafts;
        LinearLayout lytDiseaseName;
        KisanappWebMethod webConnetor;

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
            View view = inflater.Inflate(Resource.Layout.DiseaseName, container, false);

            ISharedPreferences GetCropDetails = Android.App.Application.Context.GetSharedPreferences("DiseaseName", FileCreationMode.Private);
            CropName = GetCropDetails.GetString("Crop", string.Empty);
            // These must be read before GetSpacecrafts runs below, since it sends CropId to the
            // service.
            CropId = GetCropDetails.GetString("CropId", string.Empty);

            webConnetor = new KisanappWebMethod();


            lvdiseasename = view.FindViewById<ListView>(Resource.Id.lvdiseasename);
            // The service call runs off the UI thread, and the adapter is attached once the list is
            // complete; an exception from it or from parsing leaves the list empty.
            Activity.RunOnUiThread(async () =>
            {
                try
                {
                    adapter = new CategoryAdapter(Activity, await Task.Run(() => GetSpacecrafts()));
                    lvdiseasename.Adapter = adapter;
                }
                catch (System.Exception ex)
                { }
            });
            lvdiseasename.ItemClick += Lv_ItemClick;
            return view;
        }

        public void onBackPressed()
        {
        }
        JavaList<Categorycraft> GetSpacecrafts()
        {
            spacecrafts = new JavaList<Categorycraft>();

            Categorycraft spacecraft;
            // The response string must be a JSON array, or JArray.Parse throws.
            var json = webConnetor.GetDiseaseName(CropId);
            var jArray = JArray.Parse(json);
            // Rows follow response order, and only Insects, Diseases, Growth and Weeds make rows,
            // each with its own drawable; other names are skipped and repeats give repeated rows.
            // For example, Weeds, Fruit, Insects yields Weeds at 0 and Insects at 1. An element
            // without DiseaseName gives null, and ToString on it throws.
            for (int i = 0; i < jArray.Count; i++)
            {
               
                if (jArray[i]["DiseaseName"].ToString() == "Insects")
                {

                   spacecraft = new Categorycraft(
                   "Insects",
                   Resource.Drawable.Insects);
                    spacecrafts.Add(spacecraft);

                }
                if (jArray[i]["DiseaseName"].ToString() == "Diseases")
                {
                    spacecraft = new Categorycraft(
                "Diseases",
                Resource.Drawable.Diseases);
                    spacecrafts.Add(spacecraft);

                }
                if (jArray[i]["DiseaseName"].ToString() == "Growth")
                {
                    spacecraft = new Categorycraft(
                     "Growth",
                     Resource.Drawable.Growth);
                    spacecrafts.Add(spacecraft);

                }


                if (jArray[i]["DiseaseName"].ToString() == "Weeds")
                {
                    spacecraft = new Categorycraft(
                        "Weeds",
                        Resource.Drawable.Weeds);
                    spacecrafts.Add(spacecraft);

                }
            }
            return spacecrafts;
        }
        /// <summary>
        /// Same hand-off as Lv_ItemClick with the group fixed to Insects, but stored under Crop,
        /// CropId and DiseaseName instead of CROPID, CROPNAME and DISEASE, so a reader of
        /// "DiseaseDetail" must look for whichever key set was last written.
        /// </summary>
        public void txtInsect_Click(object sender, EventArgs e)
        {
            var bundle = new Bundle();
            bundle.PutString("Crop", CropName);
            bundle.PutString("CropId", CropId);
            bundle.PutString("DiseaseName", "Insects");
            ISharedPreferences Addcrop = Android.App.Application.Context.GetSharedPreferences("DiseaseDetail", FileCreationMode.Private);
            ISharedPreferencesEditor prefEditor = Addcrop.Edit();
            prefEditor.PutString("Crop", CropName);
            prefEditor.PutString("CropId", CropId);
            prefEditor.PutString("DiseaseName", "Insects");

            // Apply makes the values visible in memory at once, so Disease_Details can read them
            // as soon as it is created.
            prefEditor.Apply();

            //call fragment

            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            Disease_Details fragment = new Disease_Details();
            transaction.Add(Resource.Id.frameLayout, fragment);
            // Adding the details fragment and removing this one in one transaction keeps
            // frameLayout showing a single screen.
            transaction.Remove(this);
            transaction.Commit();
            fragment.Arguments = bundle;
        }

        /// <summary>
        /// Weeds variant of the fixed-group hand-off above.
        /// </summary>
        public void txtWeed_Click(object sender, EventArgs e)
        {
            var bundle = new Bundle();
            bundle.PutString("Crop", CropName);
            bundle.PutString("CropId", CropId);
            bundle.PutString("DiseaseName", "Weeds");
            ISharedPreferences Addcrop = Android.App.Application.Context.GetSharedPreferences("DiseaseDetail", FileCreationMode.Private);
            ISharedPreferencesEditor prefEditor = Addcrop.Edit();
            prefEditor.PutString("Crop", CropName);
            prefEditor.PutString("CropId", CropId);
            prefEditor.PutString("DiseaseName", "Weeds");

            prefEditor.Apply();
      

            //call fragment

            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            Disease_Details fragment = new Disease_Details();
            transaction.Add(Resource.Id.frameLayout, fragment);
            transaction.Remove(this);
            transaction.Commit();
            fragment.Arguments = bundle;
        }

        /// <summary>
        /// Diseases variant of the fixed-group hand-off above.
        /// </summary>
        public void txtDisease_Click(object sender, EventArgs e)
        {
            var bundle = new Bundle();
            bundle.PutString("Crop", CropName);
            bundle.PutString("CropId", CropId);
            bundle.PutString("DiseaseName", "Diseases");
            ISharedPreferences Addcrop = Android.App.Application.Context.GetSharedPreferences("DiseaseDetail", FileCreationMode.Private);
            ISharedPreferencesEditor prefEditor = Addcrop.Edit();
            prefEditor.PutString("Crop", CropName);
            prefEditor.PutString("CropId", CropId);
            prefEditor.PutString("DiseaseName", "Diseases");

            prefEditor.Apply();

            //call fragment

            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            Disease_Details fragment = new Disease_Details();
            transaction.Add(Resource.Id.frameLayout, fragment);
            transaction.Remove(this);
            transaction.Commit();
            fragment.Arguments = bundle;
        }

        /// <summary>
        /// Growth variant of the fixed-group hand-off above.
        /// </summary>
        public void txtGrowth_Click(object sender, EventArgs e)
        {
            var bundle = new Bundle();
            bundle.PutString("Crop", CropName);
            bundle.PutString("CropId", CropId);
            bundle.PutString("DiseaseName", "Growth");
            ISharedPreferences Addcrop = Android.App.Application.Context.GetSharedPreferences("DiseaseDetail", FileCreationMode.Private);
            ISharedPreferencesEditor prefEditor = Addcrop.Edit();
            prefEditor.PutString("Crop", CropName);
            prefEditor.PutString("CropId", CropId);
            prefEditor.PutString("DiseaseName", "Growth");

            prefEditor.Apply();

            //call fragment

            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            Disease_Details fragment = new Disease_Details();
            transaction.Add(Resource.Id.frameLayout, fragment);
            transaction.Remove(this);
            transaction.Commit();
            fragment.Arguments = bundle;
        }

        private void Lv_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Rows are only ever created with these four names, so Names ends up equal to the
            // tapped row's name.
            var Names = "";

            if (spacecrafts[e.Position].Name == "Insects")
            {
                Names = "Insects";
              
            }

            if (spacecrafts[e.Position].Name == "Diseases")
            {
                Names = "Diseases";
                
            }

            if (spacecrafts[e.Position].Name == "Growth")
            {
                Names = "Growth";
                
            }

            if (spacecrafts[e.Position].Name == "Weeds")
            {
                Names = "Weeds";
              
            }
            //call fragment
            var bundle = new Bundle();
            // These upper-case keys differ from the Crop, CropId and DiseaseName keys the
            // txt*_Click handlers write to the same preferences file.
            bundle.PutString("CROPID", CropId);
            bundle.PutString("CROPNAME", CropName);
            bundle.PutString("DISEASE", Names);
            ISharedPreferences Addcrop = Android.App.Application.Context.GetSharedPreferences("DiseaseDetail", FileCreationMode.Private);
            ISharedPreferencesEditor prefEditor = Addcrop.Edit();
            prefEditor.PutString("CROPID", CropId);
            prefEditor.PutString("CROPNAME", CropName);
            prefEditor.PutString("DISEASE", Names);

            prefEditor.Apply();
            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            var fragment = new Disease_Details();
            transaction.Add(Resource.Id.frameLayout, fragment);
            transaction.Remove(this);
            transaction.Commit();
            fragment.Arguments = bundle;
        }
    }
}
