/*
 * While a knife cuts a maki on a rolling mat, the knife's crosshair projector is swapped for a
 * shared maki cutting projector, sized to a recommended cut width. When cutting ends, the cut
 * pieces go to the mat. The projector is set up before the base cut strategy runs and restored
 * when this component is destroyed.
 */
using System;
using Sushi;
using UnityEngine;

public class CutMakiStrategy : CutStrategy
{
    /// <summary>
    /// Static, so one projector instance is created lazily and reused by every maki cut. On restore
    /// it is only hidden, not destroyed.
    /// </summary>
    private static SushiMakiCuttingProjector makiProjector;

    private KnifeBetter knife;
    private RollingMat mat;
    private Projector originalProjector;

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback)
    {
        knife = srcData.GetComponent<KnifeBetter>();
        mat = destData.GetComponent<RollingMat>();

        if (knife != null && mat != null)
        {
            SetupKnifeProjector();
        }

        return base.ExecuteContext(srcData, destData, strategy, callback);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        RestoreKnifeProjector();
    }

    protected override void EndCutting()
    {
        base.EndCutting();

        // Clearing after the handoff keeps the same pieces from being assigned again by a later
        // cut.
        mat.AssignCutMakiProducts(knife.cuttedParts);
        knife.cuttedParts.Clear();
    }

    private void SetupKnifeProjector()
    {
        originalProjector = knife.Crosshair;

        // Only the first movable at the spawn point is checked. If it is not a Maki, the knife
        // keeps its own crosshair.
        Maki makiInMat = mat.MakiSpawnPoint.Movables[0] as Maki;
        if (makiInMat == null || originalProjector == null)
        {
            return;
        }

        if (makiProjector == null && !TryCreateMakiProjector())
        {
            return;
        }

        // The cut width comes from how many products this maki id yields, through the configured
        // recommendation.
        int productCountByProductId = Game.Configurations.Sushi.SushiMaki.GetMakiProductCountByProductId(makiInMat.ID);
        float recommendedCutSize = Game.Configurations.Sushi.MakiCuts.GetRecommendedCutSize(productCountByProductId);

        Transform projectorTransform = makiProjector.transform;
        // Takes the crosshair's parent and local position so the maki projector appears where the
        // crosshair was.
        projectorTransform.SetParent(originalProjector.transform.parent, false);
        projectorTransform.localPosition = originalProjector.transform.localPosition;

        makiProjector.SetActive(true);
        makiProjector.SetWidth(recommendedCutSize);

        knife.Crosshair = null;    
    }

    private bool TryCreateMakiProjector()
    {
        GameObject makiProjectorAsset = Game.Configurations.Sushi.MakiCuts.MakiCutProjectorAssetRef.LoadAsset<GameObject>();
        if (makiProjectorAsset == null)
        {
            Debug.LogError("Missing maki projector prefab!");
            return false;
        }

        GameObject projectorGO = UnityEngine.Object.Instantiate(makiProjectorAsset);
        makiProjector = projectorGO.GetComponent<SushiMakiCuttingProjector>();

        if (makiProjector == null)
        {
            Debug.LogError("Invalid maki projector prefab!");
            UnityEngine.Object.Destroy(projectorGO);

            return false;
        }

        return true;
    }

    private void RestoreKnifeProjector()
    {
        if (makiProjector != null)
        {
            makiProjector.SetActive(false);
        }

        if (originalProjector != null)
        {
            knife.Crosshair = originalProjector;
            originalProjector = null;
        }
    }
}
