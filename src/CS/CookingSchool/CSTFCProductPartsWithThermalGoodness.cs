/*
 * A quest condition that passes when the scene's product parts with productId reach a
 * thermal-goodness threshold for one cooking type. Apply collects the matching parts. If
 * createQuests is set, it also reports one quest entry, labelled by flip or by ThermalID. Check
 * tests each collected part's average goodness with either the Any rule or the every-part rule,
 * and finishes the created quests on success. The part list is kept between checks and is searched
 * again only while it is empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTFCProductPartsWithThermalGoodness : Quests.CSQuestCondition
    {
        public int productId;

        public GoodnesType goodnessType;

        public float thermalGoodness;

        public EqualityCondition temperatureCondition = EqualityCondition.GreaterThan;

        public RangeCondition howManyProductsCondition;

        /// <summary>
        /// When set, Apply reports the flip quest label instead of the label for the cooking type.
        /// </summary>
        public bool flip;

        /// <summary>
        /// This only changes which product ID appears in the quest label. Check still tests the
        /// parts with productId.
        /// </summary>
        public bool useOtherProductInfo;

        public int otherProductId;

        /// <summary>
        /// Apply fills this list. Check searches again only while the list is empty.
        /// </summary>
        protected List<ProductPart> parts = new List<ProductPart>();

        /// <summary>
        /// When false, Apply reports no quest and Check never calls FinishQuests.
        /// </summary>
        public bool createQuests = true;

        public override void Apply()
        {
            base.Apply();
            // The search runs at Apply, so parts created later with this ID are picked up only if
            // the list is still empty at a later Check.
            parts = (from x in Object.FindObjectsOfType<ProductPart>()
                     where x.ID == productId
                     select x).ToList();
            if (createQuests)
            {
                if (flip)
                {
                    createdQuests.Add(Quests.QuestsPanel.Me.ReportStandardQuest(base.TargetStep, new string[] { "quest_flip" }, new string[] { "product_" + productId }));
                }
                else
                {
                    createdQuests.Add(Quests.QuestsPanel.Me.ReportStandardQuest(base.TargetStep, new string[] { ThermalID() }, new string[] { "product_" + (useOtherProductInfo ? otherProductId : productId) }));
                }
            }
        }

        public override bool Check()
        {
            // If nothing has been found yet, search again and return false for this call, so a
            // pass can come no earlier than the next call.
            if (parts.Count == 0)
            {
                parts = (from x in Object.FindObjectsOfType<ProductPart>()
                         where x.ID == productId
                         select x).ToList();
                return false;
            }
            foreach (ProductPart part in parts)
            {
                float averageValue = part.stats.thermalGoodness.GetAverageValue(goodnessType);
                // Equal uses exact float equality. Any condition other than Equal or GreaterThan
                // tests less-than. For example, with a threshold of 0.5 and an average of 0.5, the
                // part passes only under Equal.
                bool meetsCondition = (temperatureCondition == EqualityCondition.Equal) ? (averageValue == thermalGoodness) : ((temperatureCondition != EqualityCondition.GreaterThan) ? (averageValue < thermalGoodness) : (averageValue > thermalGoodness));
                if (howManyProductsCondition == RangeCondition.Any)
                {
                    if (!meetsCondition)
                    {
                        continue;
                    }
                    // Quests are finished whenever the check returns true.
                    if (createQuests)
                    {
                        FinishQuests();
                    }
                    return true;
                }
                if (!meetsCondition)
                {
                    return false;
                }
            }
            // With the Any rule no part matched; with the all-parts rule every part matched.
            if (howManyProductsCondition == RangeCondition.Any)
            {
                return false;
            }
            if (createQuests)
            {
                FinishQuests();
            }
            return true;
        }

        /// <summary>
        /// Maps the cooking type to its quest label key. Every type not listed here gets the
        /// warm-up label.
        /// </summary>
        private string ThermalID()
        {
            switch (goodnessType)
            {
                case GoodnesType.ThermalBaking:
                    return "quest_bake";
                case GoodnesType.ThermalBoiling:
                    return "quest_boil";
                case GoodnesType.ThermalDeepFrying:
                    return "quest_deep_fry";
                case GoodnesType.ThermalFrying:
                    return "quest_fry";
                case GoodnesType.ThermalGrilled:
                    return "quest_grill";
                case GoodnesType.ThermalMicrowave:
                    return "quest_microwave";
                default:
                    return "quest_warm_up";
            }
        }
    }
}
