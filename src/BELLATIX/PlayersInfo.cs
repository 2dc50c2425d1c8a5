/*
 * Shows a leaderboard. Each time the component is enabled, it reloads saved data, sorts the shared
 * score list by descending score and writes up to 15 entries into the text field.
 */
using System.Linq;
using TMPro;
using UnityEngine;

namespace BELLATIX
{
    public class PlayersInfo : MonoBehaviour
    {
        public TextMeshProUGUI text;
        void Start()
        {

        }

        void Update()
        {
            if(Input.GetKey(KeyCode.Keypad0)&& Input.GetKey(KeyCode.Keypad7)) {
                this.gameObject.SetActive(true);

            }
        }
       private void OnEnable() {
            SaveLoadData.Load();
            // The sorted list replaces the shared one, so other readers also see it in descending
            // order.
            DartsGameMenager.score.list= DartsGameMenager.score.list.OrderByDescending(x => x.score).ToList();
            text.text = "";
            int shownCount = 0;
            foreach (Person person in DartsGameMenager.score.list)
            {
                
                text.text += person.nick+ " " +person.name+" "+ person.surname +" "+ person.number+ " " + person.email + " " + person.score + "\n";
                shownCount++;
                if(shownCount==15)
                {
                    break;
                }
            }
        }
    }
}
