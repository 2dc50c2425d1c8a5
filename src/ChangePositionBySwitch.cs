/*
 * Moves the assigned object's local position to the local position of PositonOn or PositionOff
 * over ChangeTime when the switch turns on or off.
 */
using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

public class ChangePositionBySwitch : MonoBehaviour
{
    public float ChangeTime = 5;

    public Switch ActiveSwitch;

    public GameObject gameObject;

    public Transform PositonOn;

    public Transform PositionOff;

    private void Awake()
    {
        ActiveSwitch.OnSwitchOn += OnSwitchOn;

        ActiveSwitch.OnSwitchOff += OnSwitchOff;
    }

    public void OnSwitchOn()
    {
        gameObject.transform.DOLocalMove(PositonOn.localPosition, ChangeTime);
    }

    public void OnSwitchOff()
    {
        gameObject.transform.DOLocalMove(PositionOff.localPosition, ChangeTime);
    }
}
