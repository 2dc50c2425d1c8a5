/*
 * Checks the held item against objectType and idsToTrue. When treatEmptyHandAsACondition is set
 * and no ids are given, it requires empty hands instead.
 */
namespace CS.CookingSchool
{
	public class CSTFCHoldObject : CSTFCHoverHeldBase
	{
		public ObjectType objectType;
		public bool treatEmptyHandAsACondition;

		public override bool Check()
		{
			if (treatEmptyHandAsACondition && idsToTrue.Length == 0)
			{
				return Held == null;
			}
			return CheckIfItsOfId(Held, objectType);
		}
	}
}
