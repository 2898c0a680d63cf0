// Stand-in of the Android support libraries (v4, v7 appcompat, design) for running the app here:
// the drawer, navigation view, toolbar and action bar, and the view holder base.
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.Widget
{
    public class DrawerLayout : ViewGroup
    {
        public DrawerLayout(Context context) : base(context)
        {
        }

        public IDrawerListener DrawerListener { get; private set; }

        public void SetDrawerListener(IDrawerListener listener) => DrawerListener = listener;

        /// <summary>
        /// Nothing is closed here, while Android closes every open drawer.
        /// </summary>
        public void CloseDrawers()
        {
        }

        public interface IDrawerListener
        {
        }
    }
}

namespace Android.Support.Design.Widget
{
    // Its menu comes from app:menu and its header, a child view, from app:headerLayout.
    public class NavigationView : FrameLayout
    {
        public NavigationView(Context context) : base(context)
        {
        }

        public IMenu Menu { get; } = new Android.Views.Menu();
        public ColorStateList ItemIconTintList { get; set; }

        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

        public View GetHeaderView(int index) => GetChildAt(index);

        // The user taps a drawer item.
        public void SelectItem(int id) =>
            NavigationItemSelected?.Invoke(this, new NavigationItemSelectedEventArgs(true, Menu.FindItem(id)));

        internal override void OnInflate(Func<string, string> attribute, LayoutInflater inflater)
        {
            if (attribute("menu") != null)
            {
                new MenuInflater(Context).Inflate(Resources.App.IdOf(attribute("menu")), Menu);
            }
            if (attribute("headerLayout") != null)
            {
                inflater.Inflate(Resources.App.IdOf(attribute("headerLayout")), this, true);
            }
        }

        public class NavigationItemSelectedEventArgs : EventArgs
        {
            public NavigationItemSelectedEventArgs(bool handled, IMenuItem menuItem)
            {
                Handled = handled;
                MenuItem = menuItem;
            }

            public bool Handled { get; set; }
            public IMenuItem MenuItem { get; }
        }
    }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context)
        {
        }

        public string Title { get; set; }
    }

    public class RecyclerView : ViewGroup
    {
        public RecyclerView(Context context) : base(context)
        {
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView;
            }

            public View ItemView { get; }
        }
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Activity
    {
        public ActionBar SupportActionBar { get; private set; }

        public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar) => SupportActionBar = new ActionBar(toolbar);
    }

    public class ActionBar : Java.Lang.Object
    {
        readonly Android.Support.V7.Widget.Toolbar toolbar;

        internal ActionBar(Android.Support.V7.Widget.Toolbar toolbar)
        {
            this.toolbar = toolbar;
        }

        public void SetTitle(int resId) => toolbar.Title = Resources.App.GetString(resId);

        /// <summary>
        /// These three action bar setters do nothing here.
        /// </summary>
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
        {
        }

        public void SetDisplayShowHomeEnabled(bool showHome)
        {
        }

        public void SetHomeAsUpIndicator(int resId)
        {
        }
    }

    public class ActionBarDrawerToggle : Java.Lang.Object, Android.Support.V4.Widget.DrawerLayout.IDrawerListener
    {
        /// <summary>
        /// Every argument is ignored here, and the toggle never reacts to the drawer.
        /// </summary>
        public ActionBarDrawerToggle(Activity activity, Android.Support.V4.Widget.DrawerLayout drawerLayout, Android.Support.V7.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
        }

        /// <summary>
        /// This does nothing here, while Android syncs the drawer indicator with the drawer's
        /// state.
        /// </summary>
        public void SyncState()
        {
        }
    }
}

// The app only imports the namespaces below.
namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
    }
}

namespace Android.Support.V4.View
{
    public static class ViewCompat
    {
    }
}

namespace Android.Support.V4.Content.Res
{
    public static class ResourcesCompat
    {
    }
}

namespace Android.Support.V7.Widget.Helper
{
    public class ItemTouchHelper
    {
    }
}
