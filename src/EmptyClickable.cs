/// <summary>
/// Clickable whose hover does nothing and whose raycasts can be switched off locally, on top of the
/// base setting.
/// </summary>
public class EmptyClickable : Clickable
{
    private bool raycastDisabled;

    public override bool RaycastDisabled => base.RaycastDisabled || raycastDisabled;

    public void SetRaycastDisabled(bool raycastDisabled)
    {
        this.raycastDisabled = raycastDisabled;
    }

    public override void OnHover(bool over, bool beforeClick, bool lookForRange = true)
    {
    }
}
