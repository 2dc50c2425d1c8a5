/*
 * Achievement that carries configuration data of type T along with its string id.
 */
namespace Configuration {
    public interface IPizzaConfigurableAchievement<T>
    {
        T Data { get; }
        string AchievementID { get; }
    }
}
