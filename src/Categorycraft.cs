/*
 * Immutable pair of a name and an integer image value, both set once by the constructor and then
 * exposed only through read-only properties.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace QuariRix
{
    class Categorycraft
    {
        string name;
        int image;
        public Categorycraft(string name, int image)
        {
            this.name = name;
            this.image = image;
        }

        public string Name
        {
            get { return name; }
        }

        public int Image
        {
            get { return image; }
        }

    }

}
