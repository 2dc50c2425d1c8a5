/*
 * Drives a FakeCanvasPointer from this object's screen position against the EnviroGUI raycaster,
 * and destroys itself when EnviroGUI is absent.
 */
using UnityEngine;

namespace CS.GUI
{
	public class GUIPointerEnviro : MonoBehaviour
	{
		private FakeCanvasPointer pointer;

		public Vector2 GetPositionOnScreen()
		{
			return transform.position;
		}

		private void Start()
		{
			if(EnviroGUI.Me == null)
			{
				// DestroyImmediate removes the object at once, so Update never runs without a
				// pointer.
				DestroyImmediate(gameObject);
				return;
			}

			pointer = new FakeCanvasPointer(EnviroGUI.Me.Raycaster);
		}

		private void OnDisable()
		{
			pointer?.OnDisable();
		}

		private void Update()
		{
			pointer.Update(GetPositionOnScreen());
		}
	}
}
