/*
 * Fills a scroll view's content with one UI element per data item, reusing spawned elements as a
 * pool. Each UpdateView call instantiates only the shortfall from the prefab, activates and fills
 * the first elements through the subclass's SetData, and deactivates the rest. Elements are never
 * destroyed, so the pool only grows.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

[Serializable]
public abstract class UIContentPanel<UIParent, UIElement, DataElement>
    where UIParent : MonoBehaviour
    where UIElement : MonoBehaviour
{
    [Tooltip("Behaviour containing this object.")]
    [SerializeField]
    protected UIParent parentBehaviour;
    [Tooltip("Prefab of ui element to spawn.")]
    [SerializeField]
    protected UIElement objectPrefab;
    [Tooltip("Scroll Rect content's transform.")]
    [SerializeField]
    protected RectTransform contentParent;

    protected List<UIElement> spawnedObjects = new List<UIElement>();
    /// <summary>
    /// Reused buffer that turns any enumerable into an indexed list without allocating a new list
    /// per call.
    /// </summary>
    private List<DataElement> workingList = new List<DataElement>();

    public RectTransform Content => contentParent;
    public float ContentHeight => contentParent.sizeDelta.y;

    /// <summary>
    /// FindAll builds a new list on every read.
    /// </summary>
    public IReadOnlyList<UIElement> DisplayedElements => spawnedObjects.FindAll(x => x.gameObject.activeSelf);
    public IReadOnlyList<UIElement> SpawnedElements => spawnedObjects;
    public UIElement ObjectPrefab => objectPrefab;
    /// <summary>
    /// Checks only the first pooled element; it is null when the pool is empty or that element is
    /// inactive.
    /// </summary>
    public UIElement FirstActiveElement
        => spawnedObjects.Count > 0 && spawnedObjects[0].gameObject.activeSelf
            ? spawnedObjects[0]
            : null;

    protected abstract void SetData(UIElement uiElement, DataElement dataElement);
    protected virtual void OnElementSpawned(UIElement uiElement) { }

    public void UpdateView(IEnumerable<DataElement> dataToDisplay)
    {
        workingList.Clear();
        workingList.AddRange(dataToDisplay);
        // workingList is a List, which binds to the more specific IReadOnlyList overload, so this
        // call does not recurse.
        UpdateView(workingList);
    }

    public void UpdateView(IReadOnlyList<DataElement> dataToDisplay)
    {
        // Negative when the pool is larger than the data, so no elements spawn; with 3 pooled and
        // 5 items, 2 are made.
        var spawnCount = dataToDisplay.Count - spawnedObjects.Count;
        for (int i = 0; i < spawnCount; i++)
        {
            var newObject = UnityEngine.Object.Instantiate(objectPrefab, contentParent);
            // Suffixes the pool index, giving names like "Prefab(Clone) 3".
            newObject.name += $" {spawnedObjects.Count}";
            spawnedObjects.Add(newObject);
            OnElementSpawned(newObject);
        }

        for (int i = 0; i < dataToDisplay.Count; i++)
        {
            // Activated before SetData so the element is live when its data is applied.
            spawnedObjects[i].gameObject.SetActive(true);
            SetData(spawnedObjects[i], dataToDisplay[i]);
        }

        // With 5 pooled and 3 items, elements 3 and 4 are hidden but kept for later calls.
        for (int i = dataToDisplay.Count; i < spawnedObjects.Count; i++)
            spawnedObjects[i].gameObject.SetActive(false);
    }
}
