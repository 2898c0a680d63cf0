// Stand-in of the Android platform (Android.Widget, Android.Resource) for running the app here:
// the widgets the app's layouts and code use, adapters rendered through GetView, and toasts.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;

namespace Android
{
    public static class Resource
    {
        public static class Id
        {
            public const int Home = 0x0102002c;
        }

        public static class Layout
        {
            public const int SimpleSpinnerDropDownItem = 0x01090009;
        }
    }
}

namespace Android.Widget
{
    public class TextView : View
    {
        string text = "";

        public TextView(Context context) : base(context)
        {
        }

        public string Text
        {
            get => text;
            set => text = value ?? "";
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            // Reading gives a new spannable built from the plain text, so any spans on the value
            // that was assigned are lost. Android returns the stored text with its spans.
            get => new Android.Text.SpannableString(text);
            set => text = value?.ToString() ?? "";
        }

        public Typeface Typeface { get; set; }
        public Color? TextColor { get; private set; }
        public float TextSize { get; set; } = 14;

        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = Typeface.Create(tf, style);

        public void SetTextColor(Color color) => TextColor = color;

        // android:text, with @string/name read from the app's strings.
        internal override void OnInflate(Func<string, string> attribute, LayoutInflater inflater)
        {
            // Only android:text is read, so attributes such as textSize or textColor in the layout
            // are ignored here, while Android applies them.
            var value = attribute("text");
            Text = value != null && value.StartsWith("@string/") ? Resources.App.GetString(Resources.App.IdOf(value)) : value;
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        // What the view shows: a bitmap, or the name of a drawable of the app.
        public Bitmap Bitmap { get; private set; }
        public string Drawable { get; private set; }

        public void SetImageBitmap(Bitmap bitmap)
        {
            Bitmap = bitmap;
            Drawable = null;
        }

        public void SetImageResource(int resId)
        {
            Bitmap = null;
            Drawable = Resources.App.NameOf(resId);
        }

        internal override void OnInflate(Func<string, string> attribute, LayoutInflater inflater)
        {
            if (attribute("src") != null)
            {
                SetImageResource(Resources.App.IdOf(attribute("src")));
            }
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            /// <summary>
            /// The weight is dropped in this stub, while Android keeps it in the parameters' weight
            /// field.
            /// </summary>
            public LayoutParams(int width, int height, float weight) : base(width, height)
            {
            }
        }
    }

    public class TableLayout : LinearLayout
    {
        public TableLayout(Context context) : base(context)
        {
        }

        public new class LayoutParams : LinearLayout.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public class TableRow : LinearLayout
    {
        public TableRow(Context context) : base(context)
        {
        }

        public new class LayoutParams : LinearLayout.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, float initWeight) : base(width, height, initWeight)
            {
            }
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context)
        {
        }
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }

    public class ArrayAdapter<T> : BaseAdapter
    {
        readonly Context context;
        readonly int resource;
        readonly IList<T> objects;

        public ArrayAdapter(Context context, int resource, IList<T> objects)
        {
            this.context = context;
            this.resource = resource;
            this.objects = objects;
        }

        public override int Count => objects.Count;

        /// <summary>
        /// Android returns the item itself, but this stub returns the item's ToString text.
        /// </summary>
        public override Java.Lang.Object GetItem(int position) => objects[position]?.ToString();

        public override long GetItemId(int position) => position;

        // A row is the resource's TextView showing the item.
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A new row is inflated on every call and convertView is ignored, whereas Android's
            // ArrayAdapter reuses convertView when one is given.
            var view = (TextView)new LayoutInflater(context).Inflate(resource, parent, false);
            view.Text = objects[position]?.ToString();
            return view;
        }

        /// <summary>
        /// The drop-down layout is not kept here, while Android uses it for the rows of a spinner's
        /// open list.
        /// </summary>
        public void SetDropDownViewResource(int resource)
        {
        }
    }

    public abstract class AdapterView : ViewGroup
    {
        BaseAdapter adapter;

        protected AdapterView(Context context) : base(context)
        {
        }

        public virtual BaseAdapter Adapter
        {
            get => adapter;
            set => adapter = value;
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public Java.Lang.Object GetItemAtPosition(int position) => Adapter.GetItem(position);

        public bool PerformItemClick(View view, int position, long id)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
            return ItemClick != null;
        }

        protected void OnItemSelected(int position) =>
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, null, position, Adapter.GetItemId(position)));

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemSelectedEventArgs : ItemClickEventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id)
            {
            }
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context)
        {
        }
    }

    // A new adapter selects its first item, and each change of selection is reported on the main
    // thread after the code that made it, as on a phone.
    public class Spinner : AdapterView
    {
        public Spinner(Context context) : base(context)
        {
        }

        public int SelectedItemPosition { get; private set; } = -1;

        public override BaseAdapter Adapter
        {
            get => base.Adapter;
            set
            {
                base.Adapter = value;
                SelectedItemPosition = -1;
                if (value != null && value.Count > 0)
                {
                    SetSelection(0);
                }
            }
        }

        public void SetSelection(int position)
        {
            if (position == SelectedItemPosition)
            {
                return;
            }
            SelectedItemPosition = position;
            var adapter = Adapter;
            Looper.MainLooper.Post(() =>
            {
                if (Adapter == adapter && SelectedItemPosition == position)
                {
                    OnItemSelected(position);
                }
            });
        }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        readonly string text;

        Toast(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// Duration and context are ignored, and Show only records the text on the device so it can
        /// be printed.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => Device.Toasts.Add(text);
    }
}
