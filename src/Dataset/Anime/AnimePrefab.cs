namespace Dataset.Anime
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// One anime tile: PopulateData fills its title and image and binds its button.
    /// </summary>
    public class AnimePrefab : MonoBehaviour
    {
        public Text title;
        public Image image;
        public Button button;
    }
}
