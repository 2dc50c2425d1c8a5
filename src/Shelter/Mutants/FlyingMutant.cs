namespace Shelter.Mutants
{
	/// <summary>
	/// Mutant that flies: it routes through the destination and spawn points marked for flying
	/// mutants, and its behaviour tree sends it back to the spawn point it started from.
	/// </summary>
	public class FlyingMutant : Mutant
	{
	}
}
