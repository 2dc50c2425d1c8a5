/*
 * A setup step that creates asset assetId of the given bundle type at this object's position and
 * rotation, with unit scale.
 */
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTSCreateObject : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        public AssetBundleType type;

        public int assetId;

        public void Apply()
        {
            Game.KitchenServices.ObjectsFactory.CreateAsset(assetId, base.transform.position, base.transform.rotation, Vector3.one, type);
        }
    }
}
