/*
 * Links an object's IStarEventHandler to StarsController. When the handler raises OnStarEvent,
 * OnStarCreate fires with this object's uniqueID, which StarsController uses to spawn a selected
 * special star. Without a StarsController the component disables itself, and without a handler it
 * neither registers nor subscribes; OnDestroy undoes both.
 */
using System;
using UnityEngine;
using LanleTix;
public class StarCreator : MonoBehaviour, IStarCreator
{
	[SerializeField]
	private int uniqueID;
	private IStarEventHandler localStarCreator;
	public event Action<int> OnStarCreate;
	private void Start()
	{
		if (TemporalSingleton<StarsController>.Me == null)
		{
			base.enabled = false;
			return;
		}
		localStarCreator = GetComponent<IStarEventHandler>();
		if (localStarCreator != null && TemporalSingleton<StarsController>.Me != null)
		{
			TemporalSingleton<StarsController>.Me.Register(this);
		}
		if (localStarCreator != null)
		{
			localStarCreator.OnStarEvent += OnStarCreated;
		}
	}
	private void OnDestroy()
	{
		if (TemporalSingleton<StarsController>.Me != null)
		{
			TemporalSingleton<StarsController>.Me.Unregister(this);
		}
		if (localStarCreator != null)
		{
			localStarCreator.OnStarEvent -= OnStarCreated;
		}
	}
	private void OnStarCreated()
	{
		if (this.OnStarCreate != null)
		{
			this.OnStarCreate(uniqueID);
		}
	}
}
