// Stand-in for the Unity engine: the physics module's trigger and collision messages. Nothing moves by itself; after the
// FixedUpdate calls of each fixed step, each pair of enabled colliders on active objects whose world bounds overlap gets
// OnTriggerEnter/Stay/Exit(Collider) when one of the two is a trigger (and one has a Rigidbody or is a CharacterController),
// else OnCollisionEnter/Stay/Exit(Collision) (when one has a non-kinematic Rigidbody); Exit also comes when one side is
// disabled or destroyed. Pairs of one body, pairs that Physics.IgnoreCollision or IgnoreLayerCollision turned off, and
// bodies with detectCollisions off get nothing. Messages go to the scripts of the collider's object and of its Rigidbody's.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class PhysicsMessages
	{
		private sealed class Contact
		{
			public Collider a;
			public Collider b;
			public bool trigger;
		}

		private static readonly Dictionary<long, Contact> contacts = new Dictionary<long, Contact>();

		internal static void Clear()
		{
			contacts.Clear();
		}

		internal static void Step()
		{
			List<Collider> live = Collider.Live();
			List<KeyValuePair<Collider, Bounds>> shapes = new List<KeyValuePair<Collider, Bounds>>(live.Count);
			foreach (Collider c in live)
			{
				Bounds b = c.bounds;
				if (b.size != Vector3.zero)
				{
					shapes.Add(new KeyValuePair<Collider, Bounds>(c, b));
				}
			}
			shapes.Sort((x, y) => x.Value.min.x.CompareTo(y.Value.min.x));
			Dictionary<long, Contact> now = new Dictionary<long, Contact>();
			for (int i = 0; i < shapes.Count; i++)
			{
				Bounds bi = shapes[i].Value;
				for (int j = i + 1; j < shapes.Count && shapes[j].Value.min.x <= bi.max.x; j++)
				{
					Collider a = shapes[i].Key;
					Collider b = shapes[j].Key;
					bool trigger;
					if (bi.Intersects(shapes[j].Value) && Touches(a, b, out trigger))
					{
						now[Physics.PairKey(a, b)] = new Contact { a = a, b = b, trigger = trigger };
					}
				}
			}
			foreach (KeyValuePair<long, Contact> old in new List<KeyValuePair<long, Contact>>(contacts))
			{
				Contact current;
				if (!now.TryGetValue(old.Key, out current) || current.trigger != old.Value.trigger)
				{
					Send(old.Value, "Exit");
				}
			}
			foreach (KeyValuePair<long, Contact> pair in now)
			{
				Contact old;
				bool staying = contacts.TryGetValue(pair.Key, out old) && old.trigger == pair.Value.trigger;
				Send(pair.Value, staying ? "Stay" : "Enter");
			}
			contacts.Clear();
			foreach (KeyValuePair<long, Contact> pair in now)
			{
				contacts[pair.Key] = pair.Value;
			}
		}

		private static bool Touches(Collider a, Collider b, out bool trigger)
		{
			trigger = a.isTrigger || b.isTrigger;
			Rigidbody bodyA = a.attachedRigidbody;
			Rigidbody bodyB = b.attachedRigidbody;
			if (bodyA != null && bodyA == bodyB || bodyA != null && !bodyA.detectCollisions || bodyB != null && !bodyB.detectCollisions)
			{
				return false;
			}
			if (Physics.GetIgnoreCollision(a, b) || Physics.GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer))
			{
				return false;
			}
			if (trigger)
			{
				return bodyA != null || bodyB != null || a is CharacterController || b is CharacterController;
			}
			return bodyA != null && !bodyA.isKinematic || bodyB != null && !bodyB.isKinematic;
		}

		private static void Send(Contact contact, string phase)
		{
			if (contact.trigger)
			{
				SendTo(contact.a, "OnTrigger" + phase, contact.b);
				SendTo(contact.b, "OnTrigger" + phase, contact.a);
				return;
			}
			SendTo(contact.a, "OnCollision" + phase, CollisionWith(contact.a, contact.b));
			SendTo(contact.b, "OnCollision" + phase, CollisionWith(contact.b, contact.a));
		}

		// What self is told about other: its collider and body, their relative velocity and one contact point.
		private static Collision CollisionWith(Collider self, Collider other)
		{
			if (self == null || other == null)
			{
				return new Collision(other, Vector3.zero, Vector3.zero);
			}
			Vector3 direction;
			float depth;
			Transform selfTransform = self.transform;
			Transform otherTransform = other.transform;
			if (!Physics.ComputePenetration(self, selfTransform.position, selfTransform.rotation, other, otherTransform.position, otherTransform.rotation, out direction, out depth))
			{
				direction = (self.bounds.center - other.bounds.center).normalized;
				depth = 0f;
			}
			Rigidbody selfBody = self.attachedRigidbody;
			Rigidbody otherBody = other.attachedRigidbody;
			Vector3 velocity = (otherBody != null ? otherBody.velocity : Vector3.zero) - (selfBody != null ? selfBody.velocity : Vector3.zero);
			ContactPoint point = new ContactPoint(other.ClosestPoint(self.bounds.center), direction, self, other, -depth);
			return new Collision(other, velocity, Vector3.zero, point);
		}

		private static void SendTo(Collider self, string message, object argument)
		{
			if (self == null || self.gameObject == null || !self.gameObject.activeInHierarchy)
			{
				return;
			}
			GameObject own = self.gameObject;
			Rigidbody body = self.attachedRigidbody;
			SendToScripts(own, message, argument);
			if (body != null && body.gameObject != own)
			{
				SendToScripts(body.gameObject, message, argument);
			}
		}

		// Unity sends these messages to disabled scripts too.
		private static void SendToScripts(GameObject target, string message, object argument)
		{
			foreach (Component c in target.components.ToArray())
			{
				if (c is MonoBehaviour && !c.isDestroyed)
				{
					Messages.SendTo(c, message, argument);
				}
			}
		}
	}
}
