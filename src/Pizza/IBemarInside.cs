/*
 * Bemar contents whose visual is set from a float value.
 */
namespace Pizza {
    public interface IBemarInside
    {
        void SetActiveVisual(float value);
    }
}
