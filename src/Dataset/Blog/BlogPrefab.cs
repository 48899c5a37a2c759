namespace Dataset.Blog
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// One post tile: PopulateData fills its title, category and cover and binds its button.
    /// </summary>
    public class BlogPrefab : MonoBehaviour
    {
        public Text title;
        public Text category;
        public Image image;
        public Button button;
    }
}
