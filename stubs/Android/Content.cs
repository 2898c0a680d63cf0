// Stand-in of the Android platform (Android.Content, .Content.PM, .Content.Res) for running the
// app here: contexts, intents, shared preferences kept as JSON files in the device's data folder,
// and the app's resources read from the Resource class and the XML the build copies beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Xml.Linq;
using Android.App;
using Android.Content.Res;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0 }

    public abstract class Context : Java.Lang.Object
    {
        public AssetManager Assets { get; } = new AssetManager();

        public Resources Resources => Resources.App;

        /// <summary>
        /// The mode argument is ignored here, and preferences of every name live under the data
        /// folder.
        /// </summary>
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Get(name);

        public virtual void StartActivity(Intent intent) => Device.StartActivity(intent);

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionView = "android.intent.action.VIEW";

        readonly Dictionary<string, string> extras = new Dictionary<string, string>();

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        /// <summary>
        /// The context is ignored here, while Android takes the package name from it; only the type
        /// names the target.
        /// </summary>
        public Intent(Context context, Type type)
        {
            Component = type;
        }

        public string Action { get; }
        public Android.Net.Uri Data { get; }
        public Type Component { get; }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => extras.TryGetValue(name, out var v) ? v : null;

        public override string ToString() =>
            (Component != null ? Component.Name : Action + " " + Data) + string.Concat(extras.Select(e => " " + e.Key + "=" + e.Value));
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        void Apply();
        bool Commit();
    }

    // One JSON file per name in the data folder, so that a second start sees what the first saved.
    sealed class SharedPreferences : ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> open = new Dictionary<string, SharedPreferences>();
        readonly string file;
        readonly Dictionary<string, string> values;

        SharedPreferences(string file)
        {
            this.file = file;
            values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
        }

        internal static SharedPreferences Get(string name)
        {
            lock (open)
            {
                var file = Path.Combine(Device.DataDir, "shared_prefs", name + ".json");
                if (!open.TryGetValue(file, out var prefs))
                {
                    open[file] = prefs = new SharedPreferences(file);
                }
                return prefs;
            }
        }

        public string GetString(string key, string defValue)
        {
            lock (values)
            {
                return values.TryGetValue(key, out var v) ? v : defValue;
            }
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        sealed class Editor : ISharedPreferencesEditor
        {
            readonly SharedPreferences prefs;
            readonly Dictionary<string, string> changes = new Dictionary<string, string>();

            public Editor(SharedPreferences prefs)
            {
                this.prefs = prefs;
            }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                // A null value is stored as null here, where Android treats putString with null as
                // removing the key.
                changes[key] = value;
                return this;
            }

            /// <summary>
            /// Apply writes the file synchronously here, while Android updates memory at once and
            /// writes to disk in the background.
            /// </summary>
            public void Apply() => Commit();

            public bool Commit()
            {
                lock (prefs.values)
                {
                    foreach (var change in changes)
                    {
                        prefs.values[change.Key] = change.Value;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(prefs.file));
                    File.WriteAllText(prefs.file, JsonSerializer.Serialize(prefs.values));
                }
                // This always gives true here; a failed write throws, where Android's commit
                // returns false.
                return true;
            }
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

    public enum ScreenOrientation { Portrait = 1 }
}

namespace Android.Content.Res
{
    public class AssetManager
    {
    }

    public class ColorStateList : Java.Lang.Object
    {
    }

    // The app's resources: ids from its generated Resource class, files from the Resources folder
    // that the build copies next to it.
    public sealed class Resources
    {
        static Resources app;
        readonly Dictionary<int, (string kind, string name)> names = new Dictionary<int, (string, string)>();
        readonly Dictionary<(string kind, string name), int> ids = new Dictionary<(string, string), int>();

        Resources(Assembly assembly)
        {
            var resource = assembly.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
            foreach (var kind in resource?.GetNestedTypes() ?? Type.EmptyTypes)
            {
                foreach (var field in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    int id = (int)field.GetValue(null);
                    names[id] = (kind.Name, field.Name);
                    ids[(kind.Name, field.Name)] = id;
                }
            }
        }

        public static Resources App => app ?? throw new InvalidOperationException("No app loaded");

        internal static void Load(Assembly assembly) => app = new Resources(assembly);

        public string GetString(int id)
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", "values", "strings.xml");
            // An unknown id throws InvalidOperationException here, where Android throws
            // Resources.NotFoundException.
            return XDocument.Load(file).Descendants("string").First(s => (string)s.Attribute("name") == NameOf(id)).Value;
        }

        // The name of a resource id, such as "txtName", or null for an id the app doesn't hold.
        public string NameOf(int id) => names.TryGetValue(id, out var n) ? n.name : null;

        // The id of "@id/x", "@+id/x", "@layout/x" or "@menu/x".
        public int IdOf(string reference)
        {
            var parts = reference.TrimStart('@', '+').Split('/');
            var kind = char.ToUpperInvariant(parts[0][0]) + parts[0].Substring(1);
            return ids.TryGetValue((kind, parts[1]), out var id) ? id : 0;
        }

        internal XDocument Xml(int id)
        {
            var (kind, name) = names[id];
            return XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", kind.ToLowerInvariant(), name + ".xml"));
        }
    }
}
