/*
 * Syringe tool exposing its cream controller, attachment spawn point, animation and whether the
 * attachment can change. It offers a coroutine that tries the swap, and a raycast whose nullable
 * result may be empty.
 */
namespace Baking
{
	using System.Collections;
	using UnityEngine;
	using Baking.Cream;

	public interface ISyringeTool
	{
		CreamComponentsController CreamComponentsController { get; }
		SpawnPoint AttachementSpawnPoint { get; }
		PastrySyringeAnimation PastrySyringeAnimation { get; }
		bool CanChangeAttachment { get; }

		IEnumerator TryChangeAttachementCoroutine(ISyringeAttachement syringeNozzle);
		RaycastHit? HandleRaycast();
	}
}
