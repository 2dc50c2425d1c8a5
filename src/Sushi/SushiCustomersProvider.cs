/*
 * Supplies customer instances and the scene points they use. Init loads each configured prefab
 * from an asset bundle, keeps those carrying a SushiCustomer, and builds a pool sized per prefab
 * under this transform. Customers are then taken at random or by prefab id and given back through
 * DisposeOfCustomer. It also exposes the inspector-set point-of-interest chains and picks walk
 * endpoints from the spawn lists.
 */
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using Sushi.Configuration;
using UnityEngine;
using LanleTix;

namespace Sushi
{
	public sealed class SushiCustomersProvider : MonoBehaviour
	{
		public enum PointsOfInterest
		{
			None,
			Graffiti,
			VendingMachine,
			RamenShop,
			SushiShop,
			MenuStand,
		}

		[Serializable]
		public class PointOfInterestsData
		{
			[SerializeField]
			private Transform targetTransform;
			[SerializeField]
			private Transform poiTransform;
			[SerializeField]
			private float waitDuration;
			[SerializeField]
			private string animParamName;

			public Transform TargetTransform => targetTransform;
			public Transform PoiTransform => poiTransform;
			public float WaitDuration => waitDuration;
			public string AnimParamName => animParamName;
		}

		[Serializable]
		public class PointsOfInterestsChain
		{
			[SerializeField]
			private PointsOfInterest type;
			[SerializeField]
			private List<PointOfInterestsData> pointsOfInterests;

			public PointsOfInterest Type => type;
			public List<PointOfInterestsData> PointsOfInterests => pointsOfInterests;

			/// <summary>
			/// A runtime flag only: Unity does not serialize properties, so it starts false on
			/// every object.
			/// </summary>
			public bool IsOccupied { get; set; }
		}

		[SerializeField]
		private List<PointsOfInterestsChain> pointsOfInterestsChains;
		[SerializeField]
		private List<Transform> spawnSourcePositions;
		[SerializeField]
		private List<Transform> spawnDestinationPositions;

		private List<SushiCustomer> customerPrefabs;
		private MultiObjectPool<SushiCustomer> pool;
		
		public IReadOnlyList<PointsOfInterestsChain> PointsOfInterestsChains => pointsOfInterestsChains;
		
		/// <summary>
		/// Loads all Customer into a prefab list and creates a Pool for each.
		/// </summary>
		public void Init()
		{
			// Init must run before any take or put call, because the pool is created only here.
			SushiCustomersConfiguration config = Game.Configurations.Sushi.Customers;
			LoadPrefabs(config);
			pool = new MultiObjectPool<SushiCustomer>(customerPrefabs, config.PoolSizePerPrefab, transform);
		}
		
		private void LoadPrefabs(SushiCustomersConfiguration config)
		{
			customerPrefabs = new List<SushiCustomer>();
			foreach (string customerPrefabName in config.CustomerPrefabNames)
			{
				SushiCustomer behaviour = Game.AssetBundles
					.LoadAsset<GameObject>(AssetBundleType.DUMMY, customerPrefabName).GetComponent<SushiCustomer>();
				// A prefab without a SushiCustomer is logged and skipped, so the pool can hold
				// fewer prefabs than the configured names.
				if (behaviour == null)
				{
					Debug.LogError($"NPC {customerPrefabName} wasn't loaded. skipping.");
				}
				else
				{
					customerPrefabs.Add(behaviour);
				}
			}
		}

		/// <summary>
		/// Spawns a randomly selected Customer into the scene.
		/// </summary>
		public SushiCustomer GetRandomCustomer()
		{
			return pool.TakeRandom(true);
		}
		
		/// <summary>
		/// Dispose of the Customer.
		/// </summary>
		public void DisposeOfCustomer(SushiCustomer customerToDispose)
		{
			pool.Put(customerToDispose);
		}

		public SushiCustomer GetCustomer(string prefabId)
		{
			return pool.TakeById(prefabId);
		}
		
		public (Vector3 start, Vector3 dest) GetRandomMovementSetup()
		{
			// One point is drawn from each list, and a coin flip sets their order, so either list
			// is equally likely to supply the returned start position.
			Vector3 src = spawnSourcePositions.RandomElement().position;
			Vector3 dst = spawnDestinationPositions.RandomElement().position;
			
			Vector3 start, dest;
			if (UnityEngine.Random.value < 0.5f)
			{
				start = src;
				dest = dst;
			}
			else
			{
				start = dst;
				dest = src;
			}

			return (dest, start);
		}
	}
}
