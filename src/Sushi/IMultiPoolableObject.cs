/*
 * A poolable object that also carries a string Id.
 */
namespace Sushi {
    public interface IMultiPoolableObject : IPoolableObject {
        
        string Id { get; }
    }
}
