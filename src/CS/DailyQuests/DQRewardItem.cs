/*
 * Displays one reward amount as text, hiding the item when the amount is zero or less.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CS.DailyQuests
{
    public class DQRewardItem : MonoBehaviour
    {
        [SerializeField]
        Text txtValue;

        public void Init(int value)
        {
            this.gameObject.SetActive(value > 0);
            txtValue.text = value.ToString();
        }
    }
}
