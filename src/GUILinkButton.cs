/*
 * Holds a link that can be replaced at runtime. It opens the link either through the gaming
 * platform's web browser service or through Unity's Application.OpenURL.
 */
using UnityEngine;
using BC.GamingPlatforms;

public class GUILinkButton : MonoBehaviour
{
    [SerializeField]
    private string url;

    public void SetURL(string url)
    {
        this.url = url;
    }

    public void OpenLinkAction()
    {
        GamingPlatformManager.WebBrowser.OpenWebPage(url);
    }

    public void OpenLinkActionBrowser()
    {
        Application.OpenURL(url);
    }
}
