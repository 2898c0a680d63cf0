/*
 * Holds no state or behaviour: the class has only an empty constructor, so creating an instance
 * does nothing.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Widget;
using Android.Provider;
using Android.OS;
using Android.Graphics;
using System.Net.Http;
using Java.Util;
using Android.Runtime;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Java.Lang;
using Android.Media;
using Android.Net;

namespace QuariRix
{
   public class Image_Upload
    {
        public Image_Upload()
        {
        }
    }
}
