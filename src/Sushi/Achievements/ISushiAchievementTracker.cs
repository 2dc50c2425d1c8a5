
/*
 * A sushi achievement tracker that is set up by Init and torn down by Deinit.
 */
namespace Sushi.Achievements {
    public interface ISushiAchievementTracker {
        void Init();
        void Deinit();
    }
}
