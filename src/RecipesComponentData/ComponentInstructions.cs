/*
 * Serializable pairing of an action index with its list of instruction parts; the two-argument
 * constructor stores the given list itself, not a copy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RecipesComponentData
{
    [Serializable]
    public class ComponentInstructions
    {
        public int ActionIndex;

        public List<InstructionPart> InstructionParts;

        public ComponentInstructions()
        {
        }

        public ComponentInstructions(int i, List<InstructionPart> list)
        {
            ActionIndex = i;
            InstructionParts = list;
        }
    }
}
