/*
 * Plays the lottery reveal. Play fills a scroll view with randomly colored, randomly tilted balls,
 * forces the ball at winningBallIndex to the prize rarity and starts the clip. The clip animates
 * metersAnimatedFill and distanceToWinningBall. After each applied frame,
 * OnDidApplyAnimationProperties turns them into the scroll position, the coin meter fill and, for
 * a guaranteed prize, the prize meter fill. When the distance reaches zero, the winning ball in
 * the list is hidden and its rotation and color are copied onto the separate winningBall image.
 * Init must supply the meters before Play runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DSV;
using DSV.Defaults;
using Shelter;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;
using Random = UnityEngine.Random;

namespace Sushi.GUI.Phone.Gacha
{
    public class LotteryAnimationController : UIBehaviour
    {
        [SerializeField] private SimpleAnimator animator;
        [SerializeField] private AnimationClip clip;
        
        [Header("Balls")]
        [SerializeField] private DynamicScrollView ballsScrollView;
        [SerializeField] private DSVDefaultItemFactory ballsFactory;
        [SerializeField] private Image winningBall;
        [SerializeField] private List<RarityColor> colors;
        [SerializeField] private Vector2 ballTiltRange;
        /// <summary>
        /// The normalized scroll position the list ends on when distanceToWinningBall is 0.
        /// </summary>
        [SerializeField, Range(0, 1)] private float targetScrollValue;
        [SerializeField] private int ballCount;
        /// <summary>
        /// Must be below ballCount, or Play fails when it indexes the generated list.
        /// </summary>
        [SerializeField] private int winningBallIndex;

        [Header("Controlled by animation")]
        [SerializeField] private float metersAnimatedFill;
        [SerializeField] private float distanceToWinningBall;
        
        private readonly DSVDefaultDataSource<BallData> ballsDataSource = new DSVDefaultDataSource<BallData>();
        private GUICoinsIndicators coinsIndicators;
        private GUIGuaranteedPrizeMeter prizeMeter;

        private readonly Dictionary<Rarity, Color> colorsDict = new Dictionary<Rarity, Color>();
        private readonly List<Rarity> rarities = new List<Rarity>();

        private bool guaranteedPrize;

        protected override void Awake()
        {
            base.Awake();

            foreach (var rarityColor in colors)
            {
                // TryAdd keeps the first color listed for a rarity and ignores later duplicates.
                colorsDict.TryAdd(rarityColor.rarity, rarityColor.color);
            }

            ballsFactory.ItemCreated += BallsFactoryOnItemCreated;
            ballsScrollView.Init(ballsDataSource, ballsFactory);
            
            // Unknown never shows up as a filler ball; only the winning ball can have that
            // rarity.
            rarities.AddRange(
                from Rarity x in Enum.GetValues(typeof(Rarity)) 
                where x != Rarity.Unknown 
                select x
            );
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            
            if (ballsFactory != null)
            {
                ballsFactory.ItemCreated -= BallsFactoryOnItemCreated;
            }
        }

        public void Init(GUICoinsIndicators coinsIndicators, GUIGuaranteedPrizeMeter prizeMeter)
        {
            this.coinsIndicators = coinsIndicators;
            this.prizeMeter = prizeMeter;
        }

        /// <summary>
        /// Sampling the clip at time 0 returns every property it animates to its starting value.
        /// </summary>
        public void PrepareInitialState()
        {
            clip.SampleAnimation(gameObject, 0);
        }

        private void BallsFactoryOnItemCreated(DSVItem obj)
        {
            if (obj is GUILotteryBall ball)
            {
                ball.Init(colorsDict);
            }
        }

        public void Play(Rarity prizeRarity, bool guaranteedPrize)
        {
            if (animator.IsPlaying)
            {
                Debug.LogWarning("Already playing.");
                return;
            }

            this.guaranteedPrize = guaranteedPrize;
            
            GenerateBallsData(ballsDataSource.List);
            
            // The element is read, changed and stored back, so the prize rarity replaces the
            // random one.
            var originalBallData = ballsDataSource.List[winningBallIndex];
            originalBallData.rarity = prizeRarity;
            ballsDataSource.List[winningBallIndex] = originalBallData;
            
            ballsScrollView.Refresh();
            
            // Makes every ball visible again, including the winning ball hidden at the end of the
            // previous run.
            foreach (var dsvItem in ballsScrollView.AllItems)
            {
                if (dsvItem is GUILotteryBall ball)
                {
                    ball.SetVisible(true);
                }
            }
            
            animator.Play(clip);
        }

        private void GenerateBallsData(List<BallData> list)
        {
            // Capacity is set only on first use; later runs overwrite entries in place and append
            // any beyond the current count.
            if (list.Count == 0)
            {
                list.Capacity = ballCount;
            }

            for (int i = 0; i < ballCount; i++)
            {
                // The int overload of Random.Range excludes its upper bound, so any of the filler
                // rarities can be picked.
                var data = new BallData {
                    rarity = rarities[Random.Range(0, rarities.Count)],
                    tilt = Random.Range(ballTiltRange.x, ballTiltRange.y)
                };
                
                if (i < list.Count)
                {
                    list[i] = data;
                }
                else
                {
                    list.Add(data);
                }
            }
        }

        protected override void OnDidApplyAnimationProperties()
        {
            base.OnDidApplyAnimationProperties();

            if (!animator.IsPlaying)
            {
                return;
            }

            // Blends from the top toward the target: with targetScrollValue 0.2, a distance of 1
            // gives 1.0, 0.5 gives 0.6, and 0 gives 0.2.
            var targetValue = targetScrollValue + (1 - targetScrollValue) * distanceToWinningBall;
            ballsScrollView.ScrollRect.verticalNormalizedPosition = targetValue;

            // Needs an exact zero, and runs again on every applied frame while the distance stays
            // at 0.
            if (distanceToWinningBall == 0f)
            {
                PrepareForOpenAnimation();
            }

            coinsIndicators.SetMaxFill(metersAnimatedFill);

            if (guaranteedPrize)
            {
                var current = Game.CurrentSushiGameService.PlayerStats.GuaranteedPrizeProgress;
                // The meter never shows less than the stored progress: with progress 0.4 and an
                // animated 0.1 it shows 0.4.
                var fill = Mathf.Max(metersAnimatedFill, current);
                prizeMeter.SetFill(fill);
            }
        }

        private void PrepareForOpenAnimation()
        {
            // Only active items are searched, so if the winning ball is not currently spawned,
            // nothing is swapped.
            foreach (var dsvItem in ballsScrollView.ActiveItems)
            {
                if (dsvItem is GUILotteryBall ball 
                    && ball.Index == winningBallIndex)
                {
                    ball.SetVisible(false);
                    winningBall.transform.localRotation = ball.ImageRotation;
                    winningBall.color = ball.Color;
                    break;
                }
            }
        }

        [Serializable]
        private class RarityColor
        {
            public Rarity rarity;
            public Color color;
        }
    }
}
