/*
 * Flag bits choosing which grid gizmos to draw. Zero has no named member.
 */
using System;

[Flags]
public enum GridGizmosDebugMode
{
	WalkableGrid = 1,
	UnwalkableGrid = 2,
	Weights = 4
}
