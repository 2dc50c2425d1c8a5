/*
 * BeginCheckoutProcess refuses to start while a session is running, resets the flags and the sales
 * record, and starts SellingRoutine only once the camera fade-in finishes. Each loop pass creates
 * a client from today's hashtags, sells to it, records the result in SoldPastriesData and, unless
 * skipping, waits a random interval. Selling a cake pays the player, counts its reaction and
 * destroys its whole stack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Baking.Checkout
{
    /// <summary>
    /// Runs one selling session at the checkout stand: the camera locks on the stand, clients with
    /// hashtag wishes come one after another and buy the cakes that fit them, the sales are paid
    /// and recorded, then the camera unlocks. Skipping drops the waits between clients.
    /// </summary>
    class BakingCheckoutProcess : MonoBehaviour
    {
        /// <summary>Clients in a row that buy nothing before the session ends.</summary>
        private const int MaxClientsWithoutPurchase = 3;

        [SerializeField]
        private BakingCheckoutCamera checkoutCameraManager;

        public BakingCheckoutCamera CheckoutCameraManager => checkoutCameraManager;
        public bool IsSelling { get; private set; }
        public bool IsSkipping { get; private set; }
        /// <summary>
        /// Stopping is allowed only while selling and while the camera is not DuringLock.
        /// </summary>
        public bool CanStopSelling => IsSelling && !CheckoutCameraManager.DuringLock;
        /// <summary>
        /// Cleared at the start of each session, so it holds only the current or most recent
        /// session.
        /// </summary>
        public List<BakingCheckoutSoldPastriesData> SoldPastriesData { get; } = new List<BakingCheckoutSoldPastriesData>();

        private global::Configuration.CheckoutAttributes CheckoutAttributes => Game.Configurations.Baking.Common.CheckoutAttributes;

        protected virtual void Awake()
        {
            if (checkoutCameraManager == null)
            {
                // Falls back to a camera component on the same GameObject when none is assigned.
                checkoutCameraManager = GetComponent<BakingCheckoutCamera>();
            }
        }

        public void SkipSellingAnimation(bool skip)
        {
            IsSkipping = skip;
        }

        public void BeginCheckoutProcess(BakingCheckoutStand stand, bool fadeInBlackOnEnd = false, Action onEnd = null)
        {
            if (IsSelling)
            {
                // A call made during a session is ignored, along with its onEnd callback.
                return;
            }

            IsSelling = true;
            IsSkipping = false;
            SoldPastriesData.Clear();

            CheckoutCameraManager.FadeIn(stand, () => StartCoroutine(SellingRoutine(stand, fadeInBlackOnEnd, onEnd)));
        }

        private IEnumerator SellingRoutine(BakingCheckoutStand stand, bool fadeInBlackOnEnd, Action onEnd)
        {
            // Only the bottom cake of a stack is offered; it sells with the cakes stacked on it.
            List<Cake> cakesForSale = stand.Cakes.Where(cake => cake.StackingComponent.StackBottomCake == cake).ToList();
            // With no service or no day hashtags, the list is empty and clients get no wishes.
            List<string> availableHashtags = Game.Services.GetService<BakingService>()?.DayHashtags?.TodayHashtags?.ToList() ?? new List<string>();
            int clientID = 0;
            int clientsWithoutPurchase = 0;

            // Example: clients who buy, skip, skip, buy, skip, skip, skip end the session after
            // the seventh client, because each purchase resets the counter. The session also ends
            // as soon as every stack is sold.
            while (cakesForSale.Count > 0 && clientsWithoutPurchase < MaxClientsWithoutPurchase)
            {
                BakingClient client = CreateClient(clientID++, availableHashtags, cakesForSale);
                BakingCheckoutSoldPastriesData soldData = SellToClient(client, cakesForSale);
                SoldPastriesData.Add(soldData);
                clientsWithoutPurchase = soldData.PastriesWasBought ? 0 : clientsWithoutPurchase + 1;

                if (!IsSkipping)
                {
                    // The wait is drawn again for each client; skipping turned on mid-wait takes
                    // effect after the current wait ends.
                    yield return new WaitForSeconds(UnityEngine.Random.Range(CheckoutAttributes.CheckoutCakeSoldIntervalMin, CheckoutAttributes.CheckoutCakeSoldIntervalMax));
                }
            }

            // Both flags are cleared before Unlock runs onEnd, so the callback can start a new
            // session.
            IsSelling = false;
            IsSkipping = false;
            CheckoutCameraManager.Unlock(fadeInBlackOnEnd, onEnd);
        }

        private BakingClient CreateClient(int id, List<string> availableHashtags, List<Cake> cakesForSale)
        {
            // Shuffles the hashtags by random keys and takes a random count from 1 to the maximum,
            // inclusive because Random.Range on ints excludes its upper bound. With a maximum of
            // 3, a client wants 1, 2 or 3 hashtags, and a maximum of 0 or less still gives 1.
            // Fewer are taken when fewer hashtags exist.
            List<string> wishes = availableHashtags
                .OrderBy(_ => UnityEngine.Random.value)
                .Take(UnityEngine.Random.Range(1, Mathf.Max(1, CheckoutAttributes.BakingClientMaxHashtags) + 1))
                .ToList();

            BakingClient client = new BakingClient(id, wishes);
            client.GenerateRequirements(cakesForSale);
            client.GenerateGuests(availableHashtags, cakesForSale);
            // The selected-cakes list is generated last, after the requirements, guests and cakes
            // are set on the client.
            client.AttachCakes(cakesForSale);
            client.GenerateSelectedCakesList();
            return client;
        }

        private BakingCheckoutSoldPastriesData SellToClient(BakingClient client, List<Cake> cakesForSale)
        {
            BakingCheckoutSoldPastriesData soldData = new BakingCheckoutSoldPastriesData
            {
                ClientId = client.ID,
                CakeType = client.GetRequirementType(),
                Hashtags = new List<string>(client.hashtagsDemand)
            };

            // A client with no selection buys nothing, and its record keeps PastriesWasBought
            // false.
            List<Cake> boughtCakes = client.SelectedCakesCollection?.cakes ?? new List<Cake>();
            BakingPlayerStats playerStats = Game.Services.GetService<BakingService>()?.PlayerStats;

            foreach (Cake cake in boughtCakes.ToList())
            {
                List<string> cakeHashtags = cake.GetAllBakingHashtags().Select(hashtag => hashtag.Hashtag).ToList();
                int hashtagsMet = client.CheckHashtagsMet(cakeHashtags);
                float score = cake.Score;
                float cost = cake.GetCost();
                SocialReactionType reaction = Game.Configurations.Baking.SocialReactions.GetScoreReaction(score, hashtagsMet);

                if (playerStats != null)
                {
                    playerStats.SellCake(reaction, cost);
                    playerStats.GainReaction(reaction, SocialReactionSource.Sales, 1);
                    // Income is added only when player stats exist; reactions, portions and score
                    // are counted either way.
                    soldData.Income += playerStats.GetCakeValue(cost);
                }

                soldData.SocialQualityReactions.TryGetValue(reaction, out int count);
                soldData.SocialQualityReactions[reaction] = count + 1;
                // Portions of the whole stack are counted, rounded to the nearest whole number.
                soldData.Portions += Mathf.RoundToInt(cake.WholeStackCurrentPortionCount);
                soldData.Score += score;
                soldData.PastriesWasBought = true;

                // Removing the bottom cake takes the whole stack off sale for later clients.
                cakesForSale.Remove(cake);
                RemoveSoldStack(cake);
            }

            return soldData;
        }

        private void RemoveSoldStack(Cake bottomCake)
        {
            foreach (Cake cake in bottomCake.StackingComponent.GetWholeStackCakes())
            {
                // Each cake in the stack is unregistered from its spawn point before it is
                // destroyed.
                cake.OwnerSpawnPoint?.UnregisterMovable(cake);
                Destroy(cake.gameObject);
            }
        }
    }
}
