/*
 * Registers the spoon with the save system after the base tool's own Awake has run.
 */
namespace Sushi {
    public class SushiMixingSpoon : MovableTool {
        public override void Awake() {
            base.Awake();
            Game.SaveLoadManager.RegisterToSave(this);
        }
    }
}
