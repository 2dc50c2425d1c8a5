/*
 * Clickable star that plays its particle, destroys itself, and credits one pickup and one earned
 * star. The particle is detached first so it survives the object's destruction.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using LanleTix;
public class StarPickup : DummyMovable
{
	[Header("StarPickup")]
	[SerializeField]
	private ParticleSystem particle;
	public override void OnLeftClick()
	{
		if (particle != null)
		{
			particle.Play();
			particle.gameObject.transform.parent = null;
		}
		UnityEngine.Object.Destroy(base.gameObject);
		TemporalSingleton<StarsController>.Me.PickupStar();
		TemporalSingleton<StarsController>.Me.GetStar(1);
		MasterAudio.PlaySound("SFX_PelnelorStar");
	}
}
