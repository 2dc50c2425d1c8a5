/*
 * Lets the player leave the rolling mat's decoration mode while the mat is running, keeping the
 * cursor visible.
 */
namespace Sushi {
  public class ExitRollingMatDecorationInteraction : RollingMatInteraction {
    protected override bool HideCursor => false;
    public override bool CanExecute(Clickable hoveredClickable) {
      return this.rollingMat.IsRunning;
    }

    protected override void StartExecution(Clickable hoveredClickable) {
      base.StartExecution(hoveredClickable);
      this.rollingMat.ExitDecoration();
    }
  }
}
