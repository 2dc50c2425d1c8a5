/*
 * Tracks a nori rice surface and whether its last cover ratio can be read. Setting a new surface
 * or finishing a readback makes the ratio readable, and UpdateRatio clears that while a new
 * calculation runs.
 */
namespace Sushi.GUI.Stands.MakiStand
{
	public class GUIRiceSpreadingViewModel
	{
		private NoriRiceSurface riceSurface;

		public float RiceSpreadRatio => riceSurface.PropertiesChecker.LastCalculatedSurfaceCoverRatio;

		public bool IsReadyToRead { get; private set; }

		public void SetSurface(NoriRiceSurface value)
		{
			if (value != riceSurface)
			{
				riceSurface = value;
				IsReadyToRead = true;
			}
		}

		public void UpdateRatio()
		{
			IsReadyToRead = false;
			riceSurface.PropertiesChecker.CalculateSurfaceCoveredRatio(OnReadbackComplete);
		}

		private void OnReadbackComplete(float value)
		{
			IsReadyToRead = true;
		}
	}
}
