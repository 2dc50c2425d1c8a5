/*
 * Finds product, fluid, transporter and container components among its children. It then resolves
 * a product group from the object name and freezes the children for display. Physics is made
 * kinematic, breaking is disabled, and the UpdateTransform component is removed. Every tenth
 * frame, Update reruns this setup if the fluid object has been deactivated.
 */
using UnityEngine;

public class FluidsColorsDataParent : MonoBehaviour
{
	public ProductGroup Group { get; private set; }

	public VirtualProductTransporter Transporter { get; private set; }

	public Container Container { get; private set; }

	public ProductPart Product { get; private set; }

	public InfiniteFluidProduct Fluid { get; private set; }

	public bool IsRecipeData => Product == null && Fluid == null;

	public int GroupID
	{
		get
		{
			// Without a product or a fluid the result is -1. int.TryParse writes 0 on failure, so
			// a name such as "Milk" yields 0 rather than -1.
			int result = -1;
			if (Product != null)
			{
				int.TryParse(Product.name, out result);
			}
			else if (Fluid != null)
			{
				int.TryParse(Fluid.name, out result);
			}
			return result;
		}
	}

	private void Start()
	{
		Product = GetComponentInChildren<ProductPart>(includeInactive: true);
		Fluid = GetComponentInChildren<InfiniteFluidProduct>(includeInactive: true);
		Transporter = GetComponentInChildren<VirtualProductTransporter>(includeInactive: true);
		Container = GetComponentInChildren<Container>(includeInactive: true);
		Group = ProductsManager.Me.GetProductGroup(GroupID);
		Initialize();
	}

	private void Initialize()
	{
		UpdateTransform updateTransform = GetComponentInChildren<UpdateTransform>();
		Rigidbody[] rigidbodies = GetComponentsInChildren<Rigidbody>();
		if (Container != null)
		{
			// Containers here cannot break, so physics cannot destroy the displayed object.
			Container.PhysicsController.CanBreak = false;
		}
		if (updateTransform != null)
		{
			Object.Destroy(updateTransform);
		}
		foreach (Rigidbody rigidbody in rigidbodies)
		{
			rigidbody.isKinematic = true;
		}
		if (Fluid != null)
		{
			Fluid.gameObject.SetActive(value: true);
		}
	}

	private void Update()
	{
		// The check runs only on frames divisible by 10, which bounds how often the children are
		// searched again.
		if (Time.frameCount % 10 == 0 && Fluid != null && !Fluid.gameObject.activeSelf)
		{
			Initialize();
		}
	}
}
