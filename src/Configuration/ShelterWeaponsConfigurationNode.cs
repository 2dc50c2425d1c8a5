/*
 * Serializes one data cell per weapon type. Each cell holds magazine, damage and scope values as
 * pairs without and with upgrade, plus reload, range, impact, zoom, shooting and silenced-hearing
 * values and a layer mask. WeaponsDataCells returns the serialized list itself rather than a
 * read-only view.
 */
using Shelter;

using System.Collections.Generic;

using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "ShelterWeaponsConfigurationNode", menuName = "Configuration/Shelter/Weapons Configuration Node")]
    public class ShelterWeaponsConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private List<WeaponDataCell> weaponsDataCells;
        public List<WeaponDataCell> WeaponsDataCells => weaponsDataCells;

        /// <summary>
        /// A cell is told apart from the others only by its Type.
        /// </summary>
        [System.Serializable]
        public class WeaponDataCell
        {
            [SerializeField]
            private WeaponManager.WeaponType type;
            public WeaponManager.WeaponType Type => type;
                
            /// <summary>
            /// Integer magazine sizes; the plain and upgraded values are stored separately, so
            /// neither is derived from the other.
            /// </summary>
            [System.Serializable]
            public class MagazineDataCell
            {
                public int withoutUpgrade;
                public int withUpgrade;
            }

            [SerializeField]
            private MagazineDataCell magazineData;
            public MagazineDataCell MagazineData => magazineData;

            /// <summary>
            /// Float damage values, again one for each upgrade state.
            /// </summary>
            [System.Serializable]
            public class DamageDataCell
            {
                public float withoutUpgrade;
                public float withUpgrade;
            }

            [SerializeField]
            private DamageDataCell damageData;
            public DamageDataCell DamageData => damageData;

            /// <summary>
            /// Field-of-view values for the scope without and with upgrade.
            /// </summary>
            [System.Serializable]
            public class ScopeDataCell
            {
                public float fovWithoutUpgrade;
                public float fovWithUpgrade;
            }
            
            [SerializeField]
            private ScopeDataCell scopeData;
            public ScopeDataCell ScopeData => scopeData;

            [SerializeField]
            private float reloadTime;
            public float ReloadTime => reloadTime;

            [SerializeField]
            private float weaponRange;
            public float WeaponRange => weaponRange;

            [SerializeField]
            private float bulletImpactForce;
            public float BulletImpactForce => bulletImpactForce;

            [SerializeField]
            private float bulletImpactRadius;
            public float BulletImpactRadius => bulletImpactRadius;

            [SerializeField]
            private float zoomTime;
            public float ZoomTime => zoomTime;

            [SerializeField]
            private float shootingTime;
            public float ShootingTime => shootingTime;

            /// <summary>
            /// A Unity LayerMask is a bit set of layers, so several layers can be ignored at once.
            /// </summary>
            [SerializeField]
            private LayerMask layersToIgnore;
            public LayerMask LayersToIgnore => layersToIgnore;

            [SerializeField]
            private float hearingDistanceWithSilencer;
            public float HearingDistanceWithSilencer => hearingDistanceWithSilencer;
        }
    }
}
