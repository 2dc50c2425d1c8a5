/*
 * A baking form with its dough slots, numeric ID and form type.
 */
namespace Baking
{
	using System.Collections.Generic;

	public interface IBakingForm
	{
		List<BakingFormDoughSlot> DoughSlots { get; }
		int FormID { get; }
		FormType FormType { get; }
	}
}
