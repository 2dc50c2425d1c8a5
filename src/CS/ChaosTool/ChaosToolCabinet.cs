/*
 * Removes its own object in Awake unless three things hold: the platform call returns true, it
 * reports the DLC as purchased, and the game state has the Sandbox flag.
 */
using BC.GamingPlatforms;
using UnityEngine;

namespace CS.ChaosTool {
	public class ChaosToolCabinet : MonoBehaviour {
		private void Awake() {
			bool inAppPurchasesEnabled = GamingPlatformManager.InAppPurchases.IsDlcPurchased("chaosToolDlc", out bool isDlcPurchased);
			bool isSandboxModeActive = LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox);

			if ((!inAppPurchasesEnabled) || ((inAppPurchasesEnabled) && (!isDlcPurchased)) || ((inAppPurchasesEnabled) && (isDlcPurchased) && (!isSandboxModeActive))) {
				DestroyImmediate(gameObject);
			}
		}
	}
}
