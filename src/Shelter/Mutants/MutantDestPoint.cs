/*
 * Marks a waypoint that mutants route through and records whether it is reserved and by which
 * mutant. SetFree(caller) frees it only when it is unowned or owned by the caller, while SetFree()
 * always frees it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Shelter.Mutants
{
	public class MutantDestPoint : MonoBehaviour
	{
		public bool IsOccupied { get; set; }

		private Mutant mutantOnSpawnPoint;

		public bool forFlyingMutants;

		public Vector3 Position
		{
			get => transform.position;
		}

		public List<MutantDestPoint> connectedDestPoints { get; set; }

		public void SetPointOccupiedByMutant(Mutant mutant)
		{
			IsOccupied = true;
			mutantOnSpawnPoint = mutant;
		}
		
		public void SetFree()
		{
			IsOccupied = false;
			mutantOnSpawnPoint = null;
		}

		public void SetFree(Mutant caller)
		{
			if (mutantOnSpawnPoint == null || mutantOnSpawnPoint == caller) SetFree();
		}

		private void OnDrawGizmosSelected()
		{
			Gizmos.color = Color.yellow;
			Gizmos.DrawSphere(Position, 0.5f);
		}
	}
}
