/*
 * Drives a Selectable's Animator by hand. Select and Deselect set the Selected bool, fire the
 * matching trigger and raise the matching event with this component. The implicit conversion lets
 * this component be passed wherever a Selectable is expected.
 */
using Rewired;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CS.GUI
{
    [RequireComponent(typeof(Selectable))]
    [RequireComponent(typeof(Animator))]
    public class GUISelectionAnimatorLocker : MonoBehaviour
    {
        private Animator animator;
        /// <summary>
        /// Looked up on first use and then cached; RequireComponent keeps an Animator on the
        /// object.
        /// </summary>
        private Animator Animator
        {
            get
            {
                if (animator == null)
                {
                    animator = GetComponent<Animator>();
                }
                return animator;
            }
        }

        public event System.Action<GUISelectionAnimatorLocker> OnSelect;
        public event System.Action<GUISelectionAnimatorLocker> OnDeselect;

        public void Select()
        {
            Animator.SetBool("Selected", true);
            Animator.SetTrigger("Select");
            OnSelect?.Invoke(this);
        }

        public void Deselect()
        {
            Animator.SetBool("Selected", false);
            Animator.SetTrigger("Normal");
            OnDeselect?.Invoke(this);
        }

        public static implicit operator Selectable(GUISelectionAnimatorLocker selectionAnimatorLocker)
        {
            return selectionAnimatorLocker.GetComponent<Selectable>();
        }
    }
}
