// Stand-in for Amplify Color: the colour-grading effect keeps its lookup texture and blend amount; nothing is graded.
using UnityEngine;

public class AmplifyColorEffect : MonoBehaviour
{
	public Texture LutTexture;
	[Range(0f, 1f)] public float BlendAmount;
}
