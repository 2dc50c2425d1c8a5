/*
 * Gives a control panel health-driven visual states. Setting CurrentHP clamps the value and
 * recomputes the state from PercentageCondition. Only when the state actually changes does it swap
 * materials on the panel renderers and light buttons, keeping each button's current emission
 * colour across the swap. The unacceptable state starts an endless emission flash, and the perfect
 * and destroyed states kill it. Destroyed also plays the destroy particles and raises OnDestroy.
 * PlayDestroyParticle gives a short particle burst that stops on a timer.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using DG.Tweening;

public class ControlSurfaceDestructable : DestructibleBase
{
    public List<LightSwitch> buttons = new List<LightSwitch>();
    [SerializeField] private MeshRenderer MainMeshRenderer;
    [SerializeField] private Material noDamaged;
    [SerializeField] private Material damaged;
    [SerializeField] private Material destroyed;
    [SerializeField] private Color damagedEmissionColor;
    [SerializeField] private Color destroyedEmmisionColor;
    [SerializeField] private float particleLifeTime;
    private Sequence emissionSequence;
    public override float CurrentHP
    {
        get => currentHP;

        set
        {
            // Clamped to the range 0 to MaxHP. With a MaxHP of 100, a value of -20 becomes 0.
            currentHP = Mathf.Clamp(value, 0, MaxHP);
            // ChangedState performs the transition itself through UpdateState, so this block runs
            // once per state change rather than once per HP change.
            if (ChangedState())
            {
                List<Color> changedColors = new List<Color>();
                switch (ActualState)
                {
                    case States.perfect:
                        // The looping flash is killed here because it would otherwise keep
                        // overwriting the emission colour.
                        emissionSequence?.Kill();
                        emissionSequence = null;
                        changedColors = GetBackupColorsFromButtons();
                        ChangeMaterials(noDamaged);
                        ApplySavedColorToButtons(changedColors);
                        break;

                    case States.unacceptable:
                        MainMeshRenderer.material.SetColor("_EmissionColor", damagedEmissionColor);
                        Sequence seq = DOTween.Sequence();
                        emissionSequence = seq;
                        // The flash goes to white and back, 0.2 s each way, and SetLoops(-1)
                        // repeats it forever until a later state kills it.
                        seq.Append(MainMeshRenderer.material.DOColor(Color.white, "_EmissionColor", 0.2f));
                        seq.Append(MainMeshRenderer.material.DOColor(damagedEmissionColor, "_EmissionColor", 0.2f));
                        seq.SetDelay(0.8f);
                        seq.SetLoops(-1);
                        // Button colours are read before the material swap and written back after
                        // it, because assigning a new material replaces the emission colour the
                        // buttons had.
                        changedColors = GetBackupColorsFromButtons();
                        ChangeMaterials(damaged);
                        ApplySavedColorToButtons(changedColors);
                        break;

                    case States.destroyed:
                        emissionSequence?.Kill();
                        emissionSequence = null;
                        DestroyParticles.ForEach(x => x.Play());
                        MainMeshRenderer.material.SetColor("_EmissionColor", destroyedEmmisionColor);
                        OnDestroy?.Invoke();
                        changedColors = GetBackupColorsFromButtons();
                        ChangeMaterials(destroyed);
                        ApplySavedColorToButtons(changedColors);
                        break;
                }
            }
        }
    }
    private void ApplySavedColorToButtons(List<Color> wantedColors)
    {
        // Colours are restored only when one was saved for every button. A null button or renderer
        // adds no colour and shifts the indices. For example, 4 buttons with one missing its
        // renderer give 3 colours, so nothing is restored.
        if(wantedColors.Count == buttons.Count)
        {
            for(int i = 0; i < buttons.Count; i++)
            {
                if (buttons[i] != null)
                {
                    buttons[i].EndTweens();
                    if (buttons[i].OwnRenderer != null)
                        buttons[i].OwnRenderer.material.SetColor("_EmissionColor", wantedColors[i]);
                }
            }
        }
    }

    private List<Color> GetBackupColorsFromButtons()
    {
        List<Color> colors = new List<Color>();
        foreach (LightSwitch button in buttons)
        {
            if (button != null)
            {
                button.EndTweens();
                if (button.OwnRenderer != null)
                    colors.Add(button.OwnRenderer.material.GetColor("_EmissionColor"));
            }
        }

        return colors;
    }

    public event System.Action OnDestroy;

    private void ChangeMaterials(Material mat)
    {
        foreach (MeshRenderer rend in MeshRenderersWithVisualDestruction)
        {
            rend.material = mat;
        }

        // Null buttons are filtered out before reading renderers, and null renderers are skipped.
        foreach (Renderer rend in buttons.Where(d => d != null).Select(d => d.OwnRenderer))
        {
            if (rend != null)
                rend.material = mat;
        }
    }

    private bool ChangedState()
    {
        States oldState = actualState;
        UpdateState();
        if (oldState == actualState)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// The thresholds are: exactly 0 gives destroyed, below 0.5 gives unacceptable, and 0.5 or more
    /// gives perfect. A PercentageCondition of 0.3 gives unacceptable. A NaN matches no branch and
    /// leaves the state as it is.
    /// </summary>
    public override void UpdateState()
    {
        if (PercentageCondition == 0)
        {
            TryChangeState(States.destroyed);
        }
        else if (PercentageCondition < 0.5f)
        {
            TryChangeState(States.unacceptable);
        }
        else if (PercentageCondition >= 0.5f)
        {
            TryChangeState(States.perfect);
        }
    }

    private void TryChangeState(States newState)
    {
        if (actualState != newState)
        {
            // OnStateChange receives the new and old states before the field is overwritten.
            OnStateChange(newState, actualState);
            actualState = newState;
        }
    }

    /// <summary>
    /// Each call starts its own stop coroutine. With overlapping calls, the earliest timer stops
    /// particles that a later call started.
    /// </summary>
    public void PlayDestroyParticle()
    {
        if (DestroyParticles != null)
        {
            DestroyParticles.ForEach(x => x.Play());
            StartCoroutine(StopDestroyParticle(particleLifeTime));
        }
    }

    private IEnumerator StopDestroyParticle(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        DestroyParticles.ForEach(x => x.Stop());
    }
}
