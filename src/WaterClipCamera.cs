/*
 * Before each camera culls, swaps materials on the water clipping controllers that are held in a
 * static registry. Controllers tied to other cameras get their alternative material through
 * SetOtherMaterial(null), and this camera's own controllers get theirs reverted.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class WaterClipCamera : MonoBehaviour
{
    /// <summary>
    /// Shared by every clip camera; a controller must be added here before a camera's first cull to
    /// be found by it.
    /// </summary>
    public static List<OnePlaneCuttingController> OnePlaneCuttingControllers = new List<OnePlaneCuttingController>();

    private Camera currentClipCamera;
    private List<OnePlaneCuttingController> currentController;

    private void Awake()
    {
        currentClipCamera = GetComponent<Camera>();
    }

    private void OnPreCull()
    {
        //поиск контроллера
        if (currentController == null)
        {
            // The lookup runs once and is cached, so controllers registered later are not treated
            // as this camera's own.
            currentController = OnePlaneCuttingControllers.FindAll(value => value.clipCamera == currentClipCamera);
        }
        //выходим если неудалось найти контроллер
        if (currentController == null)
        {
            return;
        }
        //установка алтернативного материала
        foreach (var element in OnePlaneCuttingControllers)
        {
            if (element.rend != null && element.clipCamera != currentClipCamera)
            {
                element.SetOtherMaterial(null);
            }
        }

        currentController.ForEach(element =>
        {
            element.RevertMaterial();
        });
    }
}
