/*
 * Reports true when the hovered clickable matches objectType and, if ids are given, idsToTrue.
 */
namespace CS.CookingSchool
{
	public class CSTFCHoverObject : CSTFCHoverHeldBase
	{
		public ObjectType objectType;

		public override bool Check()
		{
			return CheckIfItsOfId(Hovered, objectType);
		}
	}
}
