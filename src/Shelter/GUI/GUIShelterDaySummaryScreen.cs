/*
 * Base for the screens in the day summary chain. It provides serialized previous and next links, a
 * ViewType flag used to filter navigation, and overridable flags for showing money and disabling
 * buttons. It also has begin and end hooks that the summary controller calls on every screen.
 */
using CS.GUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static LanleTix.Extensions;

namespace Shelter.GUI
{
    public abstract class GUIShelterDaySummaryScreen : GUIGenericWindow
    {
        [Header("Day Summary Screen")]
        [SerializeField]
        protected GUIShelterDaySummaryScreen prevScreen;
        [SerializeField]
        protected GUIShelterDaySummaryScreen nextScreen;

        public abstract ShelterDaySummaryViewType ViewType { get; }
        public virtual bool ShowMoney => false;
        public virtual GUIShelterDaySummaryScreen PreviousScreen => prevScreen;
        public virtual GUIShelterDaySummaryScreen NextScreen => nextScreen;
        public bool DisableBackButton { get; protected set; } = false;
        public bool DisableNextButton { get; protected set; } = false;
        public virtual bool IsEndgameLastView => false;
        protected override bool ShouldHideCursorForJoystick => true;

        /// <summary>
        /// Hides without a fade, zeroing the canvas alpha first for fading windows so that a later
        /// open starts from transparent.
        /// </summary>
        public virtual void CloseInstant()
        {
            if(FadeOut)
            {
                CanvasGroup.alpha = 0;
            }
            HideWindow();
        }

        /// <summary>
        /// Stops any running show or hide coroutine before the base close, so a show still in
        /// progress cannot continue after the close.
        /// </summary>
        public override void CloseWindow()
        {
            StopCurrentShowHideCoroutine();
            base.CloseWindow();
        }

        public virtual void OnSummaryBegin()
        {

        }

        public virtual void OnSummaryEnd()
        {

        }
    }
}
