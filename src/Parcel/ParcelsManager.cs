/*
 * Keeps the current game mode's parcels and creates new ones. Each created parcel is listed,
 * announced through ParcelCreated, switched to Incoming outside sandbox mode, and registered for
 * per-second delivery checks. The state-filtered properties build fresh lists from Parcels. Saving
 * hands the live list to ParcelsManagerSave. On load, that pack installs the list into the current
 * service's manager, rebuilds each parcel's clock, and raises ParcelsLoaded.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Parcel;
using LanleTix;

namespace Parcel
{
	public class ParcelsManager : Initialization.IInitializable, ISaveable
	{
		#region Constants

		public const string SHELTER_FAST_DELIVERY_ID = "SHELTER_FD";
		public const string SHELTER_CARAVAN_ID = "SHELTER_C";
		public const string BAKING_ID = "BAKING";
		#endregion

		#region Static

		#region Events

		public static event Action ParcelsLoaded;

		public event Action<ParcelData> ParcelCreated;
		#endregion

		#endregion

		#region Fields

		public List<ParcelData> Parcels;
		#endregion

		#region Properties

		#region ISaveable

		public int SavePriority
		{
			get { return 0; }
		}
		#endregion

		public List<ParcelData> PendingParcels
		{
			// Each access builds a new list, so adding to or removing from it does not change
			// Parcels.
			get { return Parcels.FindAll(x => x.ParcelState == ParcelState.Pending); }
		}

		public List<ParcelData> IncomingParcels
		{
			get { return Parcels.FindAll(x => x.ParcelState == ParcelState.Incoming); }
		}

		public List<ParcelData> ReceivedParcels
		{
			get { return Parcels.FindAll(x => x.ParcelState == ParcelState.Received); }
		}
		#endregion

		#region Constructors

		public ParcelsManager()
		{
			Parcels = new List<ParcelData>();
		}

		#endregion

		#region ISaveable

		public bool Initialized { get; private set; }

		public bool SaveInDefaultSave
		{
			get { return true; }
		}

		public void Initialize(Action initialized)
		{
			// Clears parcels from any earlier session, signals completion, and then registers for
			// saving.
			Parcels.Clear();

			Initialized = true;
			initialized?.Invoke();

			Game.SaveLoadManager.RegisterToSaveAsUnique(this);
		}

		public void Deinitialize()
		{
			Initialized = false;

			Parcels.Clear();

			Game.SaveLoadManager.UnregisterFromSave(this);
		}
		#endregion

		#region Public Methods

		public ParcelData CreateParcel(List<ParcelElementData> items, string senderId)
		{
			ParcelData parcel = ParcelData.CreateParcel(items, senderId);
			Parcels.Add(parcel);

			// Raised before SetAsIncoming, so listeners receive the parcel before its Incoming
			// state is broadcast.
			ParcelCreated?.Invoke(parcel);

			if (!Singleton<GameManager>.Me.IsSandboxMode)
			{
				parcel.SetAsIncoming();
			}

			// In sandbox mode the parcel is already Pending, so this registers nothing.
			parcel.RegisterSelfToUpdate();

			return parcel;
		}

		#endregion

		public ISavePack SaveYourself()
		{
			// The pack holds a reference to the live list, not a copy.
			return new ParcelsManagerSave
			{
				parcels = Parcels
			};
		}

		public class ParcelsManagerSave : ISavePack
		{
			public List<ParcelData> parcels;

			public void AfterLoad()
			{
				var service = Game.CurrentGameService as IParcelsServiceOwner;
				var parcelsManager = service?.Parcels;
				// If the current service does not own a parcels manager, the loaded parcels are
				// dropped without notification.
				if (parcelsManager == null) return;

				// Replaces the manager's list outright; each parcel then restores its clock and,
				// if Incoming, its tick registration.
				parcelsManager.Parcels = parcels;

				foreach (var parcelData in parcels)
				{
					parcelData.SetAfterLoad();
				}

				ParcelsLoaded?.Invoke();
			}

			public void BeforeSave() { }

			public bool BinaryData(out int id, out byte[] data)
			{
				data = null;
				id = Int32.MinValue;
				// The pack has no binary payload, so it reports false with a null buffer.
				return false;
			}

			public void DeserializeBinary(Dictionary<int,byte[]> data)
			{
			}
		}
	}
}
