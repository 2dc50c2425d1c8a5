/*
 * Accepts a held or bought Product only when its ID equals the serialized productID; null or any
 * other type fails.
 */
namespace CS.Quests
{
    public class CSQCHoldProduct : CSQCHoldObjectBase
    {
        [UnityEngine.SerializeField] private int productID;

        protected override bool IsObjectCorrect(object targetObject)
        {
            var product = targetObject as Product;

            if (product == null || product.ID != productID)
            {
                return false;
            }

            return true;
        }
    }
}
