/*
 * Holds the per-mat state a roll is built from: the nori (shown or hidden), the rice holder and
 * its surface, and the list of product slots. Callers query the slots for placement. The component
 * also takes part in save and load. SaveYourself writes the nori flag and rice list into a pack,
 * plus the rice surface bytes, which travel separately through BinaryData keyed by globalId. After
 * loading, the pack finds its matching component through sceneUniqueId and restores nori, rice
 * data, then surface bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using LanleTix;
using Object = UnityEngine.Object;

namespace Sushi
{
	public class RollingMatContent : MonoBehaviour, ISaveable
	{
		#region Structs

		[Serializable]
		private class SavePack : ISavePack
		{
			#region Methods

			/// <summary>
			/// The rice surface bytes go through the binary channel under this content's globalId
			/// instead of the JSON body.
			/// </summary>
			public bool BinaryData(out int id, out byte[] data)
			{
				data = riceSurfaceBinarySave;
				id = globalId;

				return true;
			}

			public void DeserializeBinary(Dictionary<int, byte[]> data)
			{
				// Reads back the same globalId key that BinaryData wrote.
				riceSurfaceBinarySave = data[globalId];
			}

			public void BeforeSave()
			{
			}

			public void AfterLoad()
			{
				// Finds the live component whose serialized sceneUniqueId matches the saved one.
				// The scene must already contain that object.
				RollingMatContent rollingMatContent = Game.KitchenServices.ObjectContainer.GetObjects<RollingMatContent>()
					.FirstOrDefault(x => x.sceneUniqueId == sceneUniqueId);

				if (rollingMatContent != null)
				{
					rollingMatContent.Load(this);
				}
				else
				{
					Debug.LogError("Failed to find RollingMatContent of scene unique id " + sceneUniqueId);
				}
			}

			#endregion

			#region Fields

			public int                     globalId;
			public string                  sceneUniqueId;
			public bool                    hasNori;
			public List<SushiProductData>  riceHolderProductPartStatsList;
			[JsonIgnore]
			public byte[]                  riceSurfaceBinarySave;

			#endregion
		}

		#endregion

		#region Methods

		protected virtual void Awake()
		{
			Game.SaveLoadManager.RegisterToSave(this);
			Game.KitchenServices.ObjectContainer.RegisterObject(this);

			// A fresh id is taken on every Awake. Load later overwrites it with the saved id.
			globalId = Game.SaveLoadManager.GetGlobalId();

			// Any movable that lands on the nori target spawn point has its GameObject destroyed.
			noriTargetSpawnPoint.MovableRegistered += NoriTargetSpawnPointOnMovableRegistered;

			// The rice holder's blob count depends on the content size.
			riceHolder.Init(Game.Configurations.Sushi.SushiMaki.GetRiceBlobCountForContentType(contentSize));
		}

		protected virtual void OnDestroy()
		{
			Game.SaveLoadManager.UnregisterFromSave(this);
			Game.KitchenServices.ObjectContainer.UnRegisterObject(this);

			noriTargetSpawnPoint.MovableRegistered -= NoriTargetSpawnPointOnMovableRegistered;
		}

		private void NoriTargetSpawnPointOnMovableRegistered(IMovable movable)
		{
			Object.Destroy(movable.gameObject);
		}

		public bool HasAnyProductPlaced()
		{
			return productSlots.Exists(x => x.AssignedProductsCount > 0);
		}

		public bool IsMovableAssignedToAnySlot(IMovable movable)
		{
			return productSlots.Exists(x => x.IsMovableAssignedToAnySpawnPoint(movable));
		}

		public bool CanPlaceProductInAnySlot(ProductPart productPart)
		{
			return productSlots.Exists(x => x.CanPlaceProduct(productPart));
		}

		public RollingMatProductSlot GetFirstSlotToPlaceProduct(ProductPart productPart)
		{
			// Throws if no slot accepts the part, so callers check CanPlaceProductInAnySlot first.
			return productSlots.First(x => x.CanPlaceProduct(productPart));
		}

		public void SetNori()
		{
			noriRoot.SetActive(true);
		}

		public int GetNoriId()
		{
			// Each size maps to its own fixed nori ID, and any other enum value throws.
			switch (contentSize)
			{
				case ContentSizeType.Normal:
					return 6002;
				case ContentSizeType.Half:
					return 6057;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		public void Clear()
		{
			noriRoot.SetActive(false);
			riceHolder.Clear();

			foreach (RollingMatProductSlot productSlot in productSlots)
			{
				productSlot.Clear();
			}
		}

		public ISavePack SaveYourself()
		{
			SavePack result = new SavePack();
			result.globalId                       = globalId;
			result.sceneUniqueId                  = sceneUniqueId;
			result.hasNori                        = noriRoot.activeSelf;
			result.riceSurfaceBinarySave          = riceHolder.RiceSurface.SaveBinaryData();
			// Copies the list, so later changes to the holder's rice collection do not alter the
			// pack.
			result.riceHolderProductPartStatsList = new List<SushiProductData>(riceHolder.AddedRiceCollection);

			return result;
		}

		private void Load(SavePack savePack)
		{
			globalId = savePack.globalId;

			noriRoot.SetActive(savePack.hasNori);

			// Restores the rice holder from the saved list before applying the saved surface
			// bytes.
			riceHolder.LoadSave(savePack.riceHolderProductPartStatsList);
			riceHolder.RiceSurface.LoadBinaryData(savePack.riceSurfaceBinarySave);
		}

		#endregion

		#region Enums

		public enum ContentSizeType
		{
			Normal,
			Half
		}

		#endregion

		#region Properties

		/// <summary>
		/// Whether nori is on the mat is stored only as the active state of noriRoot.
		/// </summary>
		public bool HasNoriSet => noriRoot.activeSelf;
		public SpawnPoint NoriTargetSpawnPoint => noriTargetSpawnPoint;
		public ContentSizeType ContentSize => contentSize;
		public int MinNumberOfFilledRowsToRoll => minNumberOfFilledRowsToRoll;
		public NoriRiceHolder RiceHolder => riceHolder;
		public RollingMatContentAnimator RollAnimator => rollAnimator;
		public IReadOnlyList<RollingMatProductSlot> ProductSlots => productSlots;

		/// <summary>
		/// Excluded from the default save.
		/// </summary>
		public bool SaveInDefaultSave => false;
		public int SavePriority => 0;

		#endregion

		#region Fields

		[SerializeField] private string                       sceneUniqueId;
		[SerializeField] private ContentSizeType              contentSize;
		[SerializeField] private SpawnPoint                   noriTargetSpawnPoint;
		[SerializeField] private GameObject                   noriRoot;
		[SerializeField] private NoriRiceHolder               riceHolder;
		[SerializeField] private RollingMatContentAnimator    rollAnimator;
		[SerializeField] private List<RollingMatProductSlot>  productSlots;
		[SerializeField] private int                          minNumberOfFilledRowsToRoll = 1;
		private                  int                          globalId;

		#endregion
	}
}
