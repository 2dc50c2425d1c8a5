/*
 * Kinds of unlockable content, with Unknown pinned to zero, the enum's default value.
 */
namespace Baking
{
	public enum ContentUnlockType
	{
		Unknown = default(int),
		Recipe,
		Product,
		Container,
		Dummy,
		Tool,
		FigurinesBundle
	}
}
