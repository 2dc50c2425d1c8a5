/*
 * Serializable, data-only description of a baking form, keyed by form type and ID. It holds the
 * form's dimensions, preferred baking time, linked cake ID, portion limit and tag. Values come
 * from the inspector or the full constructor and are only read afterwards, while UpdateNiceName
 * builds a hidden label string from them.
 */
using UnityEngine;

namespace Baking
{
    [System.Serializable]
    public class FormDefinition
    {
        [SerializeField, HideInInspector] private string niceName;

        [SerializeField] private FormType formType;
        [SerializeField] private int id;
        [SerializeField] private float formMaxHeight;
        [SerializeField] private float formWidthInCentimeters;
        [SerializeField] private float formDepthInCentimeters;
        [SerializeField] private float formPrefferedBaingTime;
        [SerializeField] private int cakeID;
        [SerializeField] private float maxPortionCount;
        [SerializeField] private string formTag;

        public FormType FormType => formType;
        public int ID => id;
        public float FormMaxHeight => formMaxHeight;
        public float FormWidthInCentimeters => formWidthInCentimeters;
        public float FormDepthInCentimeters => formDepthInCentimeters;
        public float FormPrefferedBaingTime => formPrefferedBaingTime;
        public int CakeID => cakeID;
        public float MaxPortionCount => maxPortionCount;
        public string FormTag => formTag;

        public FormDefinition() { }

        public FormDefinition(int ID, FormType type, float height, float width, float depth, float time, int cakeInstanceID, float maxPortion, string tag)
        {
            this.id = ID;
            this.formType = type;
            this.formMaxHeight = height;
            this.formWidthInCentimeters = width;
            this.formDepthInCentimeters = depth;
            this.formPrefferedBaingTime = time;
            this.cakeID = cakeInstanceID;
            this.maxPortionCount = maxPortion;
            this.formTag = tag;
        }

        public void UpdateNiceName()
        {
            // The label starts with the localized name under "container_<ID>" for container forms
            // or "dummy_<ID>" for every other type, followed by the ID, cake ID, dimensions and
            // tag. For example, a container with ID 3 uses the key container_3.
            niceName = $"{Localization.Get($"{(FormType == FormType.Container ? "container" : "dummy")}_{ID}")} | {ID} | Cake ID: {CakeID} | H: {FormMaxHeight} W: {FormWidthInCentimeters} D: {FormDepthInCentimeters} Tag: {FormTag}";
        }

    }
}
