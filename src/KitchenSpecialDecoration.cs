/*
 * Holds the data for one special decoration. Each property reads from the template when one is
 * assigned and from its own serialized field otherwise, while the setters write only those fields,
 * so they have no effect on reads while a template is set.
 */
using UnityEngine;

public class KitchenSpecialDecoration : MonoBehaviour, IKitchenDecorationBase
{
    public KitchenDecorationScriptable template;

    [SerializeField] private int id;
    [SerializeField] private string locKey;
    [SerializeField] private int price;
    [SerializeField] private string textureName;
    [SerializeField] private string daytimeName;
    [SerializeField] private string assetBundleName;
    [SerializeField] private string assetBundlePrefabName;

    public int ID 
    {
        get => template == null ? id : template.iD;
        set => id = value;
    }
    public string LocKey 
    {
        get => template == null ? locKey : template.locKey;
        set => locKey = value;
    }
    public int Price 
    {
        get => template == null ? price : template.price;
        set => price = value; 
    }
    public int RealPrice
    {
        get
        {
            // The price is scaled by the decoration-price skill multiplier when that skill is
            // present, then rounded to the nearest integer; for example, 250 with 0.9 gives 225.
            float multiplier = 1f;
            if (SkillSystem.TryGetSkillStatic(out BetterDecorationPrices savings))
            {
                multiplier = savings.GetMultipler();
            }
            return Mathf.RoundToInt((Price * multiplier));
        }
    }
    public string TextureName 
    {
        get => template == null ? textureName : template.textureName; 
        set => textureName = value;
    }
    public string DaytimeName
    {
        get => template == null ? daytimeName : template.daytimeName;
        set => daytimeName = value;
    }
    public string AssetBundleName => assetBundleName;
    public string AssetBundlePrefabName => assetBundlePrefabName;

    void Start()
    {

    }
}
