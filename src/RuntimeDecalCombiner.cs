/*
 * Merges decals into one mesh object per texture atlas at runtime. The public Combine groups
 * decals that are in Clone source mode and have a projector, keyed by their Atlas. The dictionary
 * overload runs the per-atlas overload on each group and keeps the non-null results. The per-atlas
 * overload bakes each decal's projector mesh into a DynamicMesh under a new game object rendered
 * with the atlas material, then deactivates the merged decals. Other decals are left untouched,
 * and an input with no qualifying decals yields an empty list.
 */
using System;
using System.Collections.Generic;
using ch.sycoforge.Decal;
using ch.sycoforge.Decal.Projectors;
using ch.sycoforge.Decal.Projectors.Geometry;
using UnityEngine;

public class RuntimeDecalCombiner
{
    public static List<GameObject> Combine(IList<EasyDecal> decals)
    {
        Dictionary<DecalTextureAtlas, List<EasyDecal>> mappings = new Dictionary<DecalTextureAtlas, List<EasyDecal>>();

        foreach (EasyDecal decal in decals)
        {
            if (decal.Source == SourceMode.Clone && decal.Projector != null)
            {
                // Creating the list on first sight of an atlas lets decals that share an atlas
                // land in the same group.
                if (!mappings.ContainsKey(decal.Atlas))
                    mappings.Add(decal.Atlas, new List<EasyDecal>());

                mappings[decal.Atlas].Add(decal);
            }
        }

        return Combine(mappings);
    }

    static List<GameObject> Combine(Dictionary<DecalTextureAtlas, List<EasyDecal>> mappings)
    {
        List<GameObject> gameObjects = new List<GameObject>();

        if (mappings.Count > 0)
        {
            foreach (DecalTextureAtlas atlas in mappings.Keys)
            {
                IList<EasyDecal> decals = mappings[atlas];

                GameObject go = Combine(decals, atlas);

                if (go != null)
                {
                    gameObjects.Add(go);
                }
            }
        }

        return gameObjects;
    }

    static GameObject Combine(IList<EasyDecal> decals, DecalTextureAtlas atlas)
    {
        // An empty group produces no object, and the dictionary overload skips the null result.
        if (decals.Count > 0)
        {
            DynamicMesh dm = new DynamicMesh(DecalBase.DecalRoot, RecreationMode.Off);
            GameObject combinedDecals = new GameObject(String.Format("Combined Decals Root [{0}]", atlas.name));

            MeshFilter meshFilter = combinedDecals.AddComponent<MeshFilter>();
            MeshRenderer mr = combinedDecals.AddComponent<MeshRenderer>();

            foreach (EasyDecal decal in decals)
            {
                if (decal.Source == SourceMode.Clone && decal.Projector != null)
                {
                    // Each mesh goes from the decal's local space to world space, then into the
                    // new root's local space; the root is a fresh object at the origin, so
                    // vertices keep their world positions.
                    dm.Add(decal.Projector.Mesh, decal.LocalToWorldMatrix, combinedDecals.transform.worldToLocalMatrix);
                    // Deactivating the source decal stops it from drawing alongside its combined
                    // copy.
                    decal.gameObject.SetActive(false);
                }
            }

            mr.material = atlas.Material;
            meshFilter.sharedMesh = dm.ConvertToMesh(null, false);
            return combinedDecals;
        }

        return null;
    }
}
