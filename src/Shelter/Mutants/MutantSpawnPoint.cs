/*
 * A destination point where mutant routes start or end, tagged with a spawn group number.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;

namespace Shelter.Mutants
{
	public class MutantSpawnPoint : MutantDestPoint
	{
		[SerializeField] private int spawnPointsGroup;

		public int SpawnPointsGroup
		{
			get => spawnPointsGroup;
		}

		private void OnDrawGizmosSelected()
		{
			Gizmos.color = Color.blue;
			Gizmos.DrawSphere(Position, 1f);
		}
	}
}
