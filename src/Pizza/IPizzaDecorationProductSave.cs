/*
 * Saved product data that can create a new IPizzaDecorationProduct instance.
 */
namespace Pizza {
    public interface IPizzaDecorationProductSave
    {
        IPizzaDecorationProduct CreateInstance();
    }
}
