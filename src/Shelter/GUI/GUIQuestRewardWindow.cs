/*
 * Shows a finished quest's name, its completion text and its rewards, then closes when the player
 * claims them with the button or the UI accept input. Show splits the quest's reward tiles into
 * two sets: story-item tiles go on big tiles, and the rest go on small tiles spread over two rows.
 * It reuses the tile templates and clones more as needed. Two local coroutines then play the
 * window's show animation and reveal each tile in turn, and the animationInProgress flag they set
 * blocks input until the last tile has finished. Closing plays the hide animation and runs the
 * base close only when that animation completes.
 */
using System.Collections;
using System.Collections.Generic;
using CS.GUI;
using Configuration;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using static Configuration.QuestRewardNode;

namespace Shelter.GUI
{
    public class GUIQuestRewardWindow : GUIGenericWindow
    {
        [Header("Reward window")]
        [SerializeField]
        AutoLocalizedTextMeshProUGUI questName;
        [SerializeField]
        AutoLocalizedTextMeshProUGUI description;
        [SerializeField]
        GUIQuestRewardTile smallTile;
        [SerializeField]
        GUIQuestRewardTile bigTile;
        [SerializeField]
        Button button;
        [SerializeField]
        Transform row1;
        [SerializeField]
        Transform row2;
        [SerializeField]
        GUIWindowAnimator windowAnimator;

        /// <summary>
        /// Pools of tile instances kept across Show calls; the first entry of each is the
        /// serialized template itself, added on the first Show.
        /// </summary>
        List<GUIQuestRewardTile> smallTiles = new List<GUIQuestRewardTile>();
        List<GUIQuestRewardTile> bigTiles = new List<GUIQuestRewardTile>();
        /// <summary>
        /// Set while the show or hide animation runs; Update ignores accept input while it is true,
        /// so the window cannot be claimed mid-animation.
        /// </summary>
        bool animationInProgress = false;
        bool isClosing = false;

        /// <summary>
        /// True only during the hide animation started by CloseWindow, because both flags are set
        /// together there and cleared together in the hide callback.
        /// </summary>
        public bool IsClosing => animationInProgress && isClosing;

        void Awake()
        {
            button.onClick.AddListener(ClaimRewards);
        }

        void Start()
        {
            // Starts hidden, so the first Show plays the full show animation from an invisible
            // window.
            windowAnimator.HideInstant();
        }

        void Update()
        {
            if(animationInProgress)
            {
                return;
            }

            if(Game.Input.UIAccept.GetButtonDown())
            {
                ClaimRewards();
            }
        }

        public void Show(FactionQuest quest)
        {
            questName.text = quest.Name;
            description.text = quest.DescriptionCompleted;
            List<TileData> specialRewards = new List<TileData>();
            List<TileData> standardRewards = new List<TileData>();
            foreach (var reward in quest.Rewards)
            {
                var rewards = reward.GetRewardTiles();
                // Story item rewards are kept apart for the big tiles; every other reward node
                // type goes to the small-tile list.
                if(reward is StoryItemRewardNode)
                {
                    specialRewards.AddRange(rewards);
                    continue;
                }
                standardRewards.AddRange(rewards);
            }

            // Big tiles are used only when story items are the only rewards; when both kinds
            // exist, story items move to the front of the small list. For example, 1 story item
            // and 3 standard rewards give 4 small tiles and no big tile.
            if (specialRewards.Count > 0 && standardRewards.Count > 0)
            {
                standardRewards.InsertRange(0, specialRewards);
                specialRewards.Clear();
            }

            // The templates join the pools once, so they are reused as the first tile rather than
            // cloned.
            if (smallTiles.Count == 0)
            {
                smallTiles.Add(smallTile);
                bigTiles.Add(bigTile);
            }

            // Pools only grow; clones sit next to the template. Tiles left over from an earlier,
            // longer reward list are hidden below with Prepare(false).
            while (standardRewards.Count > smallTiles.Count)
            {
                smallTiles.Add(Instantiate(smallTile, smallTile.transform.parent));
            }
            while (specialRewards.Count > bigTiles.Count)
            {
                bigTiles.Add(Instantiate(bigTile, bigTile.transform.parent));
            }

            for (int i = 0; i < bigTiles.Count; i++)
            {
                if(i >= specialRewards.Count)
                {
                    bigTiles[i].Prepare(false);
                    continue;
                }
                bigTiles[i].SetReward(specialRewards[i]);
                bigTiles[i].Prepare(true);
            }

            // Splits small tiles between the rows: up to 4 rewards all go in row 1. Above 4, row 1
            // takes 4 when the count mod 4 is 3, otherwise 3. So 7 rewards give 4 and 3, 6 give 3
            // and 3, and 9 give 3 and 6.
            int firstRowCount = 3;
            if(standardRewards.Count <= 4 || standardRewards.Count % 4 >= 3)
            {
                firstRowCount = 4;
            }

            for (int i = 0; i < smallTiles.Count; i++)
            {
                if(i >= standardRewards.Count)
                {
                    smallTiles[i].Prepare(false);
                    continue;
                }
                smallTiles[i].SetReward(standardRewards[i]);
                // Re-parenting happens on every Show, since a tile may have sat in the other row
                // for an earlier quest.
                smallTiles[i].transform.SetParent(i < firstRowCount ? row1 : row2);
                smallTiles[i].Prepare(true);
            }

            OpenWindow();

            StartCoroutine(ShowAnimation());

            // Waits for the window animation, then reveals big tiles before small tiles, and
            // clears the flag only after the last tile so input stays blocked until then.
            IEnumerator ShowAnimation()
            {
                animationInProgress = true;
                windowAnimator.PlayShow();
                while(windowAnimator.IsPlaying)
                {
                    yield return null;
                }
                yield return ShowTiles(bigTiles);
                yield return ShowTiles(smallTiles);
                animationInProgress = false;
            }
            IEnumerator ShowTiles(List<GUIQuestRewardTile> tiles)
            {
                foreach (var tile in tiles)
                {
                    // Each tile's reveal must finish, as reported by IsAnimating, before the next
                    // one starts.
                    tile.ShowIfActive();
                    while(tile.IsAnimating)
                    {
                        yield return null;
                    }
                }
            }
        }

        public override void CloseWindow()
        {
            // Repeated close requests during the hide animation are ignored; the flags are cleared
            // and the base close runs only in the hide animation's completion callback.
            if(isClosing)
            {
                return;
            }
            isClosing = true;
            animationInProgress = true;
            windowAnimator.PlayHide(() =>
            {
                isClosing = false;
                animationInProgress = false;
                base.CloseWindow();
            });
        }

        /// <summary>
        /// Skips the hide animation and clears both flags at once, so input and later CloseWindow
        /// calls work again immediately.
        /// </summary>
        public void CloseInstant()
        {
            isClosing = false;
            animationInProgress = false;
            windowAnimator.HideInstant();
            base.CloseWindow();
        }

        /// <summary>
        /// Only closes the window; nothing else happens in this method when rewards are claimed.
        /// </summary>
        public void ClaimRewards()
        {
            CloseWindow();
        }
    }
}
