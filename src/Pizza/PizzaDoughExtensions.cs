/*
 * Static lookups that turn a dough volume level into a pizza size, a dough radius or a mass, and a
 * pizza size back into a level, using dictionaries in the pizza dough configuration. Each method
 * returns its default value when any link of the config chain is null or the key is absent.
 */
namespace Pizza
{
    public static class PizzaDoughExtensions
    {
        public static PizzaSize GetPizzaSizeFromVolumeLevel(int volumeLevel, PizzaSize defaultValue = PizzaSize.Small)
        {
            var sizeData = Game.Configurations?.Pizza?.PizzaDoughInfo?.doughVolumeLevelToPizzaSize;
            if (sizeData != null && sizeData.TryGetValue(volumeLevel, out var result))
                return result;
            return defaultValue;
        }

        public static int GetPizzaVolumeLevelFromSize(PizzaSize pizzaSize, int defaultValue = 1)
        {
            var sizeData = Game.Configurations?.Pizza?.PizzaDoughInfo?.doughVolumeLevelToPizzaSize;
            if (sizeData == null) return defaultValue;
            // Reverse lookup that returns the first level whose mapped size equals the argument,
            // in the dictionary's enumeration order, or the default if none match.
            foreach (var kvSize in sizeData)
            {
                if (kvSize.Value == pizzaSize) return kvSize.Key;
            }
            return defaultValue;
        }

        public static float GetDoughRadiusFromVolumeLevel(int volumeLevel, float defaultValue = 0)
        {
            var sizeData = Game.Configurations?.Pizza?.PizzaDoughInfo?.doughVolumeLevelToRadius;
            if (sizeData != null && sizeData.TryGetValue(volumeLevel, out var result))
                return result;
            return defaultValue;
        }

        public static float GetDoughVolumeFromVolumeLevel(this int volumeLevel, float defaultValue = 0)
        {
            var sizeData = Game.Configurations?.Pizza?.PizzaDoughInfo?.doughVolumeLevelToMass;
            if (sizeData != null && sizeData.TryGetValue(volumeLevel, out var result))
                return result;
            return defaultValue;
        }
    }
}
