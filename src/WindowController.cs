/*
 * Coordinates breakable window panes. WindowGlass forwards collisions to ReportHit, which turns
 * impact strength into crack projectors, single-pane breaks or multi-pane shattering. One cooldown
 * is shared by all panes. Glass rendering follows the quality setting. Saves hold the crack
 * projectors plus each pane's hit count and broken flag, and AfterLoad restores them by matching
 * pane ids.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using LanleTix;

public class WindowController : Singleton<WindowController>, ISaveable
{
	public class WindowControllerSave : ISavePack
	{
		public List<ProjectorSave> projectors;

		public List<GlassSave> brokenGlasses;

		public void AfterLoad()
		{
			if (WindowController.Me == null)
			{
				return;
			}
			// Projector restoration runs outside the try block, so only failures while restoring
			// glass state are logged and swallowed.
			foreach (ProjectorSave projector in projectors)
			{
				WindowController.Me.spawnedProjectors.Add(WindowController.Me.SpawnProjector(projector.position, projector.fov, projector.localRotation));
			}
			try
			{
				foreach (GlassSave brokenGlass in brokenGlasses)
				{
					// Panes are matched by the id assigned in Setup. SetAsBreak hides a broken
					// pane without playing the shatter effects.
					WindowGlass windowGlass = WindowController.Me.glasses.FirstOrDefault((WindowGlass glass) => glass.id == brokenGlass.id);
					if (windowGlass != null)
					{
						if (brokenGlass.broken)
						{
							windowGlass.SetAsBreak();
						}
						windowGlass.TimesHit = brokenGlass.hits;
					}
					else
					{
						Debug.LogError("LOAD: Missing Glass " + brokenGlass.id);
					}
				}
			}
			catch
			{
				Debug.LogError("Glass in window was not found");
			}
		}

		public void BeforeSave()
		{
		}

		public bool BinaryData(out int id, out byte[] data)
		{
			id = int.MinValue;
			data = null;
			return false;
		}

		public void DeserializeBinary(Dictionary<int, byte[]> data)
		{
		}

		public class ProjectorSave
		{
			public Vector3 position;

			public Quaternion localRotation;

			public float fov;
		}

		public class GlassSave
		{
			public int id;

			public int hits;

			public bool broken;
		}
	}

	public WindowGlass[] glasses = new WindowGlass[0];

	/// <summary>
	/// This is static, so the chosen quality outlives this object and is reapplied by the next
	/// instance's Awake.
	/// </summary>
	private static int SelectedQuality;

	private List<Projector> spawnedProjectors = new List<Projector>();

	[SerializeField]
	private Projector templateOfProjector;

	[SerializeField]
	private List<Material> breakMaterials = new List<Material>();

	private float timeOfLastHit;

	private bool canTakeHits = true;

	public float minimumTimeBetweenHits = 0.2f;

	private static WindowController me;

	public static WindowController Me
	{
		get
		{
			if (me == null)
			{
				// Falls back to a scene search when Awake has not run yet or the instance was
				// cleared.
				me = Object.FindObjectOfType<WindowController>();
			}
			return me;
		}
	}

	public bool SaveInDefaultSave
	{
		get
		{
			return true;
		}
	}

	public int SavePriority
	{
		get
		{
			return 305;
		}
	}

	private void Awake()
	{
		me = this;
		// Applies the last stored quality at once. Start then overrides it with the QualityManager
		// preset when one exists.
		SetQuality(SelectedQuality);
		Game.SaveLoadManager.RegisterToSave(this);
	}

	private void Start()
	{
		if (Singleton<QualityManager>.Me != null)
		{
			SetQuality(QualityManager.CurrentQualityPreset.GlassQuality);
			Singleton<QualityManager>.Me.GlassQualityChanged += QualityManagerOnGlassQualitychanged;
		}
	}

	private void OnDestroy()
	{
		if (me == this)
		{
			me = null;
			Game.SaveLoadManager.UnregisterFromSave(this);
		}
	}

	public void ReportHit(WindowGlass glass, Collision collision, Rigidbody other)
	{
		Vector3 positionOfHit = collision.transform.position;
		// Strength is the speed along the pane's facing times the other body's mass: 3 m/s head-on
		// with mass 2 gives 6, and with mass 5 it gives 15.
		float impactStrength = Mathf.Abs(Vector3.Dot(collision.relativeVelocity, (glass.inFrontObject.position - glass.transform.position).normalized)) * other.mass;
		// Hits inside the shared cooldown, or with strength 0.2 or less, are ignored entirely and
		// don't restart the cooldown.
		if (Time.time >= timeOfLastHit + minimumTimeBetweenHits && impactStrength > 0.2f)
		{
			glass.TimesHit++;
			// The first three counted hits each leave a crack projector; the fourth breaks the
			// pane through the branch below.
			if (glass.TimesHit <= 3)
			{
				SpawnProjector(glass, positionOfHit, impactStrength);
			}
			if (impactStrength > 10f)
			{
				// Hits above 10 break the panes nearest the other body: floor(strength^0.7) of
				// them, clamped to 2..7. For example, strength 15 gives about 6.66, so six panes
				// break.
				foreach (WindowGlass item in glasses.OrderBy((WindowGlass x) => Vector3.Distance(x.transform.position, positionOfHit)).Take(Mathf.Clamp(Mathf.FloorToInt(Mathf.Pow(impactStrength, 0.7f)), 2, 7)))
				{
					item.Break(collision.relativeVelocity);
				}
			}
			else if (impactStrength > 5f || glass.TimesHit > 3)
			{
				// A strength of 6, or any fourth counted hit, breaks only this pane.
				glass.Break(collision.relativeVelocity);
			}
			else
			{
				MasterAudio.PlaySound3DAtTransformAndForget("WindowCollision", base.transform);
			}
			timeOfLastHit = Time.time;
			Game.KitchenServices.KitchenInput.ForceFeedbackImpulse(impactStrength / 4f, 0.3f);
		}
	}

	private void SpawnProjector(WindowGlass glass, Vector3 impactPoint, float force)
	{
		// The projector is offset twice the front vector from the hit point. Its fov is 8 ×
		// clamp(force × 2.8, 0.3, 3.5), so force 0.5 gives 11.2 and any force from 1.25 up gives
		// 28. It gets a random roll of 0 to 179 degrees.
		spawnedProjectors.Add(SpawnProjector(impactPoint + (glass.inFrontObject.position - glass.transform.position) * 2f, 8f * Mathf.Clamp(force * 2.8f, 0.3f, 3.5f), Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0, 180))));
		canTakeHits = false;
		StartCoroutine(canTakeHitsAfterTime());
	}

	private IEnumerator canTakeHitsAfterTime()
	{
		// Hits are re-enabled after the end of this frame and the next physics step.
		yield return new WaitForEndOfFrame();
		yield return new WaitForFixedUpdate();
		if (!canTakeHits)
		{
			canTakeHits = true;
		}
	}

	private Projector SpawnProjector(Vector3 position, float fov, Quaternion localRotation)
	{
		Projector projector = Object.Instantiate(templateOfProjector).GetComponent<Projector>();
		// The projector is parented without keeping its world pose and then given a world
		// position, so its position is in world space while its rotation is local.
		projector.transform.SetParent(base.transform, false);
		projector.transform.position = position;
		projector.fieldOfView = fov;
		projector.transform.localRotation = localRotation;
		projector.material = breakMaterials.RandomElement();
		return projector;
	}

	private void TurnOffAllRenderers()
	{
		WindowGlass[] array = glasses;
		foreach (WindowGlass windowGlass in array)
		{
			windowGlass.SetActiveRenderer(state: false);
		}
	}

	private void TurnOnAllRenderersIfNotBroken()
	{
		WindowGlass[] array = glasses;
		foreach (WindowGlass windowGlass in array)
		{
			if (!windowGlass.Broken)
			{
				windowGlass.SetActiveRenderer(state: true);
			}
		}
	}

	public void SetQuality(int quality)
	{
		SelectedQuality = quality;
		switch (quality)
		{
		case 0:
			TurnOffAllRenderers();
			break;
		case 1:
			TurnOnAllRenderersIfNotBroken();
			break;
		default:
			Debug.LogError("Wrong glass quality value in SetQuality");
			break;
		}
	}

	public ISavePack SaveYourself()
	{
		WindowControllerSave windowControllerSave = new WindowControllerSave();
		windowControllerSave.projectors = new List<WindowControllerSave.ProjectorSave>();
		foreach (Projector spawnedProjector in spawnedProjectors)
		{
			WindowControllerSave.ProjectorSave item = new WindowControllerSave.ProjectorSave
			{
				position = spawnedProjector.transform.position,
				localRotation = spawnedProjector.transform.localRotation,
				fov = spawnedProjector.fieldOfView
			};
			windowControllerSave.projectors.Add(item);
		}
		windowControllerSave.brokenGlasses = new List<WindowControllerSave.GlassSave>();
		// Every pane is written, broken or not, so hit counts survive as well.
		WindowGlass[] array = glasses;
		foreach (WindowGlass windowGlass in array)
		{
			WindowControllerSave.GlassSave glassSave = new WindowControllerSave.GlassSave
			{
				broken = windowGlass.Broken,
				id = windowGlass.id,
				hits = windowGlass.TimesHit
			};
			windowControllerSave.brokenGlasses.Add(glassSave);
		}
		return windowControllerSave;
	}

	[ContextMenu("Setup")]
	public void Setup()
	{
		// Ids follow the order of the search result. Saved glass state is matched by these ids, so
		// reassigning them changes which pane a save restores.
		glasses = Object.FindObjectsOfType<WindowGlass>();
		for (int i = 0; i < glasses.Length; i++)
		{
			glasses[i].id = i;
		}
	}

	private void QualityManagerOnGlassQualitychanged()
	{
		SetQuality(QualityManager.CurrentQualityPreset.GlassQuality);
	}
}
