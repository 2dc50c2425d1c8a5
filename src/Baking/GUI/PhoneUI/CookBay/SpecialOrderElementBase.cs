/*
 * Base row for one special order in the phone order lists. SetData stores the order and an info
 * callback and shows the BakeBucks reward, while Awake wires the info button once.
 */
using System;
using Baking.GameplayFlow;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Baking.GUI.PhoneUI.CookBay
{
    public class SpecialOrderElementBase : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI rewardValue;
        [SerializeField]
        protected Button infoButton;

        protected IBakingSpecialOrderRead order;
        protected Action onShowInfoAction;

        protected virtual void Awake()
        {
            Init();
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void Init()
        {
            // Bound to ShowInfoAction rather than to the callback itself, so each later SetData
            // can swap the callback without rebinding the button.
            infoButton.onClick.AddListener(ShowInfoAction);
        }

        private void ShowInfoAction()
        {
            onShowInfoAction?.Invoke();
        }

        /// <summary>
        /// Deactivates instead of destroying, so SpecialOrdersView can reactivate and rebind this
        /// pooled instance.
        /// </summary>
        protected virtual void RemoveObject()
        {
            gameObject.SetActive(false);
        }

        public void SetData(IBakingSpecialOrderRead order, Action onShowInfoAction)
        {
            this.order = order;
            this.onShowInfoAction = onShowInfoAction;

            rewardValue.text = order.BakeBucksReward.ToString();
        }
    }
}
