/*
 * Gives access to the slot spawn point manager its implementer holds.
 */
namespace Spawnpoints {
    
    public interface ISlotSpawnPointManagerOwner {
        SlotSpawnPointManager SlotSpawnPointManager { get; }
    }
}
