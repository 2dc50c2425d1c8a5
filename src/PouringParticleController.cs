/*
 * Trims a visual particle stream where its companion collision particles hit something. On each
 * collision it averages the intersection points and keeps only the visual particles above that
 * average height. The gizmo marks the last average point.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(ParticleSystem))]
public class PouringParticleController : MonoBehaviour {

	[SerializeField] private ParticleSystem visualParticleSystem;
	private ParticleSystem particleSystem;
	private ParticleSystem.Particle[] visualParticles;
	private List<ParticleCollisionEvent> collisionEvents;
    private Vector3 avgIntersecionPoint;

    public ParticleSystem VisualParticleSystem => this.visualParticleSystem;

    void Awake()
	{
		this.particleSystem = this.GetComponent<ParticleSystem>();
		this.collisionEvents = new List<ParticleCollisionEvent>();
	}

	void OnParticleCollision(GameObject other)
    {
        avgIntersecionPoint = Vector3.zero;
		// A new array sized to the current particle count is allocated on every collision.
		this.visualParticles = new ParticleSystem.Particle[this.visualParticleSystem.particleCount];
		this.visualParticleSystem.GetParticles(this.visualParticles);
		this.particleSystem.GetCollisionEvents(other, this.collisionEvents);
		if (!this.visualParticles.Any())
		{
			return;
		}

		foreach (var collisionEvent in collisionEvents)
		{
			avgIntersecionPoint += collisionEvent.intersection;
		}

		avgIntersecionPoint /= collisionEvents.Count;

		// Only height is compared. With hits averaging y = 0.2, a particle at y = 0.3 stays and
		// one at y = 0.1 is removed, whatever its x and z.
		var foundParticles = System.Array.FindAll(visualParticles, value => value.position.y > avgIntersecionPoint.y);
		this.visualParticleSystem.SetParticles(foundParticles, foundParticles.Length);
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawSphere(avgIntersecionPoint, 0.025f);
    }
}
