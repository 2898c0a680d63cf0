/*
 * Has only an empty constructor and derives from no pager type.
 */
using Android.Support.V4.View;
using Android.Views;

namespace QuariRix
{
    public class MyCustomPagerAdapter 
    {
        public MyCustomPagerAdapter()
        {
        }
    }
}
