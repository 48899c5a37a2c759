/*
 * Downloads trending apps as JSON and keeps 20 randomly chosen entries in parallel lists, shown as
 * pooled prefabs in the primary grid. Clicking an item fills the detail view with the name, size,
 * description, logo and three images. It also records main.selected_item and rebinds the install
 * button to that entry's URL. SaveItemButton appends the selected app to numbered PlayerPrefs
 * slots holding name, size, logo and URL. ShowSaved rebuilds the saved grid from those slots
 * through PopulateData, which reads them only when main.save_open is true.
 */
namespace Dataset.Apps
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
    /// Index i of every ArrayList describes the same app, so all eight lists grow together in
    /// ProcessJson.
    /// </summary>
    public class AppClass
    {
        public System.Collections.ArrayList app_name;
        public System.Collections.ArrayList app_size;
        public System.Collections.ArrayList app_logo;
        public System.Collections.ArrayList app_imageA;
        public System.Collections.ArrayList app_imageB;
        public System.Collections.ArrayList app_imageC;
        public System.Collections.ArrayList app_description;
        public System.Collections.ArrayList app_url;
    }

    public class Apps : MonoBehaviour, IDataset
    {
        [SerializeField] private Utils oracleUtils;
        [SerializeField] private GameObject primaryGrid;
        [SerializeField] private GameObject secondaryGrid;
        [SerializeField] private GameObject savedGrid;
        [SerializeField] private GameObject dataPrefab;
        /// <summary>
        /// Saved app count and the next slot number to write. Slots 0 to size_app - 1 are the saved
        /// apps in PlayerPrefs.
        /// </summary>
        int size_app = 0;
        public AppClass app_list;
        [SerializeField]
        GameObject NoSavedItems;
        [SerializeField]
        private Main main;
        [SerializeField] Image AppLogo, AppImageA, AppImageB, AppImageC;
        [SerializeField] Text AppTitle, AppDescription;
        [SerializeField] Button InstallThisApp;
        /// <summary>
        /// Length of the "trending_apps" array, set in ProcessJson and passed to
        /// GenerateRandomList.
        /// </summary>
        public int dataLength { get; set; }

        private IEnumerator Start()
        {
            // The saved count is loaded before the fetch, so it holds even when the fetch fails.
            size_app = PlayerPrefs.GetInt("size_app", 0);
            using (UnityWebRequest webRequest = UnityWebRequest.Get("https://api.npoint.io/7b8a74363acd694ecac1"))
            {
                // The coroutine waits here for the response; the request is disposed when the
                // using block ends.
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
                    // The lists must exist before PopulateData runs, because the non-saved branch
                    // indexes app_list directly.
                    ProcessJson(webRequest.downloadHandler.text);
                    PopulateData(primaryGrid, 20);
                    oracleUtils.SetLoadingCounter();
                }
            }
        }

        public void ProcessJson(string jsonString)
        {
            JsonData jsonData = LitJson.JsonMapper.ToObject(jsonString);

            // Each call builds a new AppClass, so earlier picks are dropped.
            app_list = new AppClass();
            dataLength = jsonData["trending_apps"].Count;
            app_list.app_name = new System.Collections.ArrayList();
            app_list.app_size = new System.Collections.ArrayList();
            app_list.app_logo = new System.Collections.ArrayList();
            app_list.app_description = new System.Collections.ArrayList();
            app_list.app_url = new System.Collections.ArrayList();
            app_list.app_imageA = new System.Collections.ArrayList();
            app_list.app_imageB = new System.Collections.ArrayList();
            app_list.app_imageC = new System.Collections.ArrayList();

            // Its values are the array positions copied below. For example, if count_list[3] is
            // 12, the app at position 12 becomes index 3 in every list.
            var count_list = oracleUtils.GenerateRandomList(dataLength, 20);
            // An empty array leaves all eight lists empty.
            if (dataLength > 0)
            {
                for (int i = 0; i < 20; i++)
                {
                    app_list.app_name.Add(jsonData["trending_apps"][count_list[i]]["app_name"].ToString());
                    app_list.app_size.Add(jsonData["trending_apps"][count_list[i]]["app_size"].ToString());
                    app_list.app_logo.Add(jsonData["trending_apps"][count_list[i]]["app_logo"].ToString());
                    app_list.app_description.Add(jsonData["trending_apps"][count_list[i]]["app_description"].ToString());
                    app_list.app_url.Add(jsonData["trending_apps"][count_list[i]]["app_url"].ToString());
                    app_list.app_imageA.Add(jsonData["trending_apps"][count_list[i]]["app_imageA"].ToString());
                    app_list.app_imageB.Add(jsonData["trending_apps"][count_list[i]]["app_imageB"].ToString());
                    app_list.app_imageC.Add(jsonData["trending_apps"][count_list[i]]["app_imageC"].ToString());

                }
            }
        }
        /// <summary>
        /// Shows the detail view for index, which refers to positions in the lists ProcessJson
        /// built.
        /// </summary>
        public void ClickOnItem(int index)
        {
            main.AppsPanel.SetActive(false);
            main.PanelActivator(false, false, true, false, false, false, false, false, false, false);

            // The secondary grid is built once, on the first click while it has no children.
            if (secondaryGrid.transform.childCount <= 0)
            {
                PopulateData(secondaryGrid, 20);
            }

            main.thisSource.Play();
            StartCoroutine(oracleUtils.SetImage(app_list.app_imageA[index].ToString(), AppImageA));
            StartCoroutine(oracleUtils.SetImage(app_list.app_imageB[index].ToString(), AppImageB));
            StartCoroutine(oracleUtils.SetImage(app_list.app_imageC[index].ToString(), AppImageC));
            StartCoroutine(oracleUtils.SetImage(app_list.app_logo[index].ToString(), AppLogo));
            // Name and size share one text field, separated by a line break.
            AppTitle.text = app_list.app_name[index].ToString() + "\nSize: " + app_list.app_size[index].ToString();
            AppDescription.text = app_list.app_description[index].ToString();

            // SaveItemButton saves the entry at this index, so it must be set before a save.
            main.selected_item = index;

            // Removing old listeners first stops earlier apps' URLs from also opening on a tap.
            InstallThisApp.onClick.RemoveAllListeners();
            InstallThisApp.onClick.AddListener(delegate { OpenURL(index); });
            oracleUtils.SetMenuBars(3);
        }
        public void OpenURL(int index)
        {
            Application.OpenURL(app_list.app_url[index].ToString());
            main.thisSource.Play();


        }

        /// <summary>
        /// Adds _length pooled items to _Grid. While main.save_open is true, item x shows saved
        /// slot x from PlayerPrefs; otherwise it shows index x of app_list.
        /// </summary>
        public void PopulateData(GameObject _Grid, int _length)
        {
            for (int x = 0; x < _length; x++)
            {
                var newData = ObjectPooling.Spawn(dataPrefab, transform.position, Quaternion.identity);

                AppsPrefab data = newData.GetComponent<AppsPrefab>();

                if (data != null)
                {
                    newData.transform.parent = _Grid.transform;
                    if (main.save_open == true)
                    {
                        if (_length > 0)
                        {
                            // Reads the name, size, logo and URL keys, which are the four that
                            // SaveItemFunction writes.
                            data.title.text = PlayerPrefs.GetString("app_name" + x.ToString());
                            data.size.text = PlayerPrefs.GetString("app_size" + x.ToString());
                            StartCoroutine(oracleUtils.SetImage(PlayerPrefs.GetString("app_logo" + x.ToString()), data.image));
                            string app_url = PlayerPrefs.GetString("app_url" + x.ToString());
                            data.button.onClick.AddListener(delegate { Application.OpenURL(app_url); });
                        }
                    }
                    else
                    {
                        data.title.text = app_list.app_name[x].ToString();
                        data.size.text = app_list.app_size[x].ToString();
                        StartCoroutine(oracleUtils.SetImage(app_list.app_logo[x].ToString(), data.image));
                        // A copy per iteration, because the for loop's x is one shared variable
                        // that every delegate would otherwise see at its final value.
                        var m_index = x;
                        data.button.onClick.AddListener(delegate { ClickOnItem(m_index); });
                    }
                }
                else
                {
                    // Objects lacking an AppsPrefab component are returned through Despawn instead
                    // of being parented.
                    ObjectPooling.Despawn(newData);
                }
            }
            oracleUtils.RandomizeList("AppsPrefab", _length);
            oracleUtils.ChangeColor(main.selected_color);
        }
        /// <summary>
        /// Acts only while main.save_open is false. The selected app's URL is checked against every
        /// saved slot, and a match blocks the save with a notice.
        /// </summary>
        public void SaveItemButton()
        {
            if (main.save_open == false)
            {
                bool isAlreadySaved = false;
                if (size_app > 0)
                {
                    for (int x = 0; x < size_app; x++)
                    {
                        if (PlayerPrefs.GetString("app_url" + x.ToString()) == app_list.app_url[main.selected_item].ToString())
                        {
                            oracleUtils.SetNotifyData("Application item already saved!");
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
        /// Writes slot size_app, then increments and persists the count. With size_app = 0 it fills
        /// app_name0 through app_url0 and stores 1.
        /// </summary>
        public void SaveItemFunction()
        {
            PlayerPrefs.SetString("app_name" + size_app.ToString(), app_list.app_name[main.selected_item].ToString());
            PlayerPrefs.SetString("app_size" + size_app.ToString(), app_list.app_size[main.selected_item].ToString());
            PlayerPrefs.SetString("app_logo" + size_app.ToString(), app_list.app_logo[main.selected_item].ToString());
            PlayerPrefs.SetString("app_url" + size_app.ToString(), app_list.app_url[main.selected_item].ToString());
            size_app++;
            PlayerPrefs.SetInt("size_app", size_app);
            oracleUtils.SetNotifyData("Application saved for later!");
        }

        /// <summary>
        /// The stored slots are not deleted; with the count at 0, later saves overwrite them from
        /// slot 0 upward.
        /// </summary>
        public void ClearItems()
        {
            size_app = 0;
            NoSavedItems.SetActive(true);
            PlayerPrefs.SetInt("size_app", size_app);
            oracleUtils.ResetChildren(savedGrid);

            main.thisSource.Play();
            oracleUtils.SetNotifyData("Application items cleared!");
        }
        /// <summary>
        /// The placeholder is active only when nothing is saved; the grid is cleared before
        /// repopulating so items do not double.
        /// </summary>
        public void ShowSaved()
        {
            NoSavedItems.SetActive(size_app > 0 ? false : true);
            oracleUtils.ResetChildren(savedGrid);
            PopulateData(savedGrid, size_app);
        }
    }
}
