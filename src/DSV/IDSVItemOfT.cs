/*
 * Typed DSV item that receives its index together with data of type T.
 */
namespace DSV {
    public interface IDSVItem<T> : IDSVItem
    {
        void SetData(int index, T data);
    }
}
