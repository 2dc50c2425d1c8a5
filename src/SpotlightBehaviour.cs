/*
 * Mirrors a bound StudioAccessories lamp: this GameObject is deactivated when the lamp's light
 * part is detached and reactivated when the lamp is repaired. Missing bindings are logged as
 * errors, and the repair subscription is still made when only the light part is missing.
 */
using UnityEngine;

public class SpotlightBehaviour : MonoBehaviour
{
	[Header("Binds")]
	[SerializeField]
	private StudioAccessories studioAccessories;

	private void Awake()
	{
		if (studioAccessories != null)
		{
			if (studioAccessories.LightPart != null)
			{
				studioAccessories.LightPart.OnDetached += OnLampDetach;
			}
			else
			{
				Debug.LogErrorFormat("[SpotlightBehaviour] Nulls in lamps! OBJ: {0}", base.gameObject.name);
			}
			studioAccessories.OnRepaired += OnLampRepair;
		}
		else
		{
			Debug.LogErrorFormat("[SpotlightBehaviour] No studio lamp bound! OBJ: {0}", base.gameObject.name);
		}
	}

	public void OnLampDetach()
	{
		base.gameObject.SetActive(value: false);
	}

	public void OnLampRepair()
	{
		base.gameObject.SetActive(value: true);
	}
}
