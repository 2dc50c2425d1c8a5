/*
 * Holds one cake covering for an owner cake. It exposes whether the covering may be modified and
 * its portion size, and can set or remove the covering.
 */
namespace Baking
{
	public interface ICakeCoveringHolder
	{
		Cake OwnerCake { get; }
		CakeCoveringDefinitionInstance CakeCoveringDefinitionInstance { get; }
		bool CanModifyCovering { get; }
		int CoveringPortionSize { get; }

		void SetOwnerCake(Cake cake);
		void SetCakeCovering(CakeCoveringDefinitionInstance cakeCoveringDefinitionInstance);
		void RemoveCakeCovering();
	}
}
