/*
 * Backs a fixed OR/AND view that shows one equation plus one or two equations shown as denied
 * inputs. Load only stores the equations and raises no change notifications, so RefreshTitles must
 * follow it for the bound title and names to update. Each getter returns null when its equation is
 * absent.
 */
using Components.Base.ViewModel;
using Components.Logic.Model;
using Components.Logic.Properties;
using Components.Logic.ViewModel.Controller;
using Components.Logic.Util;

namespace Components.Logic.ViewModel {
    public class LogicOrAndFixedViewModel : AbstractLogicEquationViewModel {
        private LogicEquation firstInputDenied;
        private LogicEquation secondInputDenied;

        public string ORLabel {
            get {
                return Resources.OR;
            }
        }

        public string ANDLabel {
            get {
                return Resources.AND;
            }
        }

        public string FirstInputDenied {
            get {
                return firstInputDenied == null ? null : firstInputDenied.IEC61850Name;
            }
        }

        public string SecondInputDenied {
            get {
                return secondInputDenied == null ? null : secondInputDenied.IEC61850Name;
            }
        }

        /// <summary>
        /// The second input is shown only when the three-argument Load received a non-null second
        /// equation.
        /// </summary>
        public bool SecondInputVisibility {
            get {
                return secondInputDenied != null;
            }
        }

        public string TooltipFirstDenied {
            get {
                return firstInputDenied == null ? null : firstInputDenied.Tooltip;
            }
        }
 
        public string TooltipSecondDenied {
            get {
                return secondInputDenied == null ? null : secondInputDenied.Tooltip;
            }
        }

        public void Load(LogicEquation input, LogicEquation firstInputDenied, LogicEquation secondInputDenied) {
            logicEquation = input;
            this.firstInputDenied = firstInputDenied;
            this.secondInputDenied = secondInputDenied;
        }

        public void Load(LogicEquation input, LogicEquation firstInputDenied) {
            // Passing null for the second equation hides the second input.
            Load(input, firstInputDenied, null);
        }

        public void RefreshTitles() {
            base.RefreshTitle();
            RaisePropertyChanged("FirstInputDenied");
            RaisePropertyChanged("SecondInputDenied");
        }

        /// <summary>
        /// An equation with no operators, such as one with a single element, reports OR.
        /// </summary>
        public LogicOperator GetOperator() {
            if (logicEquation.LogicOperators.Count > 0) {
                return logicEquation.LogicOperators[0];
            }

            return LogicOperator.OR;
        }
    }
}
