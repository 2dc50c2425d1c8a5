/*
 * Plays a one-shot DOTween animation on start. After resetting its local pose, the object waits a
 * second, moves to fristPoint, hops up and down by heightJump, then follows a Catmull-Rom path
 * while facing lookPoint. An exclamation image appears at the top of the hop, then fades and
 * squashes in parallel before being hidden.
 */
using DG.Tweening;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SnakeBox : MonoBehaviour
{
	public Transform fristPoint;

	public Transform lookPoint;

	public Transform[] path;

	public float time;

	public Ease ease;

	public float durationFirst = 0.5f;

	public float heightJump = 0.2f;

	public float durationJump = 0.1f;

	public Image exclamation;

	public float exclamationDuration = 0.2f;

	public float exclamationTime = 0.5f;

	public void Start()
	{
		base.transform.localPosition = Vector3.zero;
		base.transform.localRotation = Quaternion.identity;
		Sequence s = DOTween.Sequence();
		s.AppendInterval(1f);
		s.Append(base.transform.DOMove(fristPoint.position, durationFirst));
		s.Append(base.transform.DOLocalMoveY(heightJump, durationJump));
		// The duration so far is 1 + durationFirst + durationJump; with the defaults, 1 + 0.5 +
		// 0.1 + 0.5 gives an exclamation start of 2.1 seconds.
		float exclamationStart = s.Duration(false) + exclamationTime;
		s.AppendCallback(delegate
		{
			exclamation.enabled = true;
		});
		s.Append(base.transform.DOLocalMoveY(0f, durationJump));
		s.Append(base.transform.DOPath(path.Select((Transform t) => t.position).ToArray(), time, PathType.CatmullRom).SetLookAt(lookPoint).SetEase(ease));
		// Inserted tweens run at exclamationTime after the exclamation is shown, in parallel with the
		// movement, not after the path.
		s.Insert(exclamationStart, exclamation.DOFade(1f, exclamationDuration));
		s.Insert(exclamationStart, exclamation.rectTransform.DOScaleX(0.9f, exclamationDuration));
		// With the defaults this starts at 2.3 seconds and hides the image at 2.4.
		s.Insert(exclamationStart + exclamationDuration, exclamation.rectTransform.DOScaleX(1f, 0.1f).OnComplete(delegate
		{
			exclamation.enabled = false;
		}));
	}
}
