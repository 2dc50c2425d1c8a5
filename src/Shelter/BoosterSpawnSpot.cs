/*
 * Acts as a clickable shelf spot that gives the player a newly created booster of its type and
 * takes one from the count kept by its BoosterSpawner. It shows or hides its model whenever that
 * count changes. The spawner links each spot by calling Set from its own Awake.
 */
using CS.GUI;

using UnityEngine;

namespace Shelter
{
	public class BoosterSpawnSpot : Clickable
	{
		public int BoosterPrefabID => boosterPrefabID;
		public Booster.Types SpotType => spotType;

        [Header("BoosterSpawnSpot")]
        [SerializeField]	private Booster.Types	spotType;
        [SerializeField]	private int				boosterPrefabID;
		[SerializeField]	private GameObject		model;

		[SerializeField]	private BoosterSpawner	owner;

		public void Set(BoosterSpawner owner)
		{
			this.owner = owner;
			// Each call to Set adds another handler to the spawner's count event.
			owner.OnCountChange += OnBoosterCountChange;
		}
        public override void OnLeftClick()
		{
			base.OnLeftClick();

			// Sandbox mode allows a pick even at zero stock and, further down, skips the
			// decrement.
			if (GetCurrentBoosterCount() > 0 || LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.ShelterSandbox))
			{
				// Nothing happens and the count is untouched when the player already holds
				// something or picking is locked.
				if (Player.Me.ActiveMovable == null && !LanleTix.Singleton<ActionsManager>.Me.PickIsLocked)
				{
                    var boosterObject = Game.KitchenServices.ObjectsFactory.CreateDummy(boosterPrefabID, transform.position, Quaternion.identity) as Booster;
                    LanleTix.Singleton<ActionsManager>.Me.Pick(boosterObject, () => {
						Game.CurrentShelterGameService?.Farm.NotifyBoosterPicked();
					});
                    if (!LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.ShelterSandbox))
                    {
                        // Add clamps the count at zero. When the count reaches zero,
                        // OnBoosterCountChange hides this spot's model.
                        owner.Add(spotType, -1);
                    }
                }
            }
		}

		public void OnBoosterCountChange(Booster.Types changeType, int count)
		{
			if (changeType == spotType)
				model.SetActive(count > 0);
		}

		public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
		{
			base.OnHover(over, beforeClick, LookForRange);
            // shouldDisplayOnHover is raised on enter and lowered on exit. A DisplayOnHover
            // coroutine starts on each enter.
            if (over)
            {
	            shouldDisplayOnHover = true;
                Game.Coroutines.StartCoroutine(DisplayOnHover());
			}
            else
            {
	            shouldDisplayOnHover = false;
            }
		}

		public int GetCurrentBoosterCount()
        {
			// A type never added to the dictionary counts as zero.
			if (!owner.BoostersCount.ContainsKey(spotType))
				return 0;
            return owner.BoostersCount[spotType];
        }
        protected override void sendInfoToHoverWindow()
        {
            base.sendInfoToHoverWindow();
            GUIKitchen.Me.hoverWindow.Show(this);
        }
    }
}
