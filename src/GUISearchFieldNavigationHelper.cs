/*
 * Lets directional UI input move the selection away from a focused InputField or TMP_InputField. A
 * single coroutine, started from Update when none is running and stopped in OnDisable, checks
 * every 0.15 s of real time. If the selection is an input field and an axis passes inputThreshold,
 * it selects the neighbouring Selectable in that direction. If the selection is not an input
 * field, it starts a fresh copy of itself and ends.
 */
using System.Collections;
using System.Collections.Generic;
using CS.GUI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GUISearchFieldNavigationHelper : MonoBehaviour
{
 [SerializeField] private float inputThreshold = 0.5f;
 private const float TIME_BETWEEN_CHECKS = 0.15f;

 private Coroutine inputRoutine;

 void Update()
 {
  if (this.inputRoutine == null)
  {
   this.inputRoutine = StartCoroutine(this.InputCoroutine());
  }
 }

 void OnDisable()
 {
  if (this.inputRoutine != null)
  {
   this.StopCoroutine(this.inputRoutine);
   this.inputRoutine = null;
  }
 }

 private IEnumerator InputCoroutine()
 {
  GameObject cachedSelectedObject = null;

  while (true)
  {
   cachedSelectedObject = EventSystem.current?.currentSelectedGameObject;
   // This only delays one frame; the loop body continues afterwards either way.
   if (!this.gameObject.activeInHierarchy)
   {
    yield return null;
   }

   // Waits while the selection differs from the one cached at the loop top. The wait also passes
   // when nothing was selected.
   yield return new WaitUntil(() => cachedSelectedObject == null ||
                                    cachedSelectedObject ==
                                    EventSystem.current.currentSelectedGameObject);

   yield return new WaitForSecondsRealtime(TIME_BETWEEN_CHECKS);

   var selectedObject = EventSystem.current?.currentSelectedGameObject;
   if (selectedObject == null || selectedObject.GetComponent<InputField>() == null && selectedObject.GetComponent<TMP_InputField>() == null)
   {
    // The replacement routine is stored in inputRoutine, so Update does not start a duplicate and
    // OnDisable stops the live one.
    this.inputRoutine = StartCoroutine(InputCoroutine());
    yield break;
   }

   cachedSelectedObject = selectedObject;

   Selectable newSelection = null;
   // Checks run in the order down, up, left, right, and the first axis past the threshold wins. A
   // negative vertical axis means down.
   if (Game.Input.UIVertical.GetAxis() < -this.inputThreshold)
   {
    newSelection = selectedObject.GetComponent<Selectable>().FindSelectableOnDown();
   }

   else if (Game.Input.UIVertical.GetAxis() > this.inputThreshold)
   {
    newSelection = selectedObject.GetComponent<Selectable>().FindSelectableOnUp();
   }

   else if (Game.Input.UIHorizontal.GetAxis() < -this.inputThreshold)
   {
    newSelection = selectedObject.GetComponent<Selectable>().FindSelectableOnLeft();
   }

   else if (Game.Input.UIHorizontal.GetAxis() > this.inputThreshold)
   {
    newSelection = selectedObject.GetComponent<Selectable>().FindSelectableOnRight();
   }

   if (newSelection != null)
   {
    EventSystem.current.SetSelectedGameObject(newSelection.gameObject);
   }
  }
 }
}
