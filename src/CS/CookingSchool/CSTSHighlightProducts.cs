/*
 * Toggles the outline on every scene Product whose ID appears in ids, as a cooking-school setup or
 * finale step. AtFinale tells the caller which phase it belongs to, and the outline can optionally
 * be drawn with a different outline ID.
 */
namespace CS.CookingSchool
{
    using System.Linq;
    using UnityEngine;
    
    public class CSTSHighlightProducts : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        [SerializeField] public int[] ids = null;
        [SerializeField] bool onOff = true;
        [SerializeField] bool atFinale;
        public bool AtFinale => atFinale;
        
        [SerializeField] bool useCustomOutlineId;
        [SerializeField] int customOutlineId;
        
        public void Apply()
        {
            // Each product is matched by a linear Contains over ids, so an empty array matches no
            // product.
            var products = FindObjectsOfType<Product>().Where(x=>ids.Contains(x.ID));
            foreach (var p in products)
            {
                if (useCustomOutlineId)
                {
                    // The custom ID is swapped in only for this ShowOutline call and then
                    // restored, so the product keeps its own outline ID for later calls.
                    int original = p.OutlineID;
                    p.OutlineID = customOutlineId;
                    p.ShowOutline(onOff, false);
                    p.OutlineID = original;
                }
                else p.ShowOutline(onOff, false);
            }
        }
    }
}
