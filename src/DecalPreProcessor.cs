/*
 * On wake, sets the attached decal's Distance to a random value between 0.0001 and 0.001, so each
 * instance draws its own offset.
 */
using System;

using ch.sycoforge.Decal;
using ch.sycoforge.Decal.Projectors;
using ch.sycoforge.Decal.Projectors.Geometry;

using UnityEngine;

[RequireComponent(typeof(EasyDecal))]
public class DecalPreProcessor : MonoBehaviour
{
    void Awake()
    {
        EasyDecal decal = GetComponent<EasyDecal>();
        decal.Distance = UnityEngine.Random.Range(0.0001f, 0.001f);
    }
}
