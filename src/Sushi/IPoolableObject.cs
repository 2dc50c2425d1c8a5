/*
 * An object kept in a pool, with an alive flag read by IsAlive and set by SetAlive.
 */
namespace Sushi {
    public interface IPoolableObject {
        bool IsAlive { get; }
        void SetAlive(bool alive);
    }
}
