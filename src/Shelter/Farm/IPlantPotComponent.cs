/*
 * Contract for a component that belongs to a plant pot, set through SetOwner.
 */
namespace Shelter.Farm {
    
    public interface IPlantPotComponent {

        PlantPot Owner { get; }
        void SetOwner(PlantPot owner);
    }
}
