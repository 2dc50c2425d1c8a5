/*
 * Outlines active custom spawners of the configured type whose ID is listed, optionally using a
 * custom outline ID.
 */
using CS.CookingSchool;
using System.Linq;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSTSShelterHighlightSeedlingSpawners : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        [SerializeField]
        private bool atFinale;
        public bool AtFinale => atFinale;

        [SerializeField]
        private bool useCustomOutlineId;
        [SerializeField]
        private int customOutlineId;

        [SerializeField]
        private bool onOff;
        [SerializeField]
        private int[] seedlingsIDs;
        [SerializeField]
        private CustomSpawner.SpawnerType spawnerType;

        public void Apply()
        {
            // A spawner must match both spawnerType and an ID in seedlingsIDs. An empty ID array
            // matches nothing.
            foreach (var seedlingCustomSpawner in FindObjectsOfType<CustomSpawner>().Where(spawnerData => spawnerData.Type == spawnerType && seedlingsIDs.Contains(spawnerData.ID)))
            {
                HighlightSpawner(seedlingCustomSpawner);
            }
        }

        private void HighlightSpawner(CustomSpawner seedlingCustomSpawner)
        {
            // The spawner's own outline ID is saved and put back straight after the call, so
            // customOutlineId shapes only this one outline.
            if (useCustomOutlineId)
            {
                var oldOuline = seedlingCustomSpawner.OutlineID;
                seedlingCustomSpawner.OutlineID = customOutlineId;
                seedlingCustomSpawner.ShowTutorialOutline(onOff);
                seedlingCustomSpawner.OutlineID = oldOuline;
            }
            else
            {
                seedlingCustomSpawner.ShowTutorialOutline(onOff);
            }
        }
    }
}
