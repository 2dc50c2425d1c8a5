/*
 * Shop sound theme asset, created from the asset menu, that overrides PresentationIcon with a
 * serialized sprite; everything else comes from ShopStandardItem.
 */
using Configuration;
using UnityEngine;

[CreateAssetMenu(fileName = "SoundTheme", menuName = "CS/Shop/SoundTheme")]
[HelpURL("http://wiki.example/index.php?title=Class_SoundThemeStandardItem")]
public class SoundThemeStandardItem : ShopStandardItem
{
    [HelpBox(@"Sound item easily added by using CreateAssetMenu.
Contains icon which is presented in shop and list of sounds.
Place in proper SOUND THEME asset bundle.", HelpBoxMessageType.Info)]
    [SerializeField]
    private Sprite presentationIcon;
    
    public override Sprite PresentationIcon
    {
        get { return presentationIcon; }
    }
}
