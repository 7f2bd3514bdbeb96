/*
 * Edits the mode and equation of a binary output. Load attaches a LogicOutput and builds the
 * title, LoadMode derives Mode from the output's current equation, and the two Save overloads
 * replace that equation with a new timer or latch equation built from the edited elements.
 * SetTitle, GetOperator, LoadMode, both Save overloads and the getters dereference logicOutput, so
 * Load must come first.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Components.Base.ViewModel;
using Components.Logic.Model;
using Components.Logic.Objects;
using Components.Logic.Properties;
using Components.Logic.ViewModel.Controller;
using Components.Logic.Util;
using System.Collections.ObjectModel;

namespace Components.Logic.ViewModel {
    public class BinaryOutputViewModel : ControlViewModelBase {
        private string title;
        private BinaryOutputType mode;
        private LogicOutput logicOutput;

        public List<AbstractLnLogic> LogicLnList { get; set; }

        public BinaryOutputType Mode {
            get {
                return mode;
            }
            set {
                mode = value;
                RaisePropertyChanged("Mode");
            }
        }

        /// <summary>
        /// A new dictionary is built on every read; its keys are localized labels and its values
        /// are the modes they select.
        /// </summary>
        public Dictionary<string, BinaryOutputType> ModeItemSource {
            get {
                return new Dictionary<string, BinaryOutputType> {
                    {Resources.StraightThrough, BinaryOutputType.NONE},
                    {Resources.Pickup, BinaryOutputType.TON},
                    {Resources.Dropoff, BinaryOutputType.TOFF},
                    {Resources.Pickup_Dropoff, BinaryOutputType.TONOFF},
                    {Resources.Pulse, BinaryOutputType.PULSE},
                    {Resources.LATCH, BinaryOutputType.LATCH}
                };
            }
        }

        public string Title {
            get {
                return title;
            }
            set {
                title = value;
                RaisePropertyChanged("Title");
            }
        }

        public string Tooltip {
            get {
                return logicOutput == null ? null : logicOutput.Tooltip;
            }
        }

        public string ModeLabel { get { return Resources.Mode; } }

        /// <summary>
        /// Relies on matching enum member names: a mode counts as a timer only if TimerType defines
        /// a member with exactly the same name, compared case-sensitively.
        /// </summary>
        public bool IsTimer() {
            return Enum.IsDefined(typeof(TimerType), Mode.ToString());
        }

        public bool IsLatch() {
            return Mode == BinaryOutputType.LATCH;
        }

        /// <summary>
        /// Uses the same name mapping as IsTimer; a mode with no same-named TimerType member gives
        /// TimerType.NONE.
        /// </summary>
        public TimerType GetTimerType() {
            TimerType type;
            if (!Enum.TryParse(Mode.ToString(), out type)) {
                return TimerType.NONE;
            }
            return type;
        }

        /// <summary>
        /// Yields "name - tooltip" or, when the parent data object has a description, "name -
        /// description - tooltip".
        /// </summary>
        public void SetTitle() {
            string doiDescription = logicOutput.dataAttribute.parentDoiDescription;
            
            Title = string.IsNullOrEmpty(doiDescription) ? string.Format("{0} - {1}", logicOutput.IEC61850Name, this.Tooltip) 
                                                        : string.Format("{0} - {1} - {2}", logicOutput.IEC61850Name, doiDescription, this.Tooltip);
        }

        public void Load(LogicOutput equation) {
            logicOutput = equation;
            this.SetTitle();
        }

        public LogicOperator GetOperator() {
            if (logicOutput.GetLogicOperators().Count > 0) {
                return logicOutput.GetLogicOperators()[0];
            }
            return LogicOperator.OR;
        }

        /// <summary>
        /// Replaces the output's equation with a new timer association. The elements go into a new
        /// list, the operators are one copy of the selected operator per gap between elements, and
        /// the timer is a new TimerObject built from the given one.
        /// </summary>
        public void Save(ObservableCollection<LogicElement> logicElements, TimerObject timer, LogicOperator selectedOperator) {
            TimerAssociationLogicEquation logicEquation = new TimerAssociationLogicEquation(logicOutput.dataAttribute);
            logicEquation.LogicElements = new List<LogicElement>(logicElements);
            logicEquation.LogicOperators = Utility.GetOperators(logicEquation.LogicElements, selectedOperator);
            logicEquation.timer = new TimerObject(timer);

            logicOutput.SetLogicEquation(logicEquation);
        }

        /// <summary>
        /// Builds a latch whose set part is the edited elements joined by the selected operator,
        /// and whose reset part holds SelectedReset alone, or nothing when none is chosen; the
        /// reset part gets no operators.
        /// </summary>
        public void Save(ObservableCollection<LogicElement> logicElements, LatchObject latch, LogicOperator selectedOperator) {
            LatchLogicEquation logicEquation = new LatchLogicEquation(logicOutput.dataAttribute);
            List<LogicElement> setList = new List<LogicElement>(logicElements);
            List<LogicElement> resetList = new List<LogicElement>();
            if (latch.SelectedReset != null) {
                resetList.Add(latch.SelectedReset);
            }

            logicEquation.isLatchEnabled = latch.IsEnabled;
            logicEquation.SetLatchSet(new List<LogicElement>(setList));
            logicEquation.SetLatchReset(new List<LogicElement>(resetList));
            logicEquation.SetLatchSetOperators(Utility.GetOperators(setList, selectedOperator));
            logicOutput.SetLogicEquation(logicEquation);
        }

        /// <summary>
        /// Returns a new collection, so adding or removing items in it leaves the output's own
        /// element list unchanged.
        /// </summary>
        public ObservableCollection<LogicElement> GetLogicElements() {
            return new ObservableCollection<LogicElement>(logicOutput.GetLogicElements());
        }

        /// <summary>
        /// A timer takes precedence over a latch, and a latch counts only when enabled; anything
        /// else is straight-through. The property is set once, at the end, so PropertyChanged is
        /// raised once.
        /// </summary>
        public void LoadMode() {
            BinaryOutputType loadedMode = BinaryOutputType.NONE;

            if (logicOutput.IsOutputTimer()) {
                BinaryOutputType parsedMode;
                TimerType type = logicOutput.GetTimerObject().Type;
                // Maps the timer type to the mode of the same name; a timer type with no matching
                // BinaryOutputType member leaves the mode at NONE.
                loadedMode = Enum.TryParse(type.ToString(), out parsedMode) ? parsedMode : BinaryOutputType.NONE;
            } else if (logicOutput.IsOutputLatch() && logicOutput.GetLatchObject().IsEnabled) {
                loadedMode = BinaryOutputType.LATCH;
            }

            Mode = loadedMode;
        }

        public TimerObject GetTimerObject() {
            return logicOutput.GetTimerObject();
        }

        public LatchObject GetLatchObject() {
            return logicOutput.GetLatchObject();
        }
    }
}
