/*
 * Shows hint popups sent by the Hintorial singleton, one at a time, while pausing game time. Init
 * registers ReceiveArgs for twelve hint types and records each one, so OnDestroy can deregister
 * the same handler. Each arriving HintorialArgs joins a FIFO queue. TrialUpdate opens the oldest
 * entry only when no window is active and photo mode is off. CloseWindow then opens the next
 * queued entry directly, so time stays paused until the queue is empty. The opening and closing
 * frame numbers let other code tell in which frame the window opened or finally closed.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI
{
    public class GUIHintorialWindow : GUIGenericWindow, IFrameCountingWindow
    {
        [SerializeField]
        private RectTransform rekt;
        [SerializeField]
        private AutoLocalizedTextMeshProUGUI titleText;
        [SerializeField]
        private AutoLocalizedTextMeshProUGUI contentText;
        [SerializeField]
        private UnityEngine.UI.Button closeButton;
        [SerializeField]
        private UnityEngine.UI.Image _image;

        public Sprite startSprite;

        public int OpeningFrameNumber { get; private set; }
        public int ClosingFrameNumber { get; private set; }

        /// <summary>
        /// A null sprite hides the image object. Otherwise the LayoutElement's preferred height is
        /// set from its preferred width to keep the sprite's pixel aspect: a sprite 2 by 1 units at
        /// 100 pixels per unit is 200 by 100 px, so a preferred width of 400 gives a height of 200.
        /// </summary>
        public Sprite Sprite
        {
            get { return _image.sprite; }
            set
            {
                _image.sprite = value;
                if (_image.sprite == null)
                {
                    _image.gameObject.SetActive(false);
                }
                else
                {
                    _image.gameObject.SetActive(true);
                    Vector2 spriteDisplaySize = new Vector2(Sprite.bounds.size.x * Sprite.pixelsPerUnit, Sprite.bounds.size.y * Sprite.pixelsPerUnit);
                    LayoutElement layoutElement = _image.GetComponent<LayoutElement>();
                    layoutElement.preferredHeight = layoutElement.preferredWidth * spriteDisplaySize.y / spriteDisplaySize.x;
                }
            }
        }
        public string Title
        {
            get { return titleText.text; }
            set { titleText.text = value; }
        }
        public string Description
        {
            get { return contentText.text; }
            set { contentText.text = value; }
        }

        /// <summary>
        /// Both positions are in GUIKitchen's scaled coordinates, so the offset is added in that
        /// space before the window's rect is moved.
        /// </summary>
        public void PutAt(RectTransform t, Vector2 offset)
        {
            GUIKitchen.Me.SetScaledPositionOfRect(rekt, GUIKitchen.Me.GetScaledPositionOfRect(t) + offset);
        }

        public void PutAt(RectTransform t)
        {
            GUIKitchen.Me.SetScaledPositionOfRect(rekt, GUIKitchen.Me.GetScaledPositionOfRect(t));
        }

        public void PutAtScaledPosition(Vector2 position)
        {
            GUIKitchen.Me.SetScaledPositionOfRect(rekt, position);
        }

        public void PutAtWorldPosition(Vector2 position)
        {
            GUIKitchen.Me.SetScaledPositionOfRect(rekt, position);
        }


        /// <summary>
        /// Returns false and leaves the window where it is when the object has no RectTransform.
        /// </summary>
        public bool PutAt(GameObject go)
        {
            RectTransform rt = go.GetComponent<RectTransform>();
            if (rt)
            {
                PutAt(rt);
                return true;
            }

            return false;
        }

        public bool PutAt(MonoBehaviour go)
        {
            return PutAt(go.gameObject);
        }

        public bool PutAt(Transform t)
        {
            RectTransform rt = t.GetComponent<RectTransform>();
            if (rt)
            {
                PutAt(rt);
                return true;
            }

            return false;
        }

        #region Initialization
        /// <summary>
        /// Must run before any hint is sent, or those hints never reach the queue. It ends by
        /// showing startSprite until the first hint replaces the sprite.
        /// </summary>
        public void Init()
        {
            Register(HintorialType.Start);
            Register(HintorialType.FirstCash);
            Register(HintorialType.FirstFame);
            Register(HintorialType.FirstPick);
            Register(HintorialType.FirstPickTool);
            Register(HintorialType.RecipeStart);
            Register(HintorialType.Notification);
            Register(HintorialType.NotificationFamilyOrder);
            Register(HintorialType.NotificationBroken);
            Register(HintorialType.NotificationSocial);
            Register(HintorialType.NotificationOrderCancelled);
            Register(HintorialType.FirstFameLevel);

            Sprite = startSprite;
        }



        /// <summary>
        /// Recording the type here is what lets OnDestroy undo exactly these subscriptions.
        /// </summary>
        private void Register(HintorialType type)
        {
            Singleton<Hintorial>.Me.Register(type, ReceiveArgs);
            registered.Add(type);
        }
        #endregion

        /// <summary>
        /// queue holds hints waiting to be shown, oldest first; registered holds the types
        /// subscribed in Init.
        /// </summary>
        Queue<HintorialArgs> queue = new Queue<HintorialArgs>();
        List<HintorialType> registered = new List<HintorialType>();

        private void Update()
        {
            // Right-click acts as a close only while the close button is interactable.
            if(closeButton.interactable && Game.Input.RightClick.GetButtonDown())
            {
                CloseWindow();
            }
        }

        protected override void OnDestroy()
        {
            foreach (HintorialType type in registered)
            {
                // Removes the same delegate that was registered, so the singleton stops calling
                // into this destroyed window.
                Singleton<Hintorial>.Me.Deregister(type, ReceiveArgs);
            }
            base.OnDestroy();
        }

        public void TrialUpdate()
        {
            // Opens the oldest queued item when no window is showing; later items wait and are shown
            // by CloseWindow in order.
            if (queue.Count > 0 && !IsActive && !GUIGenericWindow.AnyWindowActive)
            {
                // While photo mode is on, the hint stays queued until a later TrialUpdate call
                // finds photo mode off.
                if (
                    !Singleton<PhotoModeEffects>.Me ||
                    !Singleton<PhotoModeEffects>.Me.PhotoModeEnabled
                )
                {
                    Singleton<GameManager>.Me.PauseTime();
                    OpenWindow(queue.Dequeue());
                }
            }
        }

        /// <summary>
        /// Queues the hint first, then tries to show it at once; if a window is already open, it
        /// waits for CloseWindow.
        /// </summary>
        public void ReceiveArgs(HintorialArgs args)   
        {
            queue.Enqueue(args);
            TrialUpdate();
        }

        public void OpenWindow(HintorialArgs args)
        {
            Title = args.title;
            Description = args.description;
            Sprite = args.spite;

            // With no hinge, the window keeps the position it had for the previous hint.
            if (args.hinge != null)
            {
                PutAt(args.hinge, args.hingeOffset);
            }

            closeButton.gameObject.SetActive(true);
            closeButton.interactable = true;
             
            // Stored so callers can compare it with Time.frameCount and ignore input in the frame
            // the window opened.
            OpeningFrameNumber = Time.frameCount;

            OpenWindow();
        }

        /// <summary>
        /// The next queued hint opens straight away so time stays paused; unpausing happens only
        /// once the queue is empty. Like the base, a close during a show or hide transition is
        /// ignored.
        /// </summary>
        public override void CloseWindow()
        {
            if (this.showHideCoroutine != null)
            {
                return;
            }
            base.CloseWindow();
            // The base close runs first, so the next hint reopens the window from a closed state.
            if (queue.Count > 0)
            {
                OpenWindow(queue.Dequeue());
            }
            else
            {
                // Set only when the last queued hint closes, alongside the unpause.
                ClosingFrameNumber = Time.frameCount;
                Singleton<GameManager>.Me.UnpauseTime();
            }
        }
    }
}
