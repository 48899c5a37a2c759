namespace Dataset.Books
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// One book tile: PopulateData puts the cover on its button's image and binds the button.
    /// </summary>
    public class BooksPrefab : MonoBehaviour
    {
        public Button button;
    }
}
