/*
 * Models one bakery customer: it holds demanded hashtags, optional cake-type requirements and a
 * list of guests, and from these it picks which checkout cakes to buy. The usual flow is
 * GenerateRequirements, then GenerateGuests (guest count and maximum portions both read the
 * requirement type), then AttachCakes to filter the checkout cakes, then GenerateSelectedCakesList
 * to choose a purchase. Portion bounds come from the guests: the minimum is the guest count and
 * the maximum is set by GenerateMaxPortionCount. The chosen cakes and the client are exposed
 * through SelectedCakesCollection, and Guest objects call back into CheckHashtagsMet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Baking.Checkout;
using Baking.ClientRequirements;
using JetBrains.Annotations;
using UnityEngine;
using LanleTix;

namespace Baking
{
    public class BakingClient
    {
        /// <summary>
        /// Used by requirements and by the portion rules; GetRequirementType returns Any when no
        /// CakeType requirement is present.
        /// </summary>
        [Flags]
        public enum IdentifyCakeTypesByClient
        {
            Cake = 0,
            Cookies = 1,
            Any = 2
        }

        /// <summary>
        /// Result of the last GenerateSelectedCakesList call; it is replaced with a new instance on
        /// every run.
        /// </summary>
        private ClientCakesCollections selectedCakesCollection = new ClientCakesCollections();

        /// <summary>
        /// Checked by CakeMeetRequirements, where a cake must pass every entry;
        /// GenerateRequirements appends, so each call can add another one.
        /// </summary>
        private List<IBakingClientRequirement> clientRequirements = new List<IBakingClientRequirement>();
        /// <summary>
        /// Written through the ref parameter of GetSelectedCakesBasedOn; true when the selected
        /// portions land between the minimal and maximal counts.
        /// </summary>
        private bool shouldBought = false;

        public ClientCakesCollections SelectedCakesCollection => selectedCakesCollection;
        public int ID { get; private set; }

        public List<string> hashtagsDemand { get; private set; }
        
        
        /// <summary>
        /// Cakes this client may buy; AttachCakes refills it and GenerateSelectedCakesList reorders
        /// and trims it.
        /// </summary>
        public List<Cake> AvailableCakes = new();
        /// <summary>
        /// -1 marks a value not yet drawn; GetPortionCount fills it once.
        /// </summary>
        private float portionCount = -1f;
        /// <summary>
        /// -1 until GenerateMaxPortionCount runs; until then MaximalPortionCount falls back to the
        /// guest count.
        /// </summary>
        private float maximalPortionCount = -1f;
        private List<Guest> guests = new();

        public bool ShouldBought => shouldBought;

        /// <summary>
        /// Leaves ID at 0 and hashtagsDemand null, so the hashtag members need the other
        /// constructor.
        /// </summary>
        public BakingClient()
        {
        }

        /// <summary>
        /// Copies the given hashtags into a new list, so later edits to the caller's list do not
        /// change the demand.
        /// </summary>
        public BakingClient(int id, List<string> hashtags)
        {
            ID = id;
            hashtagsDemand = new List<string>();
            foreach (string str in hashtags)
            {
                hashtagsDemand.Add(str);
            }
        }


        /// <summary>
        /// Counts demanded hashtags found in the given list; a hashtag listed twice in the demand
        /// counts twice. Example: demand [a, b, c] checked against [b, c, d] gives 2.
        /// </summary>
        public int CheckHashtagsMet(List<string> hashtagsToCheck)
        {
            int counter = 0;
            hashtagsDemand.ForEach(hash =>
            {
                if (hashtagsToCheck.Contains(hash))
                {
                    counter++;
                }
            });

            return counter;
        }

        /// <summary>
        /// Replaces AvailableCakes with only the cakes that pass every requirement; with no
        /// requirements all cakes are kept.
        /// </summary>
        public void AttachCakes(List<Cake> cakes)
        {
            AvailableCakes = new List<Cake>();
            cakes.ForEach(cake =>
            {
                if (CakeMeetRequirements(cake))
                {
                    AvailableCakes.Add(cake);
                }
            });
        }

        /// <summary>
        /// Shuffling before the sort randomises the order of cakes that tie on both sort keys,
        /// since LINQ ordering is stable.
        /// </summary>
        public void GenerateSelectedCakesList()
        {
            AvailableCakes.Shuffle();
            SortAvailableCakes();

            selectedCakesCollection = new ClientCakesCollections();
            
            bool hitMinimal = false;
            List<Cake> selectedCakes = GetSelectedCakesBasedOn(ref hitMinimal, ref shouldBought);
            
            // hitMinimal is never cleared once true, so this keeps dropping the current first cake
            // and retrying until a purchase fits the bounds or no cakes remain.
            while (hitMinimal && !shouldBought && AvailableCakes.Count > 0)
            {
                AvailableCakes.RemoveAt(0);
                selectedCakes = GetSelectedCakesBasedOn(ref hitMinimal, ref shouldBought);
            }
            
            // A failed attempt leaves the collection with an empty cake list, while the log below
            // still reports the attempted cakes.
            if (shouldBought)
            {
                selectedCakesCollection.cakes = selectedCakes;
            }
            else
            {
                selectedCakesCollection.cakes = new List<Cake>();
            }
            
            selectedCakesCollection.bakingClient = this;
            if (selectedCakes.Count > 0)
            {
                GenerateLog(selectedCakes, shouldBought);
            }
        }

        /// <summary>
        /// Greedy pass over AvailableCakes in their current order. Stacks of one portion or more
        /// are added while the total stays within the maximum; stacks below one portion collect in
        /// a separate buffer that joins the selection only when it sums to exactly 1 (floored to
        /// hundredths) and one more portion still fits. Buffered pieces that never reach 1 are
        /// dropped. Example: minimum 1, maximum 2, stacks 0.5 and 0.5: the second completes the
        /// buffer, both move into the selection, and shouldBought becomes true since 1 lies between
        /// 1 and 2.
        /// </summary>
        private List<Cake> GetSelectedCakesBasedOn(ref bool hitMinimal, ref bool shouldBought)
        {
            var selectedCakes = new List<Cake>();
            var cookies = new List<Cake>();
            for (int i = 0; i < AvailableCakes.Count; i++)
            {
                if (selectedCakes.Sum(x => x.WholeStackCurrentPortionCount) +
                    AvailableCakes[i].WholeStackCurrentPortionCount <= MaximalPortionCount)
                {
                    if (AvailableCakes[i].WholeStackCurrentPortionCount < 1)
                    {
                        if (Mathf.FloorToInt(cookies.Sum(x => x.WholeStackCurrentPortionCount) * 100) / 100f +
                            AvailableCakes[i].WholeStackCurrentPortionCount <= 1)
                        {
                            cookies.Add(AvailableCakes[i]);
                            float cookiesSum = Mathf.FloorToInt(cookies.Sum(x => x.WholeStackCurrentPortionCount) * 100) / 100f;
                            float selectedCakesSum = Mathf.FloorToInt(selectedCakes.Sum(x => x.WholeStackCurrentPortionCount) * 100) / 100f;
                            if (cookiesSum == 1 && selectedCakesSum+1 <= MaximalPortionCount)
                            {
                                cookies.ForEach(x => selectedCakes.Add(x));
                                cookies = new List<Cake>();
                            }
                        }
                    }
                    else
                    {
                        selectedCakes.Add(AvailableCakes[i]);
                    }
                }
                else
                {
                    // A stack that would exceed the maximum is skipped, and this flag then lets
                    // the caller's retry loop run.
                    hitMinimal = true;
                }

                // Stops as soon as the selection, measured in rounded portions floored to
                // hundredths, reaches the minimum.
                if (Mathf.FloorToInt(selectedCakes.Sum(x => x.WholeStackCurrentRoundedPortionCount) * 100) / 100f >=
                    MinimalPortionCount)
                {
                    hitMinimal = true;
                    break;
                }
            }

            // Rounding the sum up for the minimum test and down for the maximum test tolerates
            // float error; for example a sum of 2.999 counts as meeting a minimum of 3.
            shouldBought =
                Mathf.CeilToInt(selectedCakes.Sum(x => x.WholeStackCurrentPortionCount) * 100) / 100f >=
                MinimalPortionCount &&
                Mathf.FloorToInt(selectedCakes.Sum(x => x.WholeStackCurrentPortionCount) * 100) / 100f <=
                MaximalPortionCount;

            return selectedCakes;
        }

        /// <summary>
        /// Builds one Debug.Log line with the hashtags, the portion bounds, each selected cake's
        /// rounded portion count and the outcome.
        /// </summary>
        private void GenerateLog(List<Cake> selectedCakes, bool bought)
        {
            string logMessage = "";
            logMessage += "Client appear, Hashtags: ";
            hashtagsDemand.ForEach(x => logMessage += x + ", ");
            logMessage += " Min Portion: " + MinimalPortionCount + " Max portion " + MaximalPortionCount;
            logMessage += " Selected cakes with portions: ";
            selectedCakes.ForEach(x => logMessage += x.CurrentRoundedPortionCount + "-");
            logMessage += " Bought?: " + bought;
            Debug.Log(logMessage);
        }

        /// <summary>
        /// Orders cakes by how many of their top hashtags this client demands, then by larger
        /// current portion count.
        /// </summary>
        private void SortAvailableCakes()
        {
            AvailableCakes = AvailableCakes.OrderByDescending(x => CheckHashtagsMet(x.GetTopHashtags().Keys.ToList()))
                .ThenByDescending(x => x.CurrentPortionCount).ToList();
        }

        /// <summary>
        /// Draws at most one type requirement from the portions on checkout. Example: 5 cake
        /// portions and 1 cookie portion give chances 0.25 for cookies and 0.01 for cakes; a draw
        /// of 0.2 is above 0.01 but below 0.26, so a Cake requirement is added. Draws at or above
        /// the summed chance add nothing.
        /// </summary>
        public void GenerateRequirements(List<Cake> checkoutCakes)
        {
            float cakesAmount = BakingCheckoutAnalyzer.CakesPortionCount(checkoutCakes);
            float cookiesAmount = BakingCheckoutAnalyzer.CookiesPortionCount(checkoutCakes);
            
            float chanceForCakes = 0;
            float chanceForCookies = 0;
            
            if (cakesAmount < 2)
            {
                chanceForCookies = 0.01f;
            }
            else
            {
                chanceForCookies = 0.25f;
            }
            if (cookiesAmount < 2)
            {
                chanceForCakes = 0.01f;
            }
            else
            {
                chanceForCakes = 0.1f;
            }

            float random = UnityEngine.Random.value;
            
            // A draw below chanceForCakes adds a Cookies-type requirement.
            if (chanceForCakes > random)
            {
                clientRequirements.Add(new CakeType(){
                    Type = IdentifyCakeTypesByClient.Cookies
                });
            }
            else if(chanceForCakes+chanceForCookies > random)
            {
                clientRequirements.Add(new CakeType()
                {
                    Type = IdentifyCakeTypesByClient.Cake
                });
            }
        }

        /// <summary>
        /// An empty requirement list accepts every cake; otherwise the first failing requirement
        /// rejects it.
        /// </summary>
        public bool CakeMeetRequirements(Cake cake)
        {
            if (clientRequirements.Count == 0)
            {
                return true;
            }
            foreach (IBakingClientRequirement bakingClientRequirement in clientRequirements)
            {
                if (!bakingClientRequirement.IsCakeMeetRequirement(cake))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Uses the first CakeType requirement found; without one the client accepts Any type.
        /// </summary>
        public IdentifyCakeTypesByClient GetRequirementType()
        {
            if (clientRequirements.Any(x => x is CakeType))
            {
                var cakeType = clientRequirements.Find(x => x is CakeType);
                return (cakeType as CakeType).Type;
            }

            return BakingClient.IdentifyCakeTypesByClient.Any;
        }

        /// <summary>
        /// One portion per guest, so this is 0 before GenerateGuests runs.
        /// </summary>
        public float MinimalPortionCount => guests.Count;

        /// <summary>
        /// Drawn once from the float range between the minimal and maximal counts and cached, so
        /// later calls return the same value even if the guests change.
        /// </summary>
        public float GetPortionCount
        {
            get
            {
                if (this.portionCount == -1.0)
                    this.portionCount = UnityEngine.Random.Range(this.MinimalPortionCount, this.MaximalPortionCount);
                return this.portionCount;
            }
        }

        public float MaximalPortionCount
        {
            get
            {
                if (this.maximalPortionCount == -1.0)
                    return this.guests.Count;
                return this.maximalPortionCount;
            }
        }

        public List<Guest> Guests
        {
            get { return guests; }
        }

        /// <summary>
        /// Guest count and the maximum portion bound both depend on GetRequirementType, so
        /// requirements added after this call do not affect them. Guests are appended to any
        /// existing ones.
        /// </summary>
        public void GenerateGuests(List<string> availableHashtags, [NotNull] List<Cake> checkoutCakes)
        {
            int guestCount = RandomizeGuestCount(checkoutCakes);

            for (int i = 0; i < guestCount; i++)
            {
                guests.Add(new Guest(this, availableHashtags));
            }

            GenerateMaxPortionCount(guestCount);
        }

        /// <summary>
        /// Sets the upper portion bound from the guest count according to the requirement type.
        /// Examples: Cake with 10 guests gives min(17, 15) = 15 and with 14 guests 2*14-8 = 20;
        /// Cookies gives the total guest count plus 1; Any with 7 guests gives 10 and with 25
        /// guests max(24, 26) = 26.
        /// </summary>
        private void GenerateMaxPortionCount(int guestNumber)
        {
            switch (GetRequirementType())
            {
                case IdentifyCakeTypesByClient.Cake:
                    if (guestNumber < 5)
                        this.maximalPortionCount = 2 * guestNumber;
                    else if (guestNumber < 9)
                        this.maximalPortionCount = Mathf.Min(12, 2 * guestNumber);
                    else if (guestNumber < 13)
                        this.maximalPortionCount = Mathf.Min(17f,  1.5f * guestNumber);
                    else
                        this.maximalPortionCount = 2 * guestNumber - 8;
                    break;
                case IdentifyCakeTypesByClient.Cookies:
                    this.maximalPortionCount = this.guests.Count + 1;
                    break;
                default:
                    if (guestNumber == 1)
                        this.maximalPortionCount = 2 * guestNumber;
                    else if (guestNumber < 5)
                        this.maximalPortionCount = guestNumber + 2;
                    else if (guestNumber < 10)
                        this.maximalPortionCount = guestNumber + 3;
                    else if (guestNumber < 20)
                        this.maximalPortionCount = guestNumber + 4;
                    else
                        this.maximalPortionCount = Mathf.Max(24, guestNumber + 1);
                    break;
            }

            // Rounds the bound down to a multiple of 0.25; the values above are whole or half
            // numbers, so they pass through unchanged.
            this.maximalPortionCount -= this.maximalPortionCount % 0.25f;
        }

        /// <summary>
        /// Values other than the three cases fall back to the Any rule.
        /// </summary>
        private int RandomizeGuestCount(List<Cake> checkoutCakes)
        {
            switch (GetRequirementType())
            {
                case IdentifyCakeTypesByClient.Any:
                    return RandomizeGuestCountAny(checkoutCakes);
                case IdentifyCakeTypesByClient.Cake:
                    return RandomizeGuestCountCakes(checkoutCakes);
                case IdentifyCakeTypesByClient.Cookies:
                    return RandomizeGuestCountCookies(checkoutCakes);
            }

            return RandomizeGuestCountAny(checkoutCakes);
        }


        /// <summary>
        /// Up to 3 cookie portions gives one guest; otherwise the two integer ranges, whose upper
        /// bound is exclusive, give 1 to 5 guests.
        /// </summary>
        int RandomizeGuestCountCookies(List<Cake> checkoutCakes)
        {
            float cookies = BakingCheckoutAnalyzer.CookiesPortionCount(checkoutCakes);
            if (cookies <= 3f)
            {
                return 1;
            }
            
            return UnityEngine.Random.Range(1, 4) + UnityEngine.Random.Range(0, 3);
        }

        /// <summary>
        /// Below one cake portion or with fewer than three cakes, the guest count matches the
        /// biggest cake's rounded portions. Otherwise up to 3 portions gives 1 guest, up to 20
        /// gives 2 to 12, and more gives 4 to 13.
        /// </summary>
        int RandomizeGuestCountCakes(List<Cake> checkoutCakes)
        {
            float cakesAmount = BakingCheckoutAnalyzer.CakesPortionCount(checkoutCakes);
            Cake biggestCake = BakingCheckoutAnalyzer.FindBiggestCake(checkoutCakes);
            int cakesCount = BakingCheckoutAnalyzer.CakesCount(checkoutCakes);
            
            if (cakesAmount < 1 || cakesCount < 3)
            {
                return Mathf.RoundToInt(biggestCake.CurrentPortionCount);
            }

            if (cakesAmount <= 3f)
            {
                return 1;
            }

            if (cakesAmount <= 20)
            {
                return UnityEngine.Random.Range(1, 5) + UnityEngine.Random.Range(1, 5) + UnityEngine.Random.Range(0, 5);
            }
            
            return UnityEngine.Random.Range(2, 6) + UnityEngine.Random.Range(2, 6) + UnityEngine.Random.Range(0, 4);
        }

        /// <summary>
        /// Up to 3 cake portions gives 2 to 5 guests and up to 10 gives 2 to 12. Above that, a
        /// cake-dominated checkout uses the biggest cake's whole-stack portions rounded down;
        /// otherwise the result is 5 to 15.
        /// </summary>
        int RandomizeGuestCountAny(List<Cake> checkoutCakes)
        {
            float cakesAmount = BakingCheckoutAnalyzer.CakesPortionCount(checkoutCakes);
            if (cakesAmount <= 3f)
            {
                return UnityEngine.Random.Range(1, 4) + UnityEngine.Random.Range(1, 3);
            }
            
            if (cakesAmount <= 10f)
                return UnityEngine.Random.Range(1, 5) + UnityEngine.Random.Range(1, 5) + UnityEngine.Random.Range(0, 5);
            
            if (BakingCheckoutAnalyzer.GetDominant(checkoutCakes) == IdentifyCakeTypesByClient.Cake)
                return Mathf.FloorToInt(BakingCheckoutAnalyzer.FindBiggestCake(checkoutCakes).WholeStackCurrentPortionCount);
            
            return UnityEngine.Random.Range(3, 7) + UnityEngine.Random.Range(2, 7) + UnityEngine.Random.Range(0, 4);;
        }


        /// <summary>
        /// Pairs the chosen cakes with the client that picked them; filled by
        /// GenerateSelectedCakesList.
        /// </summary>
        public class ClientCakesCollections
        {
            public BakingClient bakingClient;
            public List<Cake> cakes = new List<Cake>();
        }
    }
}
