/*
 * Represents a logic input fed by a GOOSE subscription. Its display title uses the data
 * attribute's parent data-object description if there is one, otherwise the subscriber's
 * external-reference signal, otherwise just the IEC 61850 name.
 */
using Components.GOOSE.Objects;
using Components.IEC61850.Base;
using Components.Logic.Util;
using System;

namespace Components.Logic.Model
{
    public class LogicGooseInput : LogicInput
    {
        private string toolTip;
        /// <summary>
        /// Tooltip is only set as a side effect of reading Title, so it stays null until Title has
        /// been read. It holds the signal text only when a non-empty signal exists.
        /// </summary>
        public override string Tooltip { get { return toolTip; } }
        public override string Title
        {
            get
            {
                string doDescription = dataAttribute.parentDoiDescription;
                // A missing subscriber or ExtRef gives an empty signal, which leads to the title
                // fallbacks below.
                string signal = GooseSubscriber != null && GooseSubscriber.ExtRef != null ? GooseSubscriber.ExtRef.Signal() : String.Empty;

                bool isDoDescriptionAvailable = !String.IsNullOrEmpty(doDescription);
                bool isActualDescriptionAvailable = !String.IsNullOrEmpty(signal);
                toolTip = isActualDescriptionAvailable ? signal : null;

                if (isDoDescriptionAvailable)
                {
                    return String.Format("{0} - {1}", IEC61850Name, doDescription);
                }
                else if (isActualDescriptionAvailable)
                {
                    return String.Format("{0} - {1}", IEC61850Name, signal);
                }
                return IEC61850Name;
            }
        }

        public GooseSubscriberObject GooseSubscriber { get; set; }

        public LogicGooseInput(DABase dataAttribute)
            : base(dataAttribute, LogicVariablePrefix.GOOSE)
        {
        }
    }
}
