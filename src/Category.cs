/*
 * Holds one category's id, name and image address as plain settable properties.
 */
namespace QuariRix
{
    public class Category
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ImageUrl { get; set; }
    }
}
