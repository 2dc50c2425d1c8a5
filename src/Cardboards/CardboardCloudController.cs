/*
 * Shows a cardboard's current dish preferences as sprite icons. SetPreferences reads the positive
 * and negative requirements of the referenced cardboard's CurrentDish and builds one icon per
 * requirement under the matching parent. It clears each parent's old icons first, so repeated
 * calls replace the icons instead of adding more. The Animator cached in Awake plays the show and
 * hide cloud states.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cardboards {
	public class CardboardCloudController:MonoBehaviour {
	
		[SerializeField] private Cardboard cardboard;
	

		// animator
		private Animator animator;

		// icons
		public CardboardRequirementIcon PositiveRequirementIconTemplate;
		public CardboardRequirementIcon NegativeRequirementIconTemplate;

		// parents for instantiated icons
		[SerializeField] private GameObject PositivePreferencesParent;
		[SerializeField] private GameObject NegativePreferencesParent;


		private void Awake () {
			animator = GetComponent<Animator> ();
		}

		[ContextMenu("Set Preferences")]
		public void SetPreferences () {
			// Asking for the base type returns every requirement, since each one is assignable to
			// it. This throws if CurrentDish is still null, so a dish must be selected first.
			List<BaseDishRequirement> positiveRequirements = cardboard.CurrentDish.GetPositiveRequirementsOfType<BaseDishRequirement>();
			CreatePreferenceIcons ( positiveRequirements , PositiveRequirementIconTemplate ,PositivePreferencesParent);

			List<BaseDishRequirement> negativeRequirements = cardboard.CurrentDish.GetNegativeRequirementsOfType<BaseDishRequirement>();
			CreatePreferenceIcons ( negativeRequirements , NegativeRequirementIconTemplate , NegativePreferencesParent);
			
		}

		private void CreatePreferenceIcons(List<BaseDishRequirement> requirements, CardboardRequirementIcon iconTemplate , GameObject parent) {
			
			// Unity's Destroy is deferred to the end of the frame, so the old icons are still
			// children while the new ones are added.
			DestroyObjectsInChildren ( parent );
			
			foreach ( BaseDishRequirement requirement in requirements ) {
				var icon = Instantiate(iconTemplate);
				icon.icon.sprite = requirement.PresentationSprite;
				// SetParent keeps the world position by default, so the local position and scale
				// are reset afterwards to put the icon at the parent's origin at unit scale.
				icon.transform.SetParent(parent.transform);
				icon.transform.localPosition= Vector3.zero;
				icon.transform.localScale= new Vector3(1,1,1);
			}
		}

		private void DestroyObjectsInChildren (GameObject obj) {
			// Enumerating a Transform visits only its direct children.
			foreach(Transform t in obj.transform)
				Destroy(t.gameObject);
		}


		[ContextMenu("showCloud")]
		private void ShowCloud () {
			// The Animator's controller needs a state with exactly this name.
			animator.Play("showCloud");
		} 
		
		[ContextMenu("hideCloud")]
		private void HideCloud () {
			animator.Play("hideCloud");
		} 
		
		
	
	}
}
