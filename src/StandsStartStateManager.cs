/*
 * Tracks, for each stand in Stands, whether it is unlocked and whether it has been repaired once,
 * and puts each stand's repairable into a matching start state. The two flag arrays are indexed in
 * step with Stands. They are written to a save pack and read back from it through the static Me
 * instance. RefreshState allocates the arrays when absent and applies them. UnlockAll,
 * TryRepairWithFirstRepairCondition and InstantRepairAllOfStand change the flags and start
 * repairs, while GetCost and GetTime look up a stand's first-repair data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;
using WI;
public class StandsStartStateManager : MonoBehaviour
{
	/// <summary>
	/// Save pack carrying copies of both flag arrays. AfterLoad copies them into the live instance
	/// through Me, so Me must be set and its arrays allocated and at least as long as the saved
	/// ones.
	/// </summary>
	public class StandsStartStateManagerSave : ISavePack
	{
		public bool[] Unlocked;
		public bool[] RepairedAtLeastOnce;
		public void AfterLoad()
		{
			if (Unlocked != null && RepairedAtLeastOnce != null)
			{
				Array.Copy(Unlocked, StandsStartStateManager.Me.Unlocked, Unlocked.Length);
				Array.Copy(RepairedAtLeastOnce, StandsStartStateManager.Me.RepairedAtLeastOnce, RepairedAtLeastOnce.Length);
			}
		}
		public void BeforeSave()
		{
		}
		public bool BinaryData(out int id, out byte[] data)
		{
			data = null;
			id = int.MinValue;
			return false;
		}
		public void DeserializeBinary(Dictionary<int, byte[]> data)
		{
		}
	}
	[SerializeField]
	public List<SSSDataCell> Stands;
	private bool[] Unlocked;
	private bool[] RepairedAtLeastOnce;
	private static StandsStartStateManager me;
	private SSSDataCell sdc;
	/// <summary>
	/// Copies into new arrays, so flag changes after this call do not alter the returned pack.
	/// </summary>
	public ISavePack SaveYourself()
	{
		StandsStartStateManagerSave standsStartStateManagerSave = new StandsStartStateManagerSave();
		standsStartStateManagerSave.Unlocked = new bool[Unlocked.Length];
		standsStartStateManagerSave.RepairedAtLeastOnce = new bool[RepairedAtLeastOnce.Length];
		Array.Copy(Unlocked, standsStartStateManagerSave.Unlocked, Unlocked.Length);
		Array.Copy(RepairedAtLeastOnce, standsStartStateManagerSave.RepairedAtLeastOnce, RepairedAtLeastOnce.Length);
		return standsStartStateManagerSave;
	}
	public static StandsStartStateManager Me
	{
		get
		{
			return me;
		}
		set
		{
			me = value;
		}
	}
	private void Start()
	{
		// Me is assigned here. In Sandbox mode every stand is unlocked and instantly repaired as
		// soon as the scene starts.
		me = this;
		if (Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox))
		{
			InstantRepairAllOfStand();
		}
	}
	/// <summary>
	/// Arrays are created only when null, so values restored from a save are kept. A fresh array
	/// starts with every stand locked and never repaired.
	/// </summary>
	public void RefreshState()
	{
		if (Unlocked == null)
		{
			Unlocked = new bool[Stands.Count];
		}
		if (RepairedAtLeastOnce == null)
		{
			RepairedAtLeastOnce = new bool[Stands.Count];
		}
		for (int i = 0; i < Stands.Count; i++)
		{
			// Catches every stand that is still locked; unlocked stands fall through to the
			// branches below.
			if (!Unlocked[i])
			{
				Stands[i].repairable.LockedByStandStartState = true;
				Stands[i].repairable.destructibleBase.CurrentHP = 0f;
				Stands[i].repairable.NeverRepaired = true;
				Stands[i].actionDestructable.SetBreak();
				continue;
			}
			// Unlocked but never repaired: the stand stays broken and flagged NeverRepaired, but
			// it is released from the start-state lock.
			if (Unlocked[i] && !RepairedAtLeastOnce[i])
			{
				Stands[i].repairable.NeverRepaired = true;
				Stands[i].repairable.LockedByStandStartState = false;
				Stands[i].actionDestructable.SetBreak();
				continue;
			}
			// Unlocked and repaired once: both flags are cleared and the stand's HP is left as it
			// is.
			Stands[i].repairable.NeverRepaired = false;
			Stands[i].repairable.LockedByStandStartState = false;
		}
	}
	/// <summary>
	/// Loops over Unlocked.Length, so Stands must be at least that long. Only stands that were
	/// locked before the call are released and optionally repaired, so calling it again changes
	/// nothing for them. Here InstantRepairOnUnlock only applies together with RepairOnUnlock.
	/// </summary>
	public void UnlockAll()
	{
		for (int i = 0; i < Unlocked.Length; i++)
		{
			SSSDataCell sSSDataCell = Stands[i];
			bool wasUnlocked = Unlocked[i];
			Unlocked[i] = true;
			if (!wasUnlocked)
			{
				sSSDataCell.repairable.LockedByStandStartState = false;
				if (sSSDataCell.InstantRepairOnUnlock && sSSDataCell.RepairOnUnlock)
				{
					sSSDataCell.repairable.InstantRepair();
				}
				else if (sSSDataCell.RepairOnUnlock)
				{
					Singleton<RepairMode>.Me.StartRepair(sSSDataCell.repairable, true);
				}
			}
		}
	}
	/// <summary>
	/// Ignores repairables not listed in Stands. It charges FirstRepairCost only when the stand is
	/// unlocked and the player has that much cash; for example, with 500 cash and a cost of 300,
	/// the stand is marked repaired and cash drops to 200. Unlike UnlockAll, InstantRepairOnUnlock
	/// alone sets HP to MaxHP here.
	/// </summary>
	public void TryRepairWithFirstRepairCondition(Repairable toRepair)
	{
		SSSDataCell sSSDataCell = Stands.Find((SSSDataCell x) => x.repairable == toRepair);
		if (sSSDataCell == null)
		{
			return;
		}
		int standIndex = Stands.IndexOf(sSSDataCell);
		if (Unlocked[standIndex] && PlayerStats.Me.Cash >= sSSDataCell.FirstRepairCost)
		{
			toRepair.LockedByStandStartState = false;
			RepairedAtLeastOnce[standIndex] = true;
			if (sSSDataCell.InstantRepairOnUnlock)
			{
				toRepair.destructibleBase.CurrentHP = toRepair.destructibleBase.MaxHP;
			}
			else if (sSSDataCell.RepairOnUnlock)
			{
				Singleton<RepairMode>.Me.StartRepair(toRepair, false);
			}
			PlayerStats.Me.ChangeCash(-sSSDataCell.FirstRepairCost, PlayerStats.CashType.REPAIR);
		}
	}
	public void InstantRepairAllOfStand()
	{
		int standIndex = 0;
		foreach (SSSDataCell stand in Stands)
		{
			// Unlocks every stand, while RepairedAtLeastOnce is left unchanged.
			Unlocked[standIndex] = true;
			if (stand.repairable != null)
			{
				stand.repairable.LockedByStandStartState = false;
				stand.repairable.InstantRepair();
			}
			else
			{
				Debug.LogError("SDC: " + stand.Name + " missing repairable component");
			}
			standIndex++;
		}
	}
	public int GetCost(Repairable repairable)
	{
		// sdc caches the last stand looked up, so repeated GetCost and GetTime calls for the same
		// repairable skip the list search. A repairable not in Stands yields 0.
		if (sdc == null || sdc.repairable != repairable)
		{
			sdc = Stands.Find((SSSDataCell x) => x.repairable == repairable);
		}
		if (sdc != null)
		{
			return sdc.FirstRepairCost;
		}
		return 0;
	}
	public int GetTime(Repairable repairable)
	{
		if (sdc == null || sdc.repairable != repairable)
		{
			sdc = Stands.Find((SSSDataCell x) => x.repairable == repairable);
		}
		if (sdc != null)
		{
			return sdc.RepairTimeInSeconds;
		}
		return 0;
	}
}
