/*
 * Shows wishlist progress from the downloader: Start subscribes to its OnDownloadEnd and sets the
 * link button, and OnEnable shows the loading indicator until a result arrives. A successful
 * result reveals the button, arrows, counter and bar text and fills them from the data; a failure
 * hides them, shows a localized connection error and empties the slider.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class WishlistInfoGUI : MonoBehaviour
{
    [SerializeField]
    private WishlistInfoDownloader wishlistInfoDownloader;

    [SerializeField]
    private GUILinkButton guiLinkButton;

    [SerializeField]
    private Text BarText;

    [SerializeField]
    private Text BarErrorText;
    [SerializeField]
    private Text CounterText;
    [SerializeField]
    private Text CounterSufix;
    [SerializeField]
    private Text NextStep;
    [SerializeField]
    private Text Loading;
    [SerializeField]
    private Slider FillbarSlider;
    [SerializeField]
    private GameObject MainButton;
    [SerializeField]
    private GameObject[] Arrows;

    private static string ButtonUrl = "http://bit.ly/35LsVAe";

    private static string DefaultLanguage = "English";

    private void Start()
    {
        SetReferences();
    }

    private void OnEnable()
    {
        Loading.gameObject.SetActive(true);
    }

    private void SetReferences()
    {
        wishlistInfoDownloader.OnDownloadEnd += OnDownloadEnd;
        guiLinkButton.SetURL(ButtonUrl);
    }

    private void OnDownloadEnd(bool endSuccessfully, WishlistData downloadHandler)
    {
        if (endSuccessfully)
        {
            UpdateGUI(downloadHandler); 
        }
        else
            SetAsConnectionsError();
    }

    public void UpdateGUI(WishlistData wishlistData)
    {
        MainButton.gameObject.SetActive(true);
        Loading.gameObject.SetActive(false);

        // NextStep is optional; every other serialized reference is used without a check.
        if (NextStep != null)
            NextStep.gameObject.SetActive(true);

        Arrows.ToList().ForEach(x => x.SetActive(true));
        CounterText.gameObject.SetActive(true);
        CounterSufix.gameObject.SetActive(true);
        BarText.gameObject.SetActive(true);
        BarErrorText.gameObject.SetActive(false);

        FillBarText(wishlistData);
        FillCounter(wishlistData);
        ChangeProgressBar(wishlistData);
    }

    private void FillBarText(WishlistData wishlistData)
    {
        // Uses the bar text for the saved Language preference, defaulting to English; for example,
        // a saved French with only English and German entries shows the English content. Data with
        // neither a match nor an English entry has no cell to read.
        if (wishlistData.BarText.Any(x => x.Language == PlayerPrefs.GetString("Language", DefaultLanguage)))
            BarText.text = wishlistData.BarText.Find(x => x.Language == PlayerPrefs.GetString("Language", DefaultLanguage)).Content;
        else BarText.text = wishlistData.BarText.Find(x => x.Language == DefaultLanguage).Content;
    }

    private void FillCounter(WishlistData wishlistData)
    {
        CounterText.text = wishlistData.MainCountInfo;
    }

    private void ChangeProgressBar(WishlistData wishlistData)
    {
        // The value goes to the slider as is, and Unity clamps it to the slider's own range.
        FillbarSlider.value = wishlistData.ProgressBarValue;
    }

    public void SetAsConnectionsError()
    {
        BarErrorText.text = Localization.Get("internet_lost");
        MainButton.gameObject.SetActive(false);
        Loading.gameObject.SetActive(false);
        if (NextStep != null)
            NextStep.gameObject.SetActive(false);

        Arrows.ToList().ForEach(x => x.SetActive(false));
        CounterText.gameObject.SetActive(false);
        CounterSufix.gameObject.SetActive(false);
        BarText.gameObject.SetActive(false);
        BarErrorText.gameObject.SetActive(true);
        // Resets the bar to 0 so no earlier progress stays visible behind the error.
        FillbarSlider.value = 0f;
    }

    public void RefreshAddToWishlistButton()
    {
        // Sets the button animator's Normal trigger, returning it to its resting animation state.
        MainButton?.GetComponent<Button>()?.animator.SetTrigger("Normal");
    }
}
