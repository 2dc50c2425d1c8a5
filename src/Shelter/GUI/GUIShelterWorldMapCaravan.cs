/*
 * Caravan marker on the world map, shown only while its faction is active and not completed, with
 * the faction name added.
 */
using TMPro;
using UnityEngine;

namespace Shelter.GUI
{
    public class GUIShelterWorldMapCaravan : GUIWorldMapFactionButton
    {
        [SerializeField] private AutoLocalizedTextMeshProUGUI factionName;
        
        public override void UpdateState(bool isReadOnly)
        {
            // Hidden caravans skip the base interactability update, so their button state stays as
            // it was last set.
            if (!Faction.IsActive
                || Faction.IsCompleted)
            {
                gameObject.SetActive(false);
                return;
            }
            
            base.UpdateState(isReadOnly);
            
            factionName.text = Faction.GetNameLocalizationdId();
            
            gameObject.SetActive(true);
        }

    }
}
