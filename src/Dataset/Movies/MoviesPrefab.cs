using UnityEngine;
using UnityEngine.UI;

namespace Dataset.Movies
{
    /// <summary>
    /// One movie tile: PopulateData puts the poster on its button's image and binds the button.
    /// </summary>
    public class MoviesPrefab : MonoBehaviour
    {
        public Button button;
    }
}
