/// <summary>
/// Objects whose highlight can be switched on or off.
/// </summary>
public interface IHighlightable
{
    void Highlight(bool on);
}
