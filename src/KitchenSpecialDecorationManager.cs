/*
 * Manages special decorations that live as child objects and show a prefab loaded from an asset
 * bundle. FindSpecialDecorations collects and hides them, and a decoration's index in
 * SpecialDecorations is the level stored in saves. SetCoroutine tears down the shown prefab
 * instance and releases its bundle, then loads the bundle for the saved level, waits for it and
 * instantiates the prefab under that decoration. Install goes through
 * KitchenSceneSetter.ChangeDecoration, then switches the light set to the decoration's daytime
 * name before the fade-out.
 */
using System.Collections;
using System.Collections.Generic;


using UnityEngine;


using LanleTix;

using CS.GUI;
using CS.GUI.ScreenUI;

using System;
using System.Linq;

/// <summary>
/// Manager of special decorations whose prefabs are loaded from asset bundles
/// </summary>
public class KitchenSpecialDecorationManager : KitchenDecoration
{
	[HideInInspector] public List<KitchenSpecialDecoration> SpecialDecorations = new List<KitchenSpecialDecoration>();
	public LightSetManager lightSetManager;
	private KitchenSpecialDecoration _currentDecoration;

	/// <summary>
	/// Decoration being instantiated
	/// </summary>
	private GameObject CurrentDecorationInstance { get; set; }

	public override int CurrentID
	{
		get
		{
			// Returns 0 while no decoration is shown.
			if (_currentDecoration != null)
			{
				return _currentDecoration.ID;
			}
			return 0;
		}

		set => base.CurrentID = value;
	}

	public override void Install(int id, Action onInstallComplete = null)
	{
		if (SpecialDecorations.Any(d => d.ID == id))
		{
			var decToUnlock = SpecialDecorations.FirstOrDefault(d => d.ID == id);
			var index = SpecialDecorations.IndexOf(decToUnlock);
            if (ScreenGUI.Me != null)
            {
                ScreenGUI.Me.Locked = true;
            }
            Game.KitchenServices.KitchenInput.DisableClick();
            GUIKitchen.Me.FadeController.FadeIn(0.25f, delegate
			{
				// Reflection probes are not baked for this change. The callback runs once the
				// light set change completes and the fade-out has started.
				KitchenSceneSetter.Me.ChangeDecoration(
					this,
					index, false, () =>
					{
						lightSetManager.ChangeSet(
							decToUnlock.DaytimeName,
							() =>
							{
								GUIKitchen.Me.FadeController.FadeOut(0.75f, delegate
								{
                                    if (ScreenGUI.Me != null)
                                    {
                                        ScreenGUI.Me.Locked = false;
                                    }
                                    Game.KitchenServices.KitchenInput.EnableClick();
								});
								if (onInstallComplete != null)
								{
									onInstallComplete();
								}
							});
					});
			});
		}
	}


	public override KitchenDecoration.DecorationLevelSave Save(int level)
	{
		return new DecorationLevelSave() { level = level };
	}

	public override KitchenDecoration.DecorationLevelSave Save()
	{
		var save = new DecorationLevelSave();
		// With nothing shown, the save holds level 0, which selects the first special decoration
		// when it is read back.
		save.level = 0;
		if (_currentDecoration != null)
		{
			save.level = SpecialDecorations.IndexOf(_currentDecoration);
		}
		return save;
	}

	public override IEnumerator SetCoroutine(KitchenDecoration.DecorationLevelSave save)
	{
		yield return null;

		// The previous instance is destroyed and the decoration hidden before its bundle reference
		// is dropped and unused bundles are unloaded.
		if (_currentDecoration != null)
		{
			_currentDecoration.gameObject.SetActive(false);
			
			DestroyImmediate(CurrentDecorationInstance);
			
			Game.AssetBundles.DecreaseAssetBundleReferenceCount(_currentDecoration.AssetBundleName);
            Game.AssetBundles.UnloadUnusedAssetBundles();
            _currentDecoration = null;
        }

        // A level at or beyond the count leaves no decoration shown.
        if (save.level < SpecialDecorations.Count)
		{
			_currentDecoration = SpecialDecorations[save.level];
            
            // The bundle named here is the one released on the next teardown or in OnDestroy.
            Game.AssetBundles.LoadAssetBundle(_currentDecoration.AssetBundleName);
            
			yield return StartCoroutine(Game.AssetBundles.WaitUntilAllBundlesLoaded());

			var prefabInstance = Game.AssetBundles.LoadAsset<GameObject>(
				_currentDecoration.AssetBundleName,
				_currentDecoration.AssetBundlePrefabName);
			// The decoration object is shown even when the prefab fails to load.
			_currentDecoration.gameObject.SetActive(true);

			if (prefabInstance == null)
			{
				Debug.LogErrorFormat("[KitchenSpciealDecorationManager] Decoration prefab is null! Cannot load (bundles): '{0}' from '{1}'", _currentDecoration.AssetBundlePrefabName, _currentDecoration.AssetBundleName);
			}
			else
			{
				CurrentDecorationInstance = Instantiate(prefabInstance, _currentDecoration.transform);
			}
		}
		yield break;
	}

	public override List<int> GetIDs()
	{
		return this.SpecialDecorations.Select(d => d.ID).ToList();
	}

	public void FindSpecialDecorations()
	{
		SpecialDecorations.Clear();
		// Only direct children with an enabled component are taken, in child order, which fixes
		// each one's saved level.
		foreach (Transform child in transform)
		{
			var specialDecoration = child.GetComponent<KitchenSpecialDecoration>();
			if (specialDecoration != null && specialDecoration.enabled)
			{
				specialDecoration.gameObject.SetActive(false);
				SpecialDecorations.Add(specialDecoration);
			}
		}
	}

    protected virtual void OnDestroy()
    {
        // Drops the bundle reference of the shown decoration when this manager is destroyed.
        if (_currentDecoration != null)
        {
            Game.AssetBundles.DecreaseAssetBundleReferenceCount(_currentDecoration.AssetBundleName);
            Game.AssetBundles.UnloadUnusedAssetBundles();
        }
    }
}
