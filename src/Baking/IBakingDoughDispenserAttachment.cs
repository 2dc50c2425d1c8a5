/*
 * Movable, ownable, clickable, saveable attachment that names the form type and form ID it is tied
 * to.
 */
namespace Baking
{
	public interface IBakingDoughDispenserAttachment : IMovable, IOwnerable, IClickable, ISaveable
	{
		FormType DoughFormType { get; }
		int DoughFormID { get; }
	}
}
