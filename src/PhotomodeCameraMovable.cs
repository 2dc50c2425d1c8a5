/// <summary>
/// A movable that, while it is the player's active movable and the photo-mode button is pressed,
/// asks the kitchen's photo camera to open.
/// </summary>
public class PhotomodeCameraMovable : DummyMovable
{
    public override void Update()
    {
        base.Update();
        bool buttonDown = Game.Input.Photomode.GetButtonDown(true, "CAMERA_ENTER_PHOTOMODE");

        if (Player.Me.ActiveMovable == this && buttonDown)
        {
            // 找到摄影机对象并打开
            Game.KitchenServices.KitchenInput?.PhotoCamera?.OpenCamera();
        }
    }
}
