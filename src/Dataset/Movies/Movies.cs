using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using LitJson;
using UnityEngine.UI;
using UnityEngine.Events;
using OracleMain;
using OracleUtility;

namespace Dataset.Movies
{
    /// <summary>
    /// Parallel lists, one per field, kept aligned by index.
    /// </summary>
    public class MovieClass
    {
        public ArrayList movie_title;
        public ArrayList movie_duration;
        public ArrayList movie_rating;
        public ArrayList movie_image;
        public ArrayList movie_genre;
        public ArrayList movie_description;
        public ArrayList movie_url;
    }

    /// <summary>
    /// Shows 25 movies picked from the feed and keeps favourites under "movie_*" keys. Only the
    /// image and the URL are stored for each one.
    /// </summary>
    public class Movies : MonoBehaviour, IDataset
    {
        // enable the utils instance for later use
        [SerializeField] private Utils oracleUtils;
        // the primary parent gameobject of the prefabs
        [SerializeField] private GameObject primaryGrid;
        // the secondary parent gameobject of the prefabs
        [SerializeField] private GameObject secondaryGrid;
        // the saved parent gameobject of the prefabs
        [SerializeField] private GameObject savedGrid;
        // the prefab for the data 
        [SerializeField] private GameObject dataPrefab;
        // size of the saved data
        private int size_movie;
        // the movie list class instance
        public MovieClass movie_list;
        // Container for no saved items if the size is less than 0 or is absent
        [SerializeField] private GameObject NoSavedItems;
        // Enable the main class instance for later use
        [SerializeField] private Main main;

        // ==== UI ==== //
        // the image of the selected clicked item
        [SerializeField] private Image MovieImage;
        // the title of the selected clicked item
        [SerializeField] private Text MovieTitle;
        // the duration of the selected clicked item
        [SerializeField] private Text MovieDuration;
        // the rating of the selected clicked item
        [SerializeField] private Text MovieRating;
        // the genre of the selected clicked item
        [SerializeField] private Text MovieGenre;
        // the description of the selected clicked item
        [SerializeField] private Text MovieDescription;
        // the reference out button for the browser
        [SerializeField] private Button WatchThisMovie;
        //  ==== //


        //=================================================================================//
        // our properties below
        public int dataLength { get; set; }

        /// <summary>
        /// Coroutine. Tiles are built only after a successful response.
        /// </summary>
        IEnumerator Start()
        {
            // The saved count is restored here, before the fetch and any save can happen.
            size_movie = PlayerPrefs.GetInt("size_movie", 0);
            // using the url to request for the data
            using (UnityEngine.Networking.UnityWebRequest webRequest = UnityEngine.Networking.UnityWebRequest.Get("https://api.npoint.io/19012a12050383b77ca7"))
            {
                //Send the request then wait here until it returns
                yield return webRequest.SendWebRequest();
                // Each failure branch only logs. The loading counter is not advanced.
                if (webRequest.isNetworkError)
                {

                    // The message says art data even though this is the movie feed.
                    Debug.LogError("Failed to fetch art data due to network fault.\nError: " + webRequest.error);

                }
                else if (webRequest.isHttpError)
                {

                    // The response code and body are logged for diagnosis.
                    Debug.LogError(string.Format("Failed to fetch art data, response code {0}.\nResponse:\n{1}", webRequest.responseCode, webRequest.downloadHandler.text));

                }
                else
                {
                    // when the request process successfully, pass the json and process it
                    ProcessJson(webRequest.downloadHandler.text);
                    // after that, populate the data to the content grid
                    PopulateData(primaryGrid, 25);

                    // The loading counter advances only on success.
                    oracleUtils.SetLoadingCounter();
                }
            }
        }


        // function to process json and pass the data to the internal arrays
        public void ProcessJson(string jsonString)
        {
            // json instance
            JsonData data = JsonMapper.ToObject(jsonString);
            // Replaces any earlier lists.
            movie_list = new MovieClass();

            // data lenght is actually the size of the array in the json
            dataLength = data["new_movies"].Count;

            // new array instance
            movie_list.movie_title = new ArrayList();
            // The seven lists are filled together in the loop below, so one index selects one
            // movie.
            movie_list.movie_duration = new ArrayList();
            movie_list.movie_rating = new ArrayList();
            movie_list.movie_image = new ArrayList();
            movie_list.movie_genre = new ArrayList();
            movie_list.movie_description = new ArrayList();
            movie_list.movie_url = new ArrayList();

            // Takes 25 indices. The feed needs at least 25 entries, because the loop reads all 25.
            int[] list = oracleUtils.GenerateRandomList(dataLength, 25);

            
            // lastly, check if the iteration is true since may he data length can never be equals or less than zero
            if (dataLength > 0)
            {
                // we start the iteration since we know the data length 
                for (int i = 0; i < 25; i++)
                {
                    // just add the data using the jsondata dictionary
                    movie_list.movie_title.Add(data["new_movies"][list[i]]["movie_title"].ToString());
                    // The feed uses "movie_" keys for title and duration and "movies_" keys for
                    // the rest, and these strings must match the feed exactly.
                    movie_list.movie_duration.Add(data["new_movies"][list[i]]["movie_duration"].ToString());
                    // A key missing from any entry makes LitJson throw, which stops the load.
                    movie_list.movie_image.Add(data["new_movies"][list[i]]["movies_image"].ToString());
                    movie_list.movie_genre.Add(data["new_movies"][list[i]]["movies_genre"].ToString());
                    movie_list.movie_description.Add(data["new_movies"][list[i]]["movies_description"].ToString());
                    movie_list.movie_url.Add(data["new_movies"][list[i]]["movies_url"].ToString());
                    // The rating is added last but sits at the same index as the other fields.
                    movie_list.movie_rating.Add(data["new_movies"][list[i]]["movies_rating"].ToString());
                }
            }
        }

        // function to process when one item inside is clicked
        public void ClickOnItem(int index)
        {
            // first, deactivate the panel an  activate the corresponding panel of the movie
            main.MoviesPanel.SetActive(false);
            // The seventh flag opens the movie detail panel. The order must match PanelActivator.
            main.PanelActivator(false,false,false,false,false,false,true,false,false,false);


            // populate the data to the secondary if it is empty
            if(secondaryGrid.transform.childCount <= 0){
                // The secondary grid is built once with the same 25 items.
                PopulateData(secondaryGrid, 25);
            }

            // next, play the sfx
            main.thisSource.Play();

            // then, call the setimage coroutine functions and pass the image urls to set the background image
            StartCoroutine(oracleUtils.SetImage(movie_list.movie_image[index].ToString(), MovieImage));

            // lastly, pass the movie details to the text
            MovieTitle.text = movie_list.movie_title[index].ToString();
            // Labels are added here, while the tiles in PopulateData show only the image.
            MovieDuration.text = "Duration: " + movie_list.movie_duration[index].ToString();
            MovieGenre.text = "Genre: " + movie_list.movie_genre[index].ToString(); 
            MovieRating.text = "Rating: " +movie_list.movie_rating[index].ToString();
            MovieDescription.text = movie_list.movie_description[index].ToString();

            // pass the index to the main, for use with onclick reference
            main.selected_item = index;

            // for the watch button, that calls the open url function and pass the url
            WatchThisMovie.onClick.RemoveAllListeners();
            WatchThisMovie.onClick.AddListener(() => OpenURL(index));

            // 4 is the menu-bar index for movies.
            oracleUtils.SetMenuBars(4);

        }

        // function to open url in the browser
        public void OpenURL(int index)
        {
            // The index points into the 25 picked movies.
            Application.OpenURL(movie_list.movie_url[index].ToString());
            main.thisSource.Play();
        }


        // function to pass  data to a generated prefab 
        public void PopulateData(GameObject _Grid, int _length)
        {

            // iterations
            for (int i = 0; i < _length; i++)
            {

                // first, instantiate our dataprefab to access later on
                GameObject obj = ObjectPooling.Spawn(dataPrefab, this.transform.position, Quaternion.identity);
                // second, pass the prefab and get the movies prefab component atttached
                MoviesPrefab instance = obj.GetComponent<MoviesPrefab>();

                // A pooled object without a MoviesPrefab goes back to the pool.
                if (instance != null)
                {


                    // give the instantiated data prefab as a child of the content grid
                    obj.transform.parent = _Grid.transform;

                    // check if the save panel is active, since we are automatically save the data we selected
                    if (main.save_open)
                    {
                        // check if the size is greater than 0 or has a value
                        if (_length > 0)
                        {
                            // pass the saved image link
                            StartCoroutine(oracleUtils.SetImage(PlayerPrefs.GetString("movie_image" + i.ToString()), instance.button.GetComponent<Image>()));

                            // pass the url to the local string
                            string URL = PlayerPrefs.GetString("movie_url" + i.ToString());
                            // add a listener to the prefab's button component
                            instance.button.onClick.AddListener(() => { Application.OpenURL(URL); });
                        }
                    }
                    else
                    {
           

                        // we call the setimage coroutine to set the image downloaded
                        StartCoroutine(oracleUtils.SetImage(movie_list.movie_image[i].ToString(), instance.button.GetComponent<Image>()));

                        // temporary number, for passing
                        int x = i;

                        // lastly,  add a button listener for the prefab, this is used for onclick, and then
                        // calls the click on item function and passes the list number
                        instance.button.onClick.AddListener(() => { ClickOnItem(x); });

                    }
                }
                else
                {
                    // if all else fails, just destroy the data prefab obj
                   ObjectPooling.Despawn(obj);
                }
            }
            // Shuffles the display order of the movie tiles. Indices already bound to the buttons
            // stay unchanged.
            oracleUtils.RandomizeList("MoviesPrefab", _length);
            // Applies the current colour to the new tiles.
            oracleUtils.ChangeColor(main.selected_color);
        }


        // function for the save item button
        public void SaveItemButton()
        {
            // check if the save panel is hidden
            if (!main.save_open)
            {

                // temporary boolean ti check if the object is already been saved
                bool saved = false;

                // With no saved movies the duplicate scan is skipped.
                if (size_movie > 0)
                {
                    // start an iteration through the items
                    for (int i = 0; i < size_movie; i++)
                    {
                        // we only check the data url since every data had a unique url
                        if (PlayerPrefs.GetString("movie_url" + i.ToString()) == movie_list.movie_url[main.selected_item].ToString())
                        {
                            // set the notification if saved already
                            oracleUtils.SetNotifyData("Movie item already saved!");
                            // set to true if saved already
                            saved = true;
                            // break to prevent clogging
                            break;
                        }
                    }
                     // only save the item if not saved
                    if (!saved)
                    {
                        // Duplicates are detected by URL alone.
                        SaveItemFunction();
                    }
                }
                else
                {
                    // save item function for first time saving
                    SaveItemFunction();
                }

            }
            // play sfx
            main.thisSource.Play();
        }

        // function to save data inside the player prefs
        public void SaveItemFunction()
        {
            // pass the data to the player prefs
            PlayerPrefs.SetString("movie_image" + size_movie.ToString(), movie_list.movie_image[main.selected_item].ToString());
            // Only the image and the URL are stored, which is all that saved movie tiles use.
            PlayerPrefs.SetString("movie_url" + size_movie.ToString(), movie_list.movie_url[main.selected_item].ToString());

            // increment size
            size_movie++;

            // save data array
            PlayerPrefs.SetInt("size_movie", size_movie);

            // set notification
            oracleUtils.SetNotifyData("Movie saved for later!");
        }

        // function for the clear button 
        public void ClearItems()
        {
            // set size to zero
            size_movie = 0;
            // enable no items container
            NoSavedItems.SetActive(true);
            // reset the size int key
            PlayerPrefs.SetInt("size_movie", size_movie);
            // clear gameobject instance
            oracleUtils.ResetChildren(savedGrid);
            // play sfx
            main.thisSource.Play();
            // show notification message
            oracleUtils.SetNotifyData("Movie items cleared!");
        }

        // function for the show items button
        public void ShowSaved()
        {
            // set state of no saved item if size is greater than zero
            NoSavedItems.SetActive(size_movie > 0 ? false : true);
            // clear gameobject istance
            oracleUtils.ResetChildren(savedGrid);
            // populate the data to apply the current edit
            PopulateData(savedGrid, size_movie);
        }
    }
}
