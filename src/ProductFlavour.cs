/*
 * Holds a serializable flavour amount, default 100, that drains toward a catalyst at
 * flavourToCatalystPerSecond.
 */
using Newtonsoft.Json;

[System.Serializable]
public class ProductFlavour 
{
	[JsonProperty]
	private float flavourValue = 100f;
	public float flavourToCatalystPerSecond = 1f;
	
	public float overPenalty = 1f;
	public float[] mainValues;
	
	[JsonIgnore]
	public float FlavourValue
	{
		get { return flavourValue; }
		set { flavourValue = value; }
	}
	
	[JsonIgnore]
	public float FlavourValue01
	{
		get { return flavourValue / 100f; }
	}

	/// <summary>
	/// Drains at most what is left: with a rate of 1, deltaTime 0.5 and a value of 0.2, it returns
	/// 0.2 and leaves 0.
	/// </summary>
	public float Transport(float deltaTime)
	{
		float transported = flavourToCatalystPerSecond * deltaTime;
		if (transported > flavourValue) transported = flavourValue;
		flavourValue -= transported;
		return transported;
	}

	public float TransportAll()
	{
		float transported = flavourValue;
		flavourValue = 0;
		return transported;
	}

	/// <summary>
	/// Returns the rate times deltaTime while any flavour remains, without clamping it or changing
	/// the value.
	/// </summary>
	public float GetTasteTick (float deltaTime)
	{
		if (FlavourValue > 0) {
			return flavourToCatalystPerSecond * deltaTime;
		}
		return 0;
	}

	public ProductFlavour Clone()
	{
		ProductFlavour clone = (ProductFlavour)this.MemberwiseClone();
		// mainValues gets its own array so the clone and the original don't share it.
		clone.mainValues = (float[])this.mainValues.Clone();

		return clone;
	}
}
