using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using LitJson;
using UnityEngine.Events;
using OracleMain;
using OracleUtility;

namespace Dataset.Products
{
    /// <summary>
    /// Feeds a grid of deal tiles from a remote JSON list and keeps favourites in PlayerPrefs under
    /// keys made of a field name plus a slot number, from 0 up to "size_product" minus one.
    /// </summary>
    public class Products : MonoBehaviour, IDataset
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
        private int size_product;
        // the product list class instance
        public ProductClass product_list;
        // Container for no saved items if the size is less than 0 or is absent
        [SerializeField] private GameObject NoSavedItems;
        // Enable the main class instance for later use
        [SerializeField] private Main main;

        // ==== UI ==== //
        // the image of the selected clicked item
        [SerializeField] private Image ProductImageA;
        // the image of the selected clicked item
        [SerializeField] private Image ProductImageB;
        // the image of the selected clicked item
        [SerializeField] private Image ProductImageC;
        // the title of the selected clicked item
        [SerializeField] private Text ProductTitle;
        // the price of the selected clicked item
        [SerializeField] private Text ProductPrice;
        // the description of the selected clicked item
        [SerializeField] private Text ProductDescription;
        // the reference out button for the browser
        [SerializeField] private Button GetThisProduct;
        //  ==== //



        //=================================================================================//
        // our properties below
        public int dataLength { get; set; }


        /// <summary>
        /// Unity runs this as a coroutine. Nothing is loaded until the request finishes, and on
        /// either error branch the lists stay unset and no tiles are built.
        /// </summary>
        IEnumerator Start()
        {
            // The saved count is read before the fetch, so a failed fetch keeps the favourites. It
            // defaults to 0 when the key has never been written.
            size_product = PlayerPrefs.GetInt("size_product", 0);

            // using the url to request for the data
            using (UnityEngine.Networking.UnityWebRequest webRequest = UnityEngine.Networking.UnityWebRequest.Get("https://api.npoint.io/7dfc5cf1bcf39cc24fca"))
            {
                //Send the request then wait here until it returns
                yield return webRequest.SendWebRequest();
                // A network fault and an HTTP error status are reported separately so the log
                // shows which one happened. Neither one retries.
                if (webRequest.isNetworkError)
                {

                    // The message text says art data even though this is the deals feed.
                    Debug.LogError("Failed to fetch art data due to network fault.\nError: " + webRequest.error);

                }
                else if (webRequest.isHttpError)
                {

                    // The response body is logged along with the status code, because the server's
                    // error text is often the only clue.
                    Debug.LogError(string.Format("Failed to fetch art data, response code {0}.\nResponse:\n{1}", webRequest.responseCode, webRequest.downloadHandler.text));

                }
                else
                {
                    // when the request process successfully, pass the json and process it
                    ProcessJson(webRequest.downloadHandler.text);
                    // after that, populate the data to the content grid
                    PopulateData(primaryGrid, 20);

                    // Runs only after a successful load, so a failed request never adds to the
                    // loading counter.
                    oracleUtils.SetLoadingCounter();
                }
            }
        }

        // function to process json and pass the data to the internal arrays
        public void ProcessJson(string jsonString)
        {
            // json instance
            JsonData data = JsonMapper.ToObject(jsonString);
            // A fresh instance on every call drops any earlier lists, so indices from old tiles
            // would point into the new data.
            product_list = new ProductClass();

            // data lenght is actually the size of the array in the json
            dataLength = data["todays_deals"].Count;

            // new array instance
            product_list.product_name = new ArrayList();
            // All seven lists are filled in step, so one index picks the same deal from each of
            // them.
            product_list.product_price = new ArrayList();
            product_list.product_imageA = new ArrayList();
            product_list.product_imageB = new ArrayList();
            product_list.product_imageC = new ArrayList();
            product_list.product_description = new ArrayList();
            product_list.product_url = new ArrayList();

            // Takes 20 indices into the feed, which is dataLength items long. The loop below reads
            // all 20, so the feed needs at least 20 entries for these to be valid.
            int[] list = oracleUtils.GenerateRandomList(dataLength, 20);
          
            // lastly, check if the iteration is true since may he data length can never be equals or less than zero
            if (dataLength > 0)
            {
                // we start the iteration since we know the data length 
                for (int i = 0; i < 20; i++)
                {
                    // just add the data using the jsondata dictionary
                    product_list.product_name.Add(data["todays_deals"][list[i]]["product_name"].ToString());
                    // Every field is turned into a string. A missing key in an entry makes LitJson
                    // throw and stops the rest of the load.
                    product_list.product_price.Add(data["todays_deals"][list[i]]["product_price"].ToString());
                    product_list.product_imageA.Add(data["todays_deals"][list[i]]["product_imageA"].ToString());
                    product_list.product_imageB.Add(data["todays_deals"][list[i]]["product_imageB"].ToString());
                    product_list.product_imageC.Add(data["todays_deals"][list[i]]["product_imageC"].ToString());
                    product_list.product_description.Add(data["todays_deals"][list[i]]["product_description"].ToString());
                    product_list.product_url.Add(data["todays_deals"][list[i]]["product_url"].ToString());
                }
            }
        }

        // function to process when one item inside is clicked
        public void ClickOnItem(int index)
        {
            // first, deactivate the panel an  activate the corresponding panel of the product
            main.ProductsPanel.SetActive(false);
            // The fourth flag opens the product detail panel. The argument order has to match
            // Main.PanelActivator.
            main.PanelActivator(false,false,false,true,false,false,false,false,false,false);


            // populate the data to the secondary if it is empty
            if(secondaryGrid.transform.childCount <= 0){
                // The secondary grid is built only once, on the first click, and then reused for
                // later clicks.
                PopulateData(secondaryGrid, 20);
            }

            // next, play the sfx
            main.thisSource.Play();

            // then, call the setimage coroutine functions and pass the image urls to set the background image
            StartCoroutine(oracleUtils.SetImage(product_list.product_imageA[index].ToString(), ProductImageA));
             // Each image loads in its own coroutine, so the three pictures may appear in any
             // order.
             StartCoroutine(oracleUtils.SetImage(product_list.product_imageB[index].ToString(), ProductImageB));
              StartCoroutine(oracleUtils.SetImage(product_list.product_imageC[index].ToString(), ProductImageC));


            // lastly, pass the product name and description to the text
            ProductTitle.text = product_list.product_name[index].ToString();
            // Price and description come from the same index as the title, which holds only
            // because the lists were filled in step.
            ProductPrice.text = "Price: " + product_list.product_price[index].ToString();
            ProductDescription.text = "Description:\n" + product_list.product_description[index].ToString();

            // pass the index to the main, for use with onclick reference
            main.selected_item = index;

            // for the get now button, that calls the open url function and pass the url
            GetThisProduct.onClick.RemoveAllListeners();
            // RemoveAllListeners above stops earlier items' handlers from opening too.
            GetThisProduct.onClick.AddListener(() => OpenURL(index));

            // 1 is the menu-bar index passed for the product view. News uses 0 and movies use 4.
            oracleUtils.SetMenuBars(1);

        }

        // function to open url in the browser
        public void OpenURL(int index)
        {
            // The index points into the 20 picked items, not the raw feed.
            Application.OpenURL(product_list.product_url[index].ToString());
            // next, play the sfx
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
                // second, pass the prefab and get the products prefab component atttached
                ProductsPrefab instance = obj.GetComponent<ProductsPrefab>();

                // If the pooled object has no ProductsPrefab, it goes straight back to the pool
                // and no tile is made for that slot.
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
                            instance.title.text = PlayerPrefs.GetString("product_name" + i.ToString());
                            // pass the saved data if not set
                            instance.price.text = PlayerPrefs.GetString("product_price" + i.ToString());

                            // pass the saved image link
                            StartCoroutine(oracleUtils.SetImage(PlayerPrefs.GetString("product_imageA" + i.ToString()), instance.image));

                            // pass the url to the local string
                            string URL = PlayerPrefs.GetString("product_url" + i.ToString());
                            // add a listener to the prefab's button component
                            instance.button.onClick.AddListener(() => { Application.OpenURL(URL); });
                        }
                    }
                    else
                    {
                        // if the save panel is hidden, start copying from the jsondata
                        instance.title.text = product_list.product_name[i].ToString();
                        // start copying from the jsondata
                        instance.price.text = product_list.product_price[i].ToString();

                        // we call the setimage coroutine to set the image downloaded
                        StartCoroutine(oracleUtils.SetImage(product_list.product_imageA[i].ToString(), instance.image));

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
            // Reorders the tiles in the grid after they are built, using the 20 as the count.
            oracleUtils.RandomizeList("ProductPrefab", _length);
            // Applies the current theme colour to the tiles that were just spawned.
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

                // When nothing is saved yet, the duplicate check is skipped and the item goes
                // straight into slot 0.
                if (size_product > 0)
                {
                    // start an iteration through the items
                    for (int i = 0; i < size_product; i++)
                    {
                        // we only check the data url since every data had a unique url
                        if (PlayerPrefs.GetString("product_url" + i.ToString()) == product_list.product_url[main.selected_item].ToString())
                        {
                            // set the notification if saved already
                            oracleUtils.SetNotifyData("Product item already saved!");
                            // set to true if saved already
                            saved = true;
                            // break to prevent clogging
                            break;
                        }
                    }
                     // only save the item if not saved
                    if (!saved)
                    {
                        // The URL is the only field compared for duplicates, so two deals that
                        // share a URL count as the same favourite.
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
            PlayerPrefs.SetString("product_name" + size_product.ToString(), product_list.product_name[main.selected_item].ToString());
            // The four fields go into the slot numbered by the current count. The count is raised
            // after, so slots stay 0..n-1 with no gaps. For example, with 3 saved the new item
            // goes in slot 3 and the count becomes 4.
            PlayerPrefs.SetString("product_price" + size_product.ToString(), product_list.product_price[main.selected_item].ToString());
            // Only image A is stored, because saved tiles show only that image.
            PlayerPrefs.SetString("product_imageA" + size_product.ToString(), product_list.product_imageA[main.selected_item].ToString());
            // The stored URL is what the duplicate check compares against.
            PlayerPrefs.SetString("product_url" + size_product.ToString(), product_list.product_url[main.selected_item].ToString());

            // increment size
            size_product++;

            // save data array
            PlayerPrefs.SetInt("size_product", size_product);

            // set notification
            oracleUtils.SetNotifyData("Product saved for later!");
        }

        // function for the clear button 
        public void ClearItems()
        {
            // set size to zero
            size_product = 0;
            // enable no items container
            NoSavedItems.SetActive(true);
            // reset the size int key
            PlayerPrefs.SetInt("size_product", size_product);
            // clear gameobject instance
            oracleUtils.ResetChildren(savedGrid);
            // play sfx
            main.thisSource.Play();
            // show notification message
            oracleUtils.SetNotifyData("Product items cleared!");
        }

        // function for the show items button
        public void ShowSaved()
        {
            // set state of no saved item if size is greater than zero
            NoSavedItems.SetActive(size_product > 0 ? false : true);
            // clear gameobject istance
            oracleUtils.ResetChildren(savedGrid);
            // populate the data to apply the current edit
            PopulateData(savedGrid, size_product);
        }
    }
}
