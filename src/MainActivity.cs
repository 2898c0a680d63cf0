/*
 * Hosts a single content frame behind a side navigation drawer and swaps fragments into it.
 * OnCreate styles the drawer menu with a font asset, wires the drawer toggle and the item handler,
 * and adds HomeFragment as the first page. Each drawer selection replaces the frame's fragment
 * with a new instance and pushes that transaction onto the back stack. The back key is handled in
 * OnKeyDown, which finds the visible fragment by its type name and replaces it with a fixed parent
 * page, so going back follows that map rather than popping the stack. On the home page, two back
 * presses within two seconds open an exit confirmation.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;

namespace QuariRix
{
    [Activity(Label = "Peldenia Kisan",  MainLauncher = false )]
    public class MainActivity : AppCompatActivity
    {
        /// <summary>
        /// Kept as a field so the item handler can close the drawer after every selection.
        /// </summary>
        DrawerLayout drawerLayout;
        /// <summary>
        /// Header views, looked up once in OnCreate from the navigation header.
        /// </summary>
        private ImageView imgProfile;
        private TextView txtName; 
        /// <summary>
        /// Set by the first back press on the home page and cleared by a delayed callback 2000 ms
        /// later; a second press while it is true opens the exit dialog.
        /// </summary>
        private bool doubleBackToExitPressedOnce = false;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The layout must be set before the lookups below, since every FindViewById call
            // searches it.
            SetContentView(Resource.Layout.MainLayout);
                try
                {
                drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                // Registering the toolbar as the support action bar makes SupportActionBar
                // available for the title and home-indicator calls that follow.
                SetSupportActionBar(toolbar);
                SupportActionBar.SetTitle(Resource.String.app_name);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                SupportActionBar.SetDisplayShowHomeEnabled(true);
                // The home indicator shows the menu drawable in place of the default up arrow.
                SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.nav_menu);
                var navigationView = FindViewById<NavigationView>(Resource.Id.nav_view);
                // Clearing the tint list keeps the menu icons in their own colours instead of a
                // single tint.
                navigationView.ItemIconTintList = null;
                Typeface fonts = Typeface.CreateFromAsset(this.Assets, "Arcon-Regular.otf");
                int size = navigationView.Menu.Size();
                // Each top-level menu title is rebuilt as a SpannableString with a
                // CustomTypefaceSpan running from 0 to its full length, so the whole title draws
                // in the loaded font; an 8-character title gets a span over 0 to 8.
                for (int i = 0; i < size; i++)
                {
                    IMenuItem menuItem = navigationView.Menu.GetItem(i);
                    if (menuItem != null)
                    {
                        // TitleFormatted may already carry spans; ToString keeps only the plain
                        // text, which is then given the new span.
                        var value = menuItem.TitleFormatted.ToString();
                        SpannableString s = new SpannableString(value);
                        s.SetSpan(new CustomTypefaceSpan(fonts), 0, value.Length, 0);
                        menuItem.SetTitle(s);

                    }
                }
                // Index 0 is the first header view of the navigation view.
                View headerView = navigationView.GetHeaderView(0);
                imgProfile = headerView.FindViewById<ImageView>(Resource.Id.imgProfile);
                txtName = headerView.FindViewById<TextView>(Resource.Id.NavHeadername);
                txtName.Typeface = fonts;
                // Selections go to NavigationView_NavigationItemSelected, which swaps the page and
                // then closes the drawer.
                navigationView.NavigationItemSelected += NavigationView_NavigationItemSelected;
                // The toggle links the drawer to the toolbar button and uses the two string
                // resources for open and close; SyncState then aligns the indicator with the
                // drawer's current state.
                var drawerToggle = new ActionBarDrawerToggle(this, drawerLayout, toolbar, Resource.String.navigation_drawer_open, Resource.String.navigation_drawer_close);
                drawerLayout.SetDrawerListener(drawerToggle);
                drawerToggle.SyncState();
                // The first page is added rather than replaced because the frame starts empty, and
                // it goes on the back stack like every later page.
                var transaction = this.FragmentManager.BeginTransaction();
                transaction.AddToBackStack(null);
                transaction.Add(Resource.Id.frameLayout, new HomeFragment());
                transaction.Commit();
             }
                catch(Exception ex)
                {

                }
            
        }

        /// <summary>
        /// Each time the activity returns to the foreground, the action bar title is reset to the
        /// app name.
        /// </summary>
        protected override void OnResume()
        {
            SupportActionBar.SetTitle(Resource.String.app_name);
            base.OnResume();
        }

        /// <summary>
        /// Maps each drawer item id to a new fragment instance that replaces the frame content,
        /// with every swap pushed on the back stack; an id with no case changes nothing but still
        /// closes the drawer.
        /// </summary>
        private void NavigationView_NavigationItemSelected(object sender, NavigationView.NavigationItemSelectedEventArgs e)
        {

            switch (e.MenuItem.ItemId)
            {
                // Products opens HomeFragment, the same page shown at start-up.
                case Resource.Id.C_Nav_Products:
                    var CropTransaction = this.FragmentManager.BeginTransaction();
                    CropTransaction.Replace(Resource.Id.frameLayout, new HomeFragment()).AddToBackStack(null).Commit();
                    this.OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                    break;
                case Resource.Id.C_Nav_Drstibuters:
                    var transaction = this.FragmentManager.BeginTransaction();

                    transaction.Replace(Resource.Id.frameLayout, new Distributor_List()).AddToBackStack(null).Commit();
                    this.OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                    break;
                case Resource.Id.C_Nav_Categories:
                    var CatTransaction = this.FragmentManager.BeginTransaction();
                    CatTransaction.Replace(Resource.Id.frameLayout, new Category_list()).AddToBackStack(null).Commit();
                    this.OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                    break;
                case Resource.Id.C_Nav_Events:
                    var EvtTransaction = this.FragmentManager.BeginTransaction();
                    EvtTransaction.Replace(Resource.Id.frameLayout, new VideosEvt()).AddToBackStack(null).Commit();
                    this.OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                    break;
                case Resource.Id.C_Nav_Contactus:
                    var ConTransaction = this.FragmentManager.BeginTransaction();
                    ConTransaction.Replace(Resource.Id.frameLayout, new Contactus()).AddToBackStack(null).Commit();
                    this.OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                    break;
                case Resource.Id.C_Nav_AboutUs:
                    var AboutTransaction = this.FragmentManager.BeginTransaction();
                    AboutTransaction.Replace(Resource.Id.frameLayout, new About_Us()).AddToBackStack(null).Commit();
                    this.OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                    break;

                // Treatment opens Disease_Master, the root of the disease chain that OnKeyDown
                // walks back up from Disease_Details to Disease_Name to Disease_Master.
                case Resource.Id.C_Nav_Treatment:
                    var PestTransaction = this.FragmentManager.BeginTransaction();
                    PestTransaction.Replace(Resource.Id.frameLayout, new Disease_Master()).AddToBackStack(null).Commit();
                    this.OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                    break;

            }
            drawerLayout.CloseDrawers();
        }

        /// <summary>
        /// Inflates the action_items menu and forces the notification item visible, then leaves the
        /// result to the base implementation.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.action_items, menu);
            if (menu != null)
            {
                menu.FindItem(Resource.Id.menu_notification).SetVisible(true);
            }
            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Home taps are consumed here with no further action. The notification item starts
        /// MainActivity again, and because no launch mode or intent flags are set, a new instance
        /// stacks over this one.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    return true;
                case Resource.Id.menu_notification:
                    StartActivity(typeof(MainActivity));
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Handles only the back key. For each visible fragment, it compares the text of ToString()
        /// before the first '{' with a fragment class name and commits a replacement with that
        /// page's parent. The base implementation is never called.
        /// </summary>
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (e.KeyCode == Keycode.Back)
            {
                IList<Android.App.Fragment> fragmentList = FragmentManager.Fragments;
                foreach (Android.App.Fragment fragment in fragmentList)
                {
                    if (fragment.IsVisible)
                    {
                        // The comparisons rely on ToString() starting with the class name followed
                        // by a '{', so index 0 holds the bare name, such as Contactus.
                        var fragmentname = fragment.ToString().Split('{');
                        // Detail pages step back to their list, so Disease_Details goes to
                        // Disease_Name.
                        if (fragmentname[0] == "Disease_Details")
                        {
                            FragmentTransaction fragmentTransaction = FragmentManager.BeginTransaction();
                            fragmentTransaction.Replace(Resource.Id.frameLayout, new Disease_Name()).AddToBackStack(null).Commit();
                            this.OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                        }
                        if (fragmentname[0] == "Disease_Name")
                        {
                            FragmentTransaction transaction = FragmentManager.BeginTransaction();
                            transaction.Replace(Resource.Id.frameLayout, new Disease_Master()).AddToBackStack(null).Commit();
                            this.OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                        }

                       


                        // CropDiseaseNew steps back to Disease_Details, one level into the disease
                        // chain.
                        if (fragmentname[0] == "CropDiseaseNew")
                        {
                            FragmentTransaction transaction = FragmentManager.BeginTransaction();
                            transaction.Replace(Resource.Id.frameLayout, new Disease_Details()).AddToBackStack(null).Commit();
                            this.OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                        }
                        // Category_list returns to the home page, while Fungicides_List below
                        // returns to Category_list, giving home, then categories, then the list.
                        if (fragmentname[0] == "Category_list")
                        {
                            FragmentTransaction transaction = FragmentManager.BeginTransaction();
                            transaction.Replace(Resource.Id.frameLayout, new HomeFragment()).AddToBackStack(null).Commit();
                            this.OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                        }
                        if (fragmentname[0] == "Fungicides_List")
                        {
                            FragmentTransaction transaction = FragmentManager.BeginTransaction();
                            transaction.Replace(Resource.Id.frameLayout, new Category_list()).AddToBackStack(null).Commit();
                            this.OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                        }
                        // Distributors, About, events, contact and the disease master all return
                        // straight to HomeFragment.
                        if (fragmentname[0] == "Distributor_List")
                        {
                            FragmentTransaction transaction = FragmentManager.BeginTransaction();
                            transaction.Replace(Resource.Id.frameLayout, new HomeFragment()).AddToBackStack(null).Commit();
                            this.OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                        }
                        if (fragmentname[0] == "About_Us")
                        {
                            FragmentTransaction transaction = FragmentManager.BeginTransaction();
                            transaction.Replace(Resource.Id.frameLayout, new HomeFragment()).AddToBackStack(null).Commit();
                            this.OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                        }
                        if (fragmentname[0] == "About_Us")
                        {
                            FragmentTransaction transaction = FragmentManager.BeginTransaction();
                            transaction.Replace(Resource.Id.frameLayout, new HomeFragment()).AddToBackStack(null).Commit();
                            this.OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                        }
                        if (fragmentname[0] == "VideosEvt")
                        {
                            FragmentTransaction transaction = FragmentManager.BeginTransaction();
                            transaction.Replace(Resource.Id.frameLayout, new HomeFragment()).AddToBackStack(null).Commit();
                            this.OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                        }
                        if (fragmentname[0] == "Contactus")
                        {
                            FragmentTransaction transaction = FragmentManager.BeginTransaction();
                            transaction.Replace(Resource.Id.frameLayout, new HomeFragment()).AddToBackStack(null).Commit();
                            this.OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                        }


                        if (fragmentname[0] == "Product_Description")
                        {
                            // Product_Description has two possible parents, and the From value
                            // stored in the ProductDescription preferences chooses between them:
                            // PLIST leads back to Fungicides_List and CDIS to CropDiseaseNew. Any
                            // other stored value, or none, matches neither branch and leaves the
                            // page in place.
                            ISharedPreferences prefs = global::Android.App.Application.Context.GetSharedPreferences("ProductDescription", FileCreationMode.Private);

                            var From = prefs.GetString("From", String.Empty);
                            if (From == "PLIST")
                            {
                                FragmentTransaction transaction = FragmentManager.BeginTransaction();
                                transaction.Replace(Resource.Id.frameLayout, new Fungicides_List()).AddToBackStack(null).Commit();
                                this.OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                            }
                            if (From == "CDIS")
                            {
                                FragmentTransaction transaction = FragmentManager.BeginTransaction();
                                transaction.Replace(Resource.Id.frameLayout, new CropDiseaseNew()).AddToBackStack(null).Commit();
                                this.OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                            }
                        }
                        if (fragmentname[0] == "Disease_Master")
                        {
                            FragmentTransaction transaction = FragmentManager.BeginTransaction();
                            transaction.Replace(Resource.Id.frameLayout, new HomeFragment()).AddToBackStack(null).Commit();
                            this.OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                        }

                        // On the home page the first press only sets the exit flag and shows a
                        // toast, and a second press inside the 2000 ms window shows the dialog.
                        // For example, presses at 0 s and 1.5 s open the dialog, while a press at
                        // 2.5 s sets the flag again.
                        if (fragmentname[0] == "HomeFragment")
                        {
                            if (doubleBackToExitPressedOnce)
                            {
                                Android.App.AlertDialog.Builder alertDiag = new Android.App.AlertDialog.Builder(this);
                                alertDiag.SetTitle("Exit");
                                alertDiag.SetMessage("Are you want to exit");

                                alertDiag.SetPositiveButton("Ok", (senderAlert, args) =>
                                {
                                    // Ok ends the whole process with status 0 rather than only
                                    // finishing the activity.
                                    Java.Lang.JavaSystem.Exit(0);

                                });
                                alertDiag.SetNegativeButton("Cancel", (senderAlert, args) =>
                                {
                                    // Cancel puts a fresh HomeFragment in the frame.
                                    FragmentTransaction transaction = FragmentManager.BeginTransaction();
                                    transaction.Replace(Resource.Id.frameLayout, new HomeFragment()).AddToBackStack(null).Commit();
                                    this.OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                                    alertDiag.Dispose();
                                });
                                Dialog diag = alertDiag.Create();
                                diag.Show();
                                // Returning true marks the key as handled only on the path that
                                // opened the dialog.
                                return true;
                            }
                            this.doubleBackToExitPressedOnce = true;
                            Toast.MakeText(this, "Double tap to exit", ToastLength.Short).Show();
                            // A Handler built with no arguments posts to the current thread's
                            // looper, here the UI thread, so the flag is reset there after 2000
                            // ms.
                            new Handler().PostDelayed(() => { doubleBackToExitPressedOnce = false; }, 2000);
                        }
                    }
                }
            }
            // All other paths, including the page swaps above, return false.
            return false;
        }
    }
}
