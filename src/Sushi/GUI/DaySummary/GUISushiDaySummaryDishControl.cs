/*
 * One selectable dish entry in the day summary. Show stores the dish data and fills the basic
 * info, and a click is forwarded through SelectTriggered with the control itself. The owner marks
 * the selection with SetSelected, which switches the button preset between 1 and 0.
 */
using System;
using CS.GUI;
using UnityEngine;

namespace Sushi.GUI.DaySummary {
    public class GUISushiDaySummaryDishControl : MonoBehaviour
    {
        [SerializeField]
        private GUISushiDishBasicInfo basicInfo;

        [SerializeField]
        private ExtendableButton selectButton;

        public DishInfoData Data { get; private set; }

        public bool IsSelected { get; private set; }
        
        public event Action<GUISushiDaySummaryDishControl> SelectTriggered;

        public void SetSelected(bool selected)
        {
            IsSelected = selected;
            selectButton.SetPreset(selected ? 1 : 0, false);
        }

        public void Show(DishInfoData data)
        {
            Data = data;
            
            basicInfo.FillWithData(data);
        }

        /// <summary>
        /// The listener is added in Awake and removed in OnDestroy, so it lives exactly as long as
        /// the object.
        /// </summary>
        private void Awake()
        {
            selectButton.onClick.AddListener(this.SelectButtonOnClick);
        }

        private void OnDestroy()
        {
            selectButton.onClick.RemoveListener(this.SelectButtonOnClick);
        }

        private void SelectButtonOnClick()
        {
            SelectTriggered?.Invoke(this);
        }
    }
}
