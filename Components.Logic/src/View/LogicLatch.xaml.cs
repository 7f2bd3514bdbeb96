/*
 * Lets a user pick an operand for a latch reset input from an editable combo box and hands the
 * choice to a LogicLatchViewModel, which is the control's DataContext. The view model's
 * EditStarted and EditEnded events are re-raised with the control as sender. Typing opens and
 * filters the list, Return or the add button commits the selection through SetReset, and Escape,
 * or Backspace on empty text, resets the box. Dispose undoes the subscriptions made in the
 * constructor and asks the view model to unregister its own events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Components.Logic.Objects;
using Components.Logic.ViewModel;

namespace Components.Logic.View
{
    /// <summary>
    /// Interaction logic for LogicLatch.xaml
    /// </summary> 
    public partial class LogicLatch : UserControl, IDisposable
    {
        /// <summary>
        /// The constructor subscribes to this instance and makes it the DataContext, while Dispose
        /// unsubscribes from whatever the field holds at that time.
        /// </summary>
        public LogicLatchViewModel llViewModel = new LogicLatchViewModel();

        #region Events
        /// <summary>
        /// Starting with an empty delegate lets the raise methods invoke the events without a null
        /// check, even with no subscribers.
        /// </summary>
        public event EventHandler<EventArgs> EditStarted = delegate { };
        public event EventHandler<EventArgs> EditEnded = delegate { };
        #endregion
        #region Properties
        public LatchObject Latch
        {
            get { return llViewModel.Latch; }
            set { this.llViewModel.Latch = value; }
        }

        public bool Enabled
        {
            get
            {
                return llViewModel.IsEnabled;
            }
            set
            {
                llViewModel.IsEnabled = value;
            }
        }
        #endregion

        #region Constructor
        public LogicLatch()
        {
            InitializeComponent();
            llViewModel.EditStarted += RaiseEditStarted;
            llViewModel.EditEnded += RaiseEditEnded;
            DataContext = llViewModel;
        }

        #endregion

        #region Validate
        /// <summary>
        /// Validates the equation
        /// </summary>        
        /// <param name="IEC61850Name">IEC61850Name of the equation for validation</param>
        /// <returns>TRUE for valid, FALSE for invalid</returns>
        public bool Validate(string IEC61850Name)
        {
            // On failure, focus moves to the input box so the user can correct the entry right
            // away.
            if (llViewModel.Validate(IEC61850Name))
                return true;
            comboBox_Inputs.Focus();
            return false;
        }
        #endregion

        #region GUI Events
        /// <summary>
        /// Handles the add click.
        /// </summary>
        private void button_Add_Click(object sender, RoutedEventArgs e)
        {
            SetReset();
        }

        #endregion

        #region Raise of Events
        /// <summary>
        /// Raises the EditStarted event.
        /// </summary>
        private void RaiseEditStarted(object sender, EventArgs e)
        {
            // The sender becomes this control instead of the view model.
            this.EditStarted(this, new EventArgs());
        }

        /// <summary>
        /// Raises the EditEnded event.
        /// </summary>
        private void RaiseEditEnded(object sender, EventArgs e)
        {
            this.EditEnded(this, new EventArgs());
        }
        #endregion

        #region Auxiliar

        private void UserControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // Marking the event handled stops the combo box's selection change from bubbling past
            // this control.
            e.Handled = true;
        }

        /// <summary>
        /// In this method we clear the last selected text in the ComboBox's TextBox
        /// </summary>
        private void comboBox_Inputs_DropDownOpened(object sender, EventArgs e)
        {
            ClearSelection();
        }

        /// <summary>
        /// In this method we clear the last selected text in the ComboBox's TextBox
        /// </summary>
        private void ClearSelection()
        {
            string textInComboBox = new string(comboBox_Inputs.Text.ToCharArray());
            int indexComboBox = textInComboBox.Length;
            // The named part exists only when the combo box is editable and its template has been
            // applied.
            TextBox testBox = (TextBox)comboBox_Inputs.Template.FindName("PART_EditableTextBox", comboBox_Inputs);
            // The caret goes to the end with nothing selected, so the next keystroke appends
            // instead of replacing highlighted text.
            testBox.SelectionStart = indexComboBox;
            testBox.SelectionLength = 0;
            testBox.CaretIndex = indexComboBox;
        }

        private void comboBox_Inputs_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // PreviewKeyDown runs before the key changes the text, so this is the text before the
            // keystroke: after typing "a" then "b", the filter becomes "a".
            string textInComboBox = new string(comboBox_Inputs.Text.ToCharArray());
            switch (e.Key)
            {
                case Key.Back:
                    // Backspace on empty text resets the box; on non-empty text it falls through
                    // to the filtering below.
                    if (String.IsNullOrEmpty(textInComboBox))
                    {
                        this.Reset();
                        return;
                    }
                    else break;
                case Key.Tab:
                    {
                        this.comboBox_Inputs.IsDropDownOpen = false;
                        return;
                    }
                case Key.Return:
                    {
                        this.SetReset();
                        return;
                    }
                case Key.Escape:
                    {
                        this.Reset();
                        return;
                    }
                // Arrow keys return early so moving through the list does not re-filter it.
                case Key.Up:
                case Key.Down:
                    return;
            }
            // Any other key opens the list; non-empty text becomes the filter and is written back
            // to the box.
            comboBox_Inputs.IsDropDownOpen = true;
            if (!String.IsNullOrEmpty(textInComboBox))
            {
                this.llViewModel.Filter = textInComboBox;
                this.comboBox_Inputs.Text = textInComboBox;
            }
            this.ClearSelection();
        }

        private void SetReset()
        {
            // Nothing is committed unless an item is selected, so typed text that matches no item
            // changes nothing.
            if (comboBox_Inputs.SelectedValue != null)
            {
                this.llViewModel.SetResetInput();
                this.Reset();
            }
        }

        private void Reset()
        {
            // The filter is cleared first, then the items are reassigned, the list is closed and
            // the selection is dropped.
            this.llViewModel.Filter = string.Empty;
            // The XAML binding is two-way, so assigning ItemsSource directly keeps it: the list
            // still follows the view model's operands.
            this.comboBox_Inputs.ItemsSource = this.llViewModel.OperandsItemSource;
            this.comboBox_Inputs.IsDropDownOpen = false;
            this.comboBox_Inputs.SelectedIndex = -1;
            this.comboBox_Inputs.IsTextSearchEnabled = true;
        }

        public void Dispose()
        {
            llViewModel.EditStarted -= RaiseEditStarted;
            llViewModel.EditEnded -= RaiseEditEnded;
            llViewModel.UnregisterEvents();
        }

        #endregion


    }
}
