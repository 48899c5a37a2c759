using System.Collections;

namespace Dataset.Products
{
    /// <summary>
    /// Holds deal fields as parallel lists, one list per field, filled so that the same index
    /// refers to the same deal.
    /// </summary>
    public class ProductClass
    {
        public ArrayList product_name;
        public ArrayList product_price;
        public ArrayList product_imageA;
        public ArrayList product_imageB;
        public ArrayList product_imageC;
        public ArrayList product_description;
        public ArrayList product_url;
    }
}
