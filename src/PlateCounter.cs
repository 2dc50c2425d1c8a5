using System.Collections.Generic;
using System.Linq;
using LanleTix;
using WI;

/// <summary>
/// Keeps the breakable plates (containers) present in the kitchen: each reports itself on start
/// and is crossed out when it breaks, is trashed or is put away.
/// </summary>
public class PlateCounter : TemporalSingleton<PlateCounter>
{
	private readonly List<Container> plates = new List<Container>();

	public int PlatesCount
	{
		get
		{
			plates.RemoveAll(p => p == null);
			return plates.Count;
		}
	}

	public void ReportAppear(Container container)
	{
		if (container != null && !plates.Contains(container))
		{
			plates.Add(container);
		}
	}

	public void ReportDestroy(Container container)
	{
		plates.Remove(container);
	}

	public void ClearPlates()
	{
		plates.Clear();
	}

	/// <summary>
	/// A plate can be taken while at least one is left in the kitchen, or from a plate stack that
	/// holds a returned plate or sells one at a price the cash covers (as Stack.OnLeftClick charges).
	/// </summary>
	public bool IsPossibleToTakePlate()
	{
		return PlatesCount > 0 || FindObjectsOfType<Stack>().Any(s => s.type == Stack.StackType.Container && (s.countOfPutoff > 0 || PlayerStats.Me.Cash >= s.Cost));
	}
}
