/*
 * Represents one row of a key-mapping screen, bound by name to a Rewired action set in the
 * inspector. The action is looked up lazily through ReInput.mapping and cached. On Awake, the
 * row's label is set to "inputAction_" plus a descriptive name chosen from the action type and the
 * row's axis range. The mapping button, axis range and target DLC are exposed read-only to other
 * code.
 */
namespace CS.GUI
{
    using Rewired;
    using UnityEngine;
    using UnityEngine.UI;

    public class GUIKeyMappingRow : MonoBehaviour
    {
        [SerializeField]
        protected string actionName;
        [SerializeField] 
        protected AxisRange actionRange;
        [SerializeField]
        protected AutoLocalizedText label;
        [SerializeField]
        protected TextButton mappingButton;

        [SerializeField]
        private DLCService.Dlcs targetDlc;

        /// <summary>
        /// Null until Action is first read.
        /// </summary>
        private InputAction action;

        public InputAction Action
        {
            get
            {
                // If the lookup fails, an error is logged and null is returned; the field stays
                // null, so the next read retries and logs again.
                if (action == null)
                {
                    action = ReInput.mapping.GetAction(actionName);

                    if (action == null)
                    {
                        Debug.LogErrorFormat("Wrong action name \"{0}\" or action doesn't exist.", actionName);
                    }
                }
                
                return action;
            }
        }

        public TextButton Button => mappingButton;

        public AxisRange ActionRange => actionRange;
        public DLCService.Dlcs TargetDlc => targetDlc;

        /// <summary>
        /// Awake performs the first Action lookup, so a wrong action name is reported as soon as
        /// the row is created.
        /// </summary>
        private void Awake()
        {
            ReloadLabelLocalization();
        }

        private void ReloadLabelLocalization()
        {
            if (label != null)
            {
                // The label receives a localization key, not display text.
                label.text = "inputAction_" + LabelDescriptiveName();
            }
        }

        /// <summary>
        /// Button actions and full-range axes use descriptiveName; positive and negative axis rows
        /// use the matching half's name, so one axis can back two rows. Any other type or range
        /// returns an empty string.
        /// </summary>
        private string LabelDescriptiveName()
        {
            string descriptiveName = string.Empty;

            switch (Action.type)
            {
                case InputActionType.Button:
                {
                    descriptiveName = Action.descriptiveName;
                } break;

                case InputActionType.Axis:
                {
                    switch (ActionRange)
                    {
                        case AxisRange.Full:
                        {
                            descriptiveName = Action.descriptiveName;
                        }   break;

                        case AxisRange.Positive:
                        {
                            descriptiveName = Action.positiveDescriptiveName;
                        }   break;

                        case AxisRange.Negative:
                        {
                            descriptiveName = Action.negativeDescriptiveName;
                        }   break;
                    }
                } break;
            }
            
            return descriptiveName;
        }
    }
}
