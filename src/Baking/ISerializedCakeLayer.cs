/*
 * Cake layer carrying a settable name used for serialization.
 */
namespace Baking
{
	public interface ISerializedCakeLayer
	{
		string SerializedName { get; set; }
	}
}
