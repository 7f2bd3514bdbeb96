namespace Components.Logic.Model
{
    using System.Collections.Generic;
    using System.Linq;
    using Util;
    using IEC61850.Base;
    using System;

    /// <summary>
    /// Open-command logic built from two temporaries. tmp1 joins operate-open with block-open and
    /// local, and tmp2 joins operate-trip with block-open. Equation takes both. Block and local
    /// inputs are added with the flag set to true, operate inputs with false.
    /// </summary>
    public class OpnColLogic: ILogicBase, IEquatable<ILogicBase>, ILogicSerializer
    {
        /// <summary>
        /// Each operator list holds one entry fewer than the number of elements it joins: two ANDs
        /// for tmp1's three inputs, one for tmp2's two. These lists are static and shared by every
        /// instance, so they must not be changed.
        /// </summary>
        private static List<LogicOperator> oneAnd = new List<LogicOperator> { LogicOperator.AND };
        private static List<LogicOperator> twoAnds = new List<LogicOperator> { LogicOperator.AND, LogicOperator.AND };

        private InternalLogicEquation tmp1 = null;
        private InternalLogicEquation tmp2 = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="opOpn">Operate open command represented by ASG or GF(s) and/or external DATA</param>
        /// <param name="blkOpn">Block open command represented by ASG or GF(s) and/or external DATA</param>
        /// <param name="loc">Local command represented by ASG or GF(s) and/or external DATA</param>
        /// <param name="opTr">Operate trip command represented by ASG or GF(s) and/or external DATA</param>
        /// <param name="dataAttribute">The Data Attribute instance of the LN, ie: atcc1.Op.general</param>
        /// <param name="internalLogicEventsTable">Internal logic events table</param>
        public OpnColLogic(DABase dataAttribute, LogicBase opOpn, LogicBase blkOpn, LogicBase loc, LogicBase opTr, Dictionary<string, uint> internalLogicEventsTable)
        {
            // The temporaries are named "tmp1" and "tmp2" from TmpType.ToString(), and they share
            // the data attribute and events table with Equation.
            tmp1 = new InternalLogicEquation(dataAttribute, internalLogicEventsTable, TmpType.tmp1.ToString(), twoAnds);
            tmp1.LogicElements = new List<LogicElement>
            {
                new LogicElement(opOpn, false),
                new LogicElement(blkOpn, true),
                new LogicElement(loc, true),
            };

            tmp2 = new InternalLogicEquation(dataAttribute, internalLogicEventsTable, TmpType.tmp2.ToString(), oneAnd);
            tmp2.LogicElements = new List<LogicElement>
            {
                new LogicElement(opTr, false),
                new LogicElement(blkOpn, true),
            };

            Equation = new AssociationLogicEquation(dataAttribute);
            Equation.LogicElements.Add(new LogicElement(tmp1, false));
            Equation.LogicElements.Add(new LogicElement(tmp2, false));
        }

        /// <summary>
        /// Internal equation type (tmp1, tmp2) used in internal logic calculation
        /// </summary>
        public enum TmpType
        {
             tmp1,
             tmp2,
        }

        #region == and != operator
        public static bool operator ==(OpnColLogic x, OpnColLogic y)
        {
            if (ReferenceEquals(null, x) && ReferenceEquals(null, y))
            {
                return true;
            }

            // Two nulls are equal. A null and a non-null are not.
            return !ReferenceEquals(null, x) && x.Equals(y);
        }

        public static bool operator !=(OpnColLogic x, OpnColLogic y)
        {
            return !(x == y);
        }
        #endregion

        /// <summary>
        /// Logic equation of the external logic
        /// </summary>
        public AssociationLogicEquation Equation { get; private set; }

        #region ILogicSerializer implementation
        public List<LogicEquation> LogicEquations()
        {
            // This order drives the statements and variable definitions written to the SCL. The
            // temporaries come before the Equation that refers to them.
            return new List<LogicEquation>() 
            {
                tmp1,
                tmp2,
                Equation
            };
        }

        /// <summary>
        /// Converts the LOPN to a list of logic base objects
        /// </summary>
        /// <returns>Returns a list of LogicBase objects</returns>
        public List<LogicBase> ToLogicBase()
        {
            // Every LogicEquation must be a LogicBase, or Cast throws InvalidCastException.
            return LogicEquations().Cast<LogicBase>().ToList();
        }

        /// <summary>
        /// The LogicBase object implementation of the OpCol equation for embedding in the external logic
        /// </summary>
        /// <returns>Returns the LogicBase Equation</returns>
        public List<LogicBase> ToLogicInputSelection()
        {
            // Only the final Equation is offered for embedding. tmp1 and tmp2 stay internal.
            return new List<LogicBase>() { Equation };
        }

        /// <summary>
        /// Output all statements(equations) to write in the SCL
        /// </summary>
        /// <returns>Returns a list of output statements</returns>
        public List<string> OutputStatements()
        {
            List<string> statements = new List<string>();
            foreach (LogicEquation logical in LogicEquations())
            {
                statements.AddRange(logical.OutputStatements());
            }

            return statements;
        }

        /// <summary>
        /// Process all statements(equations) to write in the SCL
        /// </summary>
        /// <returns>Returns a list of statements</returns>
        public List<string> Statements()
        {
            List<string> statements = new List<string>();
            foreach (LogicEquation logical in LogicEquations())
            {
                statements.AddRange(logical.Statements());
            }

            return statements;
        }

        /// <summary>
        /// List of all variable definitions to use in the SCL
        /// </summary>
        /// <returns>Returns a list of variable definitions</returns>
        public List<string> VariablesDefinition()
        {
            List<string> variablesDefinition = new List<string>();
            foreach (LogicEquation logical in LogicEquations())
            {
                variablesDefinition.AddRange(logical.VariablesDefinition());
            }

            return variablesDefinition;
        }
        #endregion

        #region IEquatable implementation
        public bool Equals(OpnColLogic other)
        {
             if (ReferenceEquals(null, other))
            {
                return false;
            }      

            return tmp1 == other.tmp1 && tmp2 == other.tmp2 && Equation == other.Equation;
        }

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

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals(obj as OpnColLogic);
        }

        public override int GetHashCode()
        {
             // The hash comes from the generated statement text, which is rebuilt on every call.
             // Objects that compare equal must therefore produce the same statements.
             return string.Join("-", Statements()).GetHashCode();
        }

        public bool Equals(ILogicBase other)
        {
            // Routes through Equals(object), so only an object of exactly the same runtime type
            // can be equal.
            return Equals((object)other);
        }

        #endregion
    }
}
