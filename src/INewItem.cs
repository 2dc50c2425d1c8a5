/*
 * Marks an item new or old, exposing the flag and an Action for each transition.
 */
using System;

public interface INewItem
{
	bool IsNew { get; }

	Action OnMarkAsNew { get; }

	Action OnMarkAsOld { get; }

	void MarkAsNew();

	void MarkAsOld();
}
