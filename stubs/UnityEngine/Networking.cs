// Stands in for the Unity engine's web requests, which does not run here: a real GET, done at
// once, over http and https or from disk for file:// URLs.
namespace UnityEngine.Networking
{
    using System;
    using System.Buffers.Binary;
    using System.IO;
    using System.Net.Http;
    using System.Text;

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly string url;
        public bool isNetworkError;
        public bool isHttpError;
        public string error;
        public long responseCode;
        public DownloadHandler downloadHandler = new DownloadHandler();

        UnityWebRequest(string url)
        {
            this.url = url;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri);
        }

        public AsyncOperation SendWebRequest()
        {
            string target = Rewrite(url);
            try
            {
                if (target.StartsWith("file://"))
                {
                    downloadHandler.data = File.ReadAllBytes(new Uri(target).LocalPath);
                }
                else
                {
                    using (HttpResponseMessage response = client.GetAsync(target).GetAwaiter().GetResult())
                    {
                        responseCode = (long)response.StatusCode;
                        downloadHandler.data = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                        isHttpError = responseCode >= 400;
                        error = isHttpError ? "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase : null;
                    }
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
            }
            return new AsyncOperation();
        }

        /// <summary>
        /// The setting UNITY_WEB_HOSTS ("prefix=replacement", several joined with ';') rewrites the
        /// start of a URL; the first prefix that fits is taken.
        /// </summary>
        static string Rewrite(string url)
        {
            foreach (string rule in (Environment.GetEnvironmentVariable("UNITY_WEB_HOSTS") ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = rule.Split('=', 2);
                if (url.StartsWith(parts[0]))
                {
                    return parts[1] + url.Substring(parts[0].Length);
                }
            }
            return url;
        }

        public void Dispose()
        {
        }
    }

    public class DownloadHandler
    {
        public byte[] data = new byte[0];
        public string text => Encoding.UTF8.GetString(data);
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return UnityWebRequest.Get(uri);
        }
    }

    public static class DownloadHandlerTexture
    {
        /// <summary>
        /// The texture's size is read from the PNG header: width and height are the big-endian
        /// numbers at bytes 16 and 20.
        /// </summary>
        public static Texture2D GetContent(UnityWebRequest www)
        {
            byte[] png = www.downloadHandler.data;
            return new Texture2D(BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20)));
        }
    }
}
