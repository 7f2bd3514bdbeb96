/*
 * Code-behind for the identification form, which builds its view model on first load, filters the
 * user's typing in each text box and forwards edit events to its parent. Each TextChanged event is
 * checked against a pattern chosen by the text box name; invalid input is replaced with the last
 * accepted text for that box, which is stored per name in previousText. The view model's
 * EditStarted and EditEnded are re-raised from this control, and its FocusRequested event moves
 * keyboard focus to a named field.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Components.Base.ViewModel;
using MU320Configurator.Util.Properties;
using MU320Configurator.ViewModel;
using Services;

namespace MU320Configurator.View
{
    public partial class IdentificationUserControl : UserControl
    {
        private IdentificationViewModel idViewModel;
        /// <summary>
        /// Keyed by text box name; holds the last text that passed validation, used to undo a
        /// rejected edit.
        /// </summary>
        private Dictionary<string, string> previousText;

        public event EventHandler<EventArgs> EditStarted;

        public event EventHandler<EventArgs> EditEnded;

        public IdentificationUserControl()
        {
            InitializeComponent();
            // One shared tooltip on the free-text boxes; the numeric coordinate boxes are not
            // given it.
            string toolTip = MU320Configurator.Util.Properties.Resources.Characters_allowed + ": [a-z, A-Z, 0-9, _]";
            textbox_Ident.ToolTip = toolTip;
            textbox_Location.ToolTip = toolTip;
            textbox_Owner.ToolTip = toolTip;
            textbox_EpsName.ToolTip = toolTip;
            textbox_PrimaryOperator.ToolTip = toolTip;
            textbox_SecondaryOperator.ToolTip = toolTip;
            textbox_MasterResId.ToolTip = toolTip;
            previousText = new Dictionary<string, string>();
        }

        /// <summary>
        /// WPF can raise Loaded more than once, for example when the control is re-attached, so the
        /// null check makes sure the view model is created and wired only once; any exception is
        /// shown in a message box instead of propagating.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (idViewModel == null)
                {
                    Load();
                }
            }
            catch (Exception ex)
            {
                ServiceContainer.Instance.GetService<IMessageBoxService>().ShowErrorMessage(ex.Message);
            }
        }

        public void Load()
        {
            idViewModel = new IdentificationViewModel();
            idViewModel.EditStarted += RaiseEditStarted;
            idViewModel.EditEnded += RaiseEditEnded;
            idViewModel.FocusRequested += OnFocusRequested;
            DataContext = idViewModel;
        }

        private void UserControl_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Receiving focus enables both buttons and tells the parent that editing has started.
            button_Cancel.IsEnabled = button_Ok.IsEnabled = true;
            RaiseEditStarted(sender, e);
        }

        private void textbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            Regex regex;
            bool invalid;

            switch (textBox.Name)
            {
                case "textbox_Ident":
                    // Identifier must start with a letter, then letters, digits or underscores:
                    // "a1_" passes, "1a" is rejected and reverted.
                    regex = new Regex("^([a-zA-Z]+[a-zA-Z0-9_]*)${1}");
                    // Empty text is always accepted, so the user can clear a box.
                    invalid = !string.IsNullOrEmpty(textBox.Text) && !regex.IsMatch(textBox.Text);
                    break;
                case "textbox_Altitude":
                    // Altitude accepts digits with an optional single dot, such as "12." or
                    // "12.5"; a minus sign is rejected.
                    regex = new Regex("^([0-9]+\\.?[0-9]*)${1}");
                    invalid = !string.IsNullOrEmpty(textBox.Text) && !regex.IsMatch(textBox.Text);
                    break;
                case "textbox_Latitude":
                case "textbox_Longitude":
                    // Coordinates allow a leading minus and partial entries, so "-" and "-12."
                    // pass while typing.
                    regex = new Regex("^-?[0-9]*(?:\\.[0-9]*)?$");
                    invalid = !string.IsNullOrEmpty(textBox.Text) && !regex.IsMatch(textBox.Text);
                    break;
                default:
                    // Other boxes reject any character outside letters, digits and underscore;
                    // here a match means invalid.
                    regex = new Regex("[^a-zA-Z0-9_]");
                    invalid = !string.IsNullOrEmpty(textBox.Text) && regex.IsMatch(textBox.Text);
                    break;
            }

            if (invalid)
            {
                // If the box has no stored text yet, it reverts to empty. Setting Text raises
                // TextChanged again; the restored text passes the check and is stored again.
                textBox.Text = previousText.ContainsKey(textBox.Name) ? previousText[textBox.Name] : "";
                // Puts the caret at the end of the restored text.
                textBox.SelectionStart = textBox.Text.Length;
                e.Handled = true;
                return;
            }

            previousText[textBox.Name] = textBox.Text;
        }

        private void RaiseEditStarted(object sender, EventArgs e)
        {
            if (EditStarted != null)
            {
                // Re-raised with this control as the sender and fresh EventArgs, dropping the
                // original sender and arguments.
                EditStarted(this, new EventArgs());
            }
        }

        private void RaiseEditEnded(object sender, EventArgs e)
        {
            if (EditEnded != null)
            {
                EditEnded(this, new EventArgs());
            }
        }

        private void OnFocusRequested(object sender, ParameterEventArgs e)
        {
            // The view model sends an upper-case field name first; names with no case here, such
            // as the operator fields, leave focus unchanged.
            string field = e.Parameters[0].ToString();
            switch (field)
            {
                case "IDENTIFIER":
                    textbox_Ident.Focus();
                    break;
                case "LOCATION":
                    textbox_Location.Focus();
                    break;
                case "OWNER":
                    textbox_Owner.Focus();
                    break;
                case "LATITUDE":
                    textbox_Latitude.Focus();
                    break;
                case "LONGITUDE":
                    textbox_Longitude.Focus();
                    break;
                case "ALTITUDE":
                    textbox_Altitude.Focus();
                    break;
            }
        }
    }
}
