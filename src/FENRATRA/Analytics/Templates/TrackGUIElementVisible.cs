/*
 * Reports an element becoming visible. Each time the observable raises true as its first
 * parameter, it sends one event with the element name under "ui_element_visible"; false, non-bool
 * or missing parameters send nothing.
 */
using FENRATRA.Analytics.Interfaces;
using System.Collections.Generic;

namespace FENRATRA.Analytics.Templates
{
    public class TrackGUIElementVisible : GUIElementTracker
    {
        protected override string ELEMENT_KEY => "ui_element_visible";

        protected override void HandleWindowVisibilityChange(object[] paramValue)
        {
            if(!HasParams(paramValue))
            {
                return;
            }

            if(paramValue[0] is bool && (bool)paramValue[0])
            {
                this.Send();
            }
        }

        public override Dictionary<string, object> ConvertData()
        {
            return new Dictionary<string, object>()
            {
                {ELEMENT_KEY, elementName },
            };
        }
    }
}
