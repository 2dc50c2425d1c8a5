/*
 * Shows one order entry on a UI card as a number, a name and a score, the score both as text and
 * as a star bar. Score and Number keep their last value so that the text is rewritten only when
 * the value changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class OrderCardComponentNote : MonoBehaviour
{
	[SerializeField]
	private Text number;
	[SerializeField]
	private Text name;
	[SerializeField]
	private Text score;
	[SerializeField]
	private StarsBar stars;

	private float _score = -1;
	private int _num = -1;

	public float Score
	{
		get
		{
			return this._score;
		}
		set
		{
			if (value < 0f)
			{
				this.score.text = "X";
				this.stars.Hide();
			}
			else
			{
				this.stars.Show();
			}
			if (this._score != value)
			{
				this.score.text = value.ToString("F0");
				// The star bar gets the score scaled by 10.5, so a score of 4 becomes 42.
				this.stars.SetScore(value * 10.5f);
			}
			this._score = value;
		}
	}

	public int Number
	{
		get
		{
			return this._num;
		}
		set
		{
			if (this._num != value)
			{
				this.number.text = value.ToString();
			}
			this._num = value;
		}
	}

	public string Name
	{
		get
		{
			return this.name.text;
		}
		set
		{
			this.name.text = value;
		}
	}
}
