/*
 * Backs a latch editor by holding a LatchObject, letting the user pick a reset input from operands
 * filtered by group and by text, and checking that an enabled latch has a reset. LogicLnList is
 * set first and narrowed to the BINARY_IN and GOOSE groups. LoadOperands then turns that list into
 * the operand names shown, and SelectedGroup and Filter re-run this selection. Latch and
 * SelectedReset keep the stored latch, the reset text and the filter and remove button states in
 * step.
 */
using Components.Base.Commands;
using Components.Base.Commands.Extensions;
using Components.Base.Util.Extensions;
using Components.Base.ViewModel;
using Components.Logic.Model;
using Components.Logic.Objects;
using Components.Logic.Properties;
using Components.Logic.Util;
using Commands;
using NLog;
using Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;

namespace Components.Logic.ViewModel
{
    public class LogicLatchViewModel : ControlViewModelBase
    {
        private bool isFilterEnabled;
        private bool isRemoveEnabled;
        private bool isCheckboxVisible;
        private LogicPreFilters selectedGroup;
        private string filter;
        private IEnumerable<string> operandItemSource;
        private string selectedInput;
        private LogicElement selectedReset;
        private LatchObject latch;
        private string resetInput;
        private ICommand removeResetCommand;
        List<AbstractLnLogic> logicLnList = new List<AbstractLnLogic>();
        private static Logger logger = LogManager.GetLogger("Components.Logic.ViewModel.LogicLatchViewModel");
        /// <summary>
        /// Names of every operand in the current group, kept so a Filter change can re-filter them
        /// without querying LogicLnList again.
        /// </summary>
        List<string> operands;

        public List<AbstractLnLogic> LogicLnList
        {
            get { return logicLnList; }
            // The stored list is cleared and refilled instead of replaced, so the caller's list is
            // not kept. Because ALL is skipped, only entries selected by the BINARY_IN or GOOSE
            // filter remain, and the operands are then reloaded for the current group.
            set
            {
                logicLnList.Clear();
                IEnumerable<LogicPreFilters> filters = GroupItemSource.Keys.Where(filter => filter != LogicPreFilters.ALL);
                foreach (LogicPreFilters filter in filters)
                {
                    List<AbstractLnLogic> lnLogics = LogicFilter.SelectLnLogics(value, filter);
                    logicLnList.AddRange(lnLogics);
                }
                LoadOperands();
            }
        }

        /// <summary>
        /// Rebuilt on each read by concatenating every entry's LogicInputSelection, in LogicLnList
        /// order.
        /// </summary>
        public List<LogicBase> LogicInputs
        {
            get
            {
                List<LogicBase> logicInputs = new List<LogicBase>();
                foreach (AbstractLnLogic lnLogic in logicLnList)
                {
                    logicInputs.AddRange(lnLogic.LogicInputSelection());
                }
                return logicInputs;
            }
        }

        /// <summary>
        /// Reads and writes the latch directly, so latch must not be null; the constructor and the
        /// Latch setter both assign it.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return latch.IsEnabled;
            }
            set
            {
                latch.IsEnabled = value;
                RaisePropertyChanged("IsEnabled");                
            }
        }
        
        public bool IsCheckboxVisible
        {
            get
            {
                return isCheckboxVisible;
            }
            set
            {
                isCheckboxVisible = value;
                RaisePropertyChanged("IsCheckboxVisible");
            }
        }

        /// <summary>
        /// A new dictionary is built on every read, and the LogicLnList setter loops over its keys,
        /// so adding a group here also adds that group's entries to LogicLnList.
        /// </summary>
        public Dictionary<LogicPreFilters, string> GroupItemSource
        {
            get
            {
                return new Dictionary<LogicPreFilters, string>()
                {               
                    { LogicPreFilters.ALL, Components.Logic.Properties.Resources.All},
                    { LogicPreFilters.BINARY_IN, Components.LanguageResources.Properties.Resources.Binary_Inputs},
                    { LogicPreFilters.GOOSE, Components.LanguageResources.Properties.Resources.GOOSE_Inputs}
                };
            }
        }
        
        public LogicPreFilters SelectedGroup
        {
            get
            {
                return selectedGroup;
            }
            set
            {
                // Operands are reloaded for the new group before the change is announced.
                selectedGroup = value;
                LoadOperands();
                RaisePropertyChanged("SelectedGroup");
            }
        }

        public IEnumerable<string> OperandsItemSource
        {
            get { return operandItemSource; }
            set 
            {
                operandItemSource = value;
                RaisePropertyChanged("OperandsItemSource");
            }
        }

        public string Filter
        {
            get { return filter; }
            set 
            { 
                filter = value;
                // Re-filters the cached operands rather than reloading them, so it shows the group
                // chosen by the last LoadOperands.
                OperandsItemSource = Utility.LoadInputs(operands, Filter);
                RaisePropertyChanged("Filter"); 
            }
        }

        public string SelectedInput
        {
            get { return selectedInput; }
            set
            {
                selectedInput = value;
                RaisePropertyChanged("SelectedInput");
            }
        }
        
        public LatchObject Latch
        {
            get
            {
                return latch;
            }
            set
            {
                // The latch is rebuilt from value. IsEnabled and SelectedReset are then re-set
                // through their setters, so change notifications fire and the reset text and
                // button states follow the new latch.
                latch = new LatchObject(value);
                IsEnabled = latch.IsEnabled;
                SelectedReset = latch.SelectedReset;
            }
        }

        public LogicElement SelectedReset
        {
            get
            {
                return selectedReset;
            }
            set
            {
                selectedReset = value;
                // A null reset shows as empty text, and the choice is also written into the latch.
                ResetInput = selectedReset != null ? selectedReset.Element.IEC61850Name : string.Empty;
                Latch.SelectedReset = selectedReset;
                RaisePropertyChanged("SelectedReset");
            }
        }

        public string ResetInput
        {
            get
            {
                return resetInput;
            }
            set
            {
                resetInput = value;
                // The two flags are opposite: filtering is allowed only while no reset is shown,
                // and removing only while one is.
                IsFilterEnabled = resetInput == string.Empty;
                IsRemoveEnabled = resetInput != string.Empty;
                RaisePropertyChanged("ResetInput");
            }
        }

        public bool IsFilterEnabled
        {
            get
            {
                return isFilterEnabled;
            }
            set
            {
                isFilterEnabled = value;
                RaisePropertyChanged("IsFilterEnabled");
            }
        }

        public bool IsRemoveEnabled
        {
            get
            {
                return isRemoveEnabled;
            }
            set
            {
                isRemoveEnabled = value;
                RaisePropertyChanged("IsRemoveEnabled");
            }
        }
        
        public string Title
        {
            get
            {
                return string.Format("{0} ({1})", Components.Logic.Properties.Resources.Latch_Settings, Components.Logic.Properties.Resources.Set_Dominant);
            }
        }

        public string GroupLabel
        {
            get { return Components.Logic.Properties.Resources.Group; }
        }

        public string SignalLabel
        {
            get { return Components.Logic.Properties.Resources.Signal; }
        }
        
        public string ResetLabel
        {
            get { return Components.Logic.Properties.Resources.Reset; }
        }

        public string EnabledLabel
        {
            get { return Components.LanguageResources.Properties.Resources.Enabled; }
        }
        
        /// <summary>
        /// Constructor
        /// </summary>
        public LogicLatchViewModel()
        {
            // Fields are set directly rather than through Latch, so resetInput stays unset until
            // SelectedReset is first assigned, and the two flags are computed from the default
            // latch instead.
            OperandsItemSource     = new ObservableCollection<string>();
            logicLnList            = new List<AbstractLnLogic>();
            latch                   = new LatchObject();
            IsFilterEnabled         = latch.SelectedReset == null;
            IsRemoveEnabled         = latch.SelectedReset != null;
            IsCheckboxVisible       = true;
        }

        public ICommand RemoveResetCommand
        {
            get
            {
                // The command is created on first use and then reused, and it ignores its
                // parameter.
                return removeResetCommand ??
                    (removeResetCommand = new RelayCommand(param => RemoveResetClick()));
            }
        }
        
        public void LoadOperands()
        {
            try
            {
                // Operands come from LogicLnList narrowed by SelectedGroup. On any exception the
                // error is logged and OperandsItemSource keeps its previous value.
                List<LogicBase> logicInputs = LogicFilter.SelectEquations(LogicLnList, SelectedGroup);
                operands = logicInputs.Select(da => da.IEC61850Name).ToList();

                OperandsItemSource = Utility.LoadInputs(operands, Filter);
            }
            catch (Exception e)
            {
              logger.Error("Unable to load the operands for logic operations.", e);
            }
        }

        public void SetResetInput()
        {
            // A name that matches no input sets no reset, as in the input selection's AddInput.
            LogicBase selectedInputItem = LogicInputs.FirstOrDefault(da => da.IEC61850Name == SelectedInput);
            if (ReferenceEquals(null, selectedInputItem))
            {
                return;
            }
            // With several inputs of the same name, the first in LogicInputs order becomes the
            // reset.
            SelectedReset = new LogicElement(selectedInputItem, false);
        }

        /// <summary>
        /// For example, an enabled latch with no reset shows an error naming IEC61850Name and
        /// returns false.
        /// </summary>
        public bool Validate(string IEC61850Name)
        {
            // The latch does not have to have a reset value
            if (!IsEnabled)
            {
                return true;
            }

            if (SelectedReset != null)
            {
                return true;
            }

            string message = string.Format("{0} {1}: {2}.", Components.Logic.Properties.Resources.Error_in, IEC61850Name, Components.Logic.Properties.Resources.Add_a_reset_input_or_disable_LATCH);
            ServiceContainer.Instance.GetService<IMessageBoxService>().ShowErrorMessage(message);

            return false;
        }

        private void RemoveResetClick()
        {
            string message = string.Format("{0}\n{1}", Components.Logic.Properties.Resources.The_reset_input_will_be_removed, Components.Logic.Properties.Resources.Would_you_like_to_continue);

            // Only a Yes answer changes anything. Clearing the reset empties ResetInput, which
            // re-enables the filter and disables removal, and setting the group back to ALL
            // reloads the operands.
            if (GetService<IMessageBoxService>().ShowQuestionMessage(message, false) == Services.MessageBoxResult.Yes)
            {
                SelectedReset = null;
                SelectedGroup = LogicPreFilters.ALL;
            }
        }
    }
}
