/*
 * Builds TextMeshPro rich-text strings that show an icon from a named sprite atlas, wrapped in a
 * size tag. Tool, container and product icons are looked up by numeric id. Button icons map an
 * input action id through inputIcons to an icon name in the atlas of the current input library, so
 * the same text shows keyboard or controller glyphs. The scale comes from GetCorrectSize, keyed by
 * the atlas name that is actually used.
 */
using System.Globalization;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using LanleTix;
using Object = System.Object;

public class TextIconsBank : Singleton<TextIconsBank>
{
    public const string toolsSpriteAsset = "ToolsAtlas";
    public const string containersSpriteAsset = "ContainersAtlas";
    public const string productsSpriteAsset = "ProductsSpriteAtlas";
    public const string buttonsSpriteAssetName = "ButtonsAtlas";

    public InputIconCollectionDictionary inputIcons;

    private static string sizePattern = "<size={0}%>{1}</size>";
    private static string spritePattern = "<sprite=\"{0}\" name=\"{1}\">";
    
    private static readonly string[] mouseIconNames = new string[]{"Primary", "Seconday", "Middle", "Move", "PickRange", "Scroll", "Sort"};
    /// <summary>
    /// Custom input uses the same atlas as XOneController. A library missing from this map makes
    /// the indexer throw KeyNotFoundException.
    /// </summary>
    public static readonly InputLibraryStringDictionary inputSpriteAssets = new InputLibraryStringDictionary() {
                                                                                                                   {InputLibrary.KeyboardAndMouse, "KeyMouseAtlas"}, 
                                                                                                                   {InputLibrary.DualShockController, "PS4Atlas"},
                                                                                                                   {InputLibrary.XOneController, "XOneAtlas"},
                                                                                                                   {InputLibrary.Custom, "XOneAtlas"}
    };

    public string textIconStar;
    public string textIconFame;
    public string textIconArrow;
    public string textIconMoney;
    public string textIconCP;
    public string textIconMoneyWhite;
    public string textIconMoneyBlue;


    public string GetToolSprite(int id, float size = 1f)
    {
        return GetSpriteFromAsset(toolsSpriteAsset, id.ToString(), size);
    }

    public string GetContainerSprite(int id, float size = 1f)
    {
        return GetSpriteFromAsset(containersSpriteAsset, id.ToString(), size);
    }

    public string GetProductSprite(int id, float size = 1f)
    {
        return GetSpriteFromAsset(productsSpriteAsset, id.ToString(), size);
    }

    public string GetButtonSprite(string id, float size = 1)
    {
        // This indexes inputIcons directly, so an id missing from it throws, whereas
        // GetSpriteFromAsset with the buttons atlas name gives an empty icon name instead.
        return GetSpriteFromAsset(inputSpriteAssets[Game.Input.GetInputLibrary()], inputIcons[id][Game.Input.GetInputLibrary()], size);
    }

    public static string GetSpriteFromAsset(string spriteAssetName, string id, float size = 1f)
    {
        string sprite;
        if (spriteAssetName == buttonsSpriteAssetName)
        {
            // The generic buttons name is replaced by the current library's atlas before sizing,
            // so GetCorrectSize is keyed by that atlas: "PS4Atlas" falls to the default of 1, and
            // "KeyMouseAtlas" gives 1.2 for mouse icons.
            spriteAssetName = inputSpriteAssets[Game.Input.GetInputLibrary()];
            sprite = (GetSprite(spriteAssetName, Singleton<TextIconsBank>.Me.inputIcons.ContainsKey(id) ? Singleton<TextIconsBank>.Me.inputIcons[id][Game.Input.GetInputLibrary()] : string.Empty));
        }
        else
        {
            sprite = GetSprite(spriteAssetName, id);
        }

        // Example: GetSpriteFromAsset("ToolsAtlas", "5") yields <size=130%><sprite="ToolsAtlas"
        // name="5"></size>.
        return FormatSize(GetCorrectSize(spriteAssetName, id), sprite);
    }

    public static string FormatSize(float sizeMultiplier, string text)
    {
        // Example: a multiplier of 1.3 gives "<size=130%>…</size>", with a dot decimal in every
        // culture.
        return string.Format(sizePattern, (sizeMultiplier * 100).ToString(CultureInfo.InvariantCulture), text);
    }

    public static string GetSprite(string spriteAssetName, string iconName)
    {
        return string.Format(spritePattern, spriteAssetName, iconName);
    }

    private static float GetCorrectSize(string spriteAssetName, string id)
    {
        switch (spriteAssetName)
        {
            case toolsSpriteAsset:
                return 1.3f;
            case containersSpriteAsset:
                return 1.3f;
            case productsSpriteAsset:
                return 1.3f;
            case buttonsSpriteAssetName:
                return 1.1f;
            default:
                return 1f;
            // This case is reached only for the keyboard-and-mouse atlas. Ids containing one of
            // mouseIconNames get 1.2; any other id breaks out to the final return of 1.
            case "KeyMouseAtlas":
                if (ContainsName(id, mouseIconNames))
                {
                    return 1.2f;
                }
                break;
        }

        return 1f;
    }

    private static bool ContainsName(string id, string[] names)
    {
        foreach (var name in names)
        {
            // This is a case-sensitive substring test, so an id such as "MousePrimaryHold" matches
            // "Primary".
            if (id.Contains(name))
            {
                return true;
            }
        }

        return false;
    }
}
