/*
 * Backs an input picker for logic equations, where a logic-node list and a group filter together
 * produce the signal titles that can be selected. Whenever LogicLnList or SelectedGroup is set,
 * LoadOperands rebuilds OperandsItemSource by passing both to LogicFilter.SelectEquations and
 * taking each result's Title. AddInput looks a title up in the same filtered set, so only titles
 * visible under the current group can become entries in Inputs. Turning on command-only mode asks
 * before pruning inputs whose IEC61850Name lacks OpnCol or ClsCol, then forces the CONTROL group;
 * if the user declines, the mode is switched back off.
 */
using Commands;
using Components.Base.ViewModel;
using Components.Logic.Model;
using Components.Logic.Properties;
using Components.Logic.Util;
using Components.Logic.View;
using Components.LanguageResources;
using Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using NLog;

namespace Components.Logic.ViewModel
{
    public class LogicInputSelectionViewModel : ControlViewModelBase
    {
        # region Members
        private List<string> operandItemSource = new List<string>();
        private ObservableCollection<LogicElement> inputs = new ObservableCollection<LogicElement>();
        private static Logger logger = LogManager.GetLogger("Components.Logic.ViewModel.LogicInputSelectionViewModel");
        #endregion


        // Logic Nodes collection the input signals are selected from.
        private List<AbstractLnLogic> logicLnList = new List<AbstractLnLogic>();

        // List of signals used for logic equations, reference and blocking. 
        // These signals are build based on Signal Selection method.
        private List<string> operands = new List<string>();

        public LogicInputSelectionViewModel()
        {
            this.removeInputCommand = new RelayCommand (obj => this.RemoveInputClick(obj));
        }

        /// <summary>
        /// Setting the node list refreshes the offered titles at once. The getter returns the same
        /// list, so changing it in place does not refresh them.
        /// </summary>
        public List<AbstractLnLogic> LogicLnList
        {
            get { return logicLnList; }
            set
            {
                logicLnList = value;
                LoadOperands();
            }
        }

        /// <summary>
        /// Gets the input logics based on the input LN list
        /// </summary>
        public List<LogicBase> DataAttributes
        {
            // Recomputed on every read, so LoadOperands and AddInput each filter afresh with the
            // current list and group.
            get
            {
                return LogicFilter.SelectEquations(LogicLnList, SelectedGroup);
            }
        }



        # region UI Labels
        // UI Labels
        public String CommandOnlyLabel
        {
            get
            {
                return Resources.CommandOnly;
            }
        }

        // Group Label
        public String GroupLabel
        {
            get
            {
                return Resources.Group;
            }
        }

        // Signal Label
        public String SignalLabel
        {
            get
            {
                return Resources.Signal;
            }
        }

        // Input Label
        public String InputLabel
        {
            get
            {
                return Resources.Input;
            }
        }

        // Not Label
        public String NotLabel
        {
            get
            {
                return Resources.Not;
            }
        }
        #endregion


        // Command Only Check Box
        public bool? IsCommandOnly
        {
            get
            {
                return this.isCommandOnly;
            }
            set
            {
                // A null from a three-state check box counts as unchecked. Only true triggers
                // CheckInputs, which can set this back to false if the user declines. Unchecking
                // leaves Inputs untouched.
                this.isCommandOnly = value ?? false;
                if (isCommandOnly)
                {
                    CheckInputs();
                }

                RaisePropertyChanged("IsCommandOnly");
                // IsPreFilterEnabled is derived from this flag, so its change is announced here as
                // well.
                RaisePropertyChanged("IsPreFilterEnabled");
            }
        }

        // Pre Filter Enabled
        public bool IsPreFilterEnabled
        {
            get
            {
                return !isCommandOnly;
            }
        }


        // Group Item Source Collection
        public Dictionary<LogicPreFilters, String> GroupItemSource
        {
            get
            {
                // A new dictionary is built on each read, pairing each pre-filter with its
                // localized caption.
                return new Dictionary<LogicPreFilters, String> (){
                        {LogicPreFilters.ALL, Resources.All},
                        {LogicPreFilters.BINARY_IN, LanguageResources.Properties.Resources.Binary_Inputs},
                        {LogicPreFilters.GOOSE, LanguageResources.Properties.Resources.GOOSE_Inputs},
                        {LogicPreFilters.XCBR, Resources.XCBR},
                        {LogicPreFilters.XSWI, Resources.XSWI},
                        {LogicPreFilters.SIMG, Resources.SIMG},
                        {LogicPreFilters.SIML, Resources.SIML},
                        {LogicPreFilters.CONTROL, Resources.Control}
                    };
            }
        }

        // Selected Group from the Group combobox
        public LogicPreFilters SelectedGroup
        {
            get
            {
                return selectedGroup;
            }
            set
            {
                // The group is stored before LoadOperands runs because DataAttributes reads it to
                // filter the titles.
                selectedGroup = value;
                LoadOperands();
                RaisePropertyChanged("SelectedGroup");
            }
        }

        public List<String> OperandsItemSource
        {
            get
            {
                return this.operandItemSource;
            }
            set
            {
                this.operandItemSource = value;
                RaisePropertyChanged("OperandsItemSource");
            }
        }


        public ObservableCollection<LogicElement> Inputs
        {
            get
            {
                return inputs;
            }
            set
            {
                this.inputs = value;
                RaisePropertyChanged("Inputs");
            }
        }

        private bool isCommandOnly = false;
        private LogicPreFilters selectedGroup;

        # region Operands collecion builder method
        public void UpdatePrefix()
        {
            LoadOperands();
        }

        /// <summary>
        /// Loads the equation list based on the PreFilter selected
        /// </summary>
        public void LoadOperands()
        {
            OperandsItemSource = DataAttributes.Select(da => da.Title).ToList();
        }
        #endregion


        #region handler input list method
        /// <summary>
        /// Every item must be a LogicElement, or the cast throws. An empty list returns false
        /// without asking. Otherwise, a Yes answer, or showMessage set to false, removes the items
        /// and returns true; any other answer returns false and leaves Inputs unchanged. The items
        /// are copied to a list first, so removing from Inputs cannot disturb the enumeration even
        /// if items is a live view of Inputs.
        /// </summary>
        public bool RemoveInputs(IList items, bool showMessage = true)
        {
            List<LogicElement> selectedItems = items.Cast<LogicElement>().ToList();
            if (selectedItems.Count > 0)
            {
                String message = Resources.All_selected_inputs_will_be_removed + "\n" + Resources.Would_you_like_to_continue;
                if(!showMessage || GetService<IMessageBoxService>().ShowQuestionMessage(message, false) == MessageBoxResult.Yes)
                {
                    foreach (LogicElement selectedItem in selectedItems)
                    {
                        Inputs.Remove(selectedItem);
                    }
                    return true;
                }
            }
            return false;
        }

        public bool AddInput(string selectedInput)
        {
            // Searches only the currently filtered equations, so a title outside the selected
            // group returns false even if it exists under another group.
            LogicBase input =  DataAttributes.FirstOrDefault(da => da.Title == selectedInput);
            if (ReferenceEquals(null, input))
            {
                return false;
            }
            // Contains relies on LogicElement equality, so an equal element that is already listed
            // is not added again, yet true is still returned.
            LogicElement logicElement = new LogicElement(input, false);
            if (!Inputs.Contains(logicElement))
            {
                Inputs.Add(logicElement);
            }
            return true;
        }

        /// <summary>
        /// Invoked through RemoveInputsCommand, which passes the selected elements as an IList; the
        /// confirmation dialog is always shown on this path.
        /// </summary>
        private void RemoveInputClick(object selectedItems)
        {
            RemoveInputs((IList)selectedItems);
       }

        private void CheckInputs()
        {
            List<LogicElement> inputsToRemove = new List<LogicElement>();
            foreach (LogicElement input in Inputs)
            {
                // An input is kept only if its IEC61850Name contains OpnCol or ClsCol; every other
                // input is queued for removal.
                if (!input.Element.IEC61850Name.Contains("OpnCol") && !input.Element.IEC61850Name.Contains("ClsCol"))
                {
                    inputsToRemove.Add(input);
                }
            }

            if (inputsToRemove.Count > 0)
            {
                string message = Resources.All_inputs_that_are_not_commands_will_be_removed + "\n" + Resources.Would_you_like_to_continue;
                if (GetService<IMessageBoxService>().ShowQuestionMessage(message, false) == MessageBoxResult.Yes)
                {
                    // The user has just confirmed, so the second dialog is suppressed. Narrowing
                    // the group to CONTROL then reloads the titles.
                    RemoveInputs(inputsToRemove, false);
                    SelectedGroup = LogicPreFilters.CONTROL;
                }
                else
                {
                    // Reverting goes through the setter, which raises both change notifications
                    // but does not re-enter CheckInputs because the value is false.
                    IsCommandOnly = false;
                }
            }
            else
            {
                // With nothing to prune, the group switches without asking the user.
                SelectedGroup = LogicPreFilters.CONTROL;
            }
        }

        public ICommand RemoveInputsCommand
        {
            get { return this.removeInputCommand; }
        }
        private ICommand removeInputCommand;
        #endregion
    }
}
