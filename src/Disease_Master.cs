/*
 * Shows a fixed picture list of ten crops and, on a tap, records the chosen crop with its fixed
 * service id, then swaps itself for Disease_Name. GetSpacecrafts fills the spacecrafts field while
 * the view is created, and the click handler later reads the tapped row back from that same field
 * by position. The handler writes Crop and CropId to the "DiseaseName" shared preferences, which
 * Disease_Name reads in its OnCreateView, and also to a bundle set as the new fragment's
 * Arguments.
 */
using Android.Views;
using Android.OS;
using Android.App;
using Android.Widget;
using Android.Net;
using Android.Support.V7.App;
using Android.Locations;
using System.Collections.Generic;
using Android.Runtime;
using Android.Content;
using QuariRix.WEBAPIMETHOD;
using Newtonsoft.Json.Linq;





namespace QuariRix
{
    [Activity(Label = "IxdeTra", MainLauncher = false)]
    public class Disease_Master : Fragment
    {
        ListView lvdisease;
        CategoryAdapter adapter;
        /// <summary>
        /// Set by GetSpacecrafts; row positions from the list view index straight into this list,
        /// so it must be the same instance the adapter shows.
        /// </summary>
        JavaList<Categorycraft> spacecrafts;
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
            View view = inflater.Inflate(Resource.Layout.DiseaseMaster, container, false);
            webConnetor = new KisanappWebMethod();

            lvdisease = view.FindViewById<ListView>(Resource.Id.lvdisease);
            // GetSpacecrafts has to run before any tap, because Lv_ItemClick reads the spacecrafts
            // field that it assigns.
            adapter = new CategoryAdapter(Activity, GetSpacecrafts());
            lvdisease.Adapter = adapter;
            lvdisease.ItemClick += Lv_ItemClick;
            return view;
        }
        void Lv_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Id stays empty when no name matches; then neither the bundle nor the preferences get
            // Crop or CropId, and the preferences keep whatever the previous tap stored.
            var Id = "";
            var bundle = new Bundle();
            // Opened through the application context, so this preferences file is the same one
            // Disease_Name reads, whatever activity hosts the fragments.
            ISharedPreferences Addcrop = Android.App.Application.Context.GetSharedPreferences("DiseaseName", FileCreationMode.Private);
            ISharedPreferencesEditor prefEditor = Addcrop.Edit();

            // Each branch compares the tapped row's name with one exact, case-sensitive string
            // from GetSpacecrafts; for example, tapping position 2 reads "GROUNDNUT" and stores
            // that name with its fixed id. These ids are what Disease_Name later sends to the web
            // service.
            if (spacecrafts[e.Position].Name == "GROUNDNUT")
            {
                Id = "1fe4b60d-bbf0-4b64-862c-19cfc9661633";
                prefEditor.PutString("Crop", spacecrafts[e.Position].Name);
                prefEditor.PutString("CropId", Id);

                bundle.PutString("Crop", spacecrafts[e.Position].Name);
                bundle.PutString("CropId", Id);
            }
            if (spacecrafts[e.Position].Name == "RED GRAM")
            {
                Id = "4e59eeb8-d0d7-4618-8186-f03e3ef6ead4";

                bundle.PutString("Crop", spacecrafts[e.Position].Name);
                bundle.PutString("CropId", Id);

                prefEditor.PutString("Crop", spacecrafts[e.Position].Name);
                prefEditor.PutString("CropId", Id);
            }
            if (spacecrafts[e.Position].Name == "PADDY")
            {
                Id = "57d1bf4f-178a-42d5-8118-ff23794075c2";

                bundle.PutString("Crop", spacecrafts[e.Position].Name);
                bundle.PutString("CropId", Id);

                prefEditor.PutString("Crop", spacecrafts[e.Position].Name);
                prefEditor.PutString("CropId", Id);
            }
            if (spacecrafts[e.Position].Name == "COTTON")
            {
                Id = "7148ce81-6c8c-4d09-8539-efb7dcb096cd";

                bundle.PutString("Crop", spacecrafts[e.Position].Name);
                bundle.PutString("CropId", Id);

                prefEditor.PutString("Crop", spacecrafts[e.Position].Name);
                prefEditor.PutString("CropId", Id);
            }
            if (spacecrafts[e.Position].Name == "SUGARCANE")
            {
                Id = "8f7b2842-d116-4794-8da2-31f82434e704";

                bundle.PutString("Crop", spacecrafts[e.Position].Name);
                bundle.PutString("CropId", Id);

                prefEditor.PutString("Crop", spacecrafts[e.Position].Name);
                prefEditor.PutString("CropId", Id);
            }
            if (spacecrafts[e.Position].Name == "WHEAT")
            {
                Id = "9bdae0e9-1162-455d-be47-6e5895ff89a2";

                bundle.PutString("Crop", spacecrafts[e.Position].Name);
                bundle.PutString("CropId", Id);

                prefEditor.PutString("Crop", spacecrafts[e.Position].Name);
                prefEditor.PutString("CropId", Id);
            }
            if (spacecrafts[e.Position].Name == "CHILLI")
            {
                Id = "b61944dd-7fed-4efc-bb3d-de89287736ed";

                bundle.PutString("Crop", spacecrafts[e.Position].Name);
                bundle.PutString("CropId", Id);

                prefEditor.PutString("Crop", spacecrafts[e.Position].Name);
                prefEditor.PutString("CropId", Id);
            }
            if (spacecrafts[e.Position].Name == "ONION")
            {
                Id = "c272cdea-3a66-4ccb-861c-94ea0951f70a";

                bundle.PutString("Crop", spacecrafts[e.Position].Name);
                bundle.PutString("CropId", Id);

                prefEditor.PutString("Crop", spacecrafts[e.Position].Name);
                prefEditor.PutString("CropId", Id);
            }
            if (spacecrafts[e.Position].Name == "SOYBEAN")
            {
                Id = "d83db016-c805-455a-a73d-1d3bb3bc8d81";

                bundle.PutString("Crop", spacecrafts[e.Position].Name);
                bundle.PutString("CropId", Id);

                prefEditor.PutString("Crop", spacecrafts[e.Position].Name);
                prefEditor.PutString("CropId", Id);
            }
            if (spacecrafts[e.Position].Name == "POTATO")
            {
                Id = "f71dda4b-4c58-414c-8889-107f2b7323d7";

                bundle.PutString("Crop", spacecrafts[e.Position].Name);
                bundle.PutString("CropId", Id);

                prefEditor.PutString("Crop", spacecrafts[e.Position].Name);
                prefEditor.PutString("CropId", Id);
            }

            // Apply updates the in-memory preferences at once and writes to disk in the
            // background, so Disease_Name, whose OnCreateView runs after this handler, already
            // sees the new values.
            prefEditor.Apply();
            //call fragment
            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            var fragment = new Disease_Name();
            // Adding the next fragment to frameLayout and removing this one in the same
            // transaction leaves a single screen in the container.
            transaction.Add(Resource.Id.frameLayout, fragment);
            transaction.Remove(this);

            transaction.Commit();
            // Disease_Name takes its crop from the preferences written above, not from these
            // Arguments.
            fragment.Arguments = bundle;
        }

        JavaList<Categorycraft> GetSpacecrafts()
        {
            // A new list is built on every call and replaces the field, so the adapter and the
            // click handler must share this returned instance.
            spacecrafts = new JavaList<Categorycraft>();

            // Crops go in alphabetically, giving CHILLI position 0 through WHEAT position 9; each
            // name must match a branch in Lv_ItemClick, or a tap on it stores nothing.
            Categorycraft spacecraft = new Categorycraft(
                  "CHILLI",
                  Resource.Drawable.Chilli);
            spacecrafts.Add(spacecraft);
            spacecraft = new Categorycraft(
                  "COTTON",
                  Resource.Drawable.Cotton);
            spacecrafts.Add(spacecraft);
            spacecraft = new Categorycraft(
                  "GROUNDNUT",
                  Resource.Drawable.groundnut);
            spacecrafts.Add(spacecraft);
            spacecraft = new Categorycraft(
                 "ONION",
                 Resource.Drawable.onion);
            spacecrafts.Add(spacecraft);
            spacecraft = new Categorycraft(
                 "PADDY",
                 Resource.Drawable.paddy);
            spacecrafts.Add(spacecraft);
            spacecraft = new Categorycraft(
                 "POTATO",
                 Resource.Drawable.Potato);
            spacecrafts.Add(spacecraft);
            spacecraft = new Categorycraft(
                 "RED GRAM",
                 Resource.Drawable.Redgram);
            spacecrafts.Add(spacecraft);
            spacecraft = new Categorycraft(
                 "SOYBEAN",
                 Resource.Drawable.soyabean);
            spacecrafts.Add(spacecraft);
            spacecraft = new Categorycraft(
                 "SUGARCANE",
                 Resource.Drawable.Sugarcane);
            spacecrafts.Add(spacecraft);
            spacecraft = new Categorycraft(
                "WHEAT",
                Resource.Drawable.wheat);
            spacecrafts.Add(spacecraft);
            return spacecrafts;
        }
    }
}
