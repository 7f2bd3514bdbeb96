/*
 * A WPF control that edits report control settings for one logical device, using a view model
 * built from that device and its report-control service configuration. Load creates the view
 * model, subscribes to its focus, edit and status events, and makes it the DataContext. Those
 * events are raised again from this control with the control as sender. Text box input is checked
 * as it is typed, and a rejected edit is replaced by that box's last accepted text.
 */
using Components.ReportControlBlock.ViewModel;
using IEC61850.SCL;
using Services;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace Components.ReportControlBlock.View
{
    public partial class ReportControlBlockUserControl : UserControl
    {
        /// <summary>
        /// The empty delegates mean these events can be raised even when no handler has subscribed.
        /// </summary>
        public event EventHandler<EventArgs> EditStarted = delegate { };
        public event EventHandler<EventArgs> EditEnded = delegate { };
        public event EventHandler<EventArgs> UpdateStatusRequested = delegate { };
        private ReportControlBlockViewModel rptViewModel;
        /// <summary>
        /// Holds the last accepted text for each text box, keyed by the control's Name.
        /// </summary>
        private Dictionary<string, string> previousText;

        private tLDevice device;
        private tServiceConfReportControl confReportControl;

        public ReportControlBlockUserControl(tLDevice device, tServiceConfReportControl confReportControl)
        {
            InitializeComponent();
            this.previousText = new Dictionary<string, string>();
            this.device = device;
            this.confReportControl = confReportControl;
        }

        public void Load()
        {
            rptViewModel = new ReportControlBlockViewModel(device, confReportControl);
            rptViewModel.FocusRequested += SetFocusEvent;
            rptViewModel.EditStarted += RaiseEditStarted;
            rptViewModel.EditEnded += RaiseEditEnded;
            rptViewModel.UpdateStatusRequested += RaiseUpdateStatus;
            this.DataContext = rptViewModel;
        }
        /// <summary>
        /// Replaces the device and configuration and then builds a new view model, so the control
        /// can be pointed at another device.
        /// </summary>
        public void Load(tLDevice device, tServiceConfReportControl confReportControl)
        {
            this.device = device;
            this.confReportControl = confReportControl;
            Load();
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Builds the view model only if no earlier Load call has done so.
                if (rptViewModel == null)
                    Load();
            }
            catch (Exception exception)
            {
                // If no message box service is registered, the exception is dropped without any
                // message.
                if (ServiceContainer.Instance.GetService<IMessageBoxService>() != null)
                    ServiceContainer.Instance.GetService<IMessageBoxService>().ShowErrorMessage(exception.Message);
            }
        }
        /// <summary>
        /// Empty text is always accepted. For example, if textbox_NumInstances holds "12" and the
        /// user types "12a", the digit pattern fails, so the box goes back to "12" with the caret
        /// at the end.
        /// </summary>
        private void textbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            Regex regex;
            var txtBox = sender as TextBox;
            var invalidInput = false;
            switch (txtBox.Name)
            {
                case "textbox_MessageName": // (A-Z | a-z){1}( 0-9 | A-Z | a-z)+
                    regex = new Regex("^([a-zA-Z]+[a-zA-Z0-9_]*)${1}");
                    invalidInput = string.IsNullOrEmpty(txtBox.Text) ? false : !regex.IsMatch(txtBox.Text);
                    break;
                case "textbox_Description": // Ban cac ky tu < > sinh ra file datamodel bi loi
                    // The comma inside this character class means commas are rejected too.
                    regex = new Regex("[<,>]");
                    invalidInput = string.IsNullOrEmpty(txtBox.Text) ? false : regex.IsMatch(txtBox.Text);
                    break;
                case "textbox_ReportId":
                    regex = new Regex(@"^[a-zA-Z0-9_]+$");
                    invalidInput = string.IsNullOrEmpty(txtBox.Text) ? false : !regex.IsMatch(txtBox.Text);
                    break;
                case "textbox_IntegrityPeriod":
                case "textbox_BufferTime":
                case "textbox_NumInstances":
                    regex = new Regex(@"^[0-9]+$");
                    invalidInput = string.IsNullOrEmpty(txtBox.Text) ? false : !regex.IsMatch(txtBox.Text);
                    break;
                default:
                    break;
            }

            if (invalidInput)
            {
                // When a box has no accepted text yet, a rejected edit clears it. Setting Text
                // raises this handler again, and the restored value is then accepted.
                txtBox.Text = previousText.ContainsKey(txtBox.Name) ? previousText[txtBox.Name] : "";
                txtBox.SelectionStart = txtBox.Text.Length;
                e.Handled = true;
            }
            else
            {
                // Text boxes that match no case above are stored here without any check.
                previousText[txtBox.Name] = txtBox.Text;
            }
        }
        private void SetFocusEvent(object sender, Base.ViewModel.ParameterEventArgs e)
        {
            // Only the first parameter is used, and it is compared with control names; a name that
            // matches none of them is ignored.
            var tryFocus = e.Parameters[0].ToString();
            if (tryFocus == this.textbox_MessageName.Name)
                this.textbox_MessageName.Focus();
            else if (tryFocus == this.textbox_Description.Name)
                this.textbox_Description.Focus();
            else if (tryFocus == this.textbox_BufferTime.Name)
                this.textbox_BufferTime.Focus();
            else if (tryFocus == this.textbox_NumInstances.Name)
                this.textbox_NumInstances.Focus();
            else if (tryFocus == this.checkbox_buffered.Name)
                this.checkbox_buffered.Focus();
            else if (tryFocus == this.checkbox_indexed.Name)
                this.checkbox_indexed.Focus();
            else if (tryFocus == this.textbox_IntegrityPeriod.Name)
                this.textbox_IntegrityPeriod.Focus();
        }

        /// <summary>
        /// These three handlers drop the view model's event arguments and raise fresh EventArgs
        /// with this control as the sender.
        /// </summary>
        protected void RaiseEditEnded(object sender, EventArgs e)
        {
            EditEnded?.Invoke(this, new EventArgs());
        }

        protected void RaiseEditStarted(object sender, EventArgs e)
        {
            EditStarted?.Invoke(this, new EventArgs());
        }

        protected void RaiseUpdateStatus(object sender, EventArgs e)
        {
            UpdateStatusRequested?.Invoke(this, new EventArgs());
        }
        private void UserControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marking the event handled stops this routed selection event from reaching parent
            // elements.
            e.Handled = true;
        }

        private void ListBoxItem_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Runs synchronously on the control's dispatcher, and rptViewModel must already exist,
            // so Load has to run first.
            this.Dispatcher.Invoke(new Action(() =>
            {
                rptViewModel.EditReport();
            }));
        }
    }
}
