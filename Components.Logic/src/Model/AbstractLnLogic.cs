/*
 * Keeps the logic equations attached to one logical node and flattens them into the lists the rest
 * of the logic code works with. Each flattening method walks Equations in order and appends what
 * every item returns from its own conversion, so the output order follows the order the equations
 * were added. Typed lookups filter the same list by runtime type. LoadShortAddressLn wraps the
 * node's short-address load and logs an error when it fails.
 */
using Components.IEC61850.Base;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Components.Logic.Model
{
    public abstract class AbstractLnLogic
    {
        private static Logger logger = LogManager.GetLogger("Components.Logic.Model.AbstractLnLogic");

        /// <summary>
        /// The setter is private, so each instance keeps one list object for its lifetime; callers
        /// change only its contents, and Clear empties it in place.
        /// </summary>
        public List<ILogicBase> Equations { get; private set; }

        /// <summary>
        /// The constructor that takes only the node leaves this null.
        /// </summary>
        protected OpenSCL.Object sclObject;
        public readonly LNBase ln;

        public AbstractLnLogic(LNBase ln)
        {
            Equations = new List<ILogicBase>();
            this.ln = ln;
        }

        public AbstractLnLogic(OpenSCL.Object sclObject, LNBase ln)
        {
            Equations = new List<ILogicBase>();
            this.sclObject = sclObject;
            this.ln = ln;
        }

        public virtual void Clear()
        {
            Equations.Clear();
        }
       
        public List<LogicEquation> LogicEquations()
        {
            List<LogicEquation> equations = new List<LogicEquation>();
            foreach (ILogicBase iLogicBase in Equations)
            {
                equations.AddRange(iLogicBase.LogicEquations());
            }

            return equations;
        }

        public List<T> EquationsOfType<T>() where T : ILogicBase
        {
            return Equations.OfType<T>().ToList();
        }

        public T FirstOrDefaultEquation<T>() where T : ILogicBase
        {
            // Returns the first match in list order, or the default of T (null for class types)
            // when no equation of that type exists.
            return EquationsOfType<T>().FirstOrDefault();
        }

        public T FirstOrDefaultEquation<T>(DABase da) where T : LogicBase
        {
            List<T> equations = EquationsOfType<T>();
            // Matches on the attribute's fullName text rather than object identity, so a different
            // DABase with the same full name still finds the equation.
            return equations.FirstOrDefault(obj => obj.dataAttribute.fullName == da.fullName);
        }

        public bool LoadShortAddressLn(LNBase ln, OpenSCL.Object SCLObject)
        {
            // The null check runs first, so LoadShortAddress is never called on a null node. The
            // node passed in is used here, not the ln field.
            if (ln == null || !ln.LoadShortAddress(SCLObject) )
            {
                logger.Error(string.Format("Error loading {0} Logic. Logic file may not save correctly.", ln != null ? ln.name : string.Empty));
                return false;
            }

            return true;
        }

        public List<LogicBase> LogicBases()
        {
            List<LogicBase> logicBases = new List<LogicBase>();
            foreach (ILogicBase logicBase in Equations)
            {
                logicBases.AddRange(logicBase.ToLogicBase());
            }

            return logicBases;
        }

        public List<LogicBase> LogicInputSelection()
        {
           List<LogicBase> logicInputSelection = new List<LogicBase>();
            foreach (ILogicBase logicBase in Equations)
            {
                logicInputSelection.AddRange(logicBase.ToLogicInputSelection());
            }

            return logicInputSelection;
        }
    }
}
