/*
 * Tracks a timed streak of filled containers. Each time a container reports a product added and is
 * now full, the handler filters that product and records it with an age counter. Activate
 * subscribes to the static ProductAdded event and starts a coroutine that ages every recorded
 * entry once a second, and Deactivate undoes both. The quest completes when a new qualifying fill
 * arrives while the oldest of the last bemarsToFullfill - 1 recorded entries is still younger than
 * timeInSeconds. Recorded entries are kept across saves through the nested save type.
 */
namespace Pizza
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    [CreateAssetMenu(fileName = "AddToBemarInTimePizzaQuest", menuName = "Pizza/Quests/AddToBemarInTimePizzaQuest")]
    public class AddToBemarInTimePizzaQuest : PizzaQuest
    {
        [SerializeField]
        private int bemarsToFullfill;
        [SerializeField]
        private int timeInSeconds;
        [SerializeField]
        private List<int> productsIds;
        [SerializeField]
        private List<string> productsCategories;

        private Coroutine tickingCoroutine;
        /// <summary>
        /// Entries stay in insertion order, so index 0 is the oldest one still held; each entry's
        /// seconds counts up from zero from the moment it was added.
        /// </summary>
        private List<SecondsAndBemar> secondsAndBemars = new List<SecondsAndBemar>();

        protected override object[] GetLocalizationParams()
        {
            // Format arguments: {0} is the number of entries currently held, {1} the target count,
            // {2} the time window in seconds.
            return new object[] { secondsAndBemars.Count, bemarsToFullfill, timeInSeconds };
        }

        public override string GetDebug()
        {
            var sb = new StringBuilder();
            sb.Append("value: ").Append(value).AppendLine();
            sb.Append("bemarsToFullfill: ").Append(bemarsToFullfill).AppendLine();
            sb.Append("timeInSeconds: ").Append(timeInSeconds).AppendLine();
            sb.Append("productsIds: ").AppendLine();
            foreach (var item in productsIds)
            {
                sb.Append(item).Append(" ");
            }
            sb.Append("productsCategories").AppendLine();
            foreach (var item in productsCategories)
            {
                sb.Append(item).Append(" ");
            }
            sb.Append("secondsAndBemars").AppendLine();
            foreach (var item in secondsAndBemars)
            {
                sb.Append("s: ").Append(item.seconds).Append(" id: ").Append(item.bemarId).Append(" productInBemar: ").Append(item.productInBemar).AppendLine();
            }

            return sb.ToString();
        }

        public override void Activate(Action<PizzaQuest> onCompleted, bool reset)
        {
            base.Activate(onCompleted, reset);

            BemarContainsComponent.ProductAdded += BemarContainsComponent_ProductAdded;

            // The coroutine is started before the reset clear below; it reads the field on every
            // tick, so a later clear or a list replaced by Load is still picked up.
            tickingCoroutine = Game.Coroutines.StartCoroutine(Tick());

            if (reset)
            {
                value = 0;
                secondsAndBemars.Clear();
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();

            BemarContainsComponent.ProductAdded -= BemarContainsComponent_ProductAdded;

            Game.Coroutines.StopCoroutine(tickingCoroutine);
        }

        private IEnumerator Tick()
        {
            while (true)
            {
                // Runs once per second of scaled game time, because WaitForSeconds follows
                // Time.timeScale.
                for (int i = 0; i < secondsAndBemars.Count; i++)
                {
                    secondsAndBemars[i].seconds++;
                }

                yield return new WaitForSeconds(1f);
            }
        }

        /// <summary>
        /// A product qualifies if its id is listed, if any of its "pizza" categories is listed, or
        /// if both lists are empty; it is then rejected if a held entry already has the same
        /// product, so held entries carry distinct products.
        /// </summary>
        private void AddBemarToList(BemarBase bemar, int productId, BemarContainsComponent.AddType addType, float quantity)
        {
            bool shouldAdd = false;


            if (productsIds.Contains(productId))
            {
                shouldAdd = true;
            }

            var productCategories = Game.Configurations.Common.Products.GetProductCategories(productId, "pizza");
            if (productsCategories.Intersect(productCategories).Count() > 0)
            {
                shouldAdd = true;
            }

            if (productsIds.Count == 0 && productsCategories.Count == 0)
            {
                shouldAdd = true;
            }

            if (secondsAndBemars.Any(s => s.productInBemar == productId))
            {
                shouldAdd = false;
            }

            if (shouldAdd)
            {
                // Example with bemarsToFullfill 3 and timeInSeconds 60: with two entries held, a
                // third qualifying fill completes the quest if the oldest entry is under 60
                // seconds old; otherwise the oldest is dropped and the new fill appended at age 0,
                // so the window slides forward.
                if (secondsAndBemars.Count >= bemarsToFullfill - 1)
                {
                    if (secondsAndBemars[0].seconds < timeInSeconds)
                    {
                        Complete();
                    }
                    else
                    {
                        secondsAndBemars.RemoveAt(0);
                        secondsAndBemars.Add(new SecondsAndBemar { bemarId = bemar.GlobalId, productInBemar = productId });
                    }
                }
                else
                {
                    secondsAndBemars.Add(new SecondsAndBemar { bemarId = bemar.GlobalId, productInBemar = productId });
                }
            }
        }

        private void BemarContainsComponent_ProductAdded(BemarBase bemar, int productId, BemarContainsComponent.AddType addType, float quantity)
        {
            // Only additions that leave the container full are considered.
            if (bemar.IsFull)
            {

                var secondsAndBemar = secondsAndBemars.FirstOrDefault(s => s.bemarId == bemar.GlobalId);

                // A container already held with the same product is ignored, so topping it up
                // again does not restart its age; a different product removes its entry and the
                // fill is reconsidered from age 0.
                if (secondsAndBemar != null)
                {
                    if (secondsAndBemar.productInBemar != productId)
                    {
                        secondsAndBemars.Remove(secondsAndBemar);
                        AddBemarToList(bemar, productId, addType, quantity);
                    }
                }
                else
                {
                    AddBemarToList(bemar, productId, addType, quantity);
                }
            }
        }

        public override PizzaQuestSave Save()
        {
            return new AddToBemarInTimePizzaQuestSave(Id, value, secondsAndBemars);
        }

        public override void Load(PizzaQuestSave save)
        {
            base.Load(save);

            if (save is AddToBemarInTimePizzaQuestSave timeSave)
            {
                // The base call has already restored the progress value; this restores the held
                // entries with the ages they had when saved.
                secondsAndBemars = timeSave.seconds;
            }
        }

        /// <summary>
        /// One held full container: seconds since it was recorded, its global id and the product
        /// that filled it.
        /// </summary>
        public class SecondsAndBemar
        {
            public int seconds;
            public int bemarId;
            public int productInBemar;
        }

        public class AddToBemarInTimePizzaQuestSave : PizzaQuestSave
        {
            public List<SecondsAndBemar> seconds;

            public AddToBemarInTimePizzaQuestSave() : base() { }
            public AddToBemarInTimePizzaQuestSave(int questId, float value, List<SecondsAndBemar> seconds) : base(questId, value)
            {
                this.seconds = seconds;
            }
        }

    }
}
