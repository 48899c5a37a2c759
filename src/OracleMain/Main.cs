namespace OracleMain
{
    using UnityEngine;

    /// <summary>
    /// State the feed screens share: their panels, the ten panels PanelActivator switches, the
    /// click sound, the selected item and colour, and whether the saved view is open.
    /// </summary>
    public class Main : MonoBehaviour
    {
        // the screens' panels, hidden when their detail panel opens
        public GameObject NewsPanel, ProductsPanel, AppsPanel, MoviesPanel, BooksPanel, AnimePanel;
        // in PanelActivator's argument order: 1 news, 2 apps, 3 products, 6 movies, 7 books and
        // 8 anime detail
        [SerializeField] private GameObject[] panels = new GameObject[10];
        public AudioSource thisSource;
        // the index, in the screen's list, of the item the open detail panel shows
        public int selected_item;
        public Color selected_color = Color.white;
        // true while the saved view is open; the screens then fill grids from PlayerPrefs
        public bool save_open;

        public void PanelActivator(bool panel0, bool panel1, bool panel2, bool panel3, bool panel4, bool panel5, bool panel6, bool panel7, bool panel8, bool panel9)
        {
            bool[] states = { panel0, panel1, panel2, panel3, panel4, panel5, panel6, panel7, panel8, panel9 };
            for (int i = 0; i < panels.Length; i++)
            {
                panels[i].SetActive(states[i]);
            }
        }

        // the saved view's open button calls this with true, its close button with false
        public void SetSaveOpen(bool open)
        {
            save_open = open;
        }
    }
}
