/*
 * Code-behind for a grid of selected inputs that is fed from a combo box and backed by
 * LogicInputSelectionViewModel, which is also the DataContext. The view model's edit and language
 * events are raised again with this control as the sender. Inputs are added from the combo text or
 * from a picked value, and both paths go through AddInput. The grid's delete command is sent to
 * the view model instead. Dispose detaches the handlers that the constructor attached.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Components.Logic.ViewModel;

namespace Components.Logic.View
{
    /// <summary>
    /// Interaction logic for LogicInputsSelection.xaml
    /// </summary>
    public partial class LogicInputsSelection : UserControl, IDisposable
    {
        /// <summary>
        /// Starting each event with an empty delegate means it can be raised without a null check,
        /// even when there are no subscribers.
        /// </summary>
        public event EventHandler<EventArgs> EditStarted = delegate { };
        public event EventHandler<EventArgs> EditEnded = delegate { };
        public event EventHandler<EventArgs> LanguageUpdated = delegate { };

        public bool IsCommandOnly {
            get { return lisViewModel.IsCommandOnly.Value; }
            set { lisViewModel.IsCommandOnly = value; }
        }

        public LogicInputSelectionViewModel lisViewModel = new LogicInputSelectionViewModel();

        public LogicInputsSelection()
        {
            InitializeComponent();
            lisViewModel.EditStarted += RaiseEditStarted;
            lisViewModel.EditEnded += RaiseEditEnded;
            lisViewModel.LanguageUpdated += RaiseLanguageUpdated;
            this.DataContext = lisViewModel;
        }

        public void RefreshInputs(){
            lisViewModel.LoadOperands();
            datagrid_Inputs.Items.Refresh();
        }

        private void RaiseEditStarted(object sender, EventArgs e)
        {
            EditStarted(this, new EventArgs());
        }

        private void RaiseEditEnded(object sender, EventArgs e)
        {
            EditEnded(this, new EventArgs());
        }

        private void RaiseLanguageUpdated(object sender, EventArgs e)
        {
            LanguageUpdated(this, new EventArgs());
            // A language change reloads the operands and redraws the grid after listeners have
            // been told.
            RefreshInputs();
        }

        private void UserControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marking the event handled stops selection changes from inner controls from bubbling
            // past this control.
            e.Handled = true;
        }

       
        private void datagrid_inputs_PreviewCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            DataGrid dataGrid = (DataGrid)sender;

            // The grid's own delete is intercepted: selected rows are removed through the view
            // model when the command executes, and handling the check stops the grid's own logic.
            if (e.Command == DataGrid.DeleteCommand)
            {
                // Delete is offered only while at least one row is selected. Handling it here
                // keeps the grid's own check from running.
                e.CanExecute = dataGrid.SelectedItems.Count > 0;
                e.Handled = true;
            }
        }

        private void datagrid_inputs_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command == DataGrid.DeleteCommand)
            {
                lisViewModel.RemoveInputs(datagrid_Inputs.SelectedItems, true);
                // Marking it handled stops the DataGrid's built-in row removal, so removal goes
                // only through the view model. The refresh then redraws the grid from the view
                // model's data.
                e.Handled = true;
                datagrid_Inputs.Items.Refresh();
            }
        }

        #region ComboBox Events

        private void AddInput(string selectedInput)
        {
            // When the view model rejects the input, the combo text and grid stay as they are, so
            // the user can correct the entry.
            if (!lisViewModel.AddInput(selectedInput))
            {
                return;
            }

            comboBox_Inputs.Reset();
            datagrid_Inputs.Items.Refresh();
        }

        private void button_Add_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            AddInput(comboBox_Inputs.Text);
        }

        public void SetCommandOnlyVisibility(Visibility visibility)
        {
            checkBox_CommandOnly.Visibility = visibility;
        }

        #endregion

        /// <summary>
        /// A picked value takes the same path as the Add button, using the text carried by the
        /// event.
        /// </summary>
        private void ValueSelected(object sender, TextEventArg e)
        {
            AddInput(e.text);
        }
        
        #region IDisposable

        public void Dispose()
        {
            comboBox_Inputs.Dispose();
            lisViewModel.EditStarted -= RaiseEditStarted;
            lisViewModel.EditEnded -= RaiseEditEnded;
            lisViewModel.LanguageUpdated -= RaiseLanguageUpdated;
            // The handlers are removed in reverse of the constructor's setup, and then the view
            // model releases its own subscriptions.
            lisViewModel.UnregisterEvents();
        }

        #endregion
    }
}
