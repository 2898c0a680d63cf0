/*
 * Registration form that loads cascading state, district and taluka choices, plus a profession
 * list, from a web service, then validates the input and submits it. Each list is a shared field
 * that a background task clears, seeds with a "Select ..." placeholder and fills from a JSON array
 * before the UI thread binds a new adapter to it. Picking a state reloads districts and picking a
 * district reloads talukas, so the events keep the order state, district, taluka. On submit a
 * random 16-character username is created, the details are posted, key values are saved to the
 * "UserInfo" preferences and MainActivity starts.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using QuariRix.WEBAPIMETHOD;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace QuariRix
{
    [Activity(Label = "IxdeTra")]
    public class User_Registration : Activity
    {
        Spinner StateDD, DistrictDD, TalukaDD, Professiondd;
        Button btnRegister;
        EditText txtname, txtMobile, txtEmail, txtCropname;
        /// <summary>
        /// Hold the text of the current spinner choices. Submit compares them with the placeholders
        /// to decide whether a real choice was made.
        /// </summary>
        string SelectedState = "", selectedDistrict = "", SelectedTaluka = "", SelectedProfession = "";
        /// <summary>
        /// Item sources for the spinners; index 0 of each is the placeholder, added before the
        /// service data.
        /// </summary>
        List<string> ListStateName = new List<string>();
        List<string> ListDistrictName = new List<string>();
        List<string> ListTalukaName = new List<string>();
        List<string> ListProfession = new List<string>();

        KisanappWebMethod webConnetor;
        /// <summary>
        /// Shared by the state and district handlers; each selection replaces it with a new dialog.
        /// </summary>
        ProgressDialog progress;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);       
            SetContentView(Resource.Layout.UserRegistration);
            StateDD = FindViewById<Spinner>(Resource.Id.ddState);
            DistrictDD = FindViewById<Spinner>(Resource.Id.ddDistrict);
            TalukaDD = FindViewById<Spinner>(Resource.Id.ddTaluka);
            Professiondd = FindViewById<Spinner>(Resource.Id.dd_Profession);
            txtname = FindViewById<EditText>(Resource.Id.txtName);
            txtMobile = FindViewById<EditText>(Resource.Id.txtMobile);
            txtEmail = FindViewById<EditText>(Resource.Id.txtEmail);
            txtCropname = FindViewById<EditText>(Resource.Id.txtCropName);
            btnRegister = FindViewById<Button>(Resource.Id.btnRegister);
            TalukaDD = FindViewById<Spinner>(Resource.Id.ddTaluka);

            StateDD.ItemSelected += StateDD_ItemSelected;
            DistrictDD.ItemSelected += DistrictDD_ItemSelected;
            TalukaDD.ItemSelected += TalukaDD_ItemSelected;
            Professiondd.ItemSelected += Professiondd_ItemSelected;
            btnRegister.Click += btnRegister_CLick;
            webConnetor = new KisanappWebMethod();

            try
            {
                var progress = new ProgressDialog(this);
                progress.Indeterminate = true;
                progress.SetProgressStyle(ProgressDialogStyle.Spinner);
                progress.SetMessage("Gettting States, Please Wait.....");
                progress.SetCancelable(false);
                progress.Show();            

                // GetState does its network call synchronously, so it runs on a worker thread.
                // After the await the code resumes on the UI thread, where touching the spinner is
                // allowed.
                await Task.Run(() => GetState());
                var StateAdapter = new ArrayAdapter<string>(Android.App.Application.Context, Resource.Layout.SpinnerList, ListStateName);
                StateAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                StateDD.Adapter = StateAdapter;            

                // Professions load after states, so both lists are bound before the non-cancelable
                // dialog closes.
                await ProfessionDetail();
                var ProfessionAdapter = new ArrayAdapter<string>(Android.App.Application.Context, Resource.Layout.SpinnerList, ListProfession);
                ProfessionAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                Professiondd.Adapter = ProfessionAdapter;
                

                progress.Dismiss();
            }
            catch (System.Exception ex)
            {
            }         
        }
        /// <summary>
        /// Validates in a fixed order and stops at the first problem with a toast, so only one
        /// message shows per tap.
        /// </summary>
        private async void btnRegister_CLick(object sender, EventArgs e)
        {
            string UserName = "";
            try
            {
                // Only name and mobile are required text; email and crop name may be empty.
                if (txtname.Text.Trim() == "")
                {
                    Toast.MakeText(Android.App.Application.Context, "*Please Enter Your Name", ToastLength.Long).Show();
                    return;
                }

                if (txtMobile.Text.Trim() == "")
                {
                    Toast.MakeText(Android.App.Application.Context, "*Please Enter Your Contact Number", ToastLength.Long).Show();
                    return;
                }

                // A choice still on index 0 equals its placeholder text and fails here.
                if (SelectedState == "Select State")
                {
                    Toast.MakeText(Android.App.Application.Context, "*Please Select State name", ToastLength.Long).Show();
                    return;
                }

                if (selectedDistrict == "Select District")
                {
                    Toast.MakeText(Android.App.Application.Context, "*Please Select District name", ToastLength.Long).Show();
                    return;
                }

                if (SelectedTaluka == "Select Taluka")
                {
                    Toast.MakeText(Android.App.Application.Context, "*Please Select Taluka Name", ToastLength.Long).Show();
                    return;
                }

                if (SelectedProfession == "Select Profession")
                {
                    Toast.MakeText(Android.App.Application.Context, "*Please Select Your Profession", ToastLength.Long).Show();
                    return;
                }

                // Random id that becomes the stored "Username", which SplashScreen checks to skip
                // registration on later launches.
                UserName = GenerateString();

                string UserFullName = txtname.Text;
                string UserMobile = txtMobile.Text;
                string UserState = SelectedState;
                string UserDistrict = selectedDistrict;
                string UserProfession = SelectedProfession;
                string UserCropName = txtCropname.Text;
                string UserTaluka = SelectedTaluka;
                string UserEmail = txtEmail.Text;
                // Date of birth, gender and pincode are not collected on this form and are sent as
                // empty strings.
                string UserDOB = "";
                string UserGender = "";
                string UserPincode = "";

                // The post runs on a worker thread. If it throws, the catch shows the failure
                // toast and nothing is saved, so the next launch opens registration again.
                await Task.Run(() => webConnetor.PostUserDetails(UserName, UserFullName, UserMobile, UserState, UserDistrict, UserProfession, UserCropName, UserTaluka, UserEmail, UserDOB, UserGender, UserPincode));

                ISharedPreferences prefs = Android.App.Application.Context.GetSharedPreferences("UserInfo", FileCreationMode.Private);
                ISharedPreferencesEditor editor = prefs.Edit();
                editor.PutString("Username", UserName);
                editor.PutString("UserFullName", UserFullName);
                editor.PutString("State", UserState);
                editor.PutString("District", UserDistrict);
                editor.PutString("MobileNumber", UserMobile);
                // Apply updates the in-memory preferences at once and writes to disk in the
                // background, so the next activity can read the values immediately.
                editor.Apply();       

                StartActivity(typeof(MainActivity));
            }
            catch (Exception ex)
            {
                Toast.MakeText(Android.App.Application.Context, "Registration failed, please try again", ToastLength.Long).Show();
            }
        }
        /// <summary>
        /// Stores the chosen state and reloads the district list for it; this runs for every
        /// selection, including the placeholder.
        /// </summary>
        private async void StateDD_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            try
            {
                Spinner spinner = (Spinner)sender;
                // Formats the item object as text, which turns a null item into an empty string.
                SelectedState = string.Format("{0}", spinner.GetItemAtPosition(e.Position));

                progress = new ProgressDialog(this);
                progress.Indeterminate = true;
                progress.SetProgressStyle(ProgressDialogStyle.Spinner);
                progress.SetMessage("Getting District, Please Wait.....");
                progress.SetCancelable(false);
                progress.Show();

                // GetDistrict fills ListDistrictName on a worker thread. The new adapter is built
                // only after it finishes, so the spinner never sees a half-filled list.
                await GetDistrict(SelectedState);
                var DistrictAdapter = new ArrayAdapter<string>(this, Resource.Layout.SpinnerList, ListDistrictName);
                DistrictAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                DistrictDD.Adapter = DistrictAdapter;

                progress.Dismiss();
            }
            catch (System.Exception ex)
            {

            }
        }
        /// <summary>
        /// Same flow one level down: stores the district and reloads the taluka list for it.
        /// </summary>
        private async void DistrictDD_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            try
            {
                Spinner spinner = (Spinner)sender;
                selectedDistrict = string.Format("{0}", spinner.GetItemAtPosition(e.Position));

                progress = new ProgressDialog(this);
                progress.Indeterminate = true;
                progress.SetProgressStyle(ProgressDialogStyle.Spinner);
                progress.SetMessage("Getting Taluka, Please Wait.....");
                progress.SetCancelable(false);
                progress.Show();

                await GetTaluka(selectedDistrict);
                var TalukaAdapter = new ArrayAdapter<string>(this, Resource.Layout.SpinnerList, ListTalukaName);
                TalukaAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                TalukaDD.Adapter = TalukaAdapter;

                progress.Dismiss();
            }
            catch (System.Exception ex)
            {

            }
        }
        /// <summary>
        /// Only records the choice; taluka is the last level, so nothing further is loaded.
        /// </summary>
        private async void TalukaDD_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            try
            {
                Spinner spinner = (Spinner)sender;
                SelectedTaluka = string.Format("{0}", spinner.GetItemAtPosition(e.Position));

            }
            catch (System.Exception ex)
            {

            }
        }
        private async void Professiondd_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            try
            {
                Spinner spinner = (Spinner)sender;
                SelectedProfession = string.Format("{0}", spinner.GetItemAtPosition(e.Position));
            }
            catch (System.Exception ex)
            {

            }

        }
        /// <summary>
        /// Runs synchronously and is called through Task.Run from OnCreate; unlike the other
        /// loaders it does not wrap its own worker.
        /// </summary>
        public void GetState()
        {
            try
            {

                // Clearing first keeps repeated calls from stacking entries; the placeholder then
                // takes index 0.
                ListStateName.Clear();
                ListStateName.Add("Select State");
                var obj = webConnetor.GetState();
                // Expects a JSON array of objects with StateName and StateCode, and only the name
                // is listed. A missing key throws inside the loop, so the list keeps the
                // placeholder and the names added so far.
                JArray JsonVal = JArray.Parse(obj);
                for (int i = 0; i < JsonVal.Count; i++)
                {
                    string StateName = JsonVal[i]["StateName"].ToString();
                    string StateCode = JsonVal[i]["StateCode"].ToString();
                    ListStateName.Add(StateName);
                }
            }
            catch (System.Exception ex)
            {

            }
        }
        /// <summary>
        /// Same pattern as GetState, reading Profession and Id fields, but it wraps its own
        /// Task.Run, so callers just await it.
        /// </summary>
        private async Task ProfessionDetail()
        {
            await Task.Run(() =>
            {
                try
                {
                    ListProfession.Clear();
                    ListProfession.Add("Select Profession");
                    var obj = webConnetor.GetProfession();
                    JArray JsonVal = JArray.Parse(obj);
                    for (int i = 0; i < JsonVal.Count; i++)
                    {
                        string Profession = JsonVal[i]["Profession"].ToString();
                        string Profession_ID = JsonVal[i]["Id"].ToString();
                        ListProfession.Add(Profession);
                    }
                }
                catch (System.Exception ex)
                {

                }
            });
        }
        /// <summary>
        /// Loads the districts for the given state; the displayed state name, not a code, is what
        /// the service receives.
        /// </summary>
        private async Task GetDistrict(string State)
        {
            await Task.Run(() =>
            {
                try
                {
                    ListDistrictName.Clear();
                    ListDistrictName.Add("Select District");
                    var obj = webConnetor.GetDistrict(State);
                    JArray JsonVal = JArray.Parse(obj);
                    for (int i = 0; i < JsonVal.Count; i++)
                    {
                        string DistrictName = JsonVal[i]["DistrictName"].ToString();
                        string DistrictCode = JsonVal[i]["DistrictCode"].ToString();
                        ListDistrictName.Add(DistrictName);
                    }
                }
                catch (System.Exception ex)
                {

                }
            });
        }
        /// <summary>
        /// Builds a 16-character id from the 36 lowercase letters and digits, using a cryptographic
        /// random generator.
        /// </summary>
        public string GenerateString()
        {
            // Initiate builder for characters
            int size = 16;
            var builder = new StringBuilder();
            // Create a cryptographic random number generator
            using (var random = RandomNumberGenerator.Create())
            {
                int count = "abcdefghijklmnopqrstuvwxyz0123456789".Length;
                // Rejection sampling: 256 % 36 is 4, so limit is 252, which is 7 × 36. Bytes 252
                // to 255 are redrawn, so each character gets exactly 7 of the 252 accepted values.
                int limit = 256 - (256 % count);
                var buffer = new byte[1];
                char ch;
                for (int i = 0; i < size; i++)
                {
                    // Generate a value between valid character values
                    // These include a-z and 0-9
                    do
                    {
                        random.GetBytes(buffer);
                    } while (buffer[0] >= limit);
                    // For example, byte 40 gives 40 % 36 = 4, which picks 'e'; byte 251 gives 35,
                    // which picks '9'.
                    ch = "abcdefghijklmnopqrstuvwxyz0123456789"[buffer[0] % count];
                    builder.Append(ch);
                }
            }
            // Convert 'StringBuilder' to String
            return builder.ToString();
        }
        /// <summary>
        /// Loads the talukas for the given district name, using the same clear, placeholder and
        /// parse steps as the district loader.
        /// </summary>
        private async Task GetTaluka(string District)
        {
            await Task.Run(() =>
            {
                try
                {
                    ListTalukaName.Clear();
                    ListTalukaName.Add("Select Taluka");
                    var obj = webConnetor.GetTaluka(District);
                    JArray JsonVal = JArray.Parse(obj);
                    for (int i = 0; i < JsonVal.Count; i++)
                    {
                        string TalukaName = JsonVal[i]["TalukaName"].ToString();
                        string TalukaCode = JsonVal[i]["TalukaCode"].ToString();
                        ListTalukaName.Add(TalukaName);
                    }
                }
                catch (System.Exception ex)
                {

                }
            });
        }

    }   
}
