/*
 * Kneading machine attachments, with None at zero, the default value.
 */
namespace Baking
{
	public enum KneadingMachineToolsType
	{
		None = default(int),
		Whisk,
		Hook,
		Beater
	}
}
