/*
 * Service tracking work stands, listed read-only and fetched by id, with lists of broken and
 * working stand objects and a call to update a stand's state. It also exposes simulation tick
 * timing with time acceleration controls, temporary stand creation, unlocking all stands, and
 * templates for virtual product spheres.
 */
using System.Collections.Generic;
using Configuration;
using UnityEngine;

public interface IStandsService : IKitchenService, Initialization.IInitializable
{
	IReadOnlyList<WorkStand> workStands { get; }

	List<GameObject> BrokenStands { get; }

	List<GameObject> WorkingStands { get; }

	bool SimTick { get; }

	float simTickTimeMod { get; set; }

	float simTickTimeMultipler { get; set; }

	float SimTickTime { get; }

	float startSimTickTime { get; }

	List<StandsConfiguration.VirtualProductSphereDataCell> virtualProductSphereTemplates { get; }

	void IncreaseTimeAcceleration();

	void DecreaseTimeAcceleration(bool returnToDefault = false);

	WorkStand GetWorkStand(int id);

	Stand CreateTemporaryStand();

	void UnlockAllStands();

	void UpdateStandState(GameObject gameObj, StandState destinationState);
}
