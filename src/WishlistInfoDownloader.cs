/*
 * Fetches wishlist JSON from a fixed address each time the component is enabled and reports the
 * outcome through OnDownloadEnd: a success flag plus parsed WishlistData, or false and null on any
 * failure.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public class WishlistInfoDownloader : MonoBehaviour
{
    private static string url = "http://api.wishlist-service.example/wishlist";
    private static string filename = "wishlistdata.json";

    /// <summary>
    /// Seconds; used both as the request's own timeout and as the limit of the polling loop.
    /// </summary>
    private int DownloadingTimeout = 15;

    private float TimeBetweenNextAttemptionToDownload = 2f;

    public Action<bool, WishlistData> OnDownloadEnd;

    private bool DownloadEndedSuccessfull;

    private void OnEnable()
    {
        StartCoroutine(Download());
    }

    private IEnumerator Download()
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(GetCombinedURL()))
        {
            webRequest.timeout = DownloadingTimeout;

            webRequest.SendWebRequest();
            var time = 0f;

            // Counts elapsed frame time itself, so a request still running after 15 seconds ends
            // the loop.
            while (time <= DownloadingTimeout && !webRequest.isDone)
            {
                yield return null;
                time += Time.deltaTime;
            }

            // && binds tighter than ||, so this branch means a timeout, or a network error with a
            // nonempty message.
            if (time > DownloadingTimeout || webRequest.isNetworkError && !string.IsNullOrEmpty(webRequest.error))
            {
                if (webRequest.isNetworkError)
                    Debug.LogErrorFormat("[{0}] Time of download: {1}", webRequest.error, time);
                else Debug.LogErrorFormat("[Timeout] {0}", time);

                OnDownloadEnd(false, null);
            }
            else if (webRequest.isHttpError || (webRequest.responseCode >= 300 || webRequest.responseCode < 200))
            {
                // Reached on an HTTP error flag or on any status outside 200 to 299; for example
                // 304 fails while 204 passes.
                Debug.LogErrorFormat("[{2}] {0}: Error: {1}\n\n{3}", GetCombinedURL(), webRequest.error, webRequest.responseCode, webRequest.downloadHandler.text);
                OnDownloadEnd(false, null);
            }
            else
            {
                byte[] bytes = webRequest.downloadHandler.data;
                // The first 3 bytes of the body are skipped before UTF-8 decoding, so the body
                // must be at least 3 bytes long.
                OnDownloadEnd(true, ConvertToWishlistData(Encoding.UTF8.GetString(bytes, 3, bytes.Length - 3)));
            }
        }
    }

    private string GetCombinedURL()
    {
        return url + "/" + filename;
    }

    private WishlistData ConvertToWishlistData(string data)
    {
        var wlData = JsonUtility.FromJson(data, typeof(WishlistData)) as WishlistData;
        if (wlData == null)
            Debug.LogError("Convert to WishlistData ended unsuccessfully");

        return wlData;
    }
}

public class WishlistData
{
    [Serializable]
    public class BannerTextCell
    {
        public string Language;
        public string Content;

        public BannerTextCell(string lang, string cont)
        { 
            Language = lang;
            Content = cont;
        }
    }

    [SerializeField]
    public System.Collections.Generic.List<BannerTextCell> BarText;
    public float ProgressBarValue;
    public string MainCountInfo;

    /// <summary>
    /// Starts with one English entry reading Empty, so a freshly constructed instance already has
    /// an English cell for WishlistInfoGUI to fall back on.
    /// </summary>
    public WishlistData()
    {
        BarText = new System.Collections.Generic.List<BannerTextCell>();
        BarText.Add(new BannerTextCell("English", "Empty"));
    }
}
