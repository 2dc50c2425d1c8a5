/*
 * Row for an order awaiting a decision. On top of the ongoing countdown, it shows the real time
 * left in the current day and offers accept and reject buttons that run their callback and then
 * hide the row. It also shows a "new" marker toggled through INewItem.
 */
using System;
using Baking.GameplayFlow;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.PhoneUI.CookBay
{
    public class SpecialOrderPendingElement : SpecialOrderOngoingElement, INewItem
    {
        [SerializeField]
        private TextMeshProUGUI timeToAcceptText;
        [SerializeField]
        private Button rejectButton;
        [SerializeField]
        private Button acceptButton;
        [SerializeField]
        private GameObject newInfo;

        public bool IsNew { get; private set; }

        public Action OnMarkAsNew { get; private set; }
        public Action OnMarkAsOld { get; private set; }

        private Action onRejectAction;
        private Action onAcceptAction;
        private TimeSpan timeLeftToAccept;

        protected override void Init()
        {
            base.Init();
            rejectButton.onClick.AddListener(RejectAction);
            acceptButton.onClick.AddListener(AcceptAction);
            // The marker callbacks exist only after Init runs in Awake; MarkAsNew or MarkAsOld
            // called before that change IsNew without touching the marker.
            OnMarkAsNew = () => newInfo.SetActive(true);
            OnMarkAsOld = () => newInfo.SetActive(false);
        }

        private void AcceptAction()
        {
            onAcceptAction?.Invoke();
            RemoveObject();
        }

        private void RejectAction()
        {
            onRejectAction?.Invoke();
            RemoveObject();
        }

        protected override void UpdateTime(ITimeService timeManager)
        {
            // The base tick may hide the row and return, but this method carries on. The base
            // redraw runs this UpdateView with last tick's timeLeftToAccept, so the view is drawn
            // again below with the fresh value.
            base.UpdateTime(timeManager);
            timeLeftToAccept = Game.CurrentBakingGameService.BakingTime.CurrentRealtimeSpanToDayEnd;

            if (timeLeftToAccept.TotalSeconds <= 0)
            {
                RemoveObject();
                return;
            }

            UpdateView();
        }

        protected override void UpdateView()
        {
            base.UpdateView();
            timeToAcceptText.text = GetTimeText(timeLeftToAccept);
        }

        public void SetData(
            IBakingSpecialOrderRead order,
            Action onShowInfoAction,
            Action onRejectAction,
            Action onAcceptAction)
        {
            // Resolves to the inherited two-argument SetData, whose redraw uses the old
            // timeLeftToAccept; the value is set and the view redrawn afterwards.
            SetData(order, onShowInfoAction);
            timeLeftToAccept = Game.CurrentBakingGameService.BakingTime.CurrentRealtimeSpanToDayEnd;
            this.onRejectAction = onRejectAction;
            this.onAcceptAction = onAcceptAction;

            UpdateView();
        }

        public void MarkAsNew()
        {
            // The guards make both marks idempotent, so the callback fires only on an actual
            // change.
            if (IsNew)
            {
                return;
            }

            IsNew = true;
            OnMarkAsNew?.Invoke();
        }

        public void MarkAsOld()
        {
            if (!IsNew)
            {
                return;
            }

            IsNew = false;
            OnMarkAsOld?.Invoke();
        }
    }
}
