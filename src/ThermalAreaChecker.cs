/*
 * Keeps a thermal goodness area active while this trigger overlaps a HeatTrigger. It registers
 * with TickTock, whose Tick turns the area off once no trigger remains. StopFire switches it off
 * and ignores triggers for two seconds. OnDestroy unregisters from TickTock, from an owning
 * BlendablePart's list, and from the owner's physics controller.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class ThermalAreaChecker : MonoBehaviour, ITicking {

	public int id;
	public ThermalGoodness.ThermalGoodnessArea thermalArea;
	/// <summary>
	/// Reads false while triggers are ignored; the setter writes through to the area and does
	/// nothing without one.
	/// </summary>
	public bool Active { 
		get {
			if (InactiveTrigger) return false;
			return thermalArea!=null && thermalArea.active;
		} 
		private set { if (thermalArea!=null) thermalArea.active = value; }
	}
	public bool InactiveTrigger { get; private set; }
	public HeatTrigger currentHeatTrigger;
	public MonoBehaviour owner;
	public BurnPart burnPart;

	void Start() 
	{
		TickTock.Me.thermalAreaCheckers.Add(this);
	}


	public void Tick() {
		if (currentHeatTrigger == null && Active) Active = false;
		if (Active) Active = true;
	}


	/// <summary>
	/// Links the area and this checker both ways and stamps the area with this checker's id.
	/// </summary>
	public void Init(ThermalGoodness.ThermalGoodnessArea ta, MonoBehaviour owner) 
	{
		thermalArea = ta;
		ta.areaChecker = this;
		ta.areaCheckerId = id;
		this.owner = owner;
	}


	void OnTriggerEnter(Collider c)
	{
		if (InactiveTrigger) return;
		if (c.isTrigger && thermalArea!=null) {
			HeatTrigger ht = c.gameObject.GetComponent<HeatTrigger>();
			if (ht!=null) {
				// The first trigger is taken as it is; a later one replaces the current trigger
				// only when it has fire set.
				if (currentHeatTrigger!=null) {
					if (ht.fire) {
						currentHeatTrigger	= ht;
						if (!Active) Active = true;
					}
				} else {
					currentHeatTrigger	= ht;
					if (!Active) Active = true;
				}
			}
		}
	}


	void OnTriggerExit(Collider c)
	{
		if (InactiveTrigger) return;
		if (c.isTrigger && thermalArea!=null)
		{
			HeatTrigger ht = c.gameObject.GetComponent<HeatTrigger>();
			// Only the current trigger's exit deactivates; if A is current and B leaves, the area
			// stays active.
			if (ht!=null && ht== currentHeatTrigger) {
				currentHeatTrigger = null;
				Active = false;
			}
		}
	}

	public void StopFire()
	{
		currentHeatTrigger = null;
		Active = false;
		InactiveTrigger = true;
		// Started on this component, so destroying the component stops the timer and triggers stay
		// ignored.
		StartCoroutine(StopCoroutine_());		
	}


	IEnumerator StopCoroutine_()
	{
		yield return new WaitForSeconds(2f);
		InactiveTrigger = false;
	}


	public void PrepareBurnpartToDestroyByFire() {
		if (burnPart!=null && GameManager.DuringGame) burnPart.CreateFractured();
	}


	void OnDestroy()
	{
		Active = false;
		if (TickTock.Me!=null) TickTock.Me.thermalAreaCheckers.Remove(this);
		if (owner!=null) {
			if (owner is BlendablePart) ((BlendablePart)owner).thermalAreaCheckers.Remove(this);
			if (owner is IMovable) {
				IMovable mov = (IMovable)owner;
				if (mov.PhysicsController!=null) {
					if (mov.PhysicsController.MovableBackup!=null && mov.PhysicsController.MovableBackup.Children.Contains(transform)) mov.PhysicsController.MovableBackup.Children.Remove(transform);
					mov.PhysicsController.colliders.Remove(GetComponent<Collider>());
				}
			}
		}
	}
}
