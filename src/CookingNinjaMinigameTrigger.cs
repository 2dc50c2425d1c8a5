/*
 * Clickable object that starts the minigame. Outside sandbox mode it destroys a linked object, and
 * while hovered it shows an interact hint.
 */
using LanleTix;
using UnityEngine;
using DarkTonic.MasterAudio;
using CS.GUI;

public class CookingNinjaMinigameTrigger : Clickable
{
    [SerializeField] private GameObject objectToDestroyOutsideSandbox;
    private ContextObjectData contextObjectData;

    public override void Awake()
    {
        if (Singleton<GameManager>.Me.GameState != GameState.Sandbox)
        {
            Destroy(objectToDestroyOutsideSandbox);
        }

        contextObjectData = gameObject.GetComponent<ContextObjectData>();
    }

    private void Update()
    {
        if (IsHovered)
        {
            Game.Input.LeftClick.ShowUIHint("tut_interact");
        }
    }

    public override void OnLeftClick()
    {
        // Runs only when the player holds nothing, and passes its own ContextObjectData as both
        // arguments.
        if (Player.Me.ActiveMovable == null)
        {
            Singleton<ContextStrategyController>.Me.Execute(contextObjectData, contextObjectData);
        }
    }
}
