/*
 * Drives the app end to end through the static Phone helpers. Each test starts a fresh install
 * with Start, then acts through taps, drawer picks, spinner picks, typing and back presses. It
 * then checks the visible fragment, list rows, dialog titles, toasts and sent intents. Phone holds
 * one shared server whose store directory carries over from test to test, so a test that stops it
 * with Down or swaps its data with Up(Data(...)) brings it back with Up. Every acting helper runs
 * the main looper until idle and asserts the main thread made no waiting requests, so each
 * assertion sees a settled screen.
 */
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Xunit;
using static QuariRix.Tests.Phone;

namespace QuariRix.Tests
{
    /// <summary>
    /// Tests share Phone's static server and device state, which is why Phone's assembly attribute
    /// turns off parallel test runs; a test that leaves the server down or on edited data would
    /// break the tests after it.
    /// </summary>
    public class AppTests
    {
        /// <summary>
        /// CropId written into every row of the edited diseases data, so those rows belong to the
        /// crop that lvdisease position 4 opens, whose group heading reads "PADDY - Insects".
        /// </summary>
        const string Paddy = "57d1bf4f-178a-42d5-8118-ff23794075c2";

        [Fact]
        public void SplashSendsANewUserToRegistrationAndASavedOneToMain()
        {
            // Without saved UserInfo the only activity is User_Registration; Start() then writes
            // Username, State and District and restarts, and only MainActivity should remain.
            Start(registered: false);
            Assert.IsType<User_Registration>(Assert.Single(Device.Activities));
            Start();
            Assert.IsType<MainActivity>(Assert.Single(Device.Activities));
        }

        [Fact]
        public void RegistrationCascadesStoresTheUserAndTheNextStartOpensMain()
        {
            Start(registered: false);
            // Each spinner starts with a "Select ..." prompt row, and picking a parent fills the
            // child spinner, for example Maharashtra gives Pune and Nashik.
            Assert.Equal(new[] { "Select State", "Maharashtra", "Karnataka", "Telangana" }, Rows("ddState"));
            Pick("ddState", "Maharashtra");
            Assert.Equal(new[] { "Select District", "Pune", "Nashik" }, Rows("ddDistrict"));
            Pick("ddDistrict", "Pune");
            Assert.Equal(new[] { "Select Taluka", "Haveli", "Baramati" }, Rows("ddTaluka"));
            Pick("ddTaluka", "Baramati");
            Pick("dd_Profession", "Farmer");
            Type("txtName", "Ramesh Patil");
            Type("txtMobile", "5550100999");
            Assert.Empty(Device.Dialogs);
            // With the server stopped, registering must fail with a toast and keep the user on the
            // form; Up brings the server back on the same port and store for the retry.
            Down();
            Tap("btnRegister");
            Assert.Equal("Registration failed, please try again", Device.Toasts.Last());
            Assert.IsType<User_Registration>(Device.Top);
            Up();
            Tap("btnRegister");

            Assert.IsType<MainActivity>(Device.Top);
            var prefs = Application.Context.GetSharedPreferences("UserInfo", FileCreationMode.Private);
            // Start(registered: false) saves no Username, so this 16-character value is the one
            // the app saved on success. The next assertion finds that same value in the last
            // stored registration line.
            Assert.Equal(16, prefs.GetString("Username", "").Length);
            Assert.Equal("Pune", prefs.GetString("District", ""));
            var stored = File.ReadAllLines(Path.Combine(StoreDir, "registrations.jsonl")).Last();
            Assert.Contains("\"UserFullName\":\"Ramesh Patil\"", stored);
            Assert.Contains("\"UserTaluka\":\"Baramati\"", stored);
            Assert.Contains(prefs.GetString("Username", ""), stored);
            // Restart keeps the same data directory, so the saved preferences send the app
            // straight to MainActivity.
            Restart();
            Assert.IsType<MainActivity>(Assert.Single(Device.Activities));
        }

        [Fact]
        public void EachEmptyRegistrationFieldGivesItsToastAndPostsNothing()
        {
            // Steps fill the fields in the same order the app checks them, and toasts[k] is the
            // message for the k-th field.
            Action[] steps =
            {
                () => Type("txtName", "Ramesh"), () => Type("txtMobile", "5550100999"), () => Pick("ddState", "Maharashtra"),
                () => Pick("ddDistrict", "Pune"), () => Pick("ddTaluka", "Haveli"), () => Pick("dd_Profession", "Farmer"),
            };
            string[] toasts =
            {
                "*Please Enter Your Name", "*Please Enter Your Contact Number", "*Please Select State name",
                "*Please Select District name", "*Please Select Taluka Name", "*Please Select Your Profession",
            };
            var file = Path.Combine(StoreDir, "registrations.jsonl");
            // Line count of the store before the loop; any registration posted by a failed check
            // would raise it.
            int posted = File.Exists(file) ? File.ReadAllLines(file).Length : 0;
            // Pass k fills only the first k fields. For k = 2 the name and mobile are set, so the
            // state check is the first to fail and exactly one toast, "*Please Select State name",
            // is expected.
            for (int missing = 0; missing < steps.Length; missing++)
            {
                Start(registered: false);
                steps.Take(missing).ToList().ForEach(step => step());
                Tap("btnRegister");
                Assert.Equal(toasts[missing], Assert.Single(Device.Toasts));
                Assert.IsType<User_Registration>(Device.Top);
            }
            Assert.Equal(posted, File.Exists(file) ? File.ReadAllLines(file).Length : 0);
        }

        [Fact]
        public void PermissionsAreAskedAndARefusalBringsTheRationale()
        {
            Start();
            Assert.Contains(Android.Manifest.Permission.AccessFineLocation, Device.PermissionRequest);
            Assert.Empty(Dialogs);
            // Refusing the request must not show the rationale at once; it appears on the next
            // start, with no new request.
            Device.AnswerPermissions(false);

            Restart();
            Assert.Equal(new[] { "Permissions Needed" }, Dialogs);
            Assert.Null(Device.PermissionRequest);
            Button("Cancel");
            Assert.Equal("Cancelled!", Assert.Single(Device.Toasts));

            Restart();
            // Only "Request Permissions" asks again, and the request includes Camera as well as
            // fine location; once granted, later starts neither ask nor explain.
            Button("Request Permissions");
            Assert.Contains(Android.Manifest.Permission.Camera, Device.PermissionRequest);
            Device.AnswerPermissions(true);
            Restart();
            Assert.Empty(Dialogs);
            Assert.Null(Device.PermissionRequest);
        }

        [Fact]
        public void EachDrawerItemReplacesThePageInTheOneFrame()
        {
            Start();
            Assert.Equal("HomeFragment", Page);
            var items = new[]
            {
                ("C_Nav_Categories", "Category_list"), ("C_Nav_Treatment", "Disease_Master"), ("C_Nav_Drstibuters", "Distributor_List"),
                ("C_Nav_Events", "VideosEvt"), ("C_Nav_Contactus", "Contactus"), ("C_Nav_AboutUs", "About_Us"), ("C_Nav_Products", "HomeFragment"),
            };
            // Products leads back to HomeFragment. A child count of one after each pick means the
            // page is replaced in the frame, not stacked on it.
            foreach (var (item, page) in items)
            {
                Drawer(item);
                Assert.Equal(page, Page);
                Assert.Equal(1, View<FrameLayout>("frameLayout").ChildCount);
            }
        }

        [Fact]
        public void ContactAndAboutShowTheirPages()
        {
            Start();
            Drawer("C_Nav_Contactus");
            Assert.Contains(Rows("frameLayout"), r => r.Contains("5550100123"));
            Drawer("C_Nav_AboutUs");
            Assert.Contains(Rows("frameLayout"), r => r.Contains("About us"));
        }

        [Fact]
        public void OptionsMenuShowsNotificationsWhichStartsMainAgain()
        {
            Start();
            var menu = Device.Top.OptionsMenu;
            Assert.True(menu.FindItem(Id("menu_notification")).IsVisible);
            // Selecting the item must report it as handled. The count of two MainActivity
            // instances afterwards shows it starts MainActivity again rather than reusing the
            // current one.
            Assert.True(Device.Top.OnOptionsItemSelected(menu.FindItem(Id("menu_notification"))));
            Idle();
            Assert.Equal(2, Device.Activities.Count(a => a is MainActivity));
            Assert.Equal("Peldenia Kisan", View<Android.Support.V7.Widget.Toolbar>("toolbar").Title);
        }

        [Fact]
        public void BackFollowsTheMapAndTwoQuickBacksOnHomeAskToExit()
        {
            Start();
            // From each drawer page one Back returns to HomeFragment.
            foreach (var item in new[] { "C_Nav_Drstibuters", "C_Nav_Categories", "C_Nav_Events", "C_Nav_Contactus", "C_Nav_AboutUs", "C_Nav_Treatment" })
            {
                Drawer(item);
                Back();
                Assert.Equal("HomeFragment", Page);
            }

            // On Home the first Back only toasts. After 2500 ms a Back neither exits nor asks,
            // while a Back 1500 ms after the previous one opens the Exit dialog.
            Back();
            Assert.Equal("Double tap to exit", Device.Toasts.Last());
            Looper.MainLooper.Advance(2500);
            Back();
            Assert.Empty(Dialogs);
            Looper.MainLooper.Advance(1500);
            Back();
            Assert.Equal(new[] { "Exit" }, Dialogs);
            // Back while Exit is showing closes it and stays on Home. The Back right after it is
            // still quick enough to open Exit again.
            Back();
            Assert.Equal("HomeFragment", Page);
            Back();
            Assert.Equal(new[] { "Exit" }, Dialogs);
            Button("Cancel");
            Assert.Equal("HomeFragment", Page);

            Back();
            // Ok ends the app with exit code 0 and leaves no activity.
            Button("Ok");
            Assert.Equal(0, Device.ExitCode);
            Assert.Empty(Device.Activities);
        }

        [Fact]
        public void HomeShowsCityWeatherAndNewsAndItsTilesOpenPagesOrOtherApps()
        {
            Start();
            // The weather city matches the District that Start saved; the news heading and both
            // pictures come from the server, and no dialog is left open once loading ends.
            Assert.Equal("Pune", Text("txtNameWeather1"));
            Assert.Equal("Clouds", Text("txtNameWeather"));
            Assert.NotNull(View<ImageView>("imgWeatherIcon").Bitmap);
            Assert.Equal("Kharif crop meet at Pune on 12 June", Text("txtDate1"));
            Assert.NotNull(View<ImageView>("imgNews1").Bitmap);
            Assert.Empty(Device.Dialogs);

            foreach (var (tile, page) in new[] { ("imgProducts", "Category_list"), ("imgCropDisease", "Disease_Master"), ("imgVideos", "VideosEvt"), ("imgDistributor", "Distributor_List"), ("imgContactInfo", "Contactus") })
            {
                Tap(tile);
                Assert.Equal(page, Page);
                Back();
            }
            // These three tiles leave the app. SentIntents lists each intent as its action and
            // data, in tap order.
            Tap("imgContact");
            Tap("imgfacebook");
            Tap("imglinkedin");
            Assert.Equal(new[] { "android.intent.action.DIAL tel:5550100123", "android.intent.action.VIEW https://www.facebook.com/examplefarmsupply",
                "android.intent.action.VIEW https://www.linkedin.com/company/example-farm-supply/" }, Device.SentIntents.Select(i => i.ToString()));
        }

        [Fact]
        public void DistributorsOfTheUsersDistrictShowNameMobileAndAddress()
        {
            Start();
            Drawer("C_Nav_Drstibuters");
            Assert.Equal(new[] { "Shree Krishi Kendra 5550100201 Market Yard, Pune", "Baliraja Agro Agencies 5550100202 Station Road, Baramati" }, Rows("listView1"));
            // Tapping a distributor toasts its name.
            Row("listView1", 1);
            Assert.Equal("Baliraja Agro Agencies", Device.Toasts.Last());
        }

        [Fact]
        public void ACategoryOpensItsProductsAndAProductItsDescriptionAndBack()
        {
            Start();
            Drawer("C_Nav_Categories");
            Assert.Equal(new[] { "Fungicides", "Insecticides", "Herbicides", "Plant Growth Regulators" }, Rows("lvCategory"));
            Row("lvCategory", 0);
            Assert.Equal("Fungicides_List", Page);
            Assert.Equal(new[] { "Quarizeb\n\nMancozeb 75% WP", "Hexaquar\n\nHexaconazole 5% SC" }, Rows("tblProductsList"));
            // Row takes the raw child index, which counts table children that Rows leaves out for
            // having no text, so index 2 lands on the second listed product.
            Row("tblProductsList", 2);
            Assert.Equal("Product_Description", Page);
            Assert.Equal("Hexaquar", Text("PdName"));
            Assert.Equal("Hexaconazole 5% SC", Text("PdTechName"));
            Assert.Contains("<table>", View<Android.Webkit.WebView>("PdDescTable").Data);
            Back();
            Assert.Equal("Fungicides_List", Page);
            Back();
            Assert.Equal("Category_list", Page);
        }

        [Fact]
        public void TreatmentGoesCropGroupProblemProductsDescriptionAndBack()
        {
            Start();
            Drawer("C_Nav_Treatment");
            // The crop at position 4 leads to its four problem groups. Back then walks the same
            // path in reverse to Home.
            Row("lvdisease", 4);
            Assert.Equal("Disease_Name", Page);
            Assert.Equal(new[] { "Insects", "Diseases", "Weeds", "Growth" }, Rows("lvdiseasename"));
            Row("lvdiseasename", 0);
            Assert.Equal("Disease_Details", Page);
            Assert.Equal("PADDY - Insects", Text("txtDiseaseGroup"));
            Assert.Equal(new[] { "Stem Borer", "Brown Plant Hopper" }, Rows("lvDiseaseDetails"));
            Row("lvDiseaseDetails", 0);
            Assert.Equal("CropDiseaseNew", Page);
            Assert.Equal("Stem Borer", Text("txtDiseaseName"));
            Assert.Contains("Dosage : 0.5 ml per litre", Rows("grdCropDiseaseNew"));
            Row("grdCropDiseaseNew", 0);
            Assert.Equal("Quarimida", Text("PdName"));
            foreach (var page in new[] { "CropDiseaseNew", "Disease_Details", "Disease_Name", "Disease_Master", "HomeFragment" })
            {
                Back();
                Assert.Equal(page, Page);
            }
        }

        [Fact]
        public void DiseaseNameKeepsOnlyTheFourKnownGroupsInResponseOrder()
        {
            // "Nematodes" and the lowercase "insects" are expected to be dropped, while the kept
            // groups follow response order rather than a fixed order.
            var groups = new[] { "Growth", "Nematodes", "Weeds", "insects", "Diseases", "Insects" };
            Up(Data("diseases.json", "[" + string.Join(",", groups.Select(g => "{\"CropId\":\"" + Paddy + "\",\"DiseaseName\":\"" + g + "\"}")) + "]"));
            try
            {
                Start();
                Drawer("C_Nav_Treatment");
                Row("lvdisease", 4);
                // Expected order Growth, Weeds, Diseases, Insects.
                Assert.Equal(new[] { "Growth", "Weeds", "Diseases", "Insects" }, Rows("lvdiseasename"));
            }
            finally
            {
                // Up with no directory restarts the server on its default data.
                Up();
            }
        }

        [Fact]
        public void AVideoRowOpensVideoPlayWithItsHeadingAndUrl()
        {
            Start();
            Drawer("C_Nav_Events");
            Assert.Equal(new[] { "Spraying Quarimida on cotton", "Late blight control in potato" }, Rows("tblDisListView"));
            Assert.NotNull(((ImageView)((TableRow)View<TableLayout>("tblDisListView").GetChildAt(0)).GetChildAt(0)).Bitmap);
            // As with the products table, index 3 counts rows Rows skips and lands on the second
            // listed video.
            Row("tblDisListView", 3);
            Assert.Equal("Video_Play", Page);
            Assert.Equal("Late blight control in potato", Text("txtVideoHeading"));
            Assert.StartsWith("https://www.youtube.com/embed/", View<Android.Webkit.WebView>("webVideo").Url);
        }

        [Fact]
        public void AFailedServiceCallLeavesThePageOpenAndEmpty()
        {
            Start();
            // Each page must still open and stay empty with the server down, and no crash may be
            // recorded.
            Down();
            try
            {
                Drawer("C_Nav_Categories");
                Assert.Equal("Category_list", Page);
                Assert.Empty(Rows("lvCategory"));
                Drawer("C_Nav_Drstibuters");
                Assert.Empty(Rows("listView1"));
                Drawer("C_Nav_Events");
                Assert.Empty(Rows("tblDisListView"));
                Drawer("C_Nav_Treatment");
                Row("lvdisease", 4);
                Assert.Equal("Disease_Name", Page);
                Assert.Empty(Rows("lvdiseasename"));
                Drawer("C_Nav_Products");
                Assert.Equal("HomeFragment", Page);
                Assert.Null(Device.Crashed);
            }
            finally
            {
                Up();
            }
        }

        [Fact]
        public void AMissingImageLeavesOnlyItsPictureEmpty()
        {
            // Replaces the images list so the crop disease and product pictures stay empty, while
            // their texts, the video rows and the absence of dialogs must be unaffected.
            Up(Data("images.json", "[\"Demo\",\"-D09\",\"-P201\",\"-QxVid0002\"]"));
            try
            {
                Start();
                Drawer("C_Nav_Treatment");
                Row("lvdisease", 4);
                Row("lvdiseasename", 0);
                Row("lvDiseaseDetails", 0);
                Assert.Null(View<ImageView>("cropDiseaseImage").Bitmap);
                Assert.Contains("Dosage : 0.5 ml per litre", Rows("grdCropDiseaseNew"));
                Row("grdCropDiseaseNew", 0);
                Assert.Equal("Quarimida", Text("PdName"));
                Assert.Null(View<ImageView>("image_view_of_plant").Bitmap);
                Assert.Empty(Device.Dialogs);
                Drawer("C_Nav_Events");
                Assert.Equal(new[] { "Spraying Quarimida on cotton", "Late blight control in potato" }, Rows("tblDisListView"));
            }
            finally
            {
                Up();
            }
        }

        [Fact]
        public void NewsDetailsShowsTheImageAndTextOfItsExtras()
        {
            Start();
            const string png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";
            // The test expects the Image extra to decode to a bitmap one pixel wide, and the News
            // extra to reach the WebView unchanged.
            Application.Context.StartActivity(new Intent(Application.Context, typeof(News_Details)).PutExtra("Image", png).PutExtra("News", "<p>Sowing starts</p>"));
            Idle();
            Assert.IsType<News_Details>(Device.Top);
            Assert.Equal(1, View<ImageView>("News_Img").Bitmap.Width);
            Assert.Equal("<p>Sowing starts</p>", View<Android.Webkit.WebView>("txtTableDesc").Data);
        }

        [Fact]
        public void DialogFragment2ButtonsEachToast()
        {
            Start();
            foreach (var (button, toast) in new[] { ("Delete", "Deleted!"), ("Cancel", "Cancelled!") })
            {
                // A new instance is shown on each pass, since each button press closes the dialog.
                DialogFragment2.NewInstance(new Bundle()).Show(Device.Top.FragmentManager, "confirm");
                Assert.Equal(new[] { "Confirm delete" }, Dialogs);
                Button(button);
                Assert.Equal(toast, Device.Toasts.Last());
                Assert.Empty(Dialogs);
            }
        }

        [Fact]
        public void FeedBackShowsItsPageInTheFrame()
        {
            Start();
            // Feed_Back is put into the frame by a direct transaction, and it must be the
            // manager's only fragment and have a view.
            Device.Top.FragmentManager.BeginTransaction().Replace(Resource.Id.frameLayout, new Feed_Back()).Commit();
            Idle();
            Assert.Equal("Feed_Back", Page);
            Assert.NotNull(Device.Top.FragmentManager.Fragments.Single().View);
        }
    }
}
