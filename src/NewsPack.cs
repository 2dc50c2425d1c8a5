/*
 * News entry whose image is downloaded once and then cached on disk. DownloadImage is a coroutine
 * keyed by index. PlayerPrefs stores a hash of the last saved link under newsimg_ plus the index,
 * and a file of the same name in persistent data holds the image bytes.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using LanleTix;
using UnityEngine.Networking;

[System.Serializable]
public class NewsPack
{
    public Sprite graphic;
    public string title;
    public string description;
    public string steamLink;
    public string gogLink;
    [HideInInspector]
    public string imageLink;

    public IEnumerator DownloadImage(int index)
    {
        string storedHash = PlayerPrefs.GetString("newsimg_" + index.ToString(), string.Empty);
        string nextHash = imageLink.MD5();
        string localPath = Application.persistentDataPath + "/newsimg_" + index.ToString();
        var tex2d = (Texture2D)null;

        // The saved file is reused only when the stored hash matches the current link and the file
        // exists. LoadImage replaces the 2×2 placeholder size with the image's own size.
        if (storedHash == nextHash && File.Exists(localPath))
        {
            tex2d = new Texture2D(2, 2);
            tex2d.LoadImage(File.ReadAllBytes(localPath));
            graphic = Sprite.Create(tex2d, new Rect(0, 0, tex2d.width, tex2d.height), new Vector2(0.5f, 0.5f));
        }
        else if (!string.IsNullOrEmpty(imageLink))
        {
            UnityWebRequest www = UnityWebRequestTexture.GetTexture(imageLink);
            www.timeout = 10;
            www.SendWebRequest();

            float time = 0;

            // Stops waiting after about 10 s of scaled frame time, alongside the request's own 10
            // s timeout.
            while (time <= 10 && !www.isDone)
            {
                yield return null;
                time += Time.deltaTime;
            }

            // A timeout, a network or HTTP error, or a status outside 200–299 all clear the stored
            // hash and leave graphic null.
            if (time >= 10 || www.isNetworkError || www.isHttpError || www.responseCode < 200 || www.responseCode >= 300)
            {
                PlayerPrefs.DeleteKey("newsimg_" + index.ToString());
                graphic = null;
            }
            else
            {
                tex2d = ((DownloadHandlerTexture)www.downloadHandler).texture;
                graphic = Sprite.Create(tex2d, new Rect(0, 0, tex2d.width, tex2d.height), new Vector2(0.5f, 0.5f));
                PlayerPrefs.SetString("newsimg_" + index.ToString(), imageLink.MD5());
                // Writes the raw downloaded bytes and records the link's hash, so the next run
                // loads from the file.
                File.WriteAllBytes(Application.persistentDataPath + "/newsimg_" + index.ToString(), www.downloadHandler.data);
            }
        }
        else
        {
            // With no link, any stored hash is removed and graphic is cleared.
            PlayerPrefs.DeleteKey("newsimg_" + index.ToString());
            graphic = null;
        }

        yield return null;
    }
}
