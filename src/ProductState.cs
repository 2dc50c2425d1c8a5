/// <summary>
/// Preparation states of a product, from Raw through cut forms to cooked ones.
/// </summary>
public enum ProductState
{
	Raw,
	Slice,
	Stripe,
	Cube,
	Powder,
	Fluid,
	Fried,
	Boiled,
	DeepFried
}
