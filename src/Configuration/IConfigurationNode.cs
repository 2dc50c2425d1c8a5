namespace Configuration
{
	/// <summary>
	/// Marks an asset of a configuration asset bundle as a node that Configurations collects.
	/// </summary>
	public interface IConfigurationNode
	{
	}
}
