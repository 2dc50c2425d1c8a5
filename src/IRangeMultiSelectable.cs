/// <summary>
/// Two checks, state-wise and type-wise, for range multi-selection, optionally against another
/// movable.
/// </summary>
public interface IRangeMultiSelectable
{
	bool CanRangeMultiSelectStateWise(IMovable otherMovable = null);

	bool CanRangeMultiSelectTypeWise(IMovable otherMovable = null);
}
