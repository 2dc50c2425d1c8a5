/*
 * Data for an archive tile, identified by its Id.
 */
namespace Sushi.GUI.Phone.Orders {
    
    public interface IArchiveTileData {
        int Id { get; }
    }
}
