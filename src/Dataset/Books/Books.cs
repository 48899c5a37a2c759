/*
 * Fetches an ebook list as JSON and keeps 25 randomly chosen entries in book_list, shown as pooled
 * prefabs that display only a cover image on their button. ClickOnItem fills the detail view,
 * records main.selected_item and rebinds the borrow button to that book's URL. SaveItemButton
 * appends the selected book's image and URL to numbered PlayerPrefs slots. ShowSaved rebuilds the
 * saved grid from those slots, which PopulateData reads only when main.save_open is true.
 */
namespace Dataset.Books
{
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine.Networking;
    using OracleMain;
    using OracleUtility;
    using LitJson;

    public class Books : MonoBehaviour, IDataset
    {
        [SerializeField] private Utils oracleUtils;
        [SerializeField] private GameObject primaryGrid;
        [SerializeField] private GameObject secondaryGrid;
        [SerializeField] private GameObject savedGrid;
        [SerializeField] private GameObject dataPrefab;
        /// <summary>
        /// Count of saved books; it is read back from the "size_book" key in Start, before the
        /// fetch.
        /// </summary>
        int size_book = 0;
        public BookClass book_list;
        [SerializeField]
        GameObject NoSavedItems;
        [SerializeField]
        private Main main;
        [SerializeField] Image BookImage;
        [SerializeField] Text BookTitle, BookAuthor, BookRating, BookDescription;
        [SerializeField] Button BorrowThisBook;
        /// <summary>
        /// Length of the "ebooks" array, set in ProcessJson before GenerateRandomList draws from
        /// it.
        /// </summary>
        public int dataLength { get; set; }

        private IEnumerator Start()
        {
            // Favourites are loaded before the fetch, so a failed fetch still lists them.
            size_book = PlayerPrefs.GetInt("size_book", 0);
            using (UnityWebRequest webRequest = UnityWebRequest.Get("https://api.npoint.io/feaf73557f64839b2fb4"))
            {
                // Waits for the response; the request is disposed at the end of the using block.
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
                    // Only on success are book_list and the primary grid built; the error branches
                    // log and stop.
                    ProcessJson(webRequest.downloadHandler.text);
                    PopulateData(primaryGrid, 25);
                    oracleUtils.SetLoadingCounter();
                }
            }
        }

        public void ProcessJson(string jsonString)
        {
            JsonData jsonData = LitJson.JsonMapper.ToObject(jsonString);

            // A new list object replaces any earlier one on each call.
            book_list = new BookClass();
            dataLength = jsonData["ebooks"].Count;
            book_list.book_title = new System.Collections.ArrayList();
            book_list.book_author = new System.Collections.ArrayList();
            book_list.book_rating = new System.Collections.ArrayList();
            book_list.book_image = new System.Collections.ArrayList();
            book_list.book_description = new System.Collections.ArrayList();
            book_list.book_url = new System.Collections.ArrayList();

            // Its values are positions in the "ebooks" array. For example, if count_list[0] is 4,
            // book 4 becomes index 0 of every list.
            var count_list = oracleUtils.GenerateRandomList(dataLength, 25);
            // An empty array copies nothing, so every list stays empty.
            if (dataLength > 0)
            {
                for (int i = 0; i < 25; i++)
                {
                    book_list.book_title.Add(jsonData["ebooks"][count_list[i]]["book_title"].ToString());
                    book_list.book_author.Add(jsonData["ebooks"][count_list[i]]["book_author"].ToString());
                    book_list.book_rating.Add(jsonData["ebooks"][count_list[i]]["book_rating"].ToString());
                    book_list.book_image.Add(jsonData["ebooks"][count_list[i]]["book_image"].ToString());
                    book_list.book_description.Add(jsonData["ebooks"][count_list[i]]["book_description"].ToString());
                    book_list.book_url.Add(jsonData["ebooks"][count_list[i]]["book_url"].ToString());

                }
            }
        }
        public void ClickOnItem(int index)
        {
            main.BooksPanel.SetActive(false);
            // Hides the books panel, then calls PanelActivator with only its eighth argument true.
            main.PanelActivator(false, false, false, false, false, false, false, true, false, false);

            if (secondaryGrid.transform.childCount <= 0)
            {
                // Filled only while empty, so only the first click builds the secondary grid.
                PopulateData(secondaryGrid, 25);
            }

            main.thisSource.Play();
            StartCoroutine(oracleUtils.SetImage(book_list.book_image[index].ToString(), BookImage));
            BookTitle.text = book_list.book_title[index].ToString();
            BookAuthor.text = "Author: " + book_list.book_author[index].ToString();
            BookRating.text = "Pages: " + book_list.book_rating[index].ToString();
            BookDescription.text = book_list.book_description[index].ToString();

            // SaveItemButton reads this index to choose which book to save.
            main.selected_item = index;

            // Clearing old listeners keeps a single handler, bound to the book shown now.
            BorrowThisBook.onClick.RemoveAllListeners();
            BorrowThisBook.onClick.AddListener(delegate { OpenURL(index); });
            oracleUtils.SetMenuBars(5);
        }
        public void OpenURL(int index)
        {
            Application.OpenURL(book_list.book_url[index].ToString());
            main.thisSource.Play();
        }

        /// <summary>
        /// Spawns _length pooled items under _Grid. When main.save_open is true, item x uses saved
        /// slot x; otherwise it uses index x of book_list.
        /// </summary>
        public void PopulateData(GameObject _Grid, int _length)
        {
            for (int x = 0; x < _length; x++)
            {
                var newData = ObjectPooling.Spawn(dataPrefab, transform.position, Quaternion.identity);

                BooksPrefab data = newData.GetComponent<BooksPrefab>();

                if (data != null)
                {
                    newData.transform.parent = _Grid.transform;
                    if (main.save_open == true)
                    {
                        if (_length > 0)
                        {
                            // Items show only a cover, loaded into the button's own Image
                            // component; no title is set.
                            StartCoroutine(oracleUtils.SetImage(PlayerPrefs.GetString("book_image" + x.ToString()), data.button.GetComponent<Image>()));
                            // Captured in a local so each button opens its own saved URL.
                            string book_url = PlayerPrefs.GetString("book_url" + x.ToString());
                            data.button.onClick.AddListener(delegate { Application.OpenURL(book_url); });
                        }
                    }
                    else
                    {
                        StartCoroutine(oracleUtils.SetImage(book_list.book_image[x].ToString(), data.button.GetComponent<Image>()));
                        // The loop variable is shared across iterations, so this copy gives each
                        // delegate its own index.
                        var m_index = x;
                        data.button.onClick.AddListener(delegate { ClickOnItem(m_index); });
                    }
                }
                else
                {
                    // Objects without a BooksPrefab component go back through Despawn.
                    ObjectPooling.Despawn(newData);
                }
            }
            oracleUtils.RandomizeList("BooksPrefab", _length);
            oracleUtils.ChangeColor(main.selected_color);
        }

        /// <summary>
        /// Only the count is reset; the stored keys remain until later saves overwrite them from
        /// slot 0.
        /// </summary>
        public void ClearItems()
        {
            size_book = 0;
            NoSavedItems.SetActive(true);
            PlayerPrefs.SetInt("size_book", size_book);
            oracleUtils.ResetChildren(savedGrid);

            main.thisSource.Play();
            oracleUtils.SetNotifyData("Book items cleared!");
        }
        /// <summary>
        /// Skipped while main.save_open is true. The selected book's URL is compared with each
        /// saved slot, and a match shows a notice instead of saving.
        /// </summary>
        public void SaveItemButton()
        {
            if (main.save_open == false)
            {
                bool isAlreadySaved = false;
                if (size_book > 0)
                {
                    for (int x = 0; x < size_book; x++)
                    {
                        if (PlayerPrefs.GetString("book_url" + x.ToString()) == book_list.book_url[main.selected_item].ToString())
                        {
                            oracleUtils.SetNotifyData("Book item already saved!");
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
        /// Stores only the image and URL, the two keys that the saved branch of PopulateData reads.
        /// With size_book = 1 it writes book_image1 and book_url1 and stores 2.
        /// </summary>
        public void SaveItemFunction()
        {
            PlayerPrefs.SetString("book_image" + size_book.ToString(), book_list.book_image[main.selected_item].ToString());
            PlayerPrefs.SetString("book_url" + size_book.ToString(), book_list.book_url[main.selected_item].ToString());
            size_book++;
            PlayerPrefs.SetInt("size_book", size_book);
            oracleUtils.SetNotifyData("Book saved for later!");
        }
        /// <summary>
        /// The placeholder shows only at a count of 0; the grid is emptied before being rebuilt.
        /// </summary>
        public void ShowSaved()
        {
            NoSavedItems.SetActive(size_book > 0 ? false : true);
            oracleUtils.ResetChildren(savedGrid);
            PopulateData(savedGrid, size_book);
        }
    }
}
