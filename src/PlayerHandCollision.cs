/*
 * Sets undoMove while this hand stays in contact with an object on the Default or IngredientArea
 * layer; nothing here clears it when contact ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerHandCollision : MonoBehaviour
{
	public bool undoMove;

	private List<int> layers = new List<int>();

	private void Awake()
	{
		layers.Add(LayerMask.NameToLayer("Default"));
		layers.Add(LayerMask.NameToLayer("IngredientArea"));
	}

	private void OnCollisionStay(Collision collision)
	{
		undoMove = layers.Contains(collision.gameObject.layer);
	}
}
