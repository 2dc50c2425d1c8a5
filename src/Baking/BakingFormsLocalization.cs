/*
 * Pairs a form id and type with its transfer localization key.
 */
using UnityEngine;

namespace Baking
{
    [System.Serializable]
    public class BakingFormsLocalization
    {
        public FormType FormType;
        public int FormID;
        public string FormTransferLocID;
    }
}
