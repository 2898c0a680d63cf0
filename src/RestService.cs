/*
 * Declares an empty class whose constructor takes nothing and does nothing.
 */
namespace QuariRix
{
    class RestService
    {
        public RestService()
        {
        }
    }
}
