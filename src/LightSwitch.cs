/*
 * Switches a group of lights, emissive renderers and reflection probes between on and off using
 * DOTween fades, driven by a Switch's events or by Broke. Awake caches each light's intensity and
 * each renderer's emission colour, and the on fades return to those cached values. The static
 * startIntensity and allLights accumulate across every instance. When brokenAtStart is set, a
 * coroutine makes one random component flicker at random intervals while the group is on. The
 * component registers with FireManager in Start and unregisters in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.Events;

public class LightSwitch : MonoBehaviour
{
	public bool TurnedOn { get; private set; }

	/// <summary>
	/// Completes pending fades so a new state does not fight an old one. Only emissive colour
	/// tweens are recorded here.
	/// </summary>
	public void EndTweens()
	{
		if (this.ongoingTweens.Count > 0)
		{
			this.ongoingTweens.ForEach(delegate(Tweener d)
			{
				TweenExtensions.Complete(d);
			});
			this.ongoingTweens.Clear();
		}
	}

	private void Awake()
	{
		this.emissiveStartValues = new Dictionary<Renderer, Color>();
		foreach (Renderer renderer in this.emissiveToChange)
		{
			if (renderer != null)
			{
				// Reading renderer.material gives the renderer its own material instance, whose
				// emission colour becomes the "on" colour. A renderer listed twice makes
				// Dictionary.Add throw.
				this.emissiveStartValues.Add(renderer, renderer.material.GetColor("_EmissionColor"));
			}
		}
		this.lightStartValues = new Dictionary<Light, float>();
		foreach (Light light in this.lightIntensityToChange)
		{
			if (light != null)
			{
				this.lightStartValues.Add(light, light.intensity);
				LightSwitch.startIntensity += light.intensity;
				LightSwitch.allLights.Add(light);
			}
		}
		// The group is considered on at start, matching the cached values.
		this.TurnedOn = true;
	}

	private void Start()
	{
		LanleTix.TemporalSingleton<FireManager>.Me.Register(this);
		if (this.sw != null)
		{
			this.sw.OnSwitchOn += this.Sw_OnSwitchOn;
			this.sw.OnSwitchOff += this.Sw_OnSwitchOff;
		}
		if (this.brokenAtStart)
		{
			base.StartCoroutine(this.RandomBlinkingTiming());
		}
		if (this.turnOffOnStart)
		{
			// Turning off at start runs the normal off path, so the lights fade out instead of
			// snapping off.
			this.Sw_OnSwitchOff();
		}
	}

	public void Sw_OnSwitchOn()
	{
		this.TurnedOn = true;
		if (this.nextBlink < Time.deltaTime)
		{
			this.nextBlink = Time.deltaTime + Mathf.Max(this.emissiveChangeTime, this.lightChangeTime);
		}
		this.EndTweens();
		foreach (Renderer renderer in this.emissiveToChange)
		{
			if (!(renderer == null))
			{
				// White times the cached colour equals the cached colour, so the emission fades
				// back to its starting value.
				this.ongoingTweens.Add(renderer.material.DOColor(Color.white * this.emissiveStartValues[renderer], "_EmissionColor", this.emissiveChangeTime));
			}
		}
		foreach (Light light in this.lightIntensityToChange)
		{
			if (light != null)
			{
				light.DOIntensity(this.lightStartValues[light], this.lightChangeTime);
			}
			else
			{
				Debug.LogError("Null Light reference in LightSwitch [" + base.gameObject.GetGameObjectPath() + "]");
			}
		}
		foreach (LightSwitch.ProbeChange item_raw in this.probesToChange_)
		{
			// A per-iteration copy, so each tween's setter captures its own probe.
			LightSwitch.ProbeChange pc = item_raw;
			if (pc.probe != null)
			{
				DOTween.To(delegate(float x)
				{
					pc.probe.intensity = x;
				}, pc.probe.intensity, pc.probe.intensity + pc.delta, 0.5f);
			}
			else
			{
				Debug.LogError("Null ReflectionProbe reference in LightSwitch [" + base.gameObject.GetGameObjectPath() + "]");
			}
		}
		this.unityEventOn.Invoke();
		if (!string.IsNullOrEmpty(this.soundOn))
		{
			MasterAudio.PlaySound3DAtTransform(this.soundOn, base.transform, 1f, null, 0f, null, default(double?), false, false);
		}
		LanleTix.Singleton<AchievementsManager>.Me.ExecuteEvent(AchievementsManager.Action.LightsTurnOff, false);
	}

	public void Sw_OnSwitchOff()
	{
		this.TurnedOn = false;
		this.EndTweens();
		foreach (Renderer renderer in this.emissiveToChange)
		{
			if (!(renderer == null))
			{
				this.ongoingTweens.Add(renderer.material.DOColor(Color.black, "_EmissionColor", this.emissiveChangeTime));
			}
		}
		foreach (Light light in this.lightIntensityToChange)
		{
			if (light != null)
			{
				light.DOIntensity(0f, this.lightChangeTime);
			}
			else
			{
				Debug.LogError("Null Light reference in LightSwitch [" + base.gameObject.GetGameObjectPath() + "]");
			}
		}
		foreach (LightSwitch.ProbeChange item_raw in this.probesToChange_)
		{
			LightSwitch.ProbeChange pc = item_raw;
			if (pc.probe != null)
			{
				DOTween.To(delegate(float x)
				{
					pc.probe.intensity = x;
				}, pc.probe.intensity, pc.probe.intensity - pc.delta, 0.5f);
			}
			else
			{
				Debug.LogError("Null ReflectionProbe reference in LightSwitch [" + base.gameObject.GetGameObjectPath() + "]");
			}
		}
		this.unityEventOff.Invoke();
		if (!string.IsNullOrEmpty(this.soundOff))
		{
			MasterAudio.PlaySound3DAtTransform(this.soundOff, base.transform, 1f, null, 0f, null, default(double?), false, false);
		}
		LanleTix.Singleton<AchievementsManager>.Me.ExecuteEvent(AchievementsManager.Action.LightsTurnOff, true);
	}

	/// <summary>
	/// Breaking the switch uses the same path as switching off.
	/// </summary>
	public void Broke()
	{
		this.Sw_OnSwitchOff();
	}

	/// <summary>
	/// Every frame while on, when the timer passes, chooses one component across lights and then
	/// renderers. For example, with 2 lights and 3 renderers the range is 0..4.99, floored to 0..4;
	/// values 0-1 pick a light, and 2-4 pick renderer num - 2. The loop ends for good if there is
	/// nothing to blink.
	/// </summary>
	private IEnumerator RandomBlinkingTiming()
	{
		this.nextBlink = Time.time + UnityEngine.Random.Range(this.minimumSecondsBetweenBlinks, this.maximumSecondsBetweenBlinks);
		for (;;)
		{
			if (Time.time >= this.nextBlink)
			{
				if (this.TurnedOn)
				{
					this.nextBlink = Time.time + UnityEngine.Random.Range(this.minimumSecondsBetweenBlinks, this.maximumSecondsBetweenBlinks);
					int num = this.lightIntensityToChange.Count + this.emissiveToChange.Count;
					if (num == 0)
					{
						break;
					}
					num = Mathf.FloorToInt(UnityEngine.Random.Range(0f, num - 0.01f));
					if (num < this.lightIntensityToChange.Count)
					{
						base.StartCoroutine(this.Blink(this.lightIntensityToChange[num]));
					}
					else
					{
						base.StartCoroutine(this.Blink(this.emissiveToChange[num - this.lightIntensityToChange.Count]));
					}
				}
			}
			yield return null;
		}
		yield break;
	}

	private IEnumerator Blink(Component c)
	{
		this.currentBlinking = c;
		bool nextOn = false;
		float nextChange = 0f;
		// Makes 2, 4, 6 or 8 changes, starting with off, each fading in 0.05-0.17 s. The next
		// change follows after 30-100% of that fade time.
		int changesLeft = UnityEngine.Random.Range(1, 5) * 2;
		float time = 0f;
		// The blink stops early when another Blink takes over currentBlinking or the group is
		// switched off.
		while (this.currentBlinking == c && this.TurnedOn)
		{
			if (Time.time >= nextChange)
			{
				time = UnityEngine.Random.Range(0.05f, 0.17f);
				this.Change(c, nextOn, time);
				nextOn = !nextOn;
				changesLeft--;
				if (changesLeft <= 0)
				{
					break;
				}
				nextChange = Time.time + time * UnityEngine.Random.Range(0.3f, 1f);
			}
			yield return null;
		}
		// Restores the component to on, or leaves it off if the light was switched off meanwhile.
		this.Change(c, this.TurnedOn, time);
		yield break;
	}

	/// <summary>
	/// Fades a single light or renderer to its cached "on" value or to off. Other component types
	/// do nothing when turning on, and exceptions on the off path for renderers are swallowed.
	/// </summary>
	private void Change(Component c, bool on, float time)
	{
		if (on)
		{
			Light light = c as Light;
			if (c is Light)
			{
				light.DOIntensity(this.lightStartValues[light], time);
				return;
			}
			Renderer renderer = c as Renderer;
			if (renderer)
			{
				renderer.material.DOColor(Color.white * this.emissiveStartValues[renderer], "_EmissionColor", time);
				return;
			}
		}
		else
		{
			Light light2 = c as Light;
			if (c is Light)
			{
				light2.DOIntensity(0f, time);
				return;
			}
			Renderer renderer2 = c as Renderer;
			try
			{
				renderer2.material.DOColor(Color.black, "_EmissionColor", time);
			}
			catch
			{
			}
		}
	}

	private void OnDestroy()
	{
		if (LanleTix.TemporalSingleton<FireManager>.Me != null)
		{
			LanleTix.TemporalSingleton<FireManager>.Me.Unregister(this);
		}
	}

	public Switch sw;

	public Renderer OwnRenderer;

	public List<Renderer> emissiveToChange;

	public List<Light> lightIntensityToChange;

	public List<LightSwitch.ProbeChange> probesToChange_;

	public int groupID;

	public float lightChangeTime;

	public float emissiveChangeTime;

	public float probeChangeDelta;

	private Dictionary<Renderer, Color> emissiveStartValues;

	private Dictionary<Light, float> lightStartValues;

	/// <summary>
	/// The sum of cached intensities of all lights from every LightSwitch instance.
	/// </summary>
	public static float startIntensity = 0f;

	public static List<Light> allLights = new List<Light>();

	private float nextBlink;

	/// <summary>
	/// The range in seconds drawn between random blinks; the integers are passed to the float
	/// overload of Random.Range.
	/// </summary>
	public int minimumSecondsBetweenBlinks = 5;

	public int maximumSecondsBetweenBlinks = 15;

	private Component currentBlinking;

	public string soundOn;

	public string soundOff;

	[SerializeField]
	private bool turnOffOnStart;

	public bool brokenAtStart;

	/// <summary>
	/// Emissive colour tweens that EndTweens completes.
	/// </summary>
	private List<Tweener> ongoingTweens = new List<Tweener>();

	public UnityEvent unityEventOn;

	public UnityEvent unityEventOff;

	[Serializable]
	public class ProbeChange
	{
		public ReflectionProbe probe;

		public float delta;
	}
}
