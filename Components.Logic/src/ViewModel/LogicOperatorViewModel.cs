/*
 * Holds the AND/OR operator chosen for an equation and raises a change notification on every
 * assignment, even when the value is the same.
 */
using Components.Base.ViewModel;
using Components.Logic.Properties;
using Components.Logic.Util;
using System.Collections.Generic;

namespace Components.Logic.ViewModel
{
    public class LogicOperatorViewModel : AbstractLogicEquationViewModel
    {
        private LogicOperator selectedOperator;
        public LogicOperator SelectedOperator
        {
            get
            {
                return selectedOperator;
            }
            set
            {
                selectedOperator = value;
                RaisePropertyChanged("SelectedOperator");
            }
        }

        /// <summary>
        /// Builds a new dictionary on each read, mapping OR then AND to their display text from
        /// resources.
        /// </summary>
        public Dictionary<LogicOperator, string> OperatorsItemSource { get { return new Dictionary<LogicOperator, string>() { { LogicOperator.OR, Resources.OR }, { LogicOperator.AND, Resources.AND } }; } }
    }
}
