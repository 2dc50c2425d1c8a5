/*
 * Moves a finished order's container through the checkout along a path of timed points.
 * StartTransport locks the door for one second, flags the recipe and container, strips
 * ContainsTrigger components from nested containers and starts the Transport coroutine. Transport
 * waits behind any container already moving. It makes the container and its parts kinematic, then
 * tweens the container from point to point, opening or closing the door as each step asks, and
 * finally hands the order to CheckoutStand.BringOutOrder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

public class CheckoutTranporter : MonoBehaviour
{
	[SerializeField]
	public List<TransportPath> paths;

	/// <summary>
	/// True while a container is on its path; a later Transport waits on it one fixed update at a
	/// time, so containers move one after another.
	/// </summary>
	private bool inTransport = false;

	private int preperedToTransportCounter = 0;

	public void StartTransport(Recipe r, Container container, TransportPath path)
	{
		r.duringCheckout = true;
		CheckoutStand.Me.Door.LockOnTime(1f);
		CheckoutStand.Me.DuringCheckout = true;
		if (container != null)
		{
			container.PhysicsController.CanBreak = false;
			container.containerInCheckout = true;
		}
		List<Container> containers = container.GetContainersRecursive(true);
		foreach (Container nestedContainer in containers)
		{
			ContainsTrigger[] triggers = nestedContainer.GetComponentsInChildren<ContainsTrigger>();
			foreach (ContainsTrigger trigger in triggers)
			{
				// DestroyImmediate removes the triggers at once, before the coroutine runs, rather
				// than at the end of the frame.
				UnityEngine.Object.DestroyImmediate(trigger);
			}
		}
		StartCoroutine(Transport(r, container, path));
	}

    private IEnumerator Transport(Recipe r, Container container, TransportPath path)
    {
        // In leaderboard mode the start waits half a second of real time, unaffected by
        // Time.timeScale.
        if (GameManager.Me.GameState.HasFlag(GameState.Leaderboards))
        {
            yield return new WaitForSecondsRealtime(0.5f);
        }

        while (inTransport)
        {
            yield return new WaitForFixedUpdate();
        }

        inTransport = true;
        PrepareToTransport(container.gameObject.GetComponent<Rigidbody>());
        container.SetAllAsKinematic();
        CheckoutStand.Me.ExitCheckoutOnEndOrder();
        SetAllPartsAsKinematic(container);
        // Each step starts a tween and then waits that step's time in real seconds, so tweens run
        // back to back: steps of 1 s and 2 s take 3 s in all.
        foreach (TransportStep step in path.steps)
        {
            container.transform.DOMove(step.point.position, step.time).SetUpdate(Player.Me.UseUnscaledDeltaTime);
            if (step.ShouldOpen)
            {
                CheckoutStand.Me.Door.Open();
            }
            else if (step.ShouldClose)
            {
                CheckoutStand.Me.Door.Close();
            }

            yield return new WaitForSecondsRealtime(step.time);
        }

        ChangeChildrenLayerRecursively(container.gameObject);
        // Cleared before BringOutOrder, so a waiting transport may start next.
        inTransport = false;
        CheckoutStand.Me.BringOutOrder(r, container);
    }

    private void PrepareToTransport(Rigidbody rb)
	{
		rb.isKinematic = true;
		preperedToTransportCounter++;
		ChangeChildrenLayerRecursively(rb.gameObject);
	}

	/// <summary>
	/// Walks the container and its nested containers. Each movable, and each bone body of a
	/// JointCorrections, is made kinematic and parented to the container that lists it, so it moves
	/// with that container's transform.
	/// </summary>
	public void SetAllPartsAsKinematic(Container c)
	{
		List<Container> containers = c.GetContainersRecursive(true);
		foreach (Container container in containers)
		{
			List<IMovable> movables = container.movables;
			foreach (IMovable movable in movables)
			{
				if (movable.PhysicsController.MoveRigidbody != null)
				{
					PrepareToTransport(movable.PhysicsController.MoveRigidbody);
				}
				JointCorrections jointCorrections = movable.gameObject.GetComponent<JointCorrections>();
				if ((bool)jointCorrections)
				{
					List<Rigidbody> bonesRigidbodies = jointCorrections.BonesRigidbodies;
					foreach (Rigidbody rigidbody in bonesRigidbodies)
					{
						PrepareToTransport(rigidbody);
						rigidbody.gameObject.transform.SetParent(container.transform);
					}
				}
				movable.gameObject.transform.SetParent(container.transform);
			}
		}
	}

	/// <summary>
	/// Undoes only the kinematic flag, and only for movables listed on c itself; null entries are
	/// skipped and parents are left as they are.
	/// </summary>
	public void SetAllPartsAsNonKinematic(Container c)
	{
		{
			foreach (IMovable movable in c.movables)
			{
				if (movable == null)
				{
					continue;
				}
				if (movable.PhysicsController.MoveRigidbody != null)
				{
					movable.PhysicsController.MoveRigidbody.isKinematic = false;
				}
				JointCorrections jointCorrections = movable.gameObject.GetComponent<JointCorrections>();
				if ((bool)jointCorrections)
				{
					List<Rigidbody> bonesRigidbodies = jointCorrections.BonesRigidbodies;
					foreach (Rigidbody rigidbody in bonesRigidbodies)
					{
						rigidbody.isKinematic = false;
					}
				}
			}
			return;
		}
	}

	private void ChangeChildrenLayerRecursively(GameObject gb)
	{
		List<GameObject> children = new List<GameObject>();
		foreach (Transform item in gb.transform)
		{
			children.Add(item.gameObject);
		}
		if (children.Count <= 0)
		{
			return;
		}
		foreach (GameObject child in children)
		{
			ChangeChildrenLayerRecursively(child);
		}
	}
}
