/*
 * Base class for customer parts that follow the SushiCustomer lifecycle. SushiCustomer's Init,
 * Deinit and SetAlive call the matching hook on each component in its list.
 */
using UnityEngine;
using UnityEngine.AI;

namespace Sushi
{
	/// <summary>
	/// Base for all customer components.
	/// </summary>
	public abstract class SushiCustomerComponent : MonoBehaviour
	{
		[SerializeField] 
		private SushiCustomer owner;

		public SushiCustomer Owner => owner;
		
		public abstract void OnCustomerInit();
		
		public abstract void OnCustomerDeinit();

		public abstract void OnCustomerSetAlive(bool customerIsAlive);
	}
}
