/*
 * Archive tile for a regular served dish, filled from RegularDishTileData. It shows the title,
 * experience and money rewards and the rating. Its info button opens the dish's details through
 * the data.
 */
namespace Sushi.GUI.Phone.Orders
{
    public class GUIRegularDishTile : GUIArchiveDishTile<RegularDishTileData>
    {
        protected override void Awake()
        {
            base.Awake();
            
            infoButton.onClick.AddListener(ShowDetails);
        }
        
        private void ShowDetails()
        {
            Data.ShowDetails();
        }

        protected override void ApplyValues(int index, RegularDishTileData data)
        {
            titleLabel.text = data.TitleLocId;
            xpRewardLabel.text = data.XpReward.ToString();
            moneyRewardLabel.text = data.MoneyReward.ToString();
            dishRating.Show(data.Rating);
        }
    }
}
