/*
 * Fetches anime entries as JSON in Start and keeps 25 randomly picked ones in parallel lists. It
 * fills grids with pooled item prefabs whose buttons open a detail view. ClickOnItem shows an
 * entry and records main.selected_item, which SaveItemButton and SaveItemFunction then read to
 * append that entry to numbered PlayerPrefs slots. ShowSaved and ClearItems rebuild or empty the
 * saved grid from those slots and the stored count. PopulateData serves both the fetched and the
 * saved lists, switching on main.save_open, so that flag must match the grid being filled.
 */
namespace Dataset.Anime
{
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine.Networking;
    using OracleMain;
    using OracleUtility;
    using LitJson;

    /// <summary>
    /// Position i in each ArrayList belongs to the same entry, so the lists are filled together and
    /// read by the same index.
    /// </summary>
    public class AnimeClass
    {
        public System.Collections.ArrayList anime_title;
        public System.Collections.ArrayList anime_release;
        public System.Collections.ArrayList anime_type;
        public System.Collections.ArrayList anime_image;
        public System.Collections.ArrayList anime_genre;
        public System.Collections.ArrayList anime_description;
        public System.Collections.ArrayList anime_url;
    }
    public class Anime : MonoBehaviour, IDataset
    {
        [SerializeField] private Utils oracleUtils;
        [SerializeField] private GameObject primaryGrid;
        [SerializeField] private GameObject secondaryGrid;
        [SerializeField] private GameObject savedGrid;
        [SerializeField] private GameObject dataPrefab;
        /// <summary>
        /// Number of saved entries, which is also the next free slot. Slots 0 to size_anime - 1
        /// live under keys such as "anime_url" plus the slot number.
        /// </summary>
        int size_anime = 0;
        public AnimeClass anime_list;
        [SerializeField]
        GameObject NoSavedItems;

        [SerializeField]
        private Main main;
        [SerializeField] Image AnimeImage;
        [SerializeField] Text AnimeTitle, AnimeRelease, AnimeType, AnimeGenre, AnimeDescription;
        [SerializeField] Button WatchThisAnime;
        /// <summary>
        /// Size of the fetched "anime" array, set in ProcessJson before the random picks are drawn
        /// from it.
        /// </summary>
        public int dataLength { get; set; }

        private IEnumerator Start()
        {
            // The saved count loads before the fetch, so favourites show even when it fails.
            size_anime = PlayerPrefs.GetInt("size_anime", 0);
            using (UnityWebRequest webRequest = UnityWebRequest.Get("https://api.npoint.io/9d1820fa1ac3ca1dd252"))
            {
                // Suspends the coroutine until the request completes. The using block disposes the
                // request after the branches below run.
                yield return webRequest.SendWebRequest();

                if (webRequest.isNetworkError)
                {
                    Debug.LogError("Failed to fetch art data due to network fault.\nError: " + webRequest.error);
                }
                else if (webRequest.isHttpError)
                {
                    Debug.LogError(
                        $"Failed to fetch art data, response code {webRequest.responseCode}.\nResponse:\n{webRequest.downloadHandler.text}");
                }
                else
                {
                    // Only a successful response builds anime_list and fills the primary grid; the
                    // error branches just log.
                    ProcessJson(webRequest.downloadHandler.text);
                    PopulateData(primaryGrid, 25);
                    oracleUtils.SetLoadingCounter();
                }
            }
        }

        public void ProcessJson(string jsonString)
        {
            JsonData jsonData = LitJson.JsonMapper.ToObject(jsonString);

            // A new AnimeClass replaces any earlier one, so calling again discards the previous
            // picks.
            anime_list = new AnimeClass();
            dataLength = jsonData["anime"].Count;
            anime_list.anime_title = new System.Collections.ArrayList();
            anime_list.anime_release = new System.Collections.ArrayList();
            anime_list.anime_type = new System.Collections.ArrayList();
            anime_list.anime_image = new System.Collections.ArrayList();
            anime_list.anime_genre = new System.Collections.ArrayList();
            anime_list.anime_description = new System.Collections.ArrayList();
            anime_list.anime_url = new System.Collections.ArrayList();

            // The returned values are array positions for the 25 copies below. For example, if
            // count_list[0] is 7, entry 7 of the array becomes index 0 in every list.
            var count_list = oracleUtils.GenerateRandomList(dataLength, 25);
            // An empty array copies nothing and leaves every list empty.
            if (dataLength > 0)
            {
                for (int i = 0; i < 25; i++)
                {
                    anime_list.anime_title.Add(jsonData["anime"][count_list[i]]["anime_title"].ToString());
                    anime_list.anime_release.Add(jsonData["anime"][count_list[i]]["anime_released"].ToString());
                    anime_list.anime_image.Add(jsonData["anime"][count_list[i]]["anime_image"].ToString());
                    anime_list.anime_genre.Add(jsonData["anime"][count_list[i]]["anime_genre"].ToString());
                    anime_list.anime_description.Add(jsonData["anime"][count_list[i]]["anime_description"].ToString());
                    anime_list.anime_url.Add(jsonData["anime"][count_list[i]]["anime_url"].ToString());
                    anime_list.anime_type.Add(jsonData["anime"][count_list[i]]["anime_type"].ToString());

                }
            }
        }
        public void ClickOnItem(int index)
        {
            main.AnimePanel.SetActive(false);
            main.PanelActivator(false, false, false, false, false, false, false, false, true, false);

            // The secondary grid is filled only while it has no children, so only the first click
            // populates it.
            if (secondaryGrid.transform.childCount <= 0)
            {
                PopulateData(secondaryGrid, 25);
            }

            main.thisSource.Play();
            StartCoroutine(oracleUtils.SetImage(anime_list.anime_image[index].ToString(), AnimeImage));
            AnimeTitle.text = anime_list.anime_title[index].ToString();
            AnimeRelease.text = "Released: " + anime_list.anime_release[index].ToString();
            AnimeGenre.text = "Genre: " + anime_list.anime_genre[index].ToString();
            AnimeType.text = "Type: " + anime_list.anime_type[index].ToString();
            AnimeDescription.text = anime_list.anime_description[index].ToString();

            // SaveItemButton and SaveItemFunction read this index, so a save stores whichever
            // entry was last opened here.
            main.selected_item = index;

            // Clearing first leaves exactly one listener, so the button opens only the entry shown
            // now.
            WatchThisAnime.onClick.RemoveAllListeners();
            WatchThisAnime.onClick.AddListener(delegate { OpenURL(index); });
            oracleUtils.SetMenuBars(6);
        }
        public void OpenURL(int index)
        {
            Application.OpenURL(anime_list.anime_url[index].ToString());
            main.thisSource.Play();
        }

        /// <summary>
        /// Spawns _length pooled prefabs under _Grid. When main.save_open is true, item x is built
        /// from saved slot x in PlayerPrefs; otherwise it is built from index x of anime_list.
        /// </summary>
        public void PopulateData(GameObject _Grid, int _length)
        {
            for (int x = 0; x < _length; x++)
            {
                var newData = ObjectPooling.Spawn(dataPrefab, transform.position, Quaternion.identity);

                AnimePrefab data = newData.GetComponent<AnimePrefab>();

                if (data != null)
                {
                    newData.transform.parent = _Grid.transform;
                    if (main.save_open == true)
                    {
                        if (_length > 0)
                        {
                            data.title.text = PlayerPrefs.GetString("anime_title" + x.ToString());
                            StartCoroutine(oracleUtils.SetImage(PlayerPrefs.GetString("anime_image" + x.ToString()), data.image));
                            // Read into a local so each button's delegate keeps its own saved
                            // address.
                            string anime_url = PlayerPrefs.GetString("anime_url" + x.ToString());
                            data.button.onClick.AddListener(delegate { Application.OpenURL(anime_url); });
                        }
                    }
                    else
                    {
                        StartCoroutine(oracleUtils.SetImage(anime_list.anime_image[x].ToString(), data.image));
                        data.title.text = anime_list.anime_title[x].ToString();
                        // A C# for loop shares one variable across iterations, so this copy gives
                        // each delegate its own index instead of the value x has after the loop.
                        var m_index = x;
                        data.button.onClick.AddListener(delegate { ClickOnItem(m_index); });
                    }
                }
                else
                {
                    // A spawned object without an AnimePrefab component goes back through Despawn
                    // and is not placed in the grid.
                    ObjectPooling.Despawn(newData);
                }
            }
            oracleUtils.RandomizeList("AnimePrefab", _length);
            oracleUtils.ChangeColor(main.selected_color);
        }
        /// <summary>
        /// Does nothing but play the sound while main.save_open is true. Otherwise it compares the
        /// selected entry's URL with every saved slot and saves only if none matches, so the URL is
        /// the duplicate key.
        /// </summary>
        public void SaveItemButton()
        {
            if (main.save_open == false)
            {
                bool isAlreadySaved = false;
                if (size_anime > 0)
                {
                    for (int x = 0; x < size_anime; x++)
                    {
                        if (PlayerPrefs.GetString("anime_url" + x.ToString()) == anime_list.anime_url[main.selected_item].ToString())
                        {
                            oracleUtils.SetNotifyData("Anime item already saved!");
                            isAlreadySaved = true;
                            break;
                        }
                    }
                    if (isAlreadySaved == false)
                    {
                        SaveItemFunction();
                    }
                }
                else
                {
                    SaveItemFunction();
                }
            }
            main.thisSource.Play();
        }
        /// <summary>
        /// Writes to slot size_anime, then bumps and persists the count. With size_anime = 2 it
        /// writes anime_title2, anime_image2 and anime_url2 and stores 3.
        /// </summary>
        public void SaveItemFunction()
        {
            PlayerPrefs.SetString("anime_title" + size_anime.ToString(), anime_list.anime_title[main.selected_item].ToString());
            PlayerPrefs.SetString("anime_image" + size_anime.ToString(), anime_list.anime_image[main.selected_item].ToString());
            PlayerPrefs.SetString("anime_url" + size_anime.ToString(), anime_list.anime_url[main.selected_item].ToString());
            size_anime++;
            PlayerPrefs.SetInt("size_anime", size_anime);
            oracleUtils.SetNotifyData("Anime saved for later!");

        }

        /// <summary>
        /// Only the count is reset; the slot keys stay, and the next save overwrites slot 0.
        /// </summary>
        public void ClearItems()
        {
            size_anime = 0;
            NoSavedItems.SetActive(true);
            PlayerPrefs.SetInt("size_anime", size_anime);
            oracleUtils.ResetChildren(savedGrid);

            main.thisSource.Play();
            oracleUtils.SetNotifyData("Anime items cleared!");
        }
        /// <summary>
        /// The placeholder shows only when the count is 0, and the grid is emptied before being
        /// rebuilt from the saved slots.
        /// </summary>
        public void ShowSaved()
        {
            NoSavedItems.SetActive(size_anime > 0 ? false : true);
            oracleUtils.ResetChildren(savedGrid);
            PopulateData(savedGrid, size_anime);
        }
    }
}
