using System;
using System.Collections.Generic;

using Components.IEC61850.Base;
using Components.Logic.Util;

namespace Components.Logic.Model
{
    /// <summary>
    /// Base for every logic item. Subclasses decide how the logic index is found, and a null index
    /// suppresses all generated text. Equality depends on that index, so two items with the same
    /// attribute can still differ.
    /// </summary>
    public abstract class LogicBase : ILogicBase, IEquatable<ILogicBase>
    {
        /// <summary>
        /// Prefix of the AdvancedScopedVariable.  These should be one of three values (EQ, IN, or OUT) and
        /// describe the direction of the AdvancedScopedVariable.
        /// </summary>
        public readonly LogicVariablePrefix logicVariablePrefix;

        /// <summary>
        /// The IEC 61850 Data Attribute used to create the LogicBase object.
        /// </summary>
        public readonly DABase dataAttribute;

        /// <summary>
        /// Every shown constructor chains to the one that sets BOOL, so the type is always BOOL and
        /// the definition line always reads "... : BOOL;".
        /// </summary>
        public readonly LogicVariableType variableType;

        #region Logic Index

        /// <summary>
        /// Null means the index could not be found. LogicVariable and VariableDefinition then
        /// return empty strings, and nothing is emitted for the item.
        /// </summary>
        protected abstract uint? logicIndex { get; }

        /// <summary>
        /// Name or suffix to add when creating the IEC 61850 name.
        /// </summary>
        public readonly string iec61850NameSuffix;

        /// <summary>
        /// Offset value added to <see cref="logicIndex"/>.
        /// </summary>
        public readonly uint logicIndexOffset;

        #endregion

        #region Equatable Operators
        /// <summary>
        /// Two nulls are equal. A null left side with a non-null right side is unequal. Otherwise
        /// the comparison goes through Equals(object), so the runtime types must match too.
        /// </summary>
        public static bool operator ==(LogicBase x, LogicBase y)
        {
            if (ReferenceEquals(null, x) && ReferenceEquals(null, y))
            {
                return true;
            }

            return !ReferenceEquals(null, x) && x.Equals((object)y);
        }

        public static bool operator !=(LogicBase x, LogicBase y)
        {
            return !(x == y);
        }
        #endregion Equatable Operators

        #region Properties
        /// <summary>
        /// Human readable string.  It is displayed in the left list box of the main window.
        /// </summary>
        public virtual string Title
        {
            get
            {
                return IEC61850Name;
            }
        }
        /// <summary>
        /// IEC 61850 name of the LogicBase object.
        /// </summary>
        public string IEC61850Name
        {
            get
            {
                // The suffix takes part here, so it also affects equality and the hash code.
                return CreateIEC61850Name(dataAttribute.fullName);
            }
        }

        /// <summary>
        /// IEC 61850 name of the LogicBase object without the prefix on the parent LN.
        /// </summary>
        public string IEC61850NameNoPrefix
        {
            get
            {
                return CreateIEC61850Name(dataAttribute.fullNameNoPrefix);
            }
        }

        public virtual string Tooltip
        {
            get
            {
                // A missing resource key gives null, which string.Format writes as an empty string
                // rather than throwing.
                return string.Format("{0} {1}",
                    Properties.Resources.ResourceManager.GetString(dataAttribute.parentLnNameNoPrefix),
                    Properties.Resources.ResourceManager.GetString(dataAttribute.parentDoiName));
            }
        }

        private string CreateIEC61850Name(string name)
        {
            // A null or empty suffix leaves the name unchanged. A suffix of "2" turns "name" into
            // "name[2]".
            if (!string.IsNullOrEmpty(iec61850NameSuffix))
                name = string.Format("{0}[{1}]", name, iec61850NameSuffix);

            return name;
        }
        #region IEC 61850 Logic Variables
        /// <summary>
        /// Concatenates the <see cref="logicVariablePrefix"/> with the calculated <see cref="logicIndex"/>.  If
        /// logic index could not be calculated the variable returns an empty string.
        /// </summary>
        public string LogicVariable
        {
            get
            {
                if (!logicIndex.HasValue)
                    return string.Empty;

                // With prefix EQ and index 5 this gives "EQ5". Any offset is already inside
                // logicIndex, because the subclass adds it there.
                return logicVariablePrefix.ToString() + logicIndex.Value.ToString();
            }
        }
        #endregion IEC 61850 Logic Variables
        #endregion Properties

        /// <summary>
        /// Default constructor taking two arguments.
        /// </summary>
        /// <param name="dataAttribute">The IEC 61850 Data Attribute that the object provides logic for.</param>
        /// <param name="logicVariablePrefix">Direction of the AdvancedScopedVariable (input or output).</param>
        public LogicBase(DABase dataAttribute, LogicVariablePrefix logicVariablePrefix)
            : this(dataAttribute, logicVariablePrefix, string.Empty)
        {
        }

        /// <summary>
        /// Constructor taking three arguments.
        /// </summary>
        /// <param name="dataAttribute">The IEC 61850 Data Attribute that the object provides logic for.</param>
        /// <param name="logicVariablePrefix">Direction of the AdvancedScopedVariable (input or output).</param>
        /// <param name="IEC61850NameSuffix">Suffix to post append the standard IEC 61850 name.</param>
        public LogicBase(DABase dataAttribute, LogicVariablePrefix logicVariablePrefix,
            string IEC61850NameSuffix)
            : this(dataAttribute, logicVariablePrefix, IEC61850NameSuffix, 0)
        {
        }

        /// <summary>
        /// Constructor taking four arguments.
        /// </summary>
        /// <param name="dataAttribute">The IEC 61850 Data Attribute that the object provides logic for.</param>
        /// <param name="logicVariablePrefix">Direction of the AdvancedScopedVariable (input or output).</param>
        /// <param name="IEC61850NameSuffix">Suffix to post append the standard IEC 61850 name.</param>
        /// <param name="logicIndexOffset">Arbitrary value to added to the logic index property.</param>
        protected LogicBase(DABase dataAttribute, LogicVariablePrefix logicVariablePrefix,
            string IEC61850NameSuffix, uint logicIndexOffset)
        {
            this.dataAttribute = dataAttribute;
            this.logicVariablePrefix = logicVariablePrefix;
            this.variableType = LogicVariableType.BOOL;
            this.iec61850NameSuffix = IEC61850NameSuffix;
            this.logicIndexOffset = logicIndexOffset;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="other">The original object.</param>
        protected LogicBase(LogicBase other)
            : this(other.dataAttribute, other.logicVariablePrefix, other.iec61850NameSuffix, other.logicIndexOffset)
        {
        }

        #region Equatable Methods
        /// <summary>
        /// logicIndex is recomputed on every access, so each comparison parses the attribute again.
        /// The offset is compared only through logicIndex.
        /// </summary>
        public bool Equals(LogicBase other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            return logicIndex == other.logicIndex &&
                logicIndex.HasValue == other.logicIndex.HasValue &&
                logicVariablePrefix == other.logicVariablePrefix &&
                variableType == other.variableType &&
                dataAttribute.fullName == other.dataAttribute.fullName &&
                IEC61850Name == other.IEC61850Name;
        }

        /// <summary>
        /// Convenience method for having this class actually used in collections and dictionaries.
        /// </summary>
        /// <param name="obj">The object to compare with.</param>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            // The exact runtime type must match, so a LogicEquation never equals an
            // AssociationLogicEquation built from the same attribute.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals(obj as LogicBase);
        }

        /// <summary>
        /// The hash uses only IEC61850Name. This stays consistent because Equals requires equal
        /// names. Keep that condition if Equals is changed.
        /// </summary>
        public override int GetHashCode()
        {
            return IEC61850Name.GetHashCode();
        }
        #endregion Equatable Methods

        /// <summary>
        /// Gives, for example, "EQ5 : BOOL;", or an empty string when there is no index.
        /// </summary>
        public string VariableDefinition()
        {
            if (string.IsNullOrEmpty(LogicVariable))
                return string.Empty;

            return string.Format("{0} : {1};", LogicVariable, variableType.ToString());
        }

        #region ILogicBase Members
        /// <summary>
        /// Routes through Equals(object), so any ILogicBase that is not the same concrete type
        /// compares unequal.
        /// </summary>
        public bool Equals(ILogicBase other)
        {
            return Equals((object)other);
        }

        public List<LogicBase> ToLogicBase()
        {
            return new List<LogicBase>(){this};
        }

        public List<LogicBase> ToLogicInputSelection()
        {
            return ToLogicBase();
        }
        
        /// <summary>
        /// Returns no equations by default. LogicEquation overrides this to return itself.
        /// </summary>
        public virtual List<LogicEquation> LogicEquations()
        {
            return new List<LogicEquation>();
        }
        #endregion ILogicBase Members

        /// <summary>
        /// This single static logger is shared by all subclasses, so their errors are logged under
        /// the LogicBase name.
        /// </summary>
        protected static NLog.Logger logger = NLog.LogManager.GetLogger("Components.Logic.Model.LogicBase");
    }
}
