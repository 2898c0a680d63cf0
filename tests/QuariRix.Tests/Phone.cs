using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;
using QuariRix.Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuariRix.Tests
{
    // Plays the phone for the tests, as stubs/Device does for a user: the app runs on the Android
    // stand-in and reaches KisanServer through the proxy setting.
    static class Phone
    {
        static ServerHandle server;
        static int port;

        public static string StoreDir => Server.StoreDir;

        static ServerHandle Server
        {
            get
            {
                if (server == null)
                {
                    Up();
                }
                return server;
            }
        }

        // Starts the server on the port the app's proxy setting names, on edited data if given.
        public static void Up(string dataDir = null)
        {
            server?.Dispose();
            server = KisanServer.Start(dataDir, port, server?.StoreDir);
            port = server.Port;
            server.SetEnvironment();
        }

        public static void Down() => server.Dispose();

        // A copy of the server's data with one file replaced.
        public static string Data(string file, string json)
        {
            var dir = Directory.CreateTempSubdirectory("kisandata-").FullName;
            foreach (var f in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/KisanServer/data")))
            {
                File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
            }
            File.WriteAllText(Path.Combine(dir, file), json);
            return dir;
        }

        // A new install; a registered user lives in Maharashtra, Pune.
        public static void Start(bool registered = true)
        {
            _ = Server;
            Device.DataDir = Directory.CreateTempSubdirectory("quaririx-").FullName;
            if (registered)
            {
                Application.Context.GetSharedPreferences("UserInfo", FileCreationMode.Private).Edit()
                    .PutString("Username", "u1").PutString("State", "Maharashtra").PutString("District", "Pune").Commit();
            }
            Restart();
        }

        public static void Restart()
        {
            Device.Start(typeof(MainActivity).Assembly);
            Assert.Empty(Device.MainThreadRequests);
        }

        public static int Id(string name) => Resources.App.IdOf("@id/" + name);

        public static T View<T>(string id) where T : View => Device.Top.FindViewById<T>(Id(id));

        public static string Text(string id) => View<TextView>(id).Text;

        // Lets the app work until it waits for the user; its main thread must not wait on the network.
        public static void Idle()
        {
            Looper.MainLooper.RunUntilIdle();
            Assert.Empty(Device.MainThreadRequests);
        }

        public static void Tap(string id)
        {
            View<View>(id).PerformClick();
            Idle();
        }

        public static void Drawer(string item)
        {
            View<NavigationView>("nav_view").SelectItem(Id(item));
            Idle();
        }

        public static void Row(string id, int n)
        {
            var view = View<View>(id);
            if (view is AdapterView list)
            {
                list.PerformItemClick(null, n, n);
            }
            else
            {
                ((ViewGroup)view).GetChildAt(n).PerformClick();
            }
            Idle();
        }

        public static void Type(string id, string text) => View<EditText>(id).Text = text;

        public static void Pick(string id, string item)
        {
            var spinner = View<Spinner>(id);
            spinner.SetSelection(Enumerable.Range(0, spinner.Adapter.Count).First(i => spinner.GetItemAtPosition(i).ToString() == item));
            Idle();
        }

        public static void Back()
        {
            Device.PressBack();
            Idle();
        }

        public static void Button(string label)
        {
            Device.PressDialogButton(label);
            Idle();
        }

        // The fragment shown in MainActivity's frame.
        public static string Page => Device.Top.FragmentManager.Fragments.Single(f => f.IsVisible).GetType().Name;

        // Each row of a list, spinner or table as one line of its texts.
        public static string[] Rows(string id)
        {
            var view = View<View>(id);
            return view is AdapterView list
                ? Enumerable.Range(0, list.Adapter?.Count ?? 0).Select(i => Line(list.Adapter.GetView(i, null, list))).ToArray()
                : Enumerable.Range(0, ((ViewGroup)view).ChildCount).Select(i => Line(((ViewGroup)view).GetChildAt(i))).Where(s => s != "").ToArray();
        }

        static string Line(View view) => view is TextView t ? t.Text
            : view is ViewGroup g ? string.Join(" ", Enumerable.Range(0, g.ChildCount).Select(i => Line(g.GetChildAt(i))).Where(s => s != "")) : "";

        public static string[] Dialogs => Device.Dialogs.OfType<AlertDialog>().Where(d => !(d is ProgressDialog)).Select(d => d.Title).ToArray();
    }
}
