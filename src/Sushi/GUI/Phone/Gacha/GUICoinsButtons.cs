/*
 * Binds each button to a level numbered from 1 and highlights the button matching the current
 * level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CS.GUI;

namespace Sushi.GUI.Phone.Gacha
{
    [System.Serializable]
    public class GUICoinsButtons
    {
        [SerializeField]
        private List<ExtendableButton> buttons;

        public void Init(Action<int> setLevelAction)
        {
            for(int i=0; i<buttons.Count; i++)
            {
                // With three buttons, the clicks report levels 1, 2 and 3.
                int captured = i + 1; // `i + 1` because of the level concept
                buttons[i].onClick.AddListener(() => setLevelAction.Invoke(captured));
            }
        }

        public void SetLevel(int value)
        {
            for(int i=0; i<buttons.Count; i++)
            {
                // Only the button at index value-1 gets preset 1, so level 0 leaves every button
                // at preset 0.
                buttons[i].SetPresetAnimated(value-1 == i ? 1 : 0);
            }
        }
    }
}
