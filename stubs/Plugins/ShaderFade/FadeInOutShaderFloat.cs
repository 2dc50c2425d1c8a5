// Stand-in for the effects pack's shader-float fader: it keeps the fade limit that callers set; nothing is faded or rendered.
using UnityEngine;

public class FadeInOutShaderFloat : MonoBehaviour
{
	public float MaxFloat = 1f;
}
