using UnityEngine;
using UnityEngine.UI;

namespace Dataset.Products
{
    /// <summary>
    /// One deal tile: PopulateData fills its name, price and first image and binds its button.
    /// </summary>
    public class ProductsPrefab : MonoBehaviour
    {
        public Text title;
        public Text price;
        public Image image;
        public Button button;
    }
}
