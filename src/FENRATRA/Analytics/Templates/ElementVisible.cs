/*
 * Plain analytics event whose data is a single entry keyed by the element name, with the
 * visibility flag as its value. The visibility flag defaults to true.
 */
using System.Collections.Generic;

using FENRATRA.Analytics.Interfaces;

namespace FENRATRA.Analytics.Templates
{
    public class ElementVisible : IAnalyticsEvent
    {
        private string ElementName;
        private bool Visible;

        public ElementVisible(string elementName, bool visible = true)
        {
            this.ElementName = elementName;
            this.Visible = visible;
        }
        public Dictionary<string, object> ConvertData()
        {
            // A null element name would make this dictionary initializer throw.
            return new Dictionary<string, object>()
            {
                {ElementName, Visible}
            };
        }
    }
}
