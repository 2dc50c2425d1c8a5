/*
 * Serializable link between a TextColor id and a color given as a string.
 */
namespace RecipesComponentData {
    using System;

    [Serializable]
    public struct ColorSelection
    {
        public TextColor Id;
        public string Color;
    }
}
