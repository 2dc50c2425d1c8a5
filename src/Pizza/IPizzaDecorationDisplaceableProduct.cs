/*
 * Decoration product that takes part in mesh displacement. It has flags to skip its own
 * displacement or its effect on others, a readiness flag, a flatness value, and a hook called
 * after displacement.
 */
namespace Pizza {
    public interface IPizzaDecorationDisplaceableProduct : IPizzaDecorationProduct
    {
        bool IgnoreMeshDisplacement { get; }
        bool IgnoreAffectOtherDisplacement { get; }
        bool MeshDisplacementReady { get; }
        float MeshFlatness { get; }
        void HandleOnAfterDisplace();
    }
}
