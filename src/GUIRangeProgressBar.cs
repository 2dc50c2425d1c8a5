/*
 * Progress bar over an arbitrary range. Fill stores start, end and value, and acts only when one
 * of them changed. It then computes Progress as the clamped fraction of the way from start to end,
 * sets the image fill amount and rewrites the optional text.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class GUIRangeProgressBar : MonoBehaviour
{
	[SerializeField]
	[FormerlySerializedAs("progressMask")]
	protected Image progress;

	[SerializeField]
	protected Text progressText;

	public bool percentText;

	public float Start { get; protected set; }

	public float End { get; protected set; }

	public float Value { get; protected set; }

	public float Progress { get; protected set; }

	protected void Awake()
	{
		// The very wide default range, about plus or minus 2.1e9, makes a first Fill with real
		// bounds always count as a change.
		Start = -2.1474836E+09f;
		End = 2.1474836E+09f;
	}

	public void CalculateProgress()
	{
		float fraction = 0f;
		// An empty or reversed range counts as complete. Otherwise, for example, start 100, end
		// 300 and value 150 give (150 - 100) / 200 = 0.25.
		if (End <= Start)
		{
			fraction = 1f;
		}
		else
		{
			fraction = (Value - Start) / (End - Start);
			if (fraction < 0f)
			{
				fraction = 0f;
			}
			else if (fraction > 1f)
			{
				fraction = 1f;
			}
		}
		Progress = fraction;
	}

	public void UpdateProgressText()
	{
		if (progressText != null)
		{
			if (percentText)
			{
				// The percentage is Value / End rounded, so 150 with end 300 shows 50%.
				progressText.text = Mathf.RoundToInt(Value / End * 100f) + "%";
			}
			else
			{
				progressText.text = Value + " / " + End;
			}
		}
	}

	public virtual void Fill(float start, float end, float value)
	{
		if (Start != start || End != end || Value != value)
		{
			Start = start;
			End = end;
			Value = value;
			CalculateProgress();
			UpdateFill();
			UpdateProgressText();
		}
	}

	public virtual void UpdateFill()
	{
		progress.fillAmount = Progress;
	}
}
