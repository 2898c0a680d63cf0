/*
 * Stand-in for the phone that the app runs on. It starts KisanServer, the replacement of the hosts
 * the app calls, points the proxy setting at it, launches the app's MainLauncher activity on the
 * Android stand-in and prints the screen. Then each line of standard input is a touch:
 *   type ID TEXT | pick ID ITEM | tap ID | row ID N | drawer ID | menu ID | back | button LABEL
 *   allow | deny | start ACTIVITY [KEY=VALUE...] | wait MS | quit
 * ID is a view's or menu item's android:id; N counts a list's or table's rows from 0.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using QuariRix.Stubs;

static class Program
{
    static readonly System.Reflection.Assembly App = typeof(QuariRix.MainActivity).Assembly;

    static void Main()
    {
        using var server = KisanServer.Start(storeDir: Path.Combine(Device.DataDir, "kisanserver"));
        server.SetEnvironment();
        Device.Start(App);
        Print();
        string line;
        while (Device.Top != null && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Console.WriteLine("> " + line);
            try
            {
                Run(line.Trim().Split(' ', 3));
                Looper.MainLooper.RunUntilIdle();
            }
            catch (Exception ex)
            {
                Console.WriteLine("! " + ex.Message);
            }
            Print();
        }
    }

    static void Run(string[] c)
    {
        var rest = c.Length > 2 ? c[1] + " " + c[2] : c.Length > 1 ? c[1] : "";
        switch (c[0])
        {
            case "type": View<EditText>(c[1]).Text = c.Length > 2 ? c[2] : ""; break;
            case "pick":
                var spinner = View<Spinner>(c[1]);
                spinner.SetSelection(Enumerable.Range(0, spinner.Adapter.Count).First(i => spinner.GetItemAtPosition(i).ToString() == c[2]));
                break;
            case "tap": View<View>(c[1]).PerformClick(); break;
            case "row":
                var list = View<View>(c[1]);
                int n = int.Parse(c[2]);
                // Item clicks are sent with a null view, unlike a touch on Android, where the
                // handler gets the row's view.
                if (list is AdapterView adapterView) adapterView.PerformItemClick(null, n, n);
                else ((ViewGroup)list).GetChildAt(n).PerformClick();
                break;
            case "drawer": View<NavigationView>("nav_view").SelectItem(Id(c[1])); break;
            case "menu": Device.Top.OnOptionsItemSelected(Device.Top.OptionsMenu.FindItem(Id(c[1]))); break;
            case "back": Device.PressBack(); break;
            case "button": Device.PressDialogButton(rest); break;
            case "allow": Device.AnswerPermissions(true); break;
            case "deny": Device.AnswerPermissions(false); break;
            case "start":
                var intent = new Intent(Application.Context, App.GetTypes().First(t => t.Name == c[1]));
                foreach (var pair in rest.Split(' ').Skip(1).Where(p => p.Contains('=')))
                    intent.PutExtra(pair.Split('=', 2)[0], pair.Split('=', 2)[1]);
                Application.Context.StartActivity(intent);
                break;
            case "wait": Looper.MainLooper.Advance(long.Parse(c[1])); break;
            default: throw new ArgumentException("unknown command " + c[0]);
        }
    }

    static int Id(string name) => Resources.App.IdOf("@id/" + name);

    static T View<T>(string name) where T : View =>
        Device.Top.FindViewById<T>(Id(name)) ?? throw new ArgumentException("no view " + name + " on screen");

    static void Print()
    {
        var top = Device.Top;
        if (top == null)
        {
            Console.WriteLine(Device.Crashed != null ? "(the app has stopped: " + Device.Crashed.Message + ")" : "(the app is closed)");
        }
        else
        {
            Console.WriteLine("== " + top.GetType().Name);
            if (top.OptionsMenu != null)
                Console.WriteLine("   options: " + string.Join(" | ", Items(top.OptionsMenu).Where(i => i.IsVisible).Select(Item)));
            if (top.ContentView != null) Print(top.ContentView, 1);
        }
        foreach (var dialog in Device.Dialogs.OfType<AlertDialog>())
            Console.WriteLine("   dialog: " + dialog.Title + " / " + dialog.Message + string.Concat(dialog.Buttons.Select(b => " [" + b.Label + "]")));
        if (Device.PermissionRequest != null)
            Console.WriteLine("   permission request: " + string.Join(", ", Device.PermissionRequest) + " [allow] [deny]");
        Device.Toasts.ForEach(t => Console.WriteLine("   toast: " + t));
        Device.SentIntents.ForEach(i => Console.WriteLine("   intent sent: " + i));
        Device.Toasts.Clear();
        Device.SentIntents.Clear();
    }

    static System.Collections.Generic.IEnumerable<IMenuItem> Items(IMenu menu) => Enumerable.Range(0, menu.Size()).Select(menu.GetItem);

    static string Item(IMenuItem item) => Resources.App.NameOf(item.ItemId) + " \"" + item.TitleFormatted + "\"";

    static void Print(View view, int depth)
    {
        var pad = new string(' ', depth * 2) + (view.Id != -1 && Resources.App.NameOf(view.Id) != null ? "[" + Resources.App.NameOf(view.Id) + "] " : "");
        switch (view)
        {
            case Spinner s:
                Console.WriteLine(pad + "spinner: " + (s.SelectedItemPosition >= 0 ? s.GetItemAtPosition(s.SelectedItemPosition) : "") +
                    " of (" + string.Join(" | ", Enumerable.Range(0, s.Adapter?.Count ?? 0).Select(i => s.GetItemAtPosition(i))) + ")");
                return;
            case AdapterView list:
                Console.WriteLine(pad + "list:");
                for (int i = 0; i < (list.Adapter?.Count ?? 0); i++)
                    Console.WriteLine(pad + "  " + i + ": " + Text(list.Adapter.GetView(i, null, list)));
                return;
            case TableLayout table:
                Console.WriteLine(pad + "table:");
                for (int i = 0; i < table.ChildCount; i++)
                    Console.WriteLine(pad + "  " + i + ": " + Text(table.GetChildAt(i)));
                return;
            case NavigationView nav:
                Console.WriteLine(pad + "drawer: " + string.Join(" | ", Items(nav.Menu).Select(Item)));
                return;
            case Android.Support.V7.Widget.Toolbar bar: Console.WriteLine(pad + "toolbar: " + bar.Title); return;
            case ViewGroup group:
                for (int i = 0; i < group.ChildCount; i++) Print(group.GetChildAt(i), depth + (view.Id != -1 ? 1 : 0));
                return;
            default:
                var text = Text(view);
                if (text.Length > 0 || view.Id != -1) Console.WriteLine(pad + text);
                return;
        }
    }

    // A view's content on one line.
    static string Text(View view)
    {
        switch (view)
        {
            case EditText e: return "field: " + e.Text;
            case Button b: return "button: " + b.Text;
            case TextView t: return t.Text.Replace("\n", " / ");
            case ImageView i: return i.Bitmap != null ? "(image " + i.Bitmap.Width + "x" + i.Bitmap.Height + ")" : i.Drawable != null ? "(image " + i.Drawable + ")" : "(no image)";
            case WebView w: return "web: " + (w.Data != null ? w.Data.Substring(0, Math.Min(w.Data.Length, 200)) : w.Url);
            case ViewGroup g:
                return string.Join("  ", Enumerable.Range(0, g.ChildCount).Select(i => Text(g.GetChildAt(i))).Where(s => s.Length > 0));
            default: return "";
        }
    }
}
