namespace Dataset.Apps
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// One app tile: PopulateData fills its name, size and logo and binds its button.
    /// </summary>
    public class AppsPrefab : MonoBehaviour
    {
        public Text title;
        public Text size;
        public Image image;
        public Button button;
    }
}
