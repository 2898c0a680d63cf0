/*
 * Shows a "Confirm delete" alert whose Delete and Cancel buttons each only raise a short toast
 * before the dialog closes. NewInstance is the factory: it stores the given bundle as the
 * fragment's Arguments, which OnCreateDialog does not read.
 */
using Android.OS;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace QuariRix
{
    public class DialogFragment2 : DialogFragment
    {
        public static DialogFragment2 NewInstance(Bundle bundle)
        {
            DialogFragment2 fragment = new DialogFragment2();
            fragment.Arguments = bundle;
            return fragment;
        }
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {

            AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
            builder.SetTitle("Confirm delete");
            builder.SetMessage("Lorem ipsum dolor sit amet, consectetuer adipiscing elit.");
            builder.SetPositiveButton("Delete", (senderAlert, args) =>
            {
                Toast.MakeText(Activity, "Deleted!", ToastLength.Short).Show();
            });
            builder.SetNegativeButton("Cancel", (senderAlert, args) =>
            {
                Toast.MakeText(Activity, "Cancelled!", ToastLength.Short).Show();
            });
            // Create only builds the dialog; the DialogFragment shows it and tracks its dismissal.
            return builder.Create();
        }
    }
}
