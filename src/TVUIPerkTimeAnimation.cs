/*
 * Spins two hand objects for animationTime seconds and then hides itself. StartAnimation shows the
 * object and restarts the coroutine. StopAnimation hides the object only while an animation handle
 * exists. Animate calls StopAnimation when it finishes, which also clears the handle.
 */
using System.Collections;
using UnityEngine;

public class TVUIPerkTimeAnimation : MonoBehaviour
{
    public Coroutine anim = null;

    [SerializeField]
    private GameObject minutes = null;

    [SerializeField]
    private GameObject seconds = null;

    public float angleInTime = 720f;
    public float animationTime = 2f;

    public void StopAnimation()
    {
        if (anim != null)
        {
            StopCoroutine(anim);
            anim = null;
            gameObject.SetActive(false);
        }
    }

    public void StartAnimation()
    {
        // The object is activated first because Unity cannot start a coroutine on an inactive
        // object.
        gameObject.SetActive(true);

        if (anim != null)
        {
            StopCoroutine(anim);
        }
        anim = StartCoroutine(Animate());
    }


    private IEnumerator Animate()
    {
        float time = 0;
        while (time < animationTime)
        {
            // Each frame turns the minutes hand by its share of angleInTime. With the defaults of
            // 720 degrees over 2 s, that is about 720 degrees in total, and the seconds hand gets
            // half of that, about 360. The last frame can run slightly past animationTime.
            float curRot = angleInTime * (Time.deltaTime / animationTime);
            minutes.transform.Rotate(Vector3.forward, curRot);
            seconds.transform.Rotate(Vector3.forward, curRot / 2);
            time += Time.deltaTime;
            yield return null;
        }
        StopAnimation();
    }

}
