/*
 * Accepts a held ProductPart only when its ID equals the serialized productID; null or any object
 * that is not a ProductPart fails.
 */
namespace CS.Quests
{
    public class CSQCHoldProductPart : CSQCHoldObjectBase
    {
        [UnityEngine.SerializeField] private int productID;

        protected override bool IsObjectCorrect(object targetObject)
        {
            var productPart = targetObject as ProductPart;

            if (productPart == null || productPart.ID != productID)
            {
                return false;
            }

            return true;
        }
    }
}
