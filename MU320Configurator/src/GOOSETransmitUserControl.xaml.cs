/*
 * Code-behind for a WPF control that edits GOOSE transmit settings through GOOSETransmitViewModel.
 * One TextChanged handler checks each named text box against a pattern for that field and rolls
 * rejected text back to the last accepted value, stored per box name; an accepted VLAN ID is also
 * shown in hexadecimal in a second box. Load, run once from the Loaded event, creates the view
 * model, subscribes to its focus, edit-start and edit-end events and sets it as DataContext. The
 * view model's edit events are raised again as this control's EditStarted and EditEnded, and its
 * focus requests are matched by name to a text box.
 */
using MU320Configurator.Util;
using MU320Configurator.ViewModel;
using Services;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MU320Configurator.View
{
    public partial class GOOSETransmitUserControl : UserControl
    {
        #region Fields

        /// <summary>
        /// Null until Load runs; UserControl_Loaded uses this to load only once.
        /// </summary>
        GOOSETransmitViewModel gtViewModel = null;
        /// <summary>
        /// Last accepted text per TextBox name, the fallback when a new value fails its check.
        /// </summary>
        private Dictionary<string, string> previousText;

        #endregion

        #region Events

        public event EventHandler<EventArgs> EditStarted;
        public event EventHandler<EventArgs> EditEnded;

        #endregion

        #region Constructor

        public GOOSETransmitUserControl()
        {
            InitializeComponent();
            previousText = new Dictionary<string, string>();
        }

        #endregion

        #region Event Handling

        private void textbox_TextChanged(object sender, TextChangedEventArgs e)
        {

            TextBox textBox = sender as TextBox;
            // Set only inside the switch, so boxes without a case are never rejected.
            bool isIncompatible = false;

            switch (textBox.Name)
            {
                case "textbox_MessageName":
                    Regex messageNameRegex = new Regex(@"^([a-zA-Z]+[a-zA-Z0-9_]*)${1}");
                    // As in every case below, empty text is never flagged, so any box can be
                    // cleared.
                    isIncompatible = !string.IsNullOrEmpty(textBox.Text) && !messageNameRegex.IsMatch(textBox.Text);
                    break;
                case "textbox_Description":
                    // Only the characters <, comma and > are rejected; anything else is allowed in
                    // a description.
                    Regex descriptionregex = new Regex(@"[<,>]");
                    isIncompatible = !string.IsNullOrEmpty(textBox.Text) && descriptionregex.IsMatch(textBox.Text);
                    break;
                case "textbox_GooseId":
                    // Letters, digits and underscores only, at least one character long.
                    Regex gooseIdRegex = new Regex(@"^[a-zA-Z0-9_]+$");
                    isIncompatible = !string.IsNullOrEmpty(textBox.Text) && !gooseIdRegex.IsMatch(textBox.Text);
                    break;
                case "textbox_VlanId":
                    // Rejects any non-digit, so the VLAN ID is entered as decimal text.
                    Regex vlanIdRegex = new Regex(@"[^0-9]");
                    isIncompatible = !string.IsNullOrEmpty(textBox.Text) && vlanIdRegex.IsMatch(textBox.Text);
                    break;
                case "textbox_AppId":
                    // The pattern accepts x anywhere among hex digits, so it checks only the
                    // character set; the 0x prefix is enforced by the test that follows.
                    Regex appIdHexaRegex = new Regex(@"^[xa-fA-F0-9]+$");
                    // Any text not starting with "0x" (case-insensitive), other than a lone "0"
                    // being typed, including an empty box, is reverted first; with no stored value
                    // it becomes empty and passes.
                    if (textBox.Text != "0" && textBox.Text.ToLower().IndexOf("0x") != 0)
                    {
                        textBox.Text = previousText.ContainsKey(textBox.Name) ? previousText[textBox.Name] : "";
                        textBox.SelectionStart = textBox.Text.Length;
                    }
                    // Example: typing G after 0x1 gives 0x1G, which starts with 0x but fails the
                    // pattern on G, so it is rolled back to 0x1.
                    isIncompatible = !string.IsNullOrEmpty(textBox.Text) && !appIdHexaRegex.IsMatch(textBox.Text);
                    break;
                case "textbox_MacAddress":
                    // Hex digits and hyphens in any order; the grouping of a MAC address is not
                    // checked here.
                    Regex macAddressHexaRegex = new Regex(@"^[a-fA-F0-9\-]+$");
                    isIncompatible = !string.IsNullOrEmpty(textBox.Text) && !macAddressHexaRegex.IsMatch(textBox.Text);
                    break;
                case "textbox_MinTime":
                case "textbox_MaxTime":
                    // MinTime and MaxTime share this digits-only check.
                    Regex numberRegex = new Regex(@"^[0-9]+$");
                    isIncompatible = !string.IsNullOrEmpty(textBox.Text) && !numberRegex.IsMatch(textBox.Text);
                    break;
                default:
                    break;
            }

            if (isIncompatible)
            {
                // Writing Text runs this handler again with the restored value, which passes and
                // is stored again; the caret moves to the end.
                textBox.Text = previousText.ContainsKey(textBox.Name) ? previousText[textBox.Name] : string.Empty;
                textBox.SelectionStart = textBox.Text.Length;
                e.Handled = true;
                return;
            }

            // Only text that passed its check is stored.
            previousText[textBox.Name] = textBox.Text;

            if (textBox.Name == textbox_VlanId.Name)
            {
                // Keeps the hexadecimal display box in step with the decimal VLAN ID, using
                // Utility.ConvertToHexa; empty input clears it.
                textbox_VlanIdHexa.Text = string.IsNullOrEmpty(textBox.Text) ? string.Empty : Utility.ConvertToHexa(textBox.Text);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (gtViewModel == null)
                {
                    Load();
                }
            }
            catch (Exception ex)
            {
                IMessageBoxService messageBoxService = ServiceContainer.Instance.GetService<IMessageBoxService>();

                // The service lookup is checked for null before the load error is shown.
                if (messageBoxService != null)
                {
                    messageBoxService.ShowErrorMessage(ex.Message);
                }
            }
        }

        #endregion

        #region Public Methods

        public void Load()
        {
            gtViewModel = new GOOSETransmitViewModel();
            gtViewModel.FocusRequested += SetFocusEvent;
            gtViewModel.EditStarted += RaiseEditStarted;
            gtViewModel.EditEnded += RaiseEditEnded;
            this.DataContext = gtViewModel;
        }

        #endregion

        #region Private Methods

        private void SetFocusEvent(object sender, Components.Base.ViewModel.ParameterEventArgs e)
        {
            // The first parameter holds a text box name; an unmatched name leaves focus unchanged.
            string requestedSender = e.Parameters[0].ToString();
            if (requestedSender == textbox_MessageName.Name)
            {
                textbox_MessageName.Focus();
            }
            else if (requestedSender == textbox_Description.Name)
            {
                textbox_Description.Focus();
            }
            else if (requestedSender == textbox_GooseId.Name)
            {
                textbox_GooseId.Focus();
            }
            else if (requestedSender == textbox_AppId.Name)
            {
                textbox_AppId.Focus();
            }
            else if (requestedSender == textbox_VlanId.Name)
            {
                textbox_VlanId.Focus();
            }
            else if (requestedSender == textbox_MacAddress.Name)
            {
                textbox_MacAddress.Focus();
            }
            else if (requestedSender == textbox_MinTime.Name)
            {
                textbox_MinTime.Focus();
            }
            else if (requestedSender == textbox_MaxTime.Name)
            {
                textbox_MaxTime.Focus();
            }
        }

        protected void RaiseEditEnded(object sender, EventArgs e)
        {
            if (EditEnded != null)
            {
                EditEnded(this, new EventArgs());
            }
        }

        protected void RaiseEditStarted(object sender, EventArgs e)
        {
            if (EditStarted != null)
            {
                EditStarted(this, new EventArgs());
            }
        }

        private void UserControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marks selection changes from inside the control as handled, so they stop bubbling up
            // to ancestor elements.
            e.Handled = true;
        }

        #endregion

        private void ListBoxItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Dispatcher.Invoke runs the view model's edit action synchronously on the control's
            // dispatcher thread.
            this.Dispatcher.Invoke(() => {
                gtViewModel.EditGooseTransmit();
            }
            );
        }
    }
}
