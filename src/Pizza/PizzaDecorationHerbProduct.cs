/*
 * After base Awake, replaces the flatness and displacement flags with this prefab's inspector
 * values, so they take precedence over the defaults and the sliced-product configuration.
 */
namespace Pizza
{
	public class PizzaDecorationHerbProduct : PizzaDecorationProductBase
	{
		[UnityEngine.SerializeField]
		private float meshFlatness = 1f;
		[UnityEngine.SerializeField]
		private bool ignoreMeshDisplacement;
		[UnityEngine.SerializeField]
		private bool ignoreAffectOtherDisplacement;

		protected override void Awake()
		{
			base.Awake();
			this.IgnoreMeshDisplacement = this.ignoreMeshDisplacement;
			this.IgnoreAffectOtherDisplacement = this.ignoreAffectOtherDisplacement;
			this.MeshFlatness = this.meshFlatness;
		}
	}
}
