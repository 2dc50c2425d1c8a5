/*
 * A switch that stays inert until EnableStation activates and outlines it. Its first click locks
 * it, raises OnSwitchInteracted, lights its emission map, deactivates it, progresses faction
 * quests and starts the end sequence. That sequence stops ambient sounds and waits one real-time
 * second. It then locks gameplay and plays the outro cinematic, and finally runs the credits and
 * opens the continuation popup over a faded background.
 */
using System;
using System.Collections;
using CS.GUI;
using Shelter;
using Shelter.GUI;
using UnityEngine;
using LanleTix;
using static Configuration.Configurations;

public class EndGameSwitch : Switch
{
    public static Action<EndGameSwitch> OnSwitchInteracted;

    [SerializeField]
    private Texture lightEmissionMap;

    [SerializeField]
    private Renderer powerSwitchRenderer;

    private Material powerSwitchMaterial;

    private bool isActive;

    private void Start()
    {
        base.Start();
        // Renderer.material returns this renderer's own material instance, so the emission change
        // affects only this switch.
        powerSwitchMaterial = powerSwitchRenderer.material;
    }

    public override void OnLeftClick()
    {
        // Clicks before EnableStation, or after the first accepted one, do nothing because
        // isActive is false.
        if (!isActive) return;

        base.OnLeftClick();

        Lock();
        OnSwitchInteracted?.Invoke(this);
        
        powerSwitchMaterial.SetTexture("_EmissionMap", lightEmissionMap);

        DisableStation();
        Game.CurrentShelterGameService.FactionsService.ProgressQuests();
        StartCoroutine(EndGame());
    }

    /// <summary>
    /// Włącza wszelkie możliwości interakcji z danym przedmiotem
    /// </summary>
    public void EnableStation()
    {
        isActive = true;
        ShowOutline(true, true);
    }
    private void DisableStation()
    {
        isActive = false;
        HideOutline();
    }

    /// <summary>
    /// There is no base call. Hovering only toggles the custom hover target's display, starting its
    /// DisplayOnHover coroutine on Game.Coroutines each time hover begins.
    /// </summary>
    public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
    {
        if(CustomHoverTarget != null)
        {
            if(over)
            {
                CustomHoverTarget.shouldDisplayOnHover = true;
                Game.Coroutines.StartCoroutine(CustomHoverTarget.DisplayOnHover());
            }
            else
            {
                CustomHoverTarget.shouldDisplayOnHover = false;
            }
        }   
    }

    public override void ShowOutline(bool over, bool beforeClick)
    {
        StopOutlineCoroutine();
        Outline(over, OutlineMode.Hover);
    }

    private IEnumerator EndGame()
    {
        if (TemporalSingleton<Shelter.Sounds.ShelterSoundsManager>.Me.IsNotNull())
        {
            TemporalSingleton<Shelter.Sounds.ShelterSoundsManager>.Me.StopAllAmbientSounds();
        }
        // Real-time wait, so a changed timeScale does not stretch it.
        yield return new WaitForSecondsRealtime(1.0f);
        ShelterEndGameHandler t = new ShelterEndGameHandler();
        t.LockGameplay();
        Game.KitchenServices.KitchenInput.EnableClick();

        Game.CurrentShelterGameService.Lore.PlayCinematicOutro(() =>
        {
            GUIKitchen.Me.BlockPauseMenu(true);
            TemporalSingleton<GUIShelter>.Me.Credits.RunCredits(() =>
            {
                Game.UIFacade.EnableFadeBackground();
                TemporalSingleton<GUIShelter>.Me.GameContinuationPopup.OpenWindow();
            });
        });
    }
}
