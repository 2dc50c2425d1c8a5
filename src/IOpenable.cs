/*
 * Reports whether something is open and toggles it, with a force-open flag and an end callback.
 */
using System;
using UnityEngine;

public interface IOpenable
{
	bool IsOpened { get; }

	void OpenClose(bool forceOpen = true, Action onEnd = null);
}
