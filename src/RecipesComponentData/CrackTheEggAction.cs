namespace RecipesComponentData
{
    /// <summary>
    /// Crack step for eggs; its egg types are shared with the peel step.
    /// </summary>
    public class CrackTheEggAction : Action
    {
        public enum EggTypes
        {
            Normal,
            Monster
        }

        public EggTypes selectedType;
    }
}
