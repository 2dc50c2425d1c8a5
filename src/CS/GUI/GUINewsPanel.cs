/*
 * Fills a scroll list with news cards taken from the NewsManager singleton. When no list is cached
 * it downloads one, and it keeps retrying until a list exists. Awake and Start each start a
 * coroutine chain. Only the Awake chain, run with ignoreNullCheck true, shows cached packs or
 * starts a download; the Start chain only waits for downloads and re-checks the list. Each pack
 * with a Steam link becomes a GUINewsPack instance kept in spawnedNewsPacks, and Update passes
 * those cards' link buttons to the joystick scroll tracker while no download runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Linq;

namespace CS.GUI
{
    public class GUINewsPanel : MonoBehaviour
    {
        [SerializeField] private GameObject loadingIcon;

        [SerializeField, Header("Bindings")] private GUINewsPack newsPackPrefab;
        [SerializeField] private List<GUINewsPack> spawnedNewsPacks;
        [SerializeField] private RectTransform contentParent;
        [SerializeField] private GUIJoystickScrollViewUpdater scrollTracker;

        private void Awake()
        {
            StartCoroutine(UpdateDownloadedNews(0, true));
        }

        private void Start()
        {
            StartCoroutine(UpdateDownloadedNews(0, false));
        }

        /// <summary>
        /// Waits delay seconds of unscaled time, then waits until NewsManager.Me exists; every
        /// later step reads it without a null check.
        /// </summary>
        private IEnumerator UpdateDownloadedNews(float delay = 0f, bool ignoreNullCheck = false)
        {
            if (delay > 0)
                yield return new WaitForSecondsRealtime(delay);

            while (NewsManager.Me == null)
                yield return null;

            // A download already in flight is awaited first, so a second request is never started
            // from here.
            while (ignoreNullCheck && NewsManager.Me.Downloading)
                yield return null;
            // Reached with work to do only by a chain with ignoreNullCheck set, once no download
            // is running; a null NewsList means nothing is cached yet.
            if (!NewsManager.Me.Downloading && ignoreNullCheck)
            {
                if (NewsManager.Me.NewsList == null)
                {
                    // The callback shows the pack it is handed; a null pack is only logged, so the
                    // loading icon stays until a non-null pack arrives.
                    yield return NewsManager.Me.Download(0, (pack) =>
                    {
                        if (pack != null)
                        {
                            ShowNews(pack);
                            // The icon goes after any non-null pack, even one that ShowNews
                            // rejects for lacking a link, and the field is nulled so later packs
                            // skip this.
                            if (loadingIcon != null)
                            {
                                Destroy(loadingIcon);
                                loadingIcon = null;
                            }
                        }
                        else
                        {
                            Debug.LogErrorFormat("[GUINewsPanel] News entry is null! Ignoring...");
                        }
                    });
                }
                else
                {
                    foreach (NewsPack pack in NewsManager.Me.NewsList)
                    {
                        if (pack != null)
                        {
                            ShowNews(pack);
                            if (loadingIcon != null)
                            {
                                Destroy(loadingIcon);
                                loadingIcon = null;
                            }
                        }
                    }
                }
            }

            // Both chains wait here for any running download, including one started above, before
            // deciding whether to retry.
            if (NewsManager.Me.Downloading)
                do
                {
                    yield return null;
                }
                while (NewsManager.Me.Downloading);

            // Retries keep this run's ignoreNullCheck, so only the chain from Awake calls Download
            // again; the chain from Start only waits and re-checks NewsList.
            if (NewsManager.Me.NewsList == null)
            {
                Debug.Log("[GUINewsPack] Retrying news download...");
                StartCoroutine(UpdateDownloadedNews(NewsManager.Me.downloadRetryDelay, ignoreNullCheck));
            }
        }

        private void Update()
        {
            if (NewsManager.Me != null && !NewsManager.Me.Downloading)
            {
                scrollTracker.Update(spawnedNewsPacks.Select(x => x.LinkButton.gameObject), false);
            }
        }

        /// <summary>
        /// Destroys every spawned card and empties the list; the loading icon is not brought back.
        /// </summary>
        public void ClearNews()
        {
            foreach (GUINewsPack news in spawnedNewsPacks)
            {
                Destroy(news.gameObject);
            }
            spawnedNewsPacks.Clear();
        }

        public GUINewsPack ShowNews(NewsPack newsPack)
        {
            // Packs without a Steam link are logged and dropped, and the caller gets null instead
            // of a card.
            if (string.IsNullOrEmpty(newsPack.steamLink))
            {
                Debug.LogErrorFormat("[GUINewsPanel] No news reference link: STEAM! Ignoring news...");
                return null;
            }

            GUINewsPack panel = Instantiate(newsPackPrefab, contentParent);
            panel.Init(newsPack);

            spawnedNewsPacks.Add(panel);
            return panel;
        }
    }
}
