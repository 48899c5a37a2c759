using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using LitJson;
using UnityEngine.UI;
using UnityEngine.Events;
using OracleMain;
using OracleUtility;


namespace Dataset.News
{
    /// <summary>
    /// Parallel lists, one per field. The same index is the same article in each of them.
    /// </summary>
    public class NewsClass
    {
        public ArrayList news_title;
        public ArrayList news_date;
        public ArrayList news_image;
        public ArrayList news_house;
        public ArrayList news_description;
        public ArrayList news_url;
    }

    /// <summary>
    /// Shows every article in the feed, in feed order with no sampling, and keeps favourites under
    /// "news_*" keys numbered 0..size_news-1.
    /// </summary>
    public class News : MonoBehaviour, IDataset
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
        private int size_news;
        // the news list class instance
        public NewsClass news_list;
        // Container for no saved items if the size is less than 0 or is absent
        [SerializeField] private GameObject NoSavedItems;
        // Enable the main class instance for later use
        [SerializeField] private Main main;

        // ==== UI ==== //
        // the image of the selected clicked item
        [SerializeField] private Image NewsImage;
        // the title of the selected clicked item
        [SerializeField] private Text NewsTitle;
        // the date of the selected clicked item
        [SerializeField] private Text NewsDate;
        // the media house of the selected clicked item
        [SerializeField] private Text NewsMediaHouse;
        // the description of the selected clicked item
        [SerializeField] private Text NewsDescription;
        // the reference out button for the browser
        [SerializeField] private Button ReadFullArticle;
        //  ==== //


        //=================================================================================//
        // our properties below
        public int dataLength { get; set; }

        /// <summary>
        /// Coroutine. The lists stay unset if the request fails.
        /// </summary>
        IEnumerator Start()
        {
            // The saved count is loaded before the fetch, so it holds whether or not it succeeds.
            size_news = PlayerPrefs.GetInt("size_news", 0);
            // using the url to request for the data
            using (UnityEngine.Networking.UnityWebRequest webRequest = UnityEngine.Networking.UnityWebRequest.Get("https://api.npoint.io/b39dfbed43a4e1dab29e"))
            {
                //Send the request then wait here until it returns
                yield return webRequest.SendWebRequest();
                // The network error and HTTP error branches only log. The loading counter does not
                // advance on failure.
                if (webRequest.isNetworkError)
                {

                    // The message says art data even though this is the news feed.
                    Debug.LogError("Failed to fetch art data due to network fault.\nError: " + webRequest.error);

                }
                else if (webRequest.isHttpError)
                {

                    // The status code and body are logged together to help diagnose the failure.
                    Debug.LogError(string.Format("Failed to fetch art data, response code {0}.\nResponse:\n{1}", webRequest.responseCode, webRequest.downloadHandler.text));

                }
                else
                {
                    // when the request process successfully, pass the json and process it
                    ProcessJson(webRequest.downloadHandler.text);
                    // after that, populate the data to the content grid
                    PopulateData(primaryGrid, dataLength);
                    // set the added value for the laoding process
                    oracleUtils.SetLoadingCounter();
                }
            }
        }


        // function to process json and pass the data to the internal arrays
        public void ProcessJson(string jsonString)
        {
            // json instance
            JsonData data = JsonMapper.ToObject(jsonString);
            // Replaces any earlier lists, which makes indices held by existing tiles point to new
            // data.
            news_list = new NewsClass();

            // data lenght is actually the size of the array in the json
            dataLength = data["world_news"].Count;

            // new array instance
            news_list.news_title = new ArrayList();
            // The six lists grow together, which keeps one index aligned across all fields.
            news_list.news_date = new ArrayList();
            news_list.news_image = new ArrayList();
            news_list.news_house = new ArrayList();
            news_list.news_description = new ArrayList();
            news_list.news_url = new ArrayList();

            // lastly, check if the iteration is true since may he data length can never be equals or less than zero
            if (dataLength > 0)
            {
                // we start the iteration since we know the data length 
                for (int i = 0; i < dataLength; i++)
                {
                    // just add the data using the jsondata dictionary
                    news_list.news_title.Add(data["world_news"][i]["news_title"].ToString());
                    news_list.news_date.Add(data["world_news"][i]["news_date"].ToString());
                    news_list.news_image.Add(data["world_news"][i]["news_image"].ToString());
                    news_list.news_house.Add(data["world_news"][i]["news_house"].ToString());
                    news_list.news_description.Add(data["world_news"][i]["news_description"].ToString());
                    news_list.news_url.Add(data["world_news"][i]["news_url"].ToString());
                }
            }
        }

        // function to process when one item inside is clicked
        public void ClickOnItem(int index)
        {
            // first, deactivate the panel an  activate the corresponding panel of the news
            main.NewsPanel.SetActive(false);
            // The second flag opens the news detail panel. The order must match PanelActivator.
            main.PanelActivator(false,true,false,false,false,false,false,false,false,false);


            // populate the data to the secondary if it is empty
            if(secondaryGrid.transform.childCount <= 0){
                // The secondary grid uses the full feed length and is built only on the first
                // click.
                PopulateData(secondaryGrid, dataLength);
            }

            // next, play the sfx
            main.thisSource.Play();

            // then, call the setimage coroutine functions and pass the image urls to set the background image
            StartCoroutine(oracleUtils.SetImage(news_list.news_image[index].ToString(), NewsImage));

            // lastly, pass the news title, date, source and description to the text
            NewsTitle.text = news_list.news_title[index].ToString();
            // Date and source are read at the same index, which relies on the lists being filled
            // together.
            NewsDate.text = news_list.news_date[index].ToString();
            NewsMediaHouse.text = "Source: " + news_list.news_house[index].ToString();
            NewsDescription.text = news_list.news_description[index].ToString();

            // pass the index to the main, for use with onclick reference
            main.selected_item = index;

            // for the read full article button, that calls the open url function and pass the url
            ReadFullArticle.onClick.RemoveAllListeners();
            // Clearing first means only the current article's URL is bound to the button.
            ReadFullArticle.onClick.AddListener(() => OpenURL(index));

            // 0 is the menu-bar index for news.
            oracleUtils.SetMenuBars(0);

        }

        // function to open url in the browser
        public void OpenURL(int index)
        {
            // Opens the article URL at the given index in the browser, then plays the click sound.
            Application.OpenURL(news_list.news_url[index].ToString());
            // The sound plays after the URL call.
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
                // second, pass the prefab and get the news prefab component atttached
                NewsPrefab instance = obj.GetComponent<NewsPrefab>();

                // A pooled object without a NewsPrefab is returned to the pool and that slot stays
                // empty.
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
                            // pass the saved data if not set
                            instance.title.text = PlayerPrefs.GetString("news_title" + i.ToString());

                            // pass the saved image link
                            StartCoroutine(oracleUtils.SetImage(PlayerPrefs.GetString("news_image" + i.ToString()), instance.image));

                            // pass the url to the local string
                            string URL = PlayerPrefs.GetString("news_url" + i.ToString());
                            // add a listener to the prefab's button component
                            instance.button.onClick.AddListener(() => { Application.OpenURL(URL); });
                        }
                    }
                    else
                    {
                        // if the save panel is hidden, start copying from the jsondata
                        instance.title.text = news_list.news_title[i].ToString();


                        // we call the setimage coroutine to set the image downloaded
                        StartCoroutine(oracleUtils.SetImage(news_list.news_image[i].ToString(), instance.image));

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
            // Unlike the other two views, this one never calls RandomizeList, so tiles keep feed
            // order.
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

                // With no saved items the duplicate scan is skipped.
                if (size_news > 0)
                {
                    // start an iteration through the items
                    for (int i = 0; i < size_news; i++)
                    {
                        // we only check the data url since every data had a unique url
                        if (PlayerPrefs.GetString("news_url" + i.ToString()) == news_list.news_url[main.selected_item].ToString())
                        {
                            // set the notification if saved already
                            oracleUtils.SetNotifyData("News item already saved!");
                            // set to true if saved already
                            saved = true;
                            // break to prevent clogging
                            break;
                        }
                    }
                     // only save the item if not saved
                    if (!saved)
                    {
                        // Articles that share a URL are treated as one favourite.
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
            PlayerPrefs.SetString("news_title" + size_news.ToString(), news_list.news_title[main.selected_item].ToString());
            // Writes the title, image and URL into slot size_news, and then the count goes up by
            // one, keeping the slots contiguous.
            PlayerPrefs.SetString("news_image" + size_news.ToString(), news_list.news_image[main.selected_item].ToString());
            // This stored URL is what later duplicate checks compare against.
            PlayerPrefs.SetString("news_url" + size_news.ToString(), news_list.news_url[main.selected_item].ToString());

            // increment size
            size_news++;

            // save data array
            PlayerPrefs.SetInt("size_news", size_news);

            // set notification
            oracleUtils.SetNotifyData("News saved for later!");
        }

        // function for the clear button 
        public void ClearItems()
        {
            // set size to zero
            size_news = 0;
            // enable no items container
            NoSavedItems.SetActive(true);
            // reset the size int key
            PlayerPrefs.SetInt("size_news", size_news);
            // clear gameobject instance
            oracleUtils.ResetChildren(savedGrid);
            // play sfx
            main.thisSource.Play();
            // show notification message
            oracleUtils.SetNotifyData("News items cleared!");
        }

        // function for the show items button
        public void ShowSaved()
        {
            // set state of no saved item if size is greater than zero
            NoSavedItems.SetActive(size_news > 0 ? false : true);
            // clear gameobject istance
            oracleUtils.ResetChildren(savedGrid);
            // populate the data to apply the current edit
            PopulateData(savedGrid, size_news);
        }
    }
}
