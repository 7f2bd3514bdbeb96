/*
 * Shows a generic output equation: Load stores the equation and refreshes the title. GetOperator
 * returns the first operator, or OR when there is none, as with a single element.
 */
using Components.Base.ViewModel;
using Components.Logic.Model;
using Components.Logic.Util;
using Components.Logic.ViewModel.Controller;
namespace Components.Logic.ViewModel {
    public class GenericOutputViewModel : AbstractLogicEquationViewModel {
        public void Load(LogicEquation equation) {
            this.logicEquation = equation;
            RefreshTitle();
        }

        public LogicOperator GetOperator() {
            if (logicEquation.LogicOperators.Count > 0) {
                return logicEquation.LogicOperators[0];
            }

            return LogicOperator.OR;
        }

    }
}
