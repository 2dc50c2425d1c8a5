/*
 * Builds tools, containers, dummy movables and boxes of stuff from integer ids. Most creators come
 * in two forms: one placing the object on a spawn point with copy and pay flags, and one placing
 * it at an explicit position and rotation, sometimes with a scale. Template getters return a
 * GameObject for an id, and containers also take an isCheckout flag.
 */
using UnityEngine;

/// <summary> This is module for creation predefined objects </summary>
public interface IObjectsFactoryService : IKitchenService, Initialization.IInitializable
{
	Tool CreateTool(int id, SpawnPoint spawnPoint, bool copy, bool pay);

	Tool CreateTool(int id, Vector3 position, Quaternion rotation, Vector3 scale, bool pay = false);

	GameObject GetContainerTemplate(int id, bool isCheckout = false);

	/// <summary>
	/// The spawn-point overload requires copy and pay, while the positional overload defaults pay
	/// and isCheckout to false.
	/// </summary>
	Container CreateContainer(int id, SpawnPoint sp, bool copy, bool pay, bool isCheckout = false);

	Container CreateContainer(int id, Vector3 position, Vector3 scale, Quaternion rotation, bool pay = false, bool isCheckout = false);

	GameObject GetDummyTemplate(int id);

	DummyMovable CreateDummy(int id, SpawnPoint spawnPoint, bool copy, bool pay);

	DummyMovable CreateDummy(int id, Vector3 position, Quaternion rotation, bool pay = false);

	/// <summary> Creates box of stuff </summary>
	IMovable CreateAsset(int id, Vector3 position, Quaternion rotation, AssetBundleType bundleType);

	/// <summary> Creates box of stuff </summary>
	IMovable CreateAsset(int id, Vector3 position, Quaternion rotation, Vector3 scale, AssetBundleType bundleType);
}
