namespace OracleUtility
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Networking;
    using UnityEngine.UI;

    /// <summary>
    /// Helpers shared by the feed screens: pictures, random samples, the loading screen, the menu
    /// bars, notifications, tile order, theme colour and clearing a grid.
    /// </summary>
    public class Utils : MonoBehaviour
    {
        // shown until all seven feeds have loaded
        [SerializeField] private GameObject loadingScreen;
        // one bar per detail view, by the index SetMenuBars takes
        [SerializeField] private GameObject[] menuBars = new GameObject[7];
        // the notification panel's text
        [SerializeField] private Text notification;
        // feeds loaded so far
        private int loadingCounter;

        /// <summary>
        /// Fetches the picture at url and shows it on image; a failed fetch is logged.
        /// </summary>
        public IEnumerator SetImage(string url, Image image)
        {
            using (UnityWebRequest webRequest = UnityWebRequestTexture.GetTexture(url))
            {
                yield return webRequest.SendWebRequest();

                if (webRequest.isNetworkError || webRequest.isHttpError)
                {
                    Debug.LogError("Failed to fetch image " + url + ".\nError: " + webRequest.error);
                }
                else
                {
                    Texture2D texture = DownloadHandlerTexture.GetContent(webRequest);
                    image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                }
            }
        }

        /// <summary>
        /// Distinct indices below length in random order, count of them, or length when the feed is
        /// shorter; an empty feed gives none.
        /// </summary>
        public int[] GenerateRandomList(int length, int count)
        {
            List<int> left = new List<int>();
            for (int i = 0; i < length; i++)
            {
                left.Add(i);
            }
            int[] list = new int[System.Math.Min(length, count)];
            for (int i = 0; i < list.Length; i++)
            {
                int pick = Random.Range(0, left.Count);
                list[i] = left[pick];
                left.RemoveAt(pick);
            }
            return list;
        }

        // each screen calls this once its feed has loaded; the seventh hides the loading screen
        public void SetLoadingCounter()
        {
            loadingCounter++;
            if (loadingCounter == 7)
            {
                loadingScreen.SetActive(false);
            }
        }

        public void SetMenuBars(int index)
        {
            for (int i = 0; i < menuBars.Length; i++)
            {
                menuBars[i].SetActive(i == index);
            }
        }

        public void SetNotifyData(string message)
        {
            notification.gameObject.SetActive(true);
            notification.text = message;
        }

        // moves every active tile with tag to a random place below length in its grid
        public void RandomizeList(string tag, int length)
        {
            foreach (GameObject obj in GameObject.FindGameObjectsWithTag(tag))
            {
                obj.transform.SetSiblingIndex(Random.Range(0, length));
            }
        }

        // gives color to the texts on screen, the tiles just made included
        public void ChangeColor(Color color)
        {
            foreach (Text text in FindObjectsOfType<Text>())
            {
                text.color = color;
            }
        }

        public void ResetChildren(GameObject parent)
        {
            for (int i = parent.transform.childCount - 1; i >= 0; i--)
            {
                Destroy(parent.transform.GetChild(i).gameObject);
            }
        }
    }
}
