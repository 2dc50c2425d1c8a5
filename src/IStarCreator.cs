/*
 * Exposes OnStarCreate, an event carrying one integer, for star creation.
 */
using System;

public interface IStarCreator
{
	event Action<int> OnStarCreate;
}
