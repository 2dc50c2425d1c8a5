/*
 * Fills the required Text once at Start with the platform type, " v." and VersionCheck.Version.
 */
using BC.GamingPlatforms;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class GUIVersionLabel : MonoBehaviour
{
	private void Start()
	{
		GetComponent<Text>().text = GamingPlatformManager.GamingPlatform.PlatformType.ToString() + " v." + VersionCheck.Version;
	}
}
