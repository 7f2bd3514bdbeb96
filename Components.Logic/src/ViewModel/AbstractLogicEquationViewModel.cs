/*
 * Base view model wrapping one LogicEquation. Title and Tooltip read from the equation and are
 * null when none is set. The save and get methods dereference the equation without a check, so it
 * must be assigned before they are called. Edits travel as copies: GetLogicElements hands out a
 * new collection, and SaveInputs stores a new list.
 */
using Components.Base.ViewModel;
using Components.Logic.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Components.Logic.ViewModel
{

    public abstract class AbstractLogicEquationViewModel : ControlViewModelBase
    {

        protected LogicEquation logicEquation;

        public string Title
        {
            get
            {
                if (logicEquation != null)
                {
                    return logicEquation.IEC61850Name;
                }

                return null;
            }
        }

        public string Tooltip
        {
            get
            {
                if(logicEquation != null)
                {
                    return logicEquation.Tooltip;
                }

                return null;
            }
        }

        public List<AbstractLnLogic> LogicLnList { get; set; }

        public void SaveInputs(ObservableCollection<LogicElement> logicElements)
        {
            logicEquation.LogicElements = new List<LogicElement>(logicElements);
        }

        public void SaveOperators(Util.LogicOperator selectedOperator)
        {
            // Operators are derived from the stored LogicElements, so SaveInputs must run first or
            // the operators match the old inputs.
            logicEquation.LogicOperators = Util.Utility.GetOperators(logicEquation.LogicElements, selectedOperator);
        }

        public ObservableCollection<LogicElement> GetLogicElements()
        {
            // A new collection, so edits reach the equation only through SaveInputs.
            return new ObservableCollection<LogicElement>(logicEquation.LogicElements);
        }

        /// <summary>
        /// Notifies only Title, so a changed Tooltip is not re-read by bindings here.
        /// </summary>
        public virtual void RefreshTitle()
        {
            RaisePropertyChanged("Title");
        }
    }
}
