/*
 * Base views for live order tiles. The non-generic class lets containers handle pending and active
 * tiles alike, and it provides the shared minutes-and-seconds formatting. The generic class stores
 * the data passed to Show, applies it through the subclass and activates the object. Hide
 * deactivates the object and clears the data. Each frame the tile updates its time bar from the
 * data and routes gamepad input to the subclass when it is the selected object.
 */
using Pizza.GUI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Sushi.GUI.Phone.Orders
{
    public abstract class GUIOrderTile : MonoBehaviour
    {
        public abstract bool HasOrder { get; }
        public abstract int OrderId { get; }

        public abstract void Hide();
        public abstract void HandleJoystickInput();
        
        public static string FormatTime(float time, System.Text.StringBuilder sb = null)
        {
            // Example: 125.7 seconds gives 2 minutes and (int)(125.7 - 120) = 5 seconds. Both
            // parts are truncated, not rounded.
            var orderMinutes = (int) (time / 60f);
            var orderSecondsReminder = (int) (time - orderMinutes*60); 
            var remainingTimeText =
                TimeCounterUI.GetTimeText(null, null, orderMinutes, orderSecondsReminder, true, null, null, false, sb);
            return remainingTimeText;
        }
    }
    
    public abstract class GUIOrderTile<T> : GUIOrderTile
        where T : IOrderTileData
    {
        [SerializeField] private GUITimeControl timeControl;
        
        protected abstract void ApplyData(T data);
        
        protected T Data { get; private set; }

        /// <summary>
        /// HasOrder relies on Hide resetting Data to default. OrderId dereferences Data, so it is
        /// meaningful only while HasOrder is true.
        /// </summary>
        public override bool HasOrder => Data != null;
        public override int OrderId => Data.OrderId;

        public void Show(T data)
        {
            // Data is set before ApplyData and before activation, so Update, which runs only on
            // active objects, sees the new data.
            Data = data;
            
            ApplyData(data);
            
            gameObject.SetActive(true);
        }

        public override void Hide()
        {
            gameObject.SetActive(false);
            Data = default;
        }

        protected virtual void Update()
        {
            if (Game.CurrentSushiGameService.SushiTime.TimeLimitEnabled || !LanleTix.Singleton<GameManager>.Me.IsSandboxMode)
            {
                // Remaining time and maximum duration are read live from the order manager through
                // the data.
                timeControl.UpdateData(Data.RemainingTime, Data.MaxDuration);
            }
            
            if (Game.Input.JoystickControl && EventSystem.current.currentSelectedGameObject == gameObject)
            {
                HandleJoystickInput();
            }
        }
    }
}
