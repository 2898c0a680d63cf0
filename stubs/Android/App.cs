// Stand-in of the Android platform (Android.App) for running the app here: activities, fragments
// and dialogs, and Device, the phone that the host (stubs/Device) or a test drives.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public bool NoHistory { get; set; }
    }

    // The phone: the app's activity stack, what it shows (toasts, dialogs, permission requests),
    // what it sends out (intents for other apps), its clock and its data folder.
    public static class Device
    {
        static Assembly app;

        public static string DataDir { get; set; } = Environment.GetEnvironmentVariable("ANDROID_DATA") ?? Path.Combine(AppContext.BaseDirectory, "data");
        public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.P;
        public static List<Activity> Activities { get; } = new List<Activity>();
        public static Activity Top => Activities.LastOrDefault();
        public static List<string> Toasts { get; } = new List<string>();
        public static List<Dialog> Dialogs { get; } = new List<Dialog>();
        public static List<Intent> SentIntents { get; } = new List<Intent>();
        public static string[] PermissionRequest { get; private set; }
        public static Exception Crashed { get; private set; }
        public static int? ExitCode { get; private set; }

        // Requests the app's main thread waited on: the screen froze for each.
        public static List<string> MainThreadRequests { get; } = new List<string>();

        static Device()
        {
            ActivitySource.AddActivityListener(new ActivityListener
            {
                ShouldListenTo = source => source.Name == "System.Net.Http",
                Sample = (ref ActivityCreationOptions<ActivityContext> options) => ActivitySamplingResult.AllData,
                ActivityStopped = request => Looper.MainLooper.Request(-1),
                ActivityStarted = request =>
                {
                    Looper.MainLooper.Request(1);
                    if (Looper.MainLooper.IsCurrentThread)
                    {
                        var url = (string)request.GetTagItem("url.full");
                        Console.Error.WriteLine("The app's main thread waits on " + url);
                        lock (MainThreadRequests)
                        {
                            MainThreadRequests.Add(url);
                        }
                    }
                },
            });
        }

        // Starts the app's launcher activity on this thread, which becomes its main thread.
        public static void Start(Assembly appAssembly)
        {
            app = appAssembly;
            Resources.Load(app);
            Looper.MainLooper.Thread = Thread.CurrentThread;
            // The app blocks threads on its requests; enough pool threads keep their replies (and
            // timers) from waiting on thread injection past the looper's quiet time.
            ThreadPool.SetMinThreads(32, 32);
            Looper.MainLooper.Clear();
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext());
            Activities.Clear();
            Dialogs.Clear();
            Toasts.Clear();
            SentIntents.Clear();
            MainThreadRequests.Clear();
            PermissionRequest = null;
            Crashed = null;
            ExitCode = null;
            var launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            StartActivity(new Intent(Application.Context, launcher));
            Looper.MainLooper.RunUntilIdle();
        }

        // Activities of the app start after the caller's code returns; other intents leave the app.
        internal static void StartActivity(Intent intent)
        {
            if (intent.Component == null || intent.Component.Assembly != app)
            {
                SentIntents.Add(intent);
                return;
            }
            Looper.MainLooper.Post(() =>
            {
                var previous = Top;
                var activity = (Activity)Activator.CreateInstance(intent.Component);
                activity.Intent = intent;
                Activities.Add(activity);
                activity.PerformCreate();
                activity.PerformResume();
                if (previous != null && previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                {
                    previous.Finish();
                }
            });
        }

        internal static void Finish(Activity activity)
        {
            bool wasTop = activity == Top;
            // The finished activity gets no pause, stop or destroy callbacks in this stub, unlike
            // Android, which runs them.
            Activities.Remove(activity);
            if (wasTop && Top != null)
            {
                Top.PerformResume();
            }
        }

        // Back closes the dialog on top, if the user may close it, before it reaches the activity.
        public static void PressBack()
        {
            var dialog = Dialogs.LastOrDefault();
            if (dialog == null)
            {
                Top?.DispatchKey(Keycode.Back);
            }
            else if (dialog.Cancelable)
            {
                dialog.Dismiss();
            }
        }

        // The dialog shown last that has a button with this label.
        public static void PressDialogButton(string label)
        {
            var dialog = Dialogs.LastOrDefault(d => d is AlertDialog a && a.Buttons.Any(b => b.Label == label)) as AlertDialog;
            if (dialog == null)
            {
                throw new ArgumentException("No open dialog has a button " + label);
            }
            var button = dialog.Buttons.First(b => b.Label == label);
            button.Handler?.Invoke(dialog, new DialogClickEventArgs(button.Which));
            dialog.Dismiss();
        }

        internal static void RequestPermissions(string[] permissions)
        {
            var wanted = permissions.Where(p => Permissions.GetString(p, "") != "granted").ToArray();
            PermissionRequest = wanted.Length > 0 ? wanted : null;
        }

        // The user's answer to the open permission request.
        public static void AnswerPermissions(bool grant)
        {
            var editor = Permissions.Edit();
            foreach (var permission in PermissionRequest ?? new string[0])
            {
                editor.PutString(permission, grant ? "granted" : "denied");
            }
            editor.Commit();
            PermissionRequest = null;
        }

        internal static bool WasDenied(string permission) => Permissions.GetString(permission, "") == "denied";

        static ISharedPreferences Permissions => Application.Context.GetSharedPreferences("device.permissions", FileCreationMode.Private);

        public static void Exit(int status)
        {
            ExitCode = status;
            Activities.Clear();
            Dialogs.Clear();
        }

        // An exception the app doesn't catch stops it, as on a phone.
        internal static void Crash(Exception ex)
        {
            Console.Error.WriteLine("The app has stopped: " + ex);
            Crashed = ex;
            Exit(1);
        }
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
        FragmentManager fragmentManager;
        bool created;

        public Intent Intent { get; set; }
        public View ContentView { get; private set; }
        public IMenu OptionsMenu { get; private set; }
        public bool IsFinishing => !Device.Activities.Contains(this);
        public FragmentManager FragmentManager => fragmentManager ??= new FragmentManager(this);
        public LayoutInflater LayoutInflater => new LayoutInflater(this);
        public MenuInflater MenuInflater => new MenuInflater(this);

        internal void PerformCreate() => OnCreate(null);

        internal void PerformResume()
        {
            OnResume();
            if (!created)
            {
                created = true;
                var menu = new Menu();
                if (OnCreateOptionsMenu(menu))
                {
                    OptionsMenu = menu;
                }
            }
        }

        internal void DispatchKey(Keycode keyCode)
        {
            var e = new KeyEvent(KeyEventActions.Down, keyCode);
            OnKeyDown(keyCode, e);
            if (e.IsTracking && keyCode == Keycode.Back)
            {
                OnBackPressed();
            }
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        public void SetContentView(int layoutResID) => ContentView = LayoutInflater.Inflate(layoutResID, null);

        public T FindViewById<T>(int id) where T : View => ContentView?.FindViewById<T>(id);

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                e.StartTracking();
                return true;
            }
            return false;
        }

        public virtual void OnBackPressed()
        {
            if (!FragmentManager.PopBackStackImmediate())
            {
                Finish();
            }
        }

        public void Finish() => Device.Finish(this);

        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread)
            {
                action();
            }
            else
            {
                Looper.MainLooper.Post(action);
            }
        }

        /// <summary>
        /// Does nothing in this stub, whereas Android plays the given transition animations.
        /// </summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim)
        {
        }

        public bool ShouldShowRequestPermissionRationale(string permission) => Device.WasDenied(permission);

        /// <summary>
        /// The requestCode is ignored and no result callback ever reaches the activity in this
        /// stub, unlike Android, which calls OnRequestPermissionsResult with that code.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode) => Device.RequestPermissions(permissions);
    }

    public class Fragment : Java.Lang.Object
    {
        bool created;

        public Activity Activity { get; internal set; }
        public FragmentManager FragmentManager { get; internal set; }
        public Bundle Arguments { get; set; }
        public View View { get; internal set; }
        internal int ContainerId { get; set; }
        public bool IsVisible => View != null && !Activity.IsFinishing;

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnActivityCreated(Bundle savedInstanceState)
        {
        }

        public void StartActivity(Intent intent) => Activity.StartActivity(intent);

        // Shows the fragment in its container: its view is made again each time it is added.
        internal void Attach(FragmentManager manager, ViewGroup container)
        {
            FragmentManager = manager;
            Activity = manager.Activity;
            if (!created)
            {
                created = true;
                OnCreate(null);
            }
            View = OnCreateView(Activity.LayoutInflater, container, null);
            if (View != null)
            {
                // When no view has the container id, the fragment is left unshown in this stub,
                // whereas Android throws an IllegalArgumentException saying no view was found for
                // the id.
                container?.AddView(View);
            }
            OnActivityCreated(null);
        }

        internal void Detach()
        {
            View?.Parent?.RemoveView(View);
            View = null;
        }

        public override string ToString() => GetType().Name + "{" + RuntimeHelpers.GetHashCode(this).ToString("x") + "}";
    }

    public class FragmentManager
    {
        readonly List<Fragment> added = new List<Fragment>();
        readonly Stack<List<(bool add, Fragment fragment)>> backStack = new Stack<List<(bool, Fragment)>>();

        internal FragmentManager(Activity activity)
        {
            Activity = activity;
        }

        internal Activity Activity { get; }

        public IList<Fragment> Fragments => added.ToList();

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        // Runs a transaction's steps; a replace removes what stands in the container first.
        internal void Execute(List<(string op, int container, Fragment fragment)> steps, bool addToBackStack)
        {
            var done = new List<(bool add, Fragment fragment)>();
            foreach (var (op, container, fragment) in steps)
            {
                if (op == "replace")
                {
                    foreach (var old in added.Where(f => f.ContainerId == container).ToList())
                    {
                        Remove(old);
                        done.Add((false, old));
                    }
                }
                if (op == "remove")
                {
                    Remove(fragment);
                    done.Add((false, fragment));
                }
                else
                {
                    fragment.ContainerId = container;
                    // Adding a fragment that is already added puts it in the list a second time in
                    // this stub, whereas Android throws an IllegalStateException.
                    Add(fragment);
                    done.Add((true, fragment));
                }
            }
            if (addToBackStack)
            {
                backStack.Push(done);
            }
        }

        void Add(Fragment fragment)
        {
            added.Add(fragment);
            fragment.Attach(this, Activity.FindViewById<ViewGroup>(fragment.ContainerId));
        }

        void Remove(Fragment fragment)
        {
            added.Remove(fragment);
            fragment.Detach();
        }

        // Undoes the last transaction put on the back stack; false when there is none.
        internal bool PopBackStackImmediate()
        {
            if (backStack.Count == 0)
            {
                return false;
            }
            foreach (var (add, fragment) in Enumerable.Reverse(backStack.Pop()))
            {
                if (add)
                {
                    Remove(fragment);
                }
                else
                {
                    Add(fragment);
                }
            }
            return true;
        }
    }

    public class FragmentTransaction
    {
        readonly FragmentManager manager;
        readonly List<(string op, int container, Fragment fragment)> steps = new List<(string, int, Fragment)>();
        bool addToBackStack;

        internal FragmentTransaction(FragmentManager manager)
        {
            this.manager = manager;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Step("add", containerViewId, fragment);

        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Step("replace", containerViewId, fragment);

        public FragmentTransaction Remove(Fragment fragment) => Step("remove", fragment.ContainerId, fragment);

        public FragmentTransaction AddToBackStack(string name)
        {
            addToBackStack = true;
            return this;
        }

        // As on a phone, the steps run on the main thread after the caller's code returns.
        public int Commit()
        {
            Looper.MainLooper.Post(() => manager.Execute(steps, addToBackStack));
            // Always 0 in this stub, whereas Android returns the back stack entry id after
            // AddToBackStack and a negative number otherwise.
            return 0;
        }

        FragmentTransaction Step(string op, int container, Fragment fragment)
        {
            steps.Add((op, container, fragment));
            return this;
        }
    }

    public class DialogFragment : Fragment
    {
        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => null;

        public void Show(FragmentManager manager, string tag)
        {
            FragmentManager = manager;
            Activity = manager.Activity;
            // The dialog is shown at once and the fragment is never added to the manager or taken
            // through OnCreate and OnCreateView in this stub, whereas Android commits a
            // transaction that adds it.
            OnCreateDialog(null)?.Show();
        }
    }

    public class Dialog : Java.Lang.Object
    {
        public bool Cancelable { get; private set; } = true;

        public void SetCancelable(bool flag) => Cancelable = flag;

        public void Show() => Device.Dialogs.Add(this);

        public void Dismiss() => Device.Dialogs.Remove(this);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    public class AlertDialog : Dialog
    {
        public string Title { get; protected set; }
        public string Message { get; protected set; }
        public List<(string Label, int Which, EventHandler<DialogClickEventArgs> Handler)> Buttons { get; } = new List<(string, int, EventHandler<DialogClickEventArgs>)>();

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog = new AlertDialog();

            public Builder(Context context)
            {
            }

            public Builder SetTitle(string title)
            {
                dialog.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                dialog.Message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                // Calling this again adds another button in this stub, whereas Android replaces
                // the earlier positive button; the negative button behaves the same way.
                dialog.Buttons.Add((text, -1, handler));
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Buttons.Add((text, -2, handler));
                return this;
            }

            /// <summary>
            /// Every call returns the same dialog instance in this stub, whereas Android builds a
            /// new AlertDialog on each Create.
            /// </summary>
            public AlertDialog Create() => dialog;
        }
    }

    public enum ProgressDialogStyle { Spinner = 0, Horizontal = 1 }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context)
        {
        }

        public bool Indeterminate { get; set; }
        public ProgressDialogStyle Style { get; private set; }

        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate)
        {
            var dialog = new ProgressDialog(context) { Title = title, Message = message, Indeterminate = indeterminate };
            dialog.Show();
            return dialog;
        }

        public void SetProgressStyle(ProgressDialogStyle style) => Style = style;

        public void SetMessage(string message) => Message = message;

    }
}
