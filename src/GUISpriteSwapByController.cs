/*
 * Swaps the attached Image's sprite whenever Game.Input reports a controller type change. It uses
 * the first serialized pair whose controller matches. If no pair matches, the sprite stays
 * unchanged. The handler is registered in Awake and removed in OnDestroy.
 */
using System;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class GUISpriteSwapByController : MonoBehaviour
{
    [SerializeField] private SpriteControllerPair[] spriteControllerPairs;

    [Serializable]
    class SpriteControllerPair
    {
        /// <summary>
        /// Serializes the auto-property's backing field, so the inspector can set properties that
        /// have private setters.
        /// </summary>
        [field: SerializeField]
        public Sprite Sprite { get; private set; }
        [field: SerializeField]
        public ControllerType Controller { get; private set; }
    }

    private Image myImage;

    void Awake()
    {
        myImage = GetComponent<Image>();
        Game.Input.OnControllerChanged += OnOnControllerChanged;
    }

    void OnDestroy()
    {
        Game.Input.OnControllerChanged -= OnOnControllerChanged;
    }

    void OnOnControllerChanged(ControllerType newControllerType)
    {
        var pair = spriteControllerPairs.FirstOrDefault(x => x.Controller == newControllerType);
        if (pair != null)
        {
            myImage.sprite = pair.Sprite;
        }
    }
}
