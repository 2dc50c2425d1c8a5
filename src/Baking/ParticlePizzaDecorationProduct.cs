using System.Collections.Generic;
using UnityEngine;

namespace Baking
{
	/// <summary>
	/// This is product behaviour which is able to add other product to pizza (ParticlePizzaDecorationProduct added to sprinkles makes them able to be added as decoration onto the pizza).
	/// It stores information about what product should be added and how to spawn it.
	/// It works on OnParticleCollision, so ParticleSystem is needed for it to work.
	/// </summary>
	public class ParticlePizzaDecorationProduct : MonoBehaviour
	{
		[SerializeField] private int productID = default; //id of the product to spawn
		[SerializeField] private string productVariantName = null; //name of variant of product to spawn
		[SerializeField] private float physicalToppingAdditionalUpOffset = default;
		[SerializeField] private ParticleSystem selfParticleSystem = null;

		/// <summary>
		/// Reused across collisions to avoid allocating a new list per callback.
		/// </summary>
		private List<ParticleCollisionEvent> CollisionEvents { get; set; } = new List<ParticleCollisionEvent>();

		private ParticleSystem SelfParticleSystem
		{
			get { return selfParticleSystem; }
		}

		private Pizza.PizzaDecorationProductFactoryBase ProductFactory
		{
			get { return Game.Services.GetService<Pizza.PizzaService>().DecorationProductFactory; }
		}

		private void OnParticleCollision(GameObject other)
		{
			CollisionEvents.Clear();

			SelfParticleSystem.GetCollisionEvents(other, CollisionEvents);

			foreach (ParticleCollisionEvent particleCollisionEvent in CollisionEvents)
			{
				// Collision events against a null collider component are skipped.
				if (particleCollisionEvent.colliderComponent == null)
				{
					continue;
				}

				Pizza.PizzaBase pizza = particleCollisionEvent.colliderComponent.GetComponentInParent<Pizza.PizzaBase>();

				if (pizza != null)
				{
					AddProductToPizza(pizza, particleCollisionEvent, particleCollisionEvent.colliderComponent.GetComponent<Collider>());
				}
			}
		}

		private void AddProductToPizza(Pizza.PizzaBase pizza, ParticleCollisionEvent particleCollisionEvent, Collider maskCollider)
		{
			Vector3 clopestPoint = particleCollisionEvent.intersection;
			// Nudge of 0.01 units upward tried once when the first placement fails the position or
			// bounds check.
			var offset = 0.01f;
			var rand = GetRandomPlaneUnitVector(particleCollisionEvent.normal);
			// Builds a rotation with a random heading around the surface normal, so sprinkles do
			// not all face the same way.
			Vector3 perpendicular = Quaternion.LookRotation(rand, particleCollisionEvent.normal) * Vector3.up;
			var rotation = Quaternion.LookRotation(rand, perpendicular);
			// Snaps the hit point onto the hit collider so the decoration starts on the pizza
			// surface.
			Vector3 closestPoint = Physics.ClosestPoint(clopestPoint, maskCollider, maskCollider.transform.position, maskCollider.transform.rotation);
			var decoration = ProductFactory.CreateProduct(productID, productVariantName, null, closestPoint, rotation);
			if (decoration != null)
			{
				if (pizza.PizzaIngredientsComponent.CheckPositionOfObject(decoration.MainCollider.bounds, closestPoint) &&
				    pizza.PizzaIngredientsComponent.CheckBoundsOfObject(decoration.MainCollider.bounds))
				{
					pizza.PizzaIngredientsComponent.AddDecorationProduct(decoration);
				}
				else
				{
					decoration.ProductGameObject.transform.position += Vector3.up * offset;
					if (!pizza.PizzaIngredientsComponent.CheckBoundsOfObject(decoration.MainCollider.bounds))
					{
						// Decorations still outside bounds after the nudge are destroyed rather
						// than left loose.
						Destroy(decoration.ProductGameObject);
					}
					else
					{
						pizza.PizzaIngredientsComponent.AddDecorationProduct(decoration);
					}
				}
			}
		}

		private Vector3 GetRandomPlaneUnitVector(Vector3 normal)
		{
			// If the random vector is parallel to the normal, the cross product is zero and
			// normalizes to zero.
			return Vector3.Cross(normal, GetRandomUnitVector()).normalized;
		}

		private Vector3 GetRandomUnitVector()
		{
			return new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized;
		}
	}
}
