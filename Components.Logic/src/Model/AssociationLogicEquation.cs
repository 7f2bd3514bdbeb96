using System.Collections.Generic;

using Components.IEC61850.Base;
using Components.Logic.Util;

namespace Components.Logic.Model
{
    public class AssociationLogicEquation : LogicEquation
    {
        #region Properties
        /// <summary>
        /// Offset values on the association <see cref="LogicEquation.logicIndex"/> property.
        /// </summary>
        protected override uint? logicIndex
        {
            get
            {
                uint? index = base.logicIndex;

                if (!index.HasValue)
                    return null;

                // The offset shifts the sAddr index, so index 3 with offset 10 gives EQ13 and
                // OUT13. The offset is not applied when the index is null.
                return index + logicIndexOffset;
            }
        }

        public override List<LogicOperator> LogicOperators
        {
            get
            {
                // When no operators were set, OR is generated from the elements. Setting operators
                // explicitly replaces this default. A clone stores the generated list as explicit
                // operators.
                return base.LogicOperators.Count == 0 
                    ? Utility.GetOperators(LogicElements, LogicOperator.OR) : base.LogicOperators;
            }
        }
        #endregion Properties

        /// <summary>
        /// Constructor taking a single parameter.
        /// </summary>
        /// <param name="dataAttribute">IEC 61850 Data Attribute.</param>
        public AssociationLogicEquation(DABase dataAttribute)
            : this(dataAttribute, string.Empty)
        {
        }

        /// <summary>
        /// Constructor taking two parameters.
        /// </summary>
        /// <param name="dataAttribute">IEC 61850 Data Attribute.</param>
        /// <param name="IEC61850NameSuffix">Name to override IEC 61850 name in case the IEC 61850 name is not needed.</param>
        public AssociationLogicEquation(DABase dataAttribute, string IEC61850NameSuffix)
            : this(dataAttribute, IEC61850NameSuffix, 0)
        {
        }

        /// <summary>
        /// Constructor taking three parameters.
        /// </summary>
        /// <param name="dataAttribute">IEC 61850 Data Attribute.</param>
        /// <param name="IEC61850NameSuffix">Name to override IEC 61850 name in case the IEC 61850 name is not needed.</param>
        /// <param name="logicIndexOffset">AdvancedScopedVariable to differentiate association logic from feeder logic.</param>
        public AssociationLogicEquation(DABase dataAttribute, string IEC61850NameSuffix, uint logicIndexOffset)
            : this(dataAttribute, IEC61850NameSuffix, logicIndexOffset, LogicVariablePrefix.EQ)
        {
        }

        public AssociationLogicEquation(DABase dataAttribute, string IEC61850NameSuffix, uint logicIndexOffset,
            LogicVariablePrefix variablePrefix)
            : base(dataAttribute, IEC61850NameSuffix, variablePrefix, logicIndexOffset)
        {
        }

        public AssociationLogicEquation(AssociationLogicEquation other)
            : base(other)
        {
        }

        /// <summary>
        /// Converts any LogicBase and keeps its prefix, suffix and offset. The new equation starts
        /// with no elements or operators.
        /// </summary>
        public AssociationLogicEquation(LogicBase other)
            : base(other.dataAttribute, other.iec61850NameSuffix, other.logicVariablePrefix, other.logicIndexOffset)
        {
        }

        public override LogicEquation Clone()
        {
            return new AssociationLogicEquation(this);
        }
    }
}
