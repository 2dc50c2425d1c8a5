/*
 * Runs an oven as a heater. It gives full heat only while the mode switch is not 0 and the door is
 * closed. The door and mode handlers each read Heat before and after updating their state, and
 * they raise OnHeat only when that result changes. FrySound, subscribed in Awake, then starts or
 * stops the fan sound and the emission glow. When the main door is destroyed, the replacement door
 * object is wired to the same handlers.
 */
using System;
using DarkTonic.MasterAudio;
using UnityEngine;

public class OvenHeater : Tool, IHeater
{
	[Header("OvenHeater")]
	public Switch swMode;
	public Switch swDoor;
	public DoorDestruction mainDoor;
	private int swValueMode;
	private bool swDoorOpen;
	public Renderer ovenRenderer;
	public Renderer ovenDiodeRenderer;
	private SoundGroupVariation variation;

	public float Heat
	{
		get
		{
			if (this.swValueMode == 0 || this.swDoorOpen)
			{
				return 0f;
			}
			return 1f;
		}
	}

	public event Action<bool> OnHeat;

	public override void Awake()
	{
		base.Awake();
		this.swMode.OnSwitchMode += this.SwMode_OnSwitchMode;
		this.swDoor.OnSwitchOn += this.SwDoor_OnSwitchOn;
		this.swDoor.OnSwitchOff += this.SwDoor_OnSwitchOff;
		if (this.mainDoor != null)
		{
			this.mainDoor.onDoorDestroy += this.OnMainDoorDestroy;
		}
		this.OnHeat += this.FrySound;
	}

	private void FrySound(bool on)
	{
		// Reading Renderer.material gives this renderer its own material instance, so the emission
		// change affects only this oven; the material is assigned back at the end.
		Material sharedMaterial = this.ovenRenderer.material;
		Material diodeMaterial = (!this.ovenDiodeRenderer) ? null : this.ovenDiodeRenderer.material;
		if (on)
		{
			MasterAudio.PlaySound3DAtTransform("OvenFan", base.transform, 1f, null, 0f, null, null, false, false);
			sharedMaterial.SetFloat("_EmissionToggle", 1f);
			if (diodeMaterial)
			{
				diodeMaterial.SetFloat("_EmissionToggle", 1f);
			}
		}
		else
		{
			if (this.variation != null)
			{
				this.variation.FadeOutNow();
			}
			sharedMaterial.SetFloat("_EmissionToggle", 0f);
			if (diodeMaterial)
			{
				diodeMaterial.SetFloat("_EmissionToggle", 0f);
			}
			MasterAudio.StopAllSoundsOfTransform(base.transform);
		}
		this.ovenRenderer.material = sharedMaterial;
		if (diodeMaterial)
		{
			this.ovenDiodeRenderer.material = diodeMaterial;
		}
	}

	/// <summary>
	/// The door switch turning off means the door is open, so opening it while heating raises
	/// OnHeat(false).
	/// </summary>
	private void SwDoor_OnSwitchOff()
	{
		bool wasHeating = this.Heat > 0f;
		this.swDoorOpen = true;
		bool isHeating = this.Heat > 0f;
		if (wasHeating != isHeating)
		{
			this.OnHeat(isHeating);
		}
	}

	private void SwDoor_OnSwitchOn()
	{
		bool wasHeating = this.Heat > 0f;
		this.swDoorOpen = false;
		bool isHeating = this.Heat > 0f;
		if (wasHeating != isHeating)
		{
			this.OnHeat(isHeating);
		}
	}

	private void SwMode_OnSwitchMode(int switchMode)
	{
		bool wasHeating = this.Heat > 0f;
		this.swValueMode = switchMode;
		bool isHeating = this.Heat > 0f;
		if (wasHeating != isHeating)
		{
			this.OnHeat(isHeating);
		}
	}

	/// <summary>
	/// The object passed in becomes the new door. Its DoorDestruction is subscribed again, so a
	/// later destruction is handled the same way.
	/// </summary>
	private void OnMainDoorDestroy(GameObject wd)
	{
		this.swDoor = wd.GetComponent<Door>();
		this.mainDoor = wd.GetComponent<DoorDestruction>();
		this.mainDoor.onDoorDestroy += this.OnMainDoorDestroy;
		this.swDoor.OnSwitchOn += this.SwDoor_OnSwitchOn;
		this.swDoor.OnSwitchOff += this.SwDoor_OnSwitchOff;
	}
}
