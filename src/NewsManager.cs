/*
 * Keeps one persistent instance that fetches a JSON news list for the current Steam user. When the
 * request fails, times out or returns data that cannot be parsed, it falls back to a locally
 * cached copy. Each parsed entry downloads its image in turn and is passed to the optional
 * callback. The list is then published in NewsList, and a fresh download is written to the cache.
 * If nothing can be parsed, the download restarts after downloadRetryDelay seconds.
 */
using System.Collections;
using System.IO;

using Steamworks;

using UnityEngine;
using UnityEngine.Networking;

using LanleTix;

public class NewsManager : MonoBehaviour
{
	public static NewsManager Me { get; private set; }

	public NewsPack[] NewsList { get; private set; }

	public bool Downloading { get; private set; }

	[Header("Network")]
	[SerializeField]
	private string dataURL = "http://news-server.example/cs/news";
	[SerializeField]
	public float downloadRetryDelay = 5.0f;

	void Awake()
	{
		// A second instance destroys its own GameObject, so Me stays the first one.
		if (Me != null)
		{
			Destroy(gameObject);
			return;
		}

		Me = this;
		DontDestroyOnLoad(gameObject);
	}


	/// <summary>
	/// Download data from a URL.
	/// </summary>
	public Coroutine Download(float delay = 0.0f, System.Action<NewsPack> onComplete = null)
	{
		Downloading = true;
		return StartCoroutine(DownloadNews(delay, onComplete));
	}

	IEnumerator DownloadNews(float delay = 0.0f, System.Action<NewsPack> onComplete = null)
	{
		if (delay > 0.0f)
			yield return new WaitForSecondsRealtime(delay);

		NewsList = null;

		string url = dataURL + "?steamid=" + SteamUser.GetSteamID().ToString();
		UnityWebRequest www = UnityWebRequest.Get(url);
		www.timeout = 10;
		www.SendWebRequest();

		float time = 0.0f;
		// Polls each frame for at most about ten seconds of scaled time, alongside the request's
		// own 10-second timeout.
		while (time <= 10.0f && !www.isDone)
		{
			yield return null;
			time += Time.deltaTime;
		}

		bool cache = false;
		var text = "";
		if (time >= 10.0f || www.isNetworkError || www.isHttpError)
		{
			Debug.LogErrorFormat("[GUINewsPanel] Data download error (using cache): {0}", www.responseCode);
			text = LoadCachedNews();
			if (string.IsNullOrEmpty(text))
			{
				Downloading = false;
				yield break;
			}
			cache = true;
		}
		else
		{
			text = www.downloadHandler.text.Trim('\n');
		}

		//"text" will be a JSON array for all of the news entries.
		//This static method will split the array to be individual POCOs (Plain Old C# Objects)
		//and return an array of all the news.
		NewsPack[] list = null;
		try
		{
			// An ArgumentException from fresh data retries with the cache. One from cached data is
			// rethrown to the outer handler, which logs the text and leaves list null so that a
			// retry is scheduled.
			try
			{
				list = JsonHelper.FromJson<NewsPack>(text);
			}
			catch (System.ArgumentException)
			{
				if (!cache)
				{
					text = LoadCachedNews();
					list = JsonHelper.FromJson<NewsPack>(text);
					cache = true;
				}
				else
				{
					Downloading = false;
					throw;
				}
			}
		}
		catch (System.ArgumentException)
		{
			Debug.LogError($"BROKEN_JSON[used cache={cache}]:\n{text}");
			list = null;
		}

		if (list != null)
		{
			int i = 0;
            foreach (var news in list)
            {
				yield return news.DownloadImage(i++);
                if(onComplete != null)
                {
					onComplete(news);
                }                
            }

			NewsList = list;

			if (!cache)
			{
				// The raw response is cached rather than the trimmed text.
				File.WriteAllText(Application.persistentDataPath + "/newsdata", www.downloadHandler.text);
			}

			Downloading = false;
		}
		else
		{
			// Download sets Downloading back to true before the retry starts.
			Download(downloadRetryDelay, onComplete);
		}
	}

    private string LoadCachedNews()
    {
		string file = Application.persistentDataPath + "/newsdata";
		if(File.Exists(file))
        {
			return File.ReadAllText(file);
        }
		return string.Empty;
    }
}
