/// <summary>
/// Clickable things that belong to a stand.
/// </summary>
public interface IOwnerable : IClickable
{
	/// <summary> Who is the owner of this thing </summary>
	Stand Owner { get; set; }
}
