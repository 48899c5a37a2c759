/*
 * Downloads blog posts as JSON and shows every post, in array order, as a pooled prefab in one
 * grid. Each item's button opens that post's PDF address. Nothing is picked at random or saved,
 * and there is no detail view.
 */
namespace Dataset.Blog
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
    /// Parallel lists: index i in each one belongs to the same post.
    /// </summary>
    public class BlogClass
    {
        public System.Collections.ArrayList blog_title;
        public System.Collections.ArrayList blog_pdf;
        public System.Collections.ArrayList blog_image;
        public System.Collections.ArrayList blog_category;
    }

    public class Blog : MonoBehaviour
    {
        [SerializeField] private Utils oracleUtils;
        [SerializeField] private GameObject primaryGrid;
        [SerializeField] private GameObject dataPrefab;

        /// <summary>
        /// Set by ProcessJson from the "blog_posts" array; Start passes it to PopulateData as the
        /// number of items to spawn.
        /// </summary>
        public int dataLength;

        public BlogClass blogs_list;
        [SerializeField]
        private Main main;

        private IEnumerator Start()
        {
            using (UnityWebRequest webRequest = UnityWebRequest.Get("https://api.npoint.io/f0313afa3223d87afb7f"))
            {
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
                    ProcessJson(webRequest.downloadHandler.text);
                    // Uses the full post count, since ProcessJson copies every post.
                    PopulateData(primaryGrid, dataLength);
                    oracleUtils.SetLoadingCounter();
                }
            }
        }

        public void ProcessJson(string jsonString)
        {
            JsonData jsonData = LitJson.JsonMapper.ToObject(jsonString);

            blogs_list = new BlogClass();
            dataLength = jsonData["blog_posts"].Count;
            blogs_list.blog_title = new System.Collections.ArrayList();
            blogs_list.blog_pdf = new System.Collections.ArrayList();
            blogs_list.blog_image = new System.Collections.ArrayList();
            blogs_list.blog_category = new System.Collections.ArrayList();

            if (dataLength > 0)
            {
                // Posts are copied in order, so list index i matches array position i.
                for (int i = 0; i < dataLength; i++)
                {
                    blogs_list.blog_title.Add(jsonData["blog_posts"][i]["blog_title"].ToString());
                    blogs_list.blog_pdf.Add(jsonData["blog_posts"][i]["blog_pdf"].ToString());
                    // The post's "blog_cover" field fills blog_image.
                    blogs_list.blog_image.Add(jsonData["blog_posts"][i]["blog_cover"].ToString());
                    blogs_list.blog_category.Add(jsonData["blog_posts"][i]["category"].ToString());
                }
            }
        }
        public void OpenURL(int index)
        {
            Application.OpenURL(blogs_list.blog_pdf[index].ToString());
            main.thisSource.Play();

        }
        /// <summary>
        /// Spawns _length items under _Grid, reading index x of blogs_list for each one, so _length
        /// must not exceed the list size.
        /// </summary>
        public void PopulateData(GameObject _Grid, int _length)
        {
            for (int x = 0; x < _length; x++)
            {
                var newData = ObjectPooling.Spawn(dataPrefab, transform.position, Quaternion.identity);
                BlogPrefab data = newData.GetComponent<BlogPrefab>();

                if (data != null)
                {
                    newData.transform.parent = _Grid.transform;
                    data.title.text = blogs_list.blog_title[x].ToString();
                    data.category.text = blogs_list.blog_category[x].ToString();
                    StartCoroutine(oracleUtils.SetImage(blogs_list.blog_image[x].ToString(), data.image));
                    // Copied per iteration so each delegate keeps its own index instead of the
                    // loop's final value.
                    var m_index = x;
                    data.button.onClick.AddListener(delegate { OpenURL(m_index); });
                }
                else
                {
                    // Spawned objects without a BlogPrefab component are returned via Despawn.
                    ObjectPooling.Despawn(newData);
                }
            }
            oracleUtils.RandomizeList("BlogPrefab", _length);
            oracleUtils.ChangeColor(main.selected_color);
        }
    }
}
