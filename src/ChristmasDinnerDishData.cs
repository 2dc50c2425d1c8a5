/// <summary>
/// Ties a guest's unique ID to the movable placed at their seat and the recipe they ordered.
/// </summary>
public class ChristmasDinnerDishData
{
    public int ID { get; private set; }
    public IMovable Movable { get; private set; }
    public Recipe Recipe { get; private set; }
    
    public ChristmasDinnerDishData(int id, IMovable movable, Recipe recipe)
    {
        ID = id;
        Movable = movable;
        Recipe = recipe;
    }
}
