/// <summary>
/// Result codes for a move attempt: Ok for success, the others naming the check or component
/// involved.
/// </summary>
public enum MoveCode
{
	Ok,
	IsMovingAlready,
	SomethingElseIsMoving,
	SpawnPoint_Destination,
	SpawnPoint_Lacking_Destination,
	SpawnPoint_Destination_Null,
	Product_ChangeSpec,
	SpawnPoint_UniqueId,
	SpawnPoint_UniqueId_BLOCKED,
	SpawnPoint_FreeSpace,
	Movable_Function,
	Container_Template,
	Container_Component,
	SpawnPoint_Function
}
