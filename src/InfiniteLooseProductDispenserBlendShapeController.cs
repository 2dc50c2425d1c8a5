/*
 * Animates the first blend shape of the dispenser mesh in step with an InfiniteProduct's open and
 * close events. Awake wires BeforeOpen and BeforeClose to a tween that moves blend shape 0 to 100
 * for open or to 0 for close over animationDuration. The event's callback runs when that tween
 * finishes.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class InfiniteLooseProductDispenserBlendShapeController : MonoBehaviour
{
	[SerializeField]
	private InfiniteProduct dispenser;

	[SerializeField]
	private SkinnedMeshRenderer skinnedMeshRenderer;

	[SerializeField]
	private float animationDuration = 1f;

	private Tweener currentTween;

	public bool CanPerform
	{
		get
		{
			if (dispenser != null)
			{
				return skinnedMeshRenderer != null;
			}
			return false;
		}
	}

	private void Awake()
	{
		if (dispenser == null)
		{
			dispenser = GetComponent<InfiniteProduct>();
		}
		if (dispenser != null)
		{
			dispenser.BeforeOpen += OpenBlendShape;
			dispenser.BeforeClose += CloseBlendShape;
		}
		if (skinnedMeshRenderer == null)
		{
			skinnedMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
		}
	}

	private void CloseBlendShape(Action callback)
	{
		HanldeBlendShapeAnimation(open: false, callback);
	}

	private void HanldeBlendShapeAnimation(bool open, Action callback)
	{
		if (CanPerform)
		{
			// A new request kills the running tween. DOTween's Kill does not run OnComplete by
			// default, so the earlier request's callback is not invoked.
			currentTween?.Kill();
			currentTween = DOTween.To(() => skinnedMeshRenderer.GetBlendShapeWeight(0), delegate(float x)
			{
				skinnedMeshRenderer.SetBlendShapeWeight(0, x);
			}, open ? 100 : 0, animationDuration).OnComplete(delegate
			{
				currentTween = null;
				callback?.Invoke();
			});
		}
		else
		{
			// Without both a dispenser and a renderer, the callback runs immediately so the
			// caller's open or close flow still continues.
			callback?.Invoke();
		}
	}

	private void OpenBlendShape(Action callback)
	{
		HanldeBlendShapeAnimation(open: true, callback);
	}
}
