/*
 * Shows the product categories the web service returns as a list. Tapping one saves its Id as
 * "CATID" in the "CategoryId" preferences and replaces frameLayout with Fungicides_List, with the
 * step kept on the back stack.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using QuariRix.WEBAPIMETHOD;

namespace QuariRix
{
    public class Category_list : Fragment
    {
        ListView lvCategory;
        List<Category> categories = new List<Category>();
        KisanappWebMethod webConnetor;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.CategoryList, container, false);
            webConnetor = new KisanappWebMethod();
            lvCategory = view.FindViewById<ListView>(Resource.Id.lvCategory);
            // Already on the UI thread, this runs at once up to its await; the service call runs off it.
            Activity.RunOnUiThread(async () =>
            {
                try
                {
                    // A failed call or parse is swallowed and categories keeps its previous list,
                    // which is empty at first, so the adapter below is still set.
                    categories = JsonConvert.DeserializeObject<List<Category>>(await Task.Run(() => webConnetor.GetProductCategory()));
                }
                catch (Exception ex)
                { }
                // ConvertAll keeps the order of categories, so a row's position is also its index
                // in categories, which the click handler relies on.
                lvCategory.Adapter = new ArrayAdapter<string>(Activity, Resource.Layout.SpinnerList, categories.ConvertAll(c => c.Name));
            });
            // The block above hands control back at its first await, so this handler is attached
            // before the list has any items.
            lvCategory.ItemClick += lvCategory_ItemClick;
            return view;
        }

        private void lvCategory_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var prefEditor = Application.Context.GetSharedPreferences("CategoryId", FileCreationMode.Private).Edit();
            prefEditor.PutString("CATID", Convert.ToString(categories[e.Position].Id));
            prefEditor.Apply();
            FragmentManager.BeginTransaction().Replace(Resource.Id.frameLayout, new Fungicides_List()).AddToBackStack(null).Commit();
        }
    }
}
