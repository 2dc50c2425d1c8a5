/*
 * Shows one baking tutorial entry: header and description text, plus its video clip in a shared
 * render texture. While the clip prepares, the optional preparation player draws into that texture
 * and the tutorial player draws nowhere. A coroutine steps the prepared clip until frame 1, and
 * PlayVideoClip waits for that before handing the texture over. Present must run first, since it
 * assigns the clip and starts the stepping that the wait depends on.
 */
using Baking;
using TMPro;
using UnityEngine;
using UnityEngine.Video;

namespace CS.GUI
{
	public class GUIBakingTutorialView : MonoBehaviour
	{
		[SerializeField] private AutoLocalizedTextMeshProUGUI headerLabel = null;
		[SerializeField] private AutoLocalizedTextMeshProUGUI descriptionLabel = null;
		[SerializeField] private VideoPlayer preparationPlayer = null;
		[SerializeField] private VideoPlayer videoPlayer = null;
		[SerializeField] private RenderTexture videoRenderTexture = null;
		
		public void Present(BakingTutorialConfigurationData tutorialData, bool playVideoClip = true)
		{
			if (tutorialData == null)
			{
				return;
			}
			
			if (headerLabel != null)
			{
				headerLabel.text = tutorialData.HeaderLocalizationKey;
			}
			
			if (descriptionLabel != null)
			{
				descriptionLabel.text = LocalizationHelpers.GetTextFilledWithSprites(Localization.Get(tutorialData.DescriptionLocalizationKey));
			}
			
			if (preparationPlayer != null)
			{
				preparationPlayer.targetTexture = videoRenderTexture;
				preparationPlayer.Play();
			}
			
			// Kept off the render texture so the preparation player's picture stays visible until
			// the handover.
			videoPlayer.targetTexture = null;
			videoPlayer.clip = tutorialData.TutorialVideoClip;
			videoPlayer.Prepare();

			Game.Coroutines.StartCoroutine(StepForwardVideoPlayer());
			
			if (playVideoClip)
			{
				PlayVideoClip();
			}
		}

		public void PlayVideoClip()
		{
			Game.Coroutines.StartCoroutine(PlayVideoClipAfterPrepared());
		}
		
		private System.Collections.IEnumerator PlayVideoClipAfterPrepared()
		{
			while (!IsVideoPlayerReadyToPlay())
			{
				yield return null;
			}

			if (preparationPlayer != null)
			{
				preparationPlayer.Stop();
				preparationPlayer.targetTexture = null;
			}
			
			videoPlayer.targetTexture = videoRenderTexture;
			videoPlayer.Play();
		}
		
		private System.Collections.IEnumerator StepForwardVideoPlayer()
		{
			while (!videoPlayer.isPrepared)
			{
				yield return null;
			}

			while (videoPlayer.frame < 1)
			{
				videoPlayer.StepForward();
				yield return null;
			}
		}
		
		/// <summary>
		/// Both must hold: frame only passes 0 once StepForwardVideoPlayer has stepped the prepared
		/// clip.
		/// </summary>
		private bool IsVideoPlayerReadyToPlay()
		{
			return videoPlayer.isPrepared && videoPlayer.frame > 0;
		}
	}
}
