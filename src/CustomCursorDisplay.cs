/*
 * Animates a cursor by showing one child Image at a time. Child Images, apart from this object's
 * own and any carrying CustomCursorStaticElement, serve as the frames. Each frame's length is
 * either a shared frame time or its CustomCursorFrame count times the subframe time. Update maps
 * the time since enabling onto these summed lengths, and either loops or holds the last frame.
 * Disabling resets the display to the first frame.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CustomCursorDisplay : MonoBehaviour {
	public CustomCursor cursorType;
	public float defaultFrameTime = 0.3333333f;
	public float subframeTime = 0.0333333f;
	public bool dontLoop;

	Image[] frames;
	float[] frameLengths;
	float allFramesLength;
	float startTime;

	void Awake() {
		InitIfNeeded();
	}

	void InitIfNeeded() {
		if (frames == null) {
			// Inactive children are included, so hidden frames are still found; the frame order
			// follows the hierarchy.
			frames = GetComponentsInChildren<Image>(true).Where(x => x.GetComponent<CustomCursorStaticElement>() == null && x.gameObject != gameObject).ToArray();
			frameLengths = new float[frames.Length];
			SetFrameLengthsForFrameTime(defaultFrameTime, subframeTime);

			if (frames.Length > 0) {
				for (int i = 1; i < frames.Length; ++i) {
					if (frames[i].gameObject.activeSelf) {
						frames[i].gameObject.SetActive(false);
					}
				}
				if (!frames[0].gameObject.activeSelf) {
					frames[0].gameObject.SetActive(true);
				}
			}
		}
	}

	public void SetFrameLengthsForAnimationTime(float animationTime) {
		InitIfNeeded();

		allFramesLength = 0;
		// Splits the time evenly, for example 1.2 seconds over 4 frames gives 0.3 seconds each.
		var frameTime = animationTime / frames.Length;
		for (int i = 0; i < frames.Length; ++i) {
			frameLengths[i] = frameTime;
			allFramesLength += frameLengths[i];
		}
	}

	public void SetFrameLengthsForFrameTime(float frameTime, float subframeTime) {
		InitIfNeeded();

		allFramesLength = 0;
		for (int i = 0; i < frames.Length; ++i) {
			var frame = frames[i].GetComponent<CustomCursorFrame>();
			if (frame && frame.frameCount > 0) {
				// For example, a frameCount of 5 with a subframe time of 0.0333 lasts about 0.167
				// seconds.
				frameLengths[i] = frame.frameCount * subframeTime;
			}
			else {
				frameLengths[i] = frameTime;
			}
			allFramesLength += frameLengths[i];
		}
	}

	void OnEnable() {
		startTime = Time.time;
	}

	void OnDisable() {
		if (frames.Length > 0) {
			for (int i = 1; i < frames.Length; ++i) {
				if (frames[i].gameObject.activeSelf) {
					frames[i].gameObject.SetActive(false);
				}
			}
			if (!frames[0].gameObject.activeSelf) {
				frames[0].gameObject.SetActive(true);
			}
		}
	}

	void Update() {
		if (frames.Length > 1) {
			float delta = Time.time - startTime;
			// For example, a delta of 1.0 with a total length of 0.4 gives 2 loops and 0.2 seconds
			// into the current loop.
			int numLoops = (int)(delta / allFramesLength);
			int frameIndex = 0;
			if (dontLoop && numLoops > 0) {
				frameIndex = frames.Length - 1;
			}
			else {
				float currentLoopTime = delta - numLoops * allFramesLength;
				frameIndex = GetFrameIndexByTime(currentLoopTime);
			}

			for (int i = 0; i < frames.Length; ++i) {
				if (frames[i].gameObject.activeSelf != (i == frameIndex)) {
					frames[i].gameObject.SetActive(i == frameIndex);
				}
			}
		}
		else if (frames.Length > 0 && !frames[0].gameObject.activeSelf) {
			frames[0].gameObject.SetActive(true);
		}
	}

	int GetFrameIndexByTime(float currentLoopTime) {
		float total = 0;
		for (int i = 0; i < frameLengths.Length; ++i) {
			total += frameLengths[i];
			if (currentLoopTime < total) {
				return i;
			}
		}
		// Reached only when the loop time is not below the summed lengths, such as through
		// rounding, so the first frame is shown.
		return 0;
	}
}
