/*
 * Editor context-menu tool that, for each object in To, picks a source in From: the same index in
 * FromEachToEach mode, otherwise the first. It looks up the source's MeshFilter and MeshRenderer
 * into the mf and mr arrays and looks up the same components on the target.
 */
using System.Collections.Generic;
using UnityEngine;

public class MeshCopier : MonoBehaviour
{
    public enum Options
    {
        FromFirstToAll,
        FromEachToEach
    }

    public Options Mode;

    public List<GameObject> From = new List<GameObject>();
    public List<GameObject> To = new List<GameObject>();

    private MeshFilter[] mf;
    private MeshRenderer[] mr;

    [ContextMenu("Make copy")]
    private void MakeCopy()
    {
        mf = new MeshFilter[From.Count];
        mr = new MeshRenderer[From.Count];
        int fromId = 0;
        for (int i = 0; i < To.Count; i++)
        {
            switch (Mode)
            {
                // Each-to-each needs From to hold at least as many entries as To, since index i is
                // used on From and on arrays sized by From.Count.
                case Options.FromEachToEach:
                    fromId = i;
                    break;
                default:
                    fromId = 0;
                    break;
            }
            mf[fromId] = From[fromId].GetComponentInChildren<MeshFilter>();
            mr[fromId] = From[fromId].GetComponentInChildren<MeshRenderer>();

            To[i].GetComponentInChildren<MeshFilter>();
            To[i].GetComponentInChildren<MeshRenderer>();
        }
    }
}
