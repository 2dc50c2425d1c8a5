/*
 * Whether a baking form is a real container or a dummy.
 */
namespace Baking
{
	public enum FormType
	{
		Container,
		Dummy,
	}
}
