/*
 * Plays the lantern cover's open and close animations and sounds as coroutines, and reports the
 * end through an optional callback that PumpkinLantern uses to commit its cover state. The normal
 * and immediate variants differ only in the animation number played and in passing no callback.
 * During the animation the cover object sits on the InMove layer and is reverted afterwards;
 * opening hides the cover object when done, while closing leaves it shown.
 */
using System.Collections;
using DarkTonic.MasterAudio;
using UnityEngine;

public class PumpkinLanternVisualController : MonoBehaviour
{
    [Header("[ Settings ]")] 
    [SerializeField] private string openCoverSoundName;
    [SerializeField] private string closeCoverSoundName;
    [SerializeField] private int openAnimationNumber = 0;
    [SerializeField] private int closeAnimationNumber = 0;
    [SerializeField] private int openImmediateAnimationNumber = 0;
    [SerializeField] private int closeImmediateAnimationNumber = 0;
    
    [Header("[ References ]")]
    [SerializeField] private GameObject coverGameObject;
    [SerializeField] private MovableAnimationController coverAnimationController;

    private string OpenCoverSoundName => openCoverSoundName;
    private string CloseCoverSoundName => closeCoverSoundName;
    private int OpenAnimationNumber => openAnimationNumber;
    private int CloseAnimationNumber => closeAnimationNumber;
    private int OpenImmediateAnimationNumber => openImmediateAnimationNumber;
    private int CloseImmediateAnimationNumber => closeImmediateAnimationNumber;
    private GameObject CoverGameObject => coverGameObject;
    private MovableAnimationController CoverAnimationController => coverAnimationController;
    
    public void OpenCover(System.Action finishedCallback)
    {
        StartCoroutine(CoverAnimationCoroutine(isOpening: true, immediate: false, finishedCallback));
    }

    public void CloseCover(System.Action finishedCallback)
    {
        StartCoroutine(CoverAnimationCoroutine(isOpening: false, immediate: false, finishedCallback));
    }

    public void OpenCoverImmediate()
    {
        StartCoroutine(CoverAnimationCoroutine(isOpening: true, immediate: true, null));
    }
    
    public void CloseCoverImmediate()
    {
        StartCoroutine(CoverAnimationCoroutine(isOpening: false, immediate: true, null));
    }

    private IEnumerator CoverAnimationCoroutine(bool isOpening, bool immediate, System.Action finishedCallback)
    {
        // Without a cover object the callback still fires at once, so the lantern's state does not
        // stay stuck in Opening or Closing.
        if (CoverGameObject == null)
        {
            finishedCallback?.Invoke();
            yield break;
        }
        
        var movableBackup = CoverGameObject.GetComponent<MovableBackup>();
        // Moved to the InMove layer for the animation's length; RevertLayer below restores it.
        movableBackup.SetLayer(LayerMask.NameToLayer("InMove"), null, true);
        
        if (isOpening)
        {
            MasterAudio.PlaySound3DAtTransform(OpenCoverSoundName, transform);
            CoverGameObject.SetActive(true);
            // Without an animation controller the open finishes in the same frame and hides the
            // cover right away.
            if (CoverAnimationController != null)
            {
                var animationNumber = immediate ? OpenImmediateAnimationNumber : OpenAnimationNumber;
                CoverAnimationController.CrossFade(MovableAnimationType.ACTION, animationNumber);
                yield return StartCoroutine(CoverAnimationController.WaitForAnimationEnd(MovableAnimationType.ACTION, animationNumber));
            }
            // An open lantern shows no cover object; the close path activates it again first.
            CoverGameObject.SetActive(false);   
        }
        else
        {
            CoverGameObject.SetActive(true);
            // The close sound is delayed by 0.25 seconds, while the open sound starts at once.
            MasterAudio.PlaySound3DAtTransform(closeCoverSoundName, transform, delaySoundTime: 0.25f);
            
            if (CoverAnimationController != null)
            {
                var animationNumber = immediate ? CloseImmediateAnimationNumber : CloseAnimationNumber;
                CoverAnimationController.CrossFade(MovableAnimationType.ACTION, animationNumber);
                yield return StartCoroutine(CoverAnimationController.WaitForAnimationEnd(MovableAnimationType.ACTION, animationNumber));
            }
        }
        
        movableBackup.RevertLayer();
        // Called last, after the layer is restored, so the state change happens once the cover has
        // settled.
        finishedCallback?.Invoke();
    }
}
