/// <summary>
/// Particle category, either fluid or product.
/// </summary>
public enum ParticlesType
{
	Fluid,
	Product
}
