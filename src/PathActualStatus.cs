/// <summary>
/// Path status: Actual, NotActual or Missing.
/// </summary>
public enum PathActualStatus
{
	Actual,
	NotActual,
	Missing
}
