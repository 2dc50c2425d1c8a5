/*
 * A setup or finale step that grants the player money, fame, cooking points and fame levels. Apply
 * either forces cash to money or adds money to it. It then adds each positive amount and raises
 * the fame level fameLevels times through UpFameLevel.
 */
using UnityEngine;
using WI;

namespace CS.CookingSchool
{
    public class CSTSGrantResources : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement, ICookSchoolTaskSetupElement
    {
        [Tooltip("Set - true, Add - false")]
        public bool SetOrAddMoney = false;

        public int money;

        public int fame;

        public int cookPoints;

        public int fameLevels;

        public int perkPoints;

        public bool atTaskFinish;

        public bool AtFinale => atTaskFinish;

        public void Apply()
        {
            // In set mode, cash is forced to money even when money is zero or negative. In add
            // mode, only a positive amount is added.
            if (SetOrAddMoney)
            {
                PlayerStats.Me.ForceSetCash(money);
            }
            else if (money > 0)
            {
                PlayerStats.Me.ChangeCash(money, PlayerStats.CashType.GODDEVIT);
            }
            if (fame > 0)
            {
                PlayerStats.Me.ChangeFame(fame);
            }
            if (cookPoints > 0)
            {
                PlayerStats.Me.AddCookingPoints(cookPoints);
            }
            if (fameLevels > 0)
            {
                for (int i = 0; i < fameLevels; i++)
                {
                    UpFameLevel();
                }
            }
        }

        private void UpFameLevel()
        {
            // Moves fame into the next level and then sets that level. The level after next is
            // used to place fame halfway into the next range.
            FameInfo fameLevelInfo = Constants.Me.GetFameLevelInfo(PlayerStats.Me.fameLevel + 1);
            FameInfo levelAfterNextInfo = Constants.Me.GetFameLevelInfo(PlayerStats.Me.fameLevel + 2);
            // Past the second-to-last level, a fixed 25 over the next minimum is used instead. For
            // example, with next min 100, after-next min 161 and fame 80: change = 100 - 80 +
            // ceil(30.5) = 51, so fame ends at 131.
            if (fameLevelInfo.level <= Constants.Me.fameInfos.Count - 2)
            {
                PlayerStats.Me.ChangeFame(fameLevelInfo.minFame - PlayerStats.Me.fame + Mathf.CeilToInt((levelAfterNextInfo.minFame - fameLevelInfo.minFame) * 0.5f));
            }
            else
            {
                PlayerStats.Me.ChangeFame(fameLevelInfo.minFame - PlayerStats.Me.fame + 25);
            }
            PlayerStats.Me.ChangeFameLevel(fameLevelInfo);
        }
    }
}
