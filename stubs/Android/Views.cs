// Stand-in of the Android platform (Android.Views) for running the app here: the view tree, the
// inflater that reads the app's layout and menu XML, menus and key events. Nothing is drawn: the
// device prints the tree.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Text;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public int Id { get; set; } = -1;
        public Java.Lang.Object Tag { get; set; }
        public ViewGroup Parent { get; internal set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public bool Selected { get; set; }
        public Color? BackgroundColor { get; private set; }
        public ViewTreeObserver ViewTreeObserver { get; } = new ViewTreeObserver();

        public event EventHandler Click;

        /// <summary>
        /// Padding is dropped here, while Android stores it and applies it when measuring and
        /// drawing the view.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom)
        {
        }

        public void SetBackgroundColor(Color color) => BackgroundColor = color;

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public T FindViewById<T>(int id) where T : View => (T)Find(id);

        internal virtual View Find(int id) => Id == id ? this : null;

        // Reads the view's own attributes from its layout element.
        internal virtual void OnInflate(Func<string, string> attribute, LayoutInflater inflater)
        {
        }
    }

    public class ViewTreeObserver : Java.Lang.Object
    {
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => children[index];

        /// <summary>
        /// Android throws when the child already has a parent, but this stub never checks and only
        /// overwrites Parent.
        /// </summary>
        public void AddView(View child)
        {
            children.Add(child);
            child.Parent = this;
        }

        public void AddView(View child, LayoutParams layoutParams)
        {
            child.LayoutParameters = layoutParams;
            AddView(child);
        }

        public void RemoveView(View child)
        {
            children.Remove(child);
            child.Parent = null;
        }

        public void RemoveAllViews()
        {
            foreach (var child in children.ToList())
            {
                RemoveView(child);
            }
        }

        internal override View Find(int id) => base.Find(id) ?? children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; }
            public int Height { get; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            /// <summary>
            /// Margins are dropped here, while Android keeps them for the parent's layout pass.
            /// </summary>
            public void SetMargins(int left, int top, int right, int bottom)
            {
            }
        }
    }

    // Builds views from the app's layout XML: element name to view class, android:id to the
    // app's Resource.Id of that name, and each view's own attributes.
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        static readonly XNamespace AppNs = "http://schemas.android.com/apk/res-auto";
        static readonly Dictionary<string, Type> ViewTypes = typeof(View).Assembly.GetTypes()
            .Where(t => typeof(View).IsAssignableFrom(t)).ToDictionary(t => t.Name);

        readonly Context context;

        public LayoutInflater(Context context)
        {
            this.context = context;
        }

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        /// <summary>
        /// With a root given and attachToRoot false, Android still gives the new view layout
        /// parameters built by root from the XML, but here it gets none.
        /// </summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Create(Resources.App.Xml(resource).Root);
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        View Create(XElement element)
        {
            var view = (View)Activator.CreateInstance(ViewTypes[element.Name.LocalName.Split('.').Last()], context);
            string Attribute(string name) => (string)(element.Attribute(AndroidNs + name) ?? element.Attribute(AppNs + name));
            if (Attribute("id") != null)
            {
                view.Id = Resources.App.IdOf(Attribute("id"));
            }
            view.OnInflate(Attribute, this);
            foreach (var child in element.Elements())
            {
                ((ViewGroup)view).AddView(Create(child));
            }
            return view;
        }
    }

    public interface IMenu
    {
        int Size();
        IMenuItem GetItem(int index);
        IMenuItem FindItem(int id);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        bool IsVisible { get; }
        IMenuItem SetTitle(Java.Lang.ICharSequence title);
        IMenuItem SetVisible(bool visible);
    }

    public class Menu : Java.Lang.Object, IMenu
    {
        internal List<IMenuItem> Items { get; } = new List<IMenuItem>();

        public int Size() => Items.Count;

        public IMenuItem GetItem(int index) => Items[index];

        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);

        internal class Item : Java.Lang.Object, IMenuItem
        {
            public int ItemId { get; set; }
            public Java.Lang.ICharSequence TitleFormatted { get; private set; }
            public bool IsVisible { get; private set; } = true;

            public IMenuItem SetTitle(Java.Lang.ICharSequence title)
            {
                TitleFormatted = title;
                return this;
            }

            public IMenuItem SetVisible(bool visible)
            {
                IsVisible = visible;
                return this;
            }
        }
    }

    public class MenuInflater : Java.Lang.Object
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        public MenuInflater(Context context)
        {
        }

        public void Inflate(int menuRes, IMenu menu)
        {
            foreach (var item in Resources.App.Xml(menuRes).Descendants("item"))
            {
                ((Menu)menu).Items.Add(new Menu.Item { ItemId = Resources.App.IdOf((string)item.Attribute(AndroidNs + "id")) }
                    .SetTitle(new SpannableString((string)item.Attribute(AndroidNs + "title"))));
            }
        }
    }

    public enum Keycode { Back = 4 }

    public enum KeyEventActions { Down = 0, Up = 1 }

    public class KeyEvent : Java.Lang.Object
    {
        /// <summary>
        /// The action is ignored, while Android's KeyEvent also stores it.
        /// </summary>
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            KeyCode = code;
        }

        public Keycode KeyCode { get; }
        public bool IsTracking { get; private set; }

        public void StartTracking() => IsTracking = true;
    }
}
