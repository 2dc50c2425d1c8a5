/*
 * Represents a kitchen decoration slot whose looks come from a list of levels built from
 * scriptable templates. Each level supplies a material that is loaded lazily from the decorations
 * asset bundle. Install fades the screen, locks input and passes the level index to
 * KitchenSceneSetter.ChangeDecoration, which stores the save and later calls SetCoroutine to put
 * that level's material on every listed renderer. Save and Save(int) produce the level index that
 * SetCoroutine reads back, so a level's position in levels is its saved identity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using LanleTix;

using CS.GUI;
using CS.GUI.ScreenUI;

public class KitchenSceneDecoration : KitchenDecoration
{
    [Serializable]
    public class DecorationLevel : KitchenDecoWithInterface
    {
        /// <summary>
        /// Copies the identity, localisation key, texture name and price from the template; the
        /// material is not loaded here.
        /// </summary>
        public DecorationLevel(KitchenDecorationScriptable template)
        {
            this.ID = template.iD;
            this.LocKey = template.locKey;
            this.TextureName = template.textureName;
            this.Price = template.price;
        }

        private Material material;

		public Material Material
		{
			get
            {
                // The material is loaded once, on first read, using the asset name "M" plus
                // TextureName. A failed load logs an error, returns null and is tried again on the
                // next read.
                if (this.material == null)
                {
                    this.material = Game.AssetBundles.LoadAsset<Material>(AssetBundleType.DECORATIONS, "M"+this.TextureName);
                    if (this.material == null)
                    {
                        Debug.LogError("Missing material: " + "M" + this.TextureName);
                    }
                }
                return this.material;
            }
			set
            {
                this.material = value;
            }
		}

		public KitchenDecoration.DecorationLevelSave Save()
		{
			return new DecorationLevelSave();	
		}
    }

    public List<Renderer> renderers;
    [HideInInspector]
    public List<KitchenSceneDecoration.DecorationLevel> levels;
    public List<KitchenDecorationScriptable> levelsObjects;
    public Camera previewCamera;
    
    private KitchenSceneDecoration.DecorationLevel currentLevel;

    /// <summary>
    /// Rebuilds levels from levelsObjects on every Start, so level order and indices follow
    /// levelsObjects.
    /// </summary>
    private void Start()
    {
        levels.Clear();
        foreach (KitchenDecorationScriptable levelObject in levelsObjects)
            this.levels.Add(new KitchenSceneDecoration.DecorationLevel(levelObject));
    }

    public override int CurrentID => CurrentLevel.ID;

    public KitchenSceneDecoration.DecorationLevel CurrentLevel
    {
        get
        {
            // With no level chosen yet, the first level becomes current; with an empty list the
            // result stays null.
            if (this.currentLevel == null && this.levels.Count > 0)
            {
                this.currentLevel = this.levels[0];
            }
            return this.currentLevel;
        }
        private set
        {
            currentLevel = value;
        }
    }

    public override void Install(int decoID, Action onInstallComplete = null)
    {
        // The level index, not the ID, is passed on. An unknown ID does nothing, and
        // onInstallComplete is then never called.
        var index = this.levels.FindIndex(d => d.ID == decoID);
        if (index != -1)
        {
            if (ScreenGUI.Me != null)
            {
                ScreenGUI.Me.Locked = true;
            }
            Game.KitchenServices.KitchenInput.DisableClick();
            GUIKitchen.Me.FadeController.FadeIn(0.25f, () => 
            {
                KitchenSceneSetter.Me.ChangeDecoration(this, index, true, delegate
                {
                    GUIKitchen.Me.FadeController.FadeOut(0.75f, delegate
                    {
                        if (ScreenGUI.Me != null)
                        {
                            ScreenGUI.Me.Locked = false;
                        }
                        Game.KitchenServices.KitchenInput.EnableClick();
                    });
                    // The caller's callback runs as soon as the fade-out starts, before input is
                    // unlocked at the end of the fade.
                    if (onInstallComplete != null)
                    {
                        onInstallComplete();
                    }
                });
            });
           
        }
    }

    public int DecorationIndex(KitchenSceneDecoration.DecorationLevel level)
    {
        return this.levels.IndexOf(level);
    }

    public override IEnumerator SetCoroutine(KitchenDecoration.DecorationLevelSave save)
    {
        yield return null;

        // A null save, or a level at or beyond the level count, leaves the renderers untouched.
        if (save != null && this.levels.Count > save.level)
        {
            this.CurrentLevel = this.levels[save.level];
            // Only the floor decoration updates whether fire can spread on the floor, using the
            // chosen level's ID.
            if (type == DecorationType.FLOOR)
            {
                FireManager.Me.FloorIsBurnable = DecorationManager.Me.FlamableDecorations.Contains(levels[save.level].ID);
            }
			foreach (Renderer rend in this.renderers.Where(e => !e.IsNull()))
			{
                if (rend == null)
                {
                    Debug.LogError("Missing renderer (KitchenSceneDecoration)");
                }
                else
                {
					Material current = rend.material;

					var shader = levels[save.level].Material.shader;
					// For this shader, the stain opacity and stain mask are read from a copy of
					// the renderer's current material and written onto the new one, so stains
					// survive the swap.
					if (shader.name == "StandardWithMask")
					{
						var cached = new Material(rend.material);
						rend.material = levels[save.level].Material;
						rend.material.SetFloat("_StainOpacity", cached.GetFloat("_StainOpacity"));
						rend.material.SetTexture("_StainMaskMap", cached.GetTexture("_StainMaskMap"));
					}
					else
					{
						rend.material = levels[save.level].Material;
					}
                }
			}
        }
        yield break;
    }

    public Material CloneMaterialProperties(Material mFirst, Material mSecond)
    {
        return mFirst;
    }

    public override KitchenDecoration.DecorationLevelSave Save(int level)
    {
        // Takes the current save and overwrites its level, so the returned level can differ from
        // the one shown.
        var result = Save();
        result.level = level;
        return result;
    }
    #region ... For kitchen ...
    public override KitchenDecoration.DecorationLevelSave Save()
    {
        // Reading CurrentLevel first sets the currentLevel field used on the next line. For
        // example, with levels A, B and C and B current, the save holds level 1.
        var save = this.CurrentLevel.Save();
        save.level = this.levels.IndexOf(currentLevel);
        return save;
    }
    #endregion ... For kitchen ...

    public override List<int> GetIDs()
    {
        return this.levels.Select( d => d.ID).ToList();
    }
}
