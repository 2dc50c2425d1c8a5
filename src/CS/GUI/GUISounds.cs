/*
 * Plays the UIClick sound through MasterAudio when the attached object receives a submit event.
 */
namespace CS.GUI {
	using UnityEngine;
	using UnityEngine.EventSystems;

	public class GUISounds : MonoBehaviour, ISubmitHandler {
		public void OnSubmit(BaseEventData eventData)
        {
			DarkTonic.MasterAudio.MasterAudio.PlaySound("UIClick");
		}
	}
}
