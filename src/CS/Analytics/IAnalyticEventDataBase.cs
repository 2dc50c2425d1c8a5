/*
 * Converts an event into a map from key arrays to value arrays.
 */
namespace CS.Analytics
{
	using System.Collections.Generic;

	public interface IAnalyticEventDataBase
	{
		Dictionary<string[], object[]> ConvertData();
	}
}
