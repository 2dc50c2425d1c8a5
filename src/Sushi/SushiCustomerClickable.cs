/*
 * Adds no members to Clickable and only defines a separate customer type.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;

namespace Sushi
{
	public class SushiCustomerClickable : Clickable
	{
	}
}
