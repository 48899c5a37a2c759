using UnityEngine;
using UnityEngine.UI;

namespace Dataset.News
{
    /// <summary>
    /// One article tile: PopulateData fills its title and image and binds its button.
    /// </summary>
    public class NewsPrefab : MonoBehaviour
    {
        public Text title;
        public Image image;
        public Button button;
    }
}
