/*
 * Sets explicit left and right navigation on a Selectable. Each neighbour is chosen by whether an
 * observed GameObject is active in the hierarchy. The result is only refreshed when
 * UpdateNavigation is called, so callers must invoke it after the observed targets change.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GUINavigationSetter : MonoBehaviour
{
 [SerializeField] private AlternativeNavigationDataCell leftSideNavigation;
 [SerializeField] private AlternativeNavigationDataCell rightSideNavigation;

 [SerializeField] private Selectable navigatingFrom;

 #region Data ######################################

 /// <summary>
 /// One side's rule: the observed object's active state picks between the two Selectables.
 /// </summary>
 [Serializable]
 public class AlternativeNavigationDataCell
 {
  [SerializeField] private          GameObject targetToObserve;
  public GameObject TargetToObserve => targetToObserve;

  [SerializeField] private Selectable selectWhenTargetEnabled;
  public Selectable SelectWhenTargetEnabled => selectWhenTargetEnabled;

  [SerializeField] private Selectable selectWhenTargetDisabled;
  public Selectable SelectWhenTargetDisabled => selectWhenTargetDisabled;
 }
 #endregion ############################## Data

 #region Navigation ######################################
 public void UpdateNavigation()
 {
  if (navigatingFrom == null)
  {
   // Falls back to a Selectable on this GameObject when none is assigned.
   navigatingFrom = GetComponent<Selectable>();
  }

  // Navigation is a struct, so this is a copy that only takes effect when assigned back at the
  // end.
  var navigation = navigatingFrom.navigation;

  if (leftSideNavigation != null && leftSideNavigation.TargetToObserve != null)
  {
   navigation.selectOnLeft = leftSideNavigation.TargetToObserve.activeInHierarchy
                                 ? leftSideNavigation.SelectWhenTargetEnabled
                                 : leftSideNavigation.SelectWhenTargetDisabled;
  }
  else
  {
   // A side with no rule or no observed target gets no neighbour.
   navigation.selectOnLeft = null;
  }

  if (rightSideNavigation != null && rightSideNavigation.TargetToObserve != null)
  {
   navigation.selectOnRight = rightSideNavigation.TargetToObserve.activeInHierarchy
                                  ? rightSideNavigation.SelectWhenTargetEnabled
                                  : rightSideNavigation.SelectWhenTargetDisabled;
  }
  else
  {
   navigation.selectOnRight = null;
  }

  // Explicit mode makes the selectOn fields apply. Up and down keep whatever the copied struct
  // already held.
  navigation.mode = Navigation.Mode.Explicit;
  navigatingFrom.navigation = navigation;
 }
 #endregion ############################## Navigation


}
