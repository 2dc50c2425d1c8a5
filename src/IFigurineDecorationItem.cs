/// <summary>
/// Decoration item that also carries an integer ID.
/// </summary>
public interface IFigurineDecorationItem : IDecorationItem
{
    int ID { get; }
}
