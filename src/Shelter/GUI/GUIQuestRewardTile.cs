using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Configuration;

namespace Shelter.GUI
{
    /// <summary>
    /// A single reward tile: Prepare resets it, ShowIfActive plays its entrance, and hovering
    /// toggles its tooltip.
    /// </summary>
    public class GUIQuestRewardTile : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        private Image rewardImage;
        [SerializeField] 
        private GameObject tooltip;
        [SerializeField] 
        private AutoLocalizedTextMeshProUGUI tooltipHeader;
        [SerializeField]
        private AutoLocalizedTextMeshProUGUI tooltipText;

        [SerializeField]
        private SimpleAnimator animator;
        [SerializeField]
        private AnimationClip showClip;

        private bool toBeShown;

        public bool IsAnimating => animator.IsPlaying;

        /// <summary>
        /// This is called to init the tile.
        /// </summary>
        public void SetReward(QuestRewardNode.TileData rewardNode)
        {
            rewardImage.sprite = rewardNode.Icon;
            // These hold loc ids; the auto-localized text components turn them into display text.
            tooltipHeader.text = rewardNode.RewardTypeLocId;
            tooltipText.text = rewardNode.RewardDetailsLocId;
        }
        
        /// <summary>
        /// This is done before the reward tile show animation. It basically prepares
        /// the tile, so it can start from its initial position. If this tile is not
        /// active, it stays hidden.
        /// </summary>
        public void Prepare(bool active)
        {
            gameObject.SetActive(active);
            toBeShown = active;
            // Stopping first and sampling frame zero puts the tile at its start pose even if an
            // earlier show was cut off midway.
            animator.StopAnimation();
            showClip.SampleAnimation(gameObject, 0f);
        }

        /// <summary>
        /// This is done after its dependency nodes finished showing.
        /// Tile should show only if toBeShown is set to true previously.
        /// </summary>
        public void ShowIfActive()
        {
            // Tiles prepared as inactive stay hidden even when their dependencies finish showing.
            if (toBeShown)
            {
                animator.Play(showClip, null, null);
            }
        }
        
        private void OnEnable()
        {
            // Any tooltip left open from a previous showing is closed whenever the tile is
            // re-enabled.
            HideHover();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            ShowHover();
        }
        
        public void OnPointerExit(PointerEventData eventData)
        {
            HideHover();
        }

        private void ShowHover()
        {
            tooltip.SetActive(true);
        }

        private void HideHover()
        {
            tooltip.SetActive(false);
        }
    }
}
