/*
 * Plain data holding a start and an end destination point.
 */
namespace Shelter.Mutants
{
	public class MutantPathSegment
	{
		public MutantDestPoint startPosition;
		public MutantDestPoint endPosition;
	}
}
