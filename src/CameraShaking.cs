/*
 * Rotates this transform out to a configured angle and back with DOTween to give a short recoil
 * shake, chosen by ShakingType from an Inspector list.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class CameraShaking : MonoBehaviour
{
    [SerializeField] private List<ShakingData> data = new List<ShakingData>();

    public void Shake(ShakingType shakingType)
    {
        // Takes the first entry with the matching type; that entry's repeats value sets how many
        // out-and-back tweens are started.
        var shakingData = data.Find(x => x.shakingType == shakingType);
        Shake(shakingData, shakingData.repeats);
    }
    
    private void Shake(ShakingData shakingData, int repeats)
    {
        // Recursion stops when the counter reaches 0, so an entry with repeats 0 produces no
        // shake.
        if(repeats == 0) return;
        
        transform.DOLocalRotate(shakingData.shakeAngle, shakingData.singleInShakeTime).OnComplete(
            () =>
            {
                transform.DOLocalRotate(Vector3.zero, shakingData.singleOutShakeTime);
            });
        
            Shake(shakingData, repeats -= 1);
    }

    [System.Serializable]
    public class ShakingData {
        
        public ShakingType shakingType;
        public Vector3 shakeAngle = new Vector3(0, 0, 0);
        public int repeats = 1;
        public float singleInShakeTime = 0.03f;
        public float singleOutShakeTime = 0.05f;
    }

    public enum ShakingType {
        
        SmallRecoil, TopDownRecoil
    }
}
