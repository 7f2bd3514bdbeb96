/*
 * Gives an input variable a logic index taken from the digits after the first ".Ind" in the data
 * attribute's full name, and builds a display title from the IEC 61850 name plus a description.
 */
using System.Text.RegularExpressions;

using Components.IEC61850.Base;
using Components.Logic.Util;

namespace Components.Logic.Model
{
    public class LogicInput : LogicBase
    {
        #region Properties
        public override string Title
        {
            get
            {
                var title = dataAttribute.parentDoiDescription;

                // When the parent DOI description is empty, the tooltip text from the base class
                // is shown instead.
                return string.Format("{0} - {1}", base.Title, string.IsNullOrEmpty(title) ? base.Tooltip : title);
            }
        }

        protected override uint? logicIndex
        {
            get
            {
                Regex logicIndexRegex = new Regex(@"\.Ind([0-9]+)");

                Match logicIndexMatch = logicIndexRegex.Match(dataAttribute.fullName);

                // If the pattern does not match, the group value is empty, so the parse below
                // fails and the index is null.
                string logicIndexString = logicIndexMatch.Groups.Count == 2 ? logicIndexMatch.Groups[1].Value : string.Empty;

                uint logicIndex;

                if (!uint.TryParse(logicIndexString, out logicIndex))
                {
                    logger.Error(string.Format("Unable to get logic event index for {0}.", IEC61850Name));
                    return null;
                }

                // The index in the name counts from one, so ".Ind3" gives index 2.
                return logicIndex - 1;
            }
        }
        #endregion Properties

        /// <summary>
        /// Constructor taking two parameters.
        /// </summary>
        /// <param name="dataAttribute">IEC 61850 Data Attribute that is the input variable.</param>
        /// <param name="logicVariablePrefix">Prefix of the logic variable.</param>
        public LogicInput(DABase dataAttribute, LogicVariablePrefix logicVariablePrefix)
            : base(dataAttribute, logicVariablePrefix)
        {
        }
    }
}
