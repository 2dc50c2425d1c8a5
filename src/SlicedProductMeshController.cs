/*
 * Shows a sliced product either as separate slice meshes or as one combined sliced mesh whose
 * depth follows the slice count. Start subscribes to effects quality changes and OnDestroy
 * unsubscribes; the last count is kept so a quality change can redraw the same state.
 */
using Pizza;
using System.Collections.Generic;
using UnityEngine;

public class SlicedProductMeshController : MonoBehaviour, IBemarInside
{
    [SerializeField] 
    private List<MeshRenderer> productSlicesRenderers;
    [SerializeField] 
    private MeshRenderer productSlicedRenderer;
    [SerializeField] 
    private float maxHight;
    [SerializeField] 
    private float minHight;
    [SerializeField] 
    private int maxSlicesCountForDisplayMesh;
    [SerializeField]
    private int minSlicesCountForDisplayMesh;
    [SerializeField] 
    private GameObject addtionalObject;
    public List<MeshRenderer> ProductSlicesRenderers => productSlicesRenderers;

    /// <summary>
    /// Last count passed to SetActiveVisual, replayed by OnQualityChange.
    /// </summary>
    private float slicesCount;
    
    private void Start()
    {
        LanleTix.Singleton<QualityManager>.Me.OnEffectsQualityChanged += OnQualityChange;
    }

    public void SetActiveVisual(float activeSlicesCount)
    {
        slicesCount = activeSlicesCount;
        
        // Low effects quality forces the combined mesh, as does any count above
        // minSlicesCountForDisplayMesh.
        if (activeSlicesCount > minSlicesCountForDisplayMesh || IsLowQuailtyEffectsSettings())
        {
            productSlicedRenderer.gameObject.SetActive(true);
            
            var trform = productSlicedRenderer.gameObject.transform;
            // Only z changes: with count 4 and max 10 the ratio is 0.4, placing z 40% of the way
            // from minHight to maxHight; Lerp clamps ratios above 1.
            trform.localPosition = new Vector3(
                trform.localPosition.x,
                trform.localPosition.y,
                Mathf.Lerp(minHight, maxHight, activeSlicesCount / maxSlicesCountForDisplayMesh));
           
            foreach (var item in productSlicesRenderers)
                item.gameObject.SetActive(false);

            if (addtionalObject != null)
                addtionalObject.SetActive(!IsLowQuailtyEffectsSettings());
        }
        else
        {
            productSlicedRenderer.gameObject.SetActive(false);

            for (int i = 0; i < productSlicesRenderers.Count; i++)
            {
                // Enables slices whose index is below the count; a count of 2.5 shows indices 0, 1
                // and 2.
                productSlicesRenderers[i].gameObject.SetActive(i < activeSlicesCount);
            }
        }
    }

    private void OnQualityChange()
    {
        SetActiveVisual(slicesCount);
    }

    private bool IsLowQuailtyEffectsSettings()
    {
        return (QualityVFX)QualityManager.CurrentQualityPreset.Effects == QualityVFX.Low;
    }

    private void OnDestroy()
    {
        LanleTix.Singleton<QualityManager>.Me.OnEffectsQualityChanged -= OnQualityChange;
    }
}
