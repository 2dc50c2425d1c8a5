/*
 * Keeps the list of supported languages and downloads per-language data files from a remote server
 * into persistent storage. UpdateLanguage first fetches a version string and skips the download
 * when it matches the version saved in PlayerPrefs and the file is present. Otherwise it downloads
 * the data, checks its "key:" header and writes it along with the new version. DownloadData wraps
 * a single GET with a frame-counted timeout and reports through callbacks;
 * CachedLanguageFileStatus checks a stored file's header without downloading.
 */
using System;
using UnityEngine;
using LanleTix;
using Newtonsoft.Json.Linq;
using UnityEngine.Networking;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;

[Serializable]
public class Language
{
    public int ID;
    public string CommonName;
    public string NativeName;
    public string SteamName;
    public SystemLanguage SystemName;
}

public class LanguageManager : Singleton<LanguageManager>
{
    #region Network

    [Header("Network")]
    [SerializeField]
    private string dataURL = "";
    [SerializeField]
    private int downloadingTimeout = 15;

    #endregion

    [Header("Settings")]
    [SerializeField]
    private List<Language> supportedLanguages;

    private List<string> languagesInCommon;
    private List<string> languagesInNative;
    public List<Language> SupportedLanguages => supportedLanguages;

    public List<string> LanguagesInCommon
    {
        get
        {
            // Built once from supportedLanguages and cached, so later edits to supportedLanguages
            // are not reflected.
            if (languagesInCommon != null)
                return languagesInCommon;

            languagesInCommon = new List<string>();

            foreach (var lang in supportedLanguages)
            {
                languagesInCommon.Add(lang.CommonName);
            }

            return languagesInCommon;
        }
    }

    public List<string> LanguagesInNative
    {
        get
        {
            // Same caching as LanguagesInCommon, with native names in the same order.
            if (languagesInNative != null) 
                return languagesInNative;

            languagesInNative = new List<string>();

            foreach(var lang in supportedLanguages)
            {
                languagesInNative.Add(lang.NativeName);
            }

            return languagesInNative;
        }
    }

    static IEnumerator DownloadData(string uri, Action<string> onComplete = null, Action<bool> onFail = null)
    {
        UnityWebRequest www = UnityWebRequest.Get(uri);
        www.timeout = Me.downloadingTimeout;
        www.SendWebRequest();

        var time = 0f;

        // Elapsed time is summed from Time.deltaTime, so it follows scaled game time rather than
        // wall-clock time.
        while (time <= Me.downloadingTimeout && !www.isDone)
        {
            yield return null;
            time += Time.deltaTime;
        }

        // onFail(true) marks a timeout or network error. onFail(false) below marks a completed
        // request whose status is outside 200–299, so a 304 counts as failure while a 204 passes
        // its empty body to onComplete.
        if (time > Me.downloadingTimeout || www.isNetworkError && string.IsNullOrEmpty(www.error) == false)
        {
            if (www.isNetworkError)
                Debug.LogErrorFormat("Load too long or isNetworkError, error: {0}, time: {1}", www.error, time);
            else
                Debug.LogErrorFormat("Load too long: {0}", time);

            onFail?.Invoke(true);
        }
        else if (www.isHttpError || www.responseCode >= 300 || www.responseCode < 200)
        {
            Debug.LogErrorFormat("Error {0} web.error: {1}, responce Code: {2}, response:  {3}", uri, www.error, www.responseCode, www.downloadHandler.text);
			onFail?.Invoke(false);
		}
        else
        {
            onComplete?.Invoke(www.downloadHandler.text);
        }
    }

    public static System.Collections.IEnumerator UpdateLanguage(string language, System.Action<bool> onComplete = null)
    {
        string lang = language.ToLower();
        string data = string.Empty;

        string version = string.Empty;

        // The header for "English" becomes "key:eng"; a name shorter than three letters uses the
        // whole lowercased name.
        string langHeader = lang.Length >= 3 ? lang.Substring(0, 3) : lang;
        string expectedHeader = "key:" + langHeader;

        bool cache = false;

        string currentVer = PlayerPrefs.GetString("lang:" + lang, string.Empty);

        var dataPath = Path.Combine(Application.persistentDataPath, LanleTix.Extensions.MD5(lang));

        // A failure of either kind while fetching the version aborts the update.
        yield return DownloadData
        (
            string.Format("{0}/data_{1}/version", Me.dataURL, lang),
            (string d) => { version = d; },
            (bool internalError) => { cache = true; }
        );

        if (cache)
        {
            Debug.LogError("failed to fetch version of language " + language + ", aborting");
            onComplete?.Invoke(false);

            yield break;
        }

        // A matching stored version with the file present means the cached copy is reused without
        // downloading the data.
        if(version == currentVer && File.Exists(dataPath))
        {
            onComplete?.Invoke(true);

            yield break;
        }

        // No failure callback here: a failed download leaves data empty and lands in the error
        // branch below.
        yield return DownloadData
        (
            string.Format("{0}/data_{1}/data", Me.dataURL, lang),
            (string d) => { data = d; },
            null
        );

        // Only the first header-length characters are compared, lowercased, so a body starting
        // "KEY:ENG" passes for "English".
        var testSubStr = (!string.IsNullOrEmpty(data) && data.Length >= expectedHeader.Length) ? data.Substring(0, expectedHeader.Length).ToLower() : string.Empty;

        if (data != string.Empty && testSubStr == expectedHeader) {
            try
            {
                File.WriteAllText(dataPath, data);

                // The version is stored only after the write succeeds, so a failed write keeps the
                // old version and forces a new download next time.
                PlayerPrefs.SetString("lang:" + lang, version);

                Debug.Log($"Language loaded: {language} ver: {version}");
            }
            catch (ArgumentException)
            {
                Debug.LogErrorFormat(dataPath);
                throw;
            }

            onComplete?.Invoke(true);
        }
        else
        {
            Debug.LogError("failed to load language " + language + ", test substr '" + testSubStr + "' expectedHeader '" + expectedHeader + "'");
            onComplete?.Invoke(false);
        }
    }

    /// <summary>
    /// Checks the first bytes against "KEY:" plus the first three letters, in lowercase; names
    /// shorter than three letters always fail.
    /// </summary>
    public static bool CachedLanguageFileStatus(string language, string path)
    {
        if (language.Length < 3)
            return false;

        string langHeader = "KEY:" + language.ToLower().Substring(0, 3);

        if (File.Exists(path))
        {
            // Reads at most header-length bytes; a shorter file yields fewer characters and fails
            // the comparison.
            FileStream fs = System.IO.File.OpenRead(path);
            byte[] header = new byte[langHeader.Length];
            int read = fs.Read(header, 0, header.Length);
            fs.Close();
            var testSubst = Encoding.UTF8.GetString(header, 0, read);

            return langHeader.ToLower() == testSubst.ToLower();
        }

        return false;
    }

}
