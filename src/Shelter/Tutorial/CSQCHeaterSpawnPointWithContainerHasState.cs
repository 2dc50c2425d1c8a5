/*
 * Tutorial quest condition that passes when a heater spawn point holding a suitable container is
 * heated or unheated as required. Apply gathers every heater spawn point in the scene. Each Check
 * adds those whose container matches to an observed list, optionally outlines their switches, and
 * tests their Heat.
 */
using CS.Quests;
using static Shelter.Tutorial.CSShelterExtensions;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Shelter.Tutorial
{
	public class CSQCHeaterSpawnPointWithContainerHasState : CSQuestCondition
	{
		/// <summary>
		/// True requires Heat above zero; false requires Heat of zero or below.
		/// </summary>
		[SerializeField] private bool requiredActiveState = false;
		[SerializeField] private bool highlightSpawnPointSwitch = false;
		[SerializeField] private List<int> allowedContainersIds = new List<int>();
		[SerializeField] private float wantedFluidQuantity = 0f;
		[SerializeField] private ProductWithQuantity[] fluids = null;
		[SerializeField] private ProductWithQuantity[] products = null;
		[SerializeField] private ProductPartCountMass[] productPartCountMasses = null;

		private List<HeaterSpawnPoint> spawnPointsToCheck = new List<HeaterSpawnPoint>();
		private List<HeaterSpawnPoint> spawnPointsToObserve = new List<HeaterSpawnPoint>();

		public override void Apply()
		{
			base.Apply();
			this.spawnPointsToCheck = Object.FindObjectsOfType<HeaterSpawnPoint>().ToList();
		}

		public override bool Check()
		{
			foreach (var spawnPoint in this.spawnPointsToCheck)
			{
				if (SpawnPointHasCorrectContainer(spawnPoint))
					this.spawnPointsToObserve.Add(spawnPoint);
			}

			// Returns true at the first observed spawn point whose heat matches; switches are
			// outlined only for points reached before that.
			foreach (var spawnPoint in this.spawnPointsToObserve)
			{
				if(highlightSpawnPointSwitch)
					spawnPoint.sw.ShowTutorialOutline(true);

				if (this.requiredActiveState && spawnPoint.Heat > 0f
					|| !this.requiredActiveState && spawnPoint.Heat <= 0f)
					return true;
			}

			return false;
		}

		private bool SpawnPointHasCorrectContainer(SpawnPoint spawnPoint)
		{
			// The cast yields null when the spawned object is not a Container, which fails the
			// check.
			Container container = spawnPoint.spawn as Container;			
			if (container == null || !this.allowedContainersIds.Contains(container.id))
				return false;

			// Both the fluid and product test and the part count and mass test must pass.
			if (container.ContainerHasFluidsAndProducts(this.fluids, this.products, wantedFluidQuantity, false) && container.ContainerHasPartCountMass(this.productPartCountMasses))
				return true;

			return false;
		}
	}
}
