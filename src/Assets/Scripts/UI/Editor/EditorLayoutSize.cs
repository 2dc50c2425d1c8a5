/*
 * Supplies eight named fixed widths, from 10 up to 300, as GUILayout options for editor layout
 * calls. Each getter builds a new option on every read, so nothing is shared between calls.
 */
using UnityEditor;
using UnityEngine;

namespace Assets.Scripts.UI.Editor
{
    public static class EditorLayoutSize
    {
        public static GUILayoutOption XXS
        {
            get { return GUILayout.Width(10); }
        }

        public static GUILayoutOption XS
        {
            get { return GUILayout.Width(20); }
        }

        public static GUILayoutOption S
        {
            get { return GUILayout.Width(40); }
        }

        public static GUILayoutOption M
        {
            get { return GUILayout.Width(60); }
        }

        public static GUILayoutOption L
        {
            get { return GUILayout.Width(100); }
        }

        public static GUILayoutOption XL
        {
            get { return GUILayout.Width(140); }
        }

        public static GUILayoutOption XXL
        {
            get { return GUILayout.Width(220); }
        }

        public static GUILayoutOption XXXL
        {
            get { return GUILayout.Width(300); }
        }
    }
}
