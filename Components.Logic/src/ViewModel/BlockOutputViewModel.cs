/*
 * View model that exposes one LatchLogicEquation to a view. Load stores the equation and raises a
 * Title change; after that, the getters and Save methods read and write its latch-set inputs, its
 * operators and its latch reset. Title and the Get and Save methods dereference the stored
 * equation without a null check, unlike Tooltip, so Load has to come first. Collections are copied
 * into new lists in both directions rather than shared with the equation.
 */
using Components.Logic.Model;
using Components.Logic.Objects;
using Components.Logic.Util;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Components.Logic.ViewModel
{
    public class BlockOutputViewModel : Base.ViewModel.ControlViewModelBase
    {
        private LatchLogicEquation latchLogicEquation;
        public string Title
        {
            get
            {
                return latchLogicEquation.IEC61850Name;
            }
        }
        public string Tooltip
        {
            get
            {
                if (latchLogicEquation != null)
                {
                    return latchLogicEquation.Tooltip;
                }
                return null;
            }
        }

        public List<AbstractLnLogic> LogicLnList { get; set; }

        public void SaveInputs(ObservableCollection<LogicElement> logicElements)
        {
            latchLogicEquation.SetLatchSet(new List<LogicElement>(logicElements));
        }

        public void SaveOperators(LogicOperator selectedOperator)
        {
            // Operators are built from the equation's current latch set, so SaveInputs must run
            // first for the operators to match the new inputs.
            latchLogicEquation.SetLatchSetOperators(Utility.GetOperators(latchLogicEquation.GetLatchSet(), selectedOperator));
        }

        public ObservableCollection<LogicElement> GetLogicElements()
        {
            return new ObservableCollection<LogicElement>(latchLogicEquation.GetLatchSet());
        }

        /// <summary>
        /// Only the first stored operator is returned; with none stored, OR is the default.
        /// </summary>
        public LogicOperator GetOperator()
        {
            if (latchLogicEquation.LogicOperators.Count > 0)
                return latchLogicEquation.LogicOperators[0];

            return LogicOperator.OR;
        }

        public void Load(LatchLogicEquation equation)
        {
            latchLogicEquation = equation;
            RefreshTitle();
        }

        public void RefreshTitle()
        {
            RaisePropertyChanged("Title");
        }

        /// <summary>
        /// The reset list holds at most one element. A null SelectedReset saves an empty list,
        /// which clears any previous reset.
        /// </summary>
        public void SaveLatch(LatchObject latch)
        {
            latchLogicEquation.isLatchEnabled = latch.IsEnabled;

            List<LogicElement> inputs = new List<LogicElement>();
            if (latch.SelectedReset != null)
                inputs.Add(new LogicElement(latch.SelectedReset));
            latchLogicEquation.SetLatchReset(inputs);
        }

        public LatchObject GetLatchObject()
        {
            var latch = new LatchObject();
            latch.IsEnabled = latchLogicEquation.isLatchEnabled;
            List<LogicElement> resetInput = latchLogicEquation.GetLatchReset();
            // Only the first reset element is used, and it is copied together with its isNot flag
            // into a new LogicElement.
            if (resetInput.Count > 0)
                latch.SelectedReset = new LogicElement(resetInput.First().Element, resetInput.First().isNot);
            return latch;
        }
    }
}
