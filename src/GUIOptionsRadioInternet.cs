/*
 * Manages the editable list of internet radio streams. OnEnable rebuilds one cell per stored
 * stream, the cells send drag events here to reorder the list, and Save writes the cells that are
 * not empty back to the settings. StreamList holds the order that counts, and RefreshList copies
 * that order into the sibling order. Each save runs as a coroutine that pauses the radio around
 * the change, and OnDisable finishes any pending saves before destroying the cells.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GUIOptionsRadioInternet : MonoBehaviour
{
    public static GUIOptionsRadioInternet main;
    public List<GUIOptionsInternetStreamCell> StreamList = new List<GUIOptionsInternetStreamCell>();

    public GUIOptionsInternetStreamCell StreamCell;
    public GameObject CellSeparator;

	[SerializeField]
	GameObject movingAddButton;
	[SerializeField]
	GameObject staticAddButton;
	[SerializeField]
    GameObject staticAddButton0;

    public RadioInternetMenager radio;

    public GameObject ViewportContent;
    public Transform DragParent;
    public Vector2 dragOffset;
    GUIOptionsInternetStreamCell draggedCell;
    GameObject tempSeparator;
    int separatorIndex;
    List<System.Collections.IEnumerator> pendingSaves = new List<System.Collections.IEnumerator>();

    private void Start()
    {
        main = GetComponent<GUIOptionsRadioInternet>();
    }

    private void OnDisable()
    {
        // Saves still waiting on their frames are run to the end before the cells go away.
        foreach (var save in pendingSaves)
        {
            // MoveNext is called until the iterator ends, so the end-of-frame waits are skipped
            // and the settings change and radio restart happen at once.
            while (save.MoveNext()) { }
        }

        pendingSaves.Clear();

        foreach (var item in StreamList)
        {
            Destroy(item.gameObject);
        }

        StreamList.Clear();

        StopAllCoroutines();
    }

    private void Update()
    {

        // The visible add button depends on the count: 0 shows staticAddButton0, 1 to 5 show the
        // moving one, and 6 or more show the static one.
        staticAddButton0.SetActive(StreamList.Count == 0);

        movingAddButton.SetActive(StreamList.Count > 0 && StreamList.Count < 6);
        staticAddButton.SetActive(StreamList.Count >= 6);
    }

    public void CreateList()
    {
        foreach (var item in StreamList)
        {
            Destroy(item.gameObject);
        }

        StreamList.Clear();

        // Paths and names are paired by index, so StreamsNames needs at least as many entries as
        // StreamsPaths.
        for (int i = 0; i < Game.Settings.Radio.StreamsPaths.Count; i++)
        {
            AddStream().SetStart(Game.Settings.Radio.StreamsPaths[i], Game.Settings.Radio.StreamsNames[i]);
        }
    }

    public void RefreshList()
    {
        for (int i = 0; i < StreamList.Count; i++)
        {
            StreamList[i].transform.SetSiblingIndex(i);
        }
    }

    public void Save()
    {
        // A coroutine cannot start on an inactive object, and an empty list is never saved.
        if (gameObject.activeInHierarchy && StreamList.Count != 0)
        {
            var save = SaveWithWaitingForPlugin();
            pendingSaves.Add(save);
            StartCoroutine(save);
        }
    }

    System.Collections.IEnumerator SaveWithWaitingForPlugin()
    {
        bool turnOnAfterSaving = false;
        Radio radioScript = radio != null ? radio.gameObject.GetComponent<Radio>() : null;

        // A running radio is switched off before the streams change and switched back on
        // afterwards, with two end-of-frame waits before the change.
        if (radioScript != null && radioScript.TurnedOn)
        {
            turnOnAfterSaving = true;
            radioScript.TurnOff();
        }

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        List<GUIOptionsInternetStreamCell> workingList = new List<GUIOptionsInternetStreamCell>();

        int actual = 0;

        // actual counts in step with the foreach, so StreamList[actual] is the current cell.
        foreach (var cell in StreamList)
        {
            if (!cell.IsEmpty)
            {
                workingList.Add(StreamList[actual]);
            }

            actual++;
        }

        Game.Settings.Radio.ChangeStreams(GetNewStreamsPaths(workingList), GetNewStreamsNames(workingList));

        if (radioScript != null && turnOnAfterSaving)
        {
            radioScript.TurnOn();
        }
    }

    string[] GetNewStreamsPaths(List<GUIOptionsInternetStreamCell> workingList)
    {
        string[] result = new string[workingList.Count];

        for (int i = 0; i < workingList.Count; i++)
        {
            // A null or whitespace URL becomes NONE. Any other URL is kept untrimmed, so " " gives
            // NONE while " x " stays " x ".
            result[i] = (workingList[i].Current.URL ?? "").Trim() != "" ? workingList[i].Current.URL : "NONE";
        }

        return result;
    }

    string[] GetNewStreamsNames(List<GUIOptionsInternetStreamCell> workingList)
    {
        string[] result = new string[workingList.Count];

        for (int i = 0; i < workingList.Count; i++)
        {
            result[i] = workingList[i].Current.Name.Trim() != "" ? workingList[i].Current.Name : "NONE";
        }

        return result;
    }

    private void OnEnable()
    {
        radio = FindObjectOfType<RadioInternetMenager>();

        CreateList();

        // A drag cut short by disabling leaves behind the separator and the dragged cell. That
        // cell sits under DragParent and is out of StreamList, so OnDisable did not destroy it.
        // Both are removed here.
        if (tempSeparator != null)
        {
            Destroy(tempSeparator.gameObject);
        }

        if (DragParent.childCount > 0)
        {
            Destroy(DragParent.GetChild(0).gameObject);
        }
    }

    public void DragStart(GUIOptionsInternetStreamCell sender, Vector3 position)
    {
        // The separator goes into the cell's parent, where OnDrag moves it to mark the drop slot.
        tempSeparator = Instantiate(CellSeparator, sender.transform.parent);
        draggedCell = sender;
        StartCoroutine(correctDragPosition());

        // This loop runs before the Remove, so the dragged cell's controls are disabled too.
        // DragEnd re-adds the cell before enabling them again.
        foreach (var item in StreamList)
        {
            var childComppnentList = item.GetComponentsInChildren<Selectable>();

            foreach (var selectable in childComppnentList)
            {
                selectable.interactable = false;
            }
        }

        // Once out of the list, the dragged cell takes no part in OnDrag's slot search or in
        // RefreshList.
        StreamList.Remove(draggedCell);
    }

    /// <summary>
    /// Unparents the cell and places it at the pointer plus dragOffset. After the frame ends, it
    /// parents the cell to DragParent and places it again.
    /// </summary>
    System.Collections.IEnumerator correctDragPosition()
    {
        draggedCell.transform.SetParent(null);
        draggedCell.transform.position = Input.mousePosition + new Vector3(dragOffset.x, dragOffset.y);

        yield return new WaitForEndOfFrame();

        draggedCell.transform.SetParent(DragParent);
        draggedCell.transform.position = Input.mousePosition + new Vector3(dragOffset.x, dragOffset.y);
    }

    public void OnDrag(GUIOptionsInternetStreamCell sender, Vector2 position)
    {
        draggedCell.transform.position = position + dragOffset;

        int c = 0;

        // c is the first cell lying below the pointer's y plus the offset, or the count if there
        // is none. For example, cells at y 300, 200 and 100 with a target of 150 give c = 2.
        for (; c < StreamList.Count; c++)
        {
            if (StreamList[c].transform.position.y < position.y + dragOffset.y)
            {
                break;
            }
        }

        // Siblings are reset to list order first, and then the separator takes index c.
        RefreshList();
        tempSeparator.transform.SetSiblingIndex(c);
        separatorIndex = c;
    }

    public void DragEnd(GUIOptionsInternetStreamCell sender, Vector3 position)
    {
        if (StreamList.Count <= separatorIndex)
        {
            StreamList.Add(draggedCell);
        }
        else
        {
            StreamList.Insert(separatorIndex, draggedCell);
        }

        // The cell returns to the separator's parent, and RefreshList then gives it its list
        // position.
        draggedCell.transform.SetParent(tempSeparator.transform.parent);

        foreach (var item in StreamList)
        {
            var childComppnentList = item.GetComponentsInChildren<Selectable>();

            foreach (var selectable in childComppnentList)
            {
                selectable.interactable = true;
            }
        }

        RefreshList();

        Destroy(tempSeparator.gameObject);
    }

    GUIOptionsInternetStreamCell AddStream()
    {
        var newCell = Instantiate(StreamCell, ViewportContent.transform);

        StreamList.Add(newCell);

        return newCell;
    }

    public void AddNewStreamAction()
    {
        AddStream();
    }
}
