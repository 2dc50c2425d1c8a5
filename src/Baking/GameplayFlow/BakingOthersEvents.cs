/*
 * Collects miscellaneous baking-mode signals as events, each paired with a Notify method that
 * raises it. These cover parcels, sales, spawn point clicks, oven and deep fryer use, photo mode,
 * decoration contexts, syringe attachments, tutorials and the day summary. Callers announce that
 * something happened without knowing who listens, and listeners subscribe to the events they care
 * about.
 */
using Baking.Cream;
using Baking.ProductSpawner;
using Parcel;
using System;

namespace Baking.GameplayFlow
{
    public class BakingOthersEvents
    {
        /// <summary>
        /// Some events carry the object involved, such as the parcel data, the movable in the
        /// player's hand, the oven controller or a tutorial ID string; the rest carry no arguments.
        /// </summary>
        public event Action<ParcelData> ParcelDelivered;
        public event Action PastrySaleProcessBegan;
        public event Action<IMovable> BoundsSpawnpointClicked;
        public event Action HotProductPicked;
        public event Action<CakeCoveringDecorationTool> CoveringDecorationToolChanged;
        /// <summary>
        /// The photo mode events are independent of each other.
        /// NotifyPhotomodeClosedWithoutTakingPhoto raises only its own event, so a PhotomodeClosed
        /// listener hears nothing unless NotifyPhotomodeClosed is also called.
        /// </summary>
        public event Action PhotomodeOpened;
        public event Action PhotomodeClosed;
        public event Action PhotomodeClosedWithoutTakingPhoto;
        public event Action DoughOrBatterAddedToForm;
        public event Action<BakingOvenEventsController> InteractedWithOven;
        public event Action<BakingOvenEventsController> OvenDoorOpened;
        public event Action InteractedWithDeepFryer;
        public event Action CakeFillingContextEntered;
        public event Action DecorationItemContextEntered;
        public event Action PastrySyringeContextEntered;
        public event Action ToppingContextEntered;
        public event Action<string> TutorialCompleted;
        public event Action<ISyringeAttachement> SyringeAttachmentHovered;
        public event Action PhotoOfTheDayPublished;
        public event Action DaySummaryFinanceViewShown;

        /// <summary>
        /// Every Notify method uses ?.Invoke, so a call with no listeners does nothing. Handlers
        /// run at once on the caller in subscription order, and an exception in one handler skips
        /// the later ones and reaches the caller.
        /// </summary>
        public void NotifyParcelDelivered(ParcelData parcelData)
        {
            ParcelDelivered?.Invoke(parcelData);
        }

        public void NotifyPastrySaleProcessBegan()
        {
            PastrySaleProcessBegan?.Invoke();
        }

        public void NotifyBoundsSpawnpointClicked(IMovable playerHandMovable)
        {
            BoundsSpawnpointClicked?.Invoke(playerHandMovable);
        }

        public void NotifyHotProductPicked()
        {
            HotProductPicked?.Invoke();
        }

        public void NotifyCoveringDecorationToolChanged(CakeCoveringDecorationTool coveringDecorationTool)
        {
            CoveringDecorationToolChanged?.Invoke(coveringDecorationTool);
        }

        public void NotifyPhotomodeOpened()
        {
            PhotomodeOpened?.Invoke();
        }

        public void NotifyPhotomodeClosedWithoutTakingPhoto()
        {
            PhotomodeClosedWithoutTakingPhoto?.Invoke();
        }

        public void NotifyPhotomodeClosed()
        {
            PhotomodeClosed?.Invoke();
        }

        public void NotifyDoughOrBatterAddedToForm()
        {
            DoughOrBatterAddedToForm?.Invoke();
        }

        /// <summary>
        /// Interacting with an oven and opening its door are separate events; each passes the oven
        /// controller, so listeners can tell which oven was involved.
        /// </summary>
        public void NotifyInteractedWithOven(BakingOvenEventsController bakingOvenEventsController)
        {
            InteractedWithOven?.Invoke(bakingOvenEventsController);
        }

        public void NotifyOvenDoorOpened(BakingOvenEventsController bakingOvenEventsController)
        {
            OvenDoorOpened?.Invoke(bakingOvenEventsController);
        }

        public void NotifyInteractedWithDeepFryer()
        {
            InteractedWithDeepFryer?.Invoke();
        }

        public void NotifyCakeFillingContextEntered()
        {
            CakeFillingContextEntered?.Invoke();
        }

        public void NotifyDecorationItemContextEntered()
        {
            DecorationItemContextEntered?.Invoke();
        }

        public void NotifyPastrySyringeContextEntered()
        {
            PastrySyringeContextEntered?.Invoke();
        }

        public void NotifyToppingContextEntered()
        {
            ToppingContextEntered?.Invoke();
        }

        /// <summary>
        /// The tutorial is identified only by the string passed in; its value is not checked.
        /// </summary>
        public void NotifyTutorialCompleted(string tutorialID)
        {
            TutorialCompleted?.Invoke(tutorialID);
        }

        public void NotifySyringeAttachmentHovered(ISyringeAttachement syringeAttachement)
        {
            SyringeAttachmentHovered?.Invoke(syringeAttachement);
        }

        public void NotifyPhotoOfTheDayPublished()
        {
            PhotoOfTheDayPublished?.Invoke();
        }

        public void NotifyDaySummaryFinanceViewShown()
        {
            DaySummaryFinanceViewShown?.Invoke();
        }
    }
}
