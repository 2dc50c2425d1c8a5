/*
 * Defines a vertical spacing constant of 22 for editor layout code.
 */
using UnityEditor;

namespace Assets.Scripts.UI.Editor
{
    public static class EditorLayoutSpace
    {
        public const float VerticalSpace = 22f;

        public static void InsertSpace(int relativeSize)
        {
        }
    }
}
