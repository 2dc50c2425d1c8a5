/*
 * Callback that receives an extendable selectable when it is validated.
 */
namespace CS.GUI
{
	public interface IExtendableSelectableValidate
	{
		void OnSelectableValidate(IExtendableSelectable selectable);
	}
}
