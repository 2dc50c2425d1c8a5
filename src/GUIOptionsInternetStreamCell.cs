/*
 * Edits one internet stream entry as a URL and a display name, copying both input fields into
 * Current. Drag events go to the shared GUIOptionsRadioInternet instance, which reorders the list.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GUIOptionsInternetStreamCell : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField]
    private InputField Link;
    [SerializeField]
    private InputField OwnName;
    public InternetStreamField Current;
    /// <summary>
    /// Save skips cells that have this set. Nothing here sets it to true, and both LinkChange and
    /// WaitForDefaultValue reset it to false.
    /// </summary>
    public bool IsEmpty = false;

    private void Start()
    {
        // A new cell starts with a newline as its name, which trims to empty and is saved as NONE.
        Current = new InternetStreamField
        {
            Name = "\n"
        };

        Link.onValueChanged.AddListener(LinkChange);
        OwnName.onValueChanged.AddListener(OwnNameChange);

        (Link.placeholder as Text).text = Localization.Get("internet_cell_enter_url");
        (OwnName.placeholder as Text).text = Localization.Get("internet_cell_enter_name");
    }

    private void LinkChange(string s)
    {
        Current.URL = s;
        IsEmpty = false;
    }

    private void OwnNameChange(string s)
    {
        Current.Name = s;
    }

    public void SetStart(string _link, string _ownName)
    {
        StartCoroutine(WaitForDefaultValue(_link, _ownName));
    }

    /// <summary>
    /// The values are applied only after the frame ends. If the listeners are registered by then,
    /// setting the field texts calls them, and they store the same values again.
    /// </summary>
    private System.Collections.IEnumerator WaitForDefaultValue(string _link, string _ownName)
    {
        yield return new WaitForEndOfFrame();
        IsEmpty = false;
        Current = new InternetStreamField();
        Current.URL = _link;
        Current.Name = _ownName;
        Link.text = _link;
        OwnName.text = _ownName;
    }

    public void Delete()
    {
        GUIOptionsRadioInternet.main.StreamList.Remove(this);
        Destroy(this.gameObject);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        GUIOptionsRadioInternet.main.DragStart(this, transform.position);
    }

    public void OnDrag(PointerEventData eventData)
    {
        GUIOptionsRadioInternet.main.OnDrag(this, (Vector2)Input.mousePosition);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        GUIOptionsRadioInternet.main.DragEnd(this, transform.position);
    }
}
