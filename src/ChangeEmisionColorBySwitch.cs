/*
 * Fades a renderer's emission colour to TargetOn or TargetOff over ChangeTime whenever the linked
 * switch turns on or off. Each change kills the running tween, so reversing mid-fade starts from
 * the current colour.
 */
using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

public class ChangeEmisionColorBySwitch : MonoBehaviour
{
    public string EmmisionMaterialPropertyName = "_EmissionColor";
    public float ChangeTime = 5;
    public Color TargetOn = Color.white;
    public Color TargetOff = Color.black;

    public Switch ActiveSwitch;

    public Renderer RendererToChange;

    private Material materialToChange;

    private Tweener materialTween;

    private void Awake()
    {
        SetReferences();
        SetupActions();
    }

    private void SetReferences()
    {
        // Renderer.material returns this renderer's own material instance, so only this renderer
        // changes colour.
        materialToChange = RendererToChange.material;
    }

    private void SetupActions()
    {
        ActiveSwitch.OnSwitchOn += OnSwitchOn;

        ActiveSwitch.OnSwitchOff += OnSwitchOff;
    }

    public void OnSwitchOn()
    {
        materialTween.Kill();

        materialTween = materialToChange.DOColor(TargetOn, EmmisionMaterialPropertyName, ChangeTime);
    }

    public void OnSwitchOff()
    {
        materialTween.Kill();

        materialTween = materialToChange.DOColor(TargetOff, EmmisionMaterialPropertyName, ChangeTime);
    }
}
