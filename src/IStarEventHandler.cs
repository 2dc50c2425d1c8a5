/*
 * Exposes OnStarEvent, an event with no arguments that subscribers can listen to.
 */
using System;
using UnityEngine;

public interface IStarEventHandler
{
	event Action OnStarEvent;
}
