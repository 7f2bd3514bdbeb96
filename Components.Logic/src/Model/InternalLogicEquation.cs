namespace Components.Logic.Model
{
    using Components.IEC61850.Base;
    using Components.Logic.Util;
    using System.Collections.Generic;

    /// <summary>
    /// Equation whose logic index comes from a caller-supplied table keyed by the name without
    /// prefix.
    /// </summary>
    public class InternalLogicEquation : LogicEquation
    {
        public InternalLogicEquation(InternalLogicEquation other) : base(other)
        {
            // The events table is shared with the source, not copied.
            InternalLogicEventsTable = other.InternalLogicEventsTable;
            // Add all of the operators, regardless of how many plane/input elements are on screen
            LogicOperators.AddRange(other.LogicOperators);
        }

        private Dictionary<string, uint> InternalLogicEventsTable;

        protected override uint? logicIndex
        {
            get
            {
                try
                {
                    // A missing key is logged and gives a null index rather than an exception.
                    return InternalLogicEventsTable[IEC61850NameNoPrefix];
                }
                catch (KeyNotFoundException)
                {
                    logger.Error(string.Format("Logic Event not defined in internal table for {0}.", this.IEC61850Name));
                }

                return null;
            }
        }

        public InternalLogicEquation(DABase dataAttribute, Dictionary<string, uint> InternalLogicEventsTable, string IEC61850NameSuffix) : this(dataAttribute, InternalLogicEventsTable, IEC61850NameSuffix, new List<LogicOperator>())
        {
        }

        public InternalLogicEquation(DABase dataAttribute, Dictionary<string, uint> InternalLogicEventsTable, string IEC61850NameSuffix, List<LogicOperator> logicOperators) : base(dataAttribute, IEC61850NameSuffix)
        {
            // A null table becomes empty, so every lookup then logs and returns null.
            this.InternalLogicEventsTable = InternalLogicEventsTable ?? new Dictionary<string, uint>();
            // Add all of the operators, regardless of how many plane/input elements are on screen
            LogicOperators.AddRange(logicOperators);
        }

        public override LogicEquation Clone()
        {
            return new InternalLogicEquation(this);
        }

        /// <summary>
        /// Statement output only used for the outputting elements in the equation configuration tab, not the configuration summary tab
        /// </summary>
        public override string OutputStatement()
        {
            return string.Empty;
        }
    }
}
