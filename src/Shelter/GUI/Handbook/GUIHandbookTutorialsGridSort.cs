/*
 * Comparison functions that the tutorials grid passes to List.Sort, one per sort type. The name
 * sorts compare lowercased translated names with string.CompareTo, and the descending sort swaps
 * the operands. Both date sorts report every pair as equal.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using LanleTix;

namespace Shelter.GUI.Handbook {
    public static class GUIHandbookTutorialsGridSort {

        public static int DateNewestSort(GUIHandbookTutorialsGridElement first, GUIHandbookTutorialsGridElement second) {
            return 0;
        }
        
        public static int DateOldestSort(GUIHandbookTutorialsGridElement first, GUIHandbookTutorialsGridElement second) {
            return 0;
        }
        
        public static int NameAscendingSort(GUIHandbookTutorialsGridElement first, GUIHandbookTutorialsGridElement second) {
            // Ascending order of the lowercased translated names, as computed by string.CompareTo.
            return first.TranslatedName.CompareTo(second.TranslatedName);
        }
        
        public static int NameDescendingSort(GUIHandbookTutorialsGridElement first, GUIHandbookTutorialsGridElement second) {
            return second.TranslatedName.CompareTo(first.TranslatedName);
        }
    }
}
