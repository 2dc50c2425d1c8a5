// Stand-in for Amplify Color: the colour-grading effect keeps its lookup texture and blend amount; nothing is graded.
using UnityEngine;

public class AmplifyColorEffect : MonoBehaviour
{
	public Texture LutTexture;
	public Texture LutBlendTexture;
	[Range(0f, 1f)] public float BlendAmount;
	public float Exposure = 1f;
}
