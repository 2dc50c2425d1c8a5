/*
 * Kinds of product spawners, from numbered plates to liquid, boxes and egg stands.
 */
namespace Baking.ProductSpawner
{
	public enum PlateSpawnerType
	{
		Plate_1,
		Plate_2,
		Plate_3,
		LiquidSpawner,
		PlasticBox,
		PlasticBoxSmall,
		EggStand,
		EggStandSmall
	}
}
