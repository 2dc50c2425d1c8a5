/*
 * Coordinates the kitchen scene by switching groups of behaviours and game objects between load
 * and play, applying every decoration's saved level from PlayerStats, and baking reflection
 * probes. ChangeDecoration writes a decoration's new save into PlayerStats.Me.currentDecoration
 * and then reruns SetDecorationCoroutine. That coroutine fills any missing or null entry with a
 * default save, runs each decoration's SetCoroutine in turn, optionally bakes, and then calls
 * back. The decoration list is taken from DecorationManager in Start, so decoration work needs
 * Start to have run.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;


using DG.Tweening;

using UnityEngine;
using UnityEngine.SceneManagement;

using LanleTix;

using CS.GUI;
using CS.GUI.ScreenUI;
using WI;

public class KitchenSceneSetter : MonoBehaviour
{
	/// <summary>
	/// Cached instance: Awake sets it, OnDestroy clears it, and a read while it is null searches
	/// the scene.
	/// </summary>
	static KitchenSceneSetter me;
	public static KitchenSceneSetter Me
	{
		get
		{
			if(me == null)
				me = FindObjectOfType<KitchenSceneSetter>();
			return me;
		}
	}

	public List<Behaviour> activeAfterLoad;
	public List<Behaviour> inactiveAfterLoad;
	public List<Behaviour> activeDuringLoad;

	public List<GameObject> activeAfterLoadGameObjects;
	public List<GameObject> inactiveAfterLoadGameObjects;
	public List<GameObject> activeDuringLoadGameObjects;

	List<KitchenDecoration> kitchenDecoration;
	public List<KitchenDecoration> KitchenDecoration
	{
		get { return kitchenDecoration; }
	}

    public Camera mainCam;

	[HideInInspector]
	[SerializeField]
	private List<Renderer> reflectionRenderers = new List<Renderer>();
    
	void Awake()
	{
		me = this;
	}

	private void Start()
	{
		// Without a DecorationManager the list is empty, so no decorations are saved or applied.
		kitchenDecoration = DecorationManager.Me?.GetAllDecorations() ?? new List<KitchenDecoration>();
    }

	void OnDestroy()
	{
		me = null;
	}

	public void SetLoadScreen(bool active)
	{
		activeDuringLoad.ForEach(c => c.enabled = active);
		activeDuringLoadGameObjects.ForEach(go => go.SetActive(active));
	}

	public IEnumerator SetKitchen(bool active = true)
	{
        yield return null;
		// Objects in the inactive lists are set to the opposite of active, while the
		// active-after-load lists follow active. Decorations are applied in between, before the
		// after-load objects are enabled.
		if (!inactiveAfterLoad.IsNullOrEmpty())
		{
			foreach (Behaviour behaviour in inactiveAfterLoad)
            {
				if(behaviour != null)
					behaviour.enabled = !active;
			}
		}

		if (!inactiveAfterLoadGameObjects.IsNullOrEmpty())
		{
			foreach (GameObject gameObject in inactiveAfterLoadGameObjects)
			{
				if (gameObject != null)
					gameObject.SetActive(!active);
			}
		}

		if (active)
		{
			yield return StartCoroutine(SetDecorationCoroutine(true));
		}

		if (!activeAfterLoad.IsNullOrEmpty())
			activeAfterLoad.ForEach(c => c.enabled = active);
		if (!activeAfterLoadGameObjects.IsNullOrEmpty())
			activeAfterLoadGameObjects.ForEach(go => go.SetActive(active));

		// The cursor is locked and hidden while the kitchen is active, and freed and shown
		// otherwise.
		Game.KitchenServices.KitchenInput.CursorLocked = active;
		Game.KitchenServices.KitchenInput.CursorVisible = !active;

		SetMainCameraSeesAnything(active);
	}

	/// <summary>
	/// Get the index of the sender's renderer in the reflection renderer list.
	/// </summary>
	/// <param name="sender"></param>
	/// <returns>ID</returns>
	public int GetIDFromReflectionList(GameObject sender)
	{
		// The renderer is looked for on the sender, then its children, then its parents. The
		// result is its position in reflectionRenderers by reference, or -1 when it is absent.
		var newRender = sender.GetComponent<Renderer>();
		if (newRender == null)
		{
			newRender = sender.GetComponentInChildren<Renderer>();
		}

		if (newRender == null)
		{
			newRender = sender.GetComponentInParent<Renderer>();
		}

		if (newRender == null)
		{
			Debug.LogError("Sender without render");
			return -1;
		}
		int i = 0;
		foreach (var rend in reflectionRenderers)
		{
			if (rend == newRender)
			{
				return i;
			}
			i++;
		}
		return -1;
	}

	public void SetRender(GameObject sender, int position)
	{
		// Falls back to the first renderer found among the children. The position must already be
		// a valid index into reflectionRenderers, or the assignment throws.
		var rend = sender.GetComponent<Renderer>();
		if (rend == null)
		{
			rend = sender.GetComponentsInChildren<Renderer>()[0];
		}
		reflectionRenderers[position] = rend;
	}

    /// <summary>
    /// Change level decoration
    /// </summary>
    /// <param name="decoration">Decoration to change</param>
    /// <param name="level">Level of new decoration</param>
    /// <param name="bakeDecoration">Do you want to bake reflection probes ?, ignored for non reflections probes</param>
    /// <param name="onComplete">Callback onComplete</param>
	public void ChangeDecoration(KitchenDecoration decoration, int level,
		bool bakeDecoration, System.Action onComplete)
	{
		// The save is written before the coroutine starts, so the reapplication below reads the
		// new level.
		PlayerStats.Me.currentDecoration[decoration.type] = decoration.Save(level);
		StartCoroutine(SetDecorationCoroutine(bakeDecoration, onComplete));
    }

	#region ... For kitchen ...
	public void SaveDecorations()
	{
		foreach (var decoration in kitchenDecoration)
		{
			PlayerStats.Me.currentDecoration[decoration.type] = decoration.Save();
		}
	}
	#endregion ... For kitchen ...

    /// <summary>
    /// Install decorations
    /// </summary>
    /// <param name="bakeDecoration">Do you want to bake reflection probes ?</param>
    /// <param name="onComplete">Callback onComplete</param>
    /// <returns></returns>
	private IEnumerator SetDecorationCoroutine(bool bakeDecoration, System.Action onComplete = null)
	{
		foreach (KitchenDecoration.DecorationType ty in System.Enum.GetValues(typeof(KitchenDecoration.DecorationType)))
		{
			// Each decoration type gets an entry. A missing key, or a null entry, gets the save of
			// the first decoration of that type; if there is no such decoration, the entry stays
			// null.
			if (!PlayerStats.Me.currentDecoration
				.ContainsKey(ty))
			{
				//Load default
				KitchenDecoration.DecorationLevelSave defaultSave = null;
				foreach (var k in Me.KitchenDecoration)
				{
					if (k.type == ty)
                    {
						defaultSave = k.Save();
                        break;
                    }
				}

				PlayerStats.Me.currentDecoration.Add(ty, defaultSave);
			}
			else if(PlayerStats.Me.currentDecoration[ty] == null)
			{
				PlayerStats.Me.currentDecoration[ty] = Me.KitchenDecoration.Where(dl => dl.type == ty).FirstOrDefault()?.Save();
			}
		}

		// Decorations are set one after another, each finishing before the next starts.
		foreach (var deco in kitchenDecoration)
		{
			yield return StartCoroutine(deco.SetCoroutine(PlayerStats.Me.currentDecoration[deco.type]));
		}
		if (bakeDecoration)
		{
			yield return StartCoroutine(BakeDecorationCoroutine());
		}

		if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>
	/// Starts <see cref="BakeDecorationCoroutine(System.Action)"/>.
	/// </summary>
	public void StartBakingDecoration(System.Action onBakeEnd = null)
	{
		StartCoroutine(BakeDecorationCoroutine(onBakeEnd));
	}

	public IEnumerator BakeDecorationCoroutine(System.Action onBakeEnd = null)
	{
		yield return null;

		// Every renderer is switched off, remembering which were on, and only the reflection
		// renderers are shown, so the probes capture just those.
		List<Renderer> enabledRenderers = new List<Renderer>();
		foreach (var render in FindObjectsOfType<Renderer>())
		{
			if (render.enabled)
			{
				enabledRenderers.Add(render);
			}
			render.enabled = false;
		}
		for (int i = 0; i < reflectionRenderers.Count; i++)
		{
			Renderer rend = reflectionRenderers[i];
			if(rend != null)
				rend.enabled = true;
		}

		yield return null;
		yield return null;
		var reflecs = FindObjectsOfType<ReflectionProbe>();
		// Each active probe is rendered in turn, and the next starts only when the previous one
		// reports that it has finished.
		foreach (var refl in reflecs)
		{
			if(refl.isActiveAndEnabled)
			{
				var id = refl . RenderProbe();
                yield return new WaitUntil(() => refl.IsFinishedRendering(id));
            }
			
		}
		yield return null;
		yield return null;
		foreach (var rend in reflectionRenderers)
		{
			if (rend != null)
				rend.enabled = false;
		}
		// Only renderers that were on before the bake are switched back on; reflection renderers
		// end disabled unless they were among them.
		foreach (var render in enabledRenderers)
		{
			if (render != null)
			{
				render.enabled = true;
			}
		}


		Resources.UnloadUnusedAssets();

		if (onBakeEnd != null)
		{
			onBakeEnd.Invoke();
		}
	}

	public Texture GetDecorationSprite(string name)
	{
		return Game.AssetBundles.LoadAsset<Texture>(AssetBundleType.DECORATIONS, name);
	}

    private void Update()
    {
        // Runs every frame, so any value set by SetKitchen is replaced by GameManager.DuringGame
        // on the next Update.
        SetMainCameraSeesAnything(GameManager.DuringGame);
    }

    public void SetMainCameraSeesAnything(bool doesItSee)
    {
        // A near plane of 999 clips nearly all of the scene, and the audio listener is switched
        // along with it.
        float newNearPlaneValue = doesItSee ? 0.01f : 999.0f;
        if (mainCam.nearClipPlane != newNearPlaneValue)
        {
            mainCam.nearClipPlane = newNearPlaneValue;
        }
        mainCam.GetComponent<AudioListener>().enabled = doesItSee;
    }

}
