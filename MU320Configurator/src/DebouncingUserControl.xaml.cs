/*
 * Code-behind for a WPF control that edits a debouncing time through DebouncingViewModel and keeps
 * its text boxes to digits only. Load runs once from the Loaded handler: it creates the view
 * model, subscribes to its edit and focus events and makes it the DataContext; Dispose removes
 * those subscriptions. Edit start and end from the view model, and keyboard focus entering the
 * control, are raised again as this control's own EditStarted and EditEnded, with the control as
 * sender. Rejected typing is undone by restoring the last accepted text, stored per text box name.
 */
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
    public partial class DebouncingUserControl : UserControl
    {
        #region Fields

        /// <summary>
        /// Null until Load runs, which is how UserControl_Loaded tells whether Load has already
        /// been called.
        /// </summary>
        private DebouncingViewModel debouncingViewModel;
        /// <summary>
        /// Matches any non-digit character, so one match anywhere rejects the whole text.
        /// </summary>
        private Regex regex;
        /// <summary>
        /// Last accepted text per TextBox name, used to roll back an edit that contains a
        /// non-digit.
        /// </summary>
        private Dictionary<string, string> previousText;

        #endregion

        #region Events

        public event EventHandler<EventArgs> EditStarted;
        public event EventHandler<EventArgs> EditEnded;

        #endregion

        #region Constructor

        public DebouncingUserControl()
        {
            this.InitializeComponent();
            regex = new Regex(@"[^0-9]");
            previousText = new Dictionary<string, string>();
        }

        #endregion

        #region Public Methods

        public void Load()
        {
            debouncingViewModel = new DebouncingViewModel();
            debouncingViewModel.EditStarted += RaiseEditStarted;
            debouncingViewModel.EditEnded += RaiseEditEnded;
            debouncingViewModel.FocusRequested += OnFocusRequested;
            this.DataContext = debouncingViewModel;
        }

        /// <summary>
        /// This only removes the subscriptions; the view model reference is kept, so a later Loaded
        /// event will not call Load again.
        /// </summary>
        public void Dispose()
        {
            if(debouncingViewModel != null)
            {
                debouncingViewModel.EditStarted -= RaiseEditStarted;
                debouncingViewModel.EditEnded -= RaiseEditEnded;
                debouncingViewModel.FocusRequested -= OnFocusRequested;
                debouncingViewModel.UnregisterEvents();
            }
        }

        #endregion

        #region Event Handling

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (debouncingViewModel == null)
                {
                    // The guard stops a repeated Loaded event from creating a second view model
                    // and adding a second set of subscriptions.
                    Load();
                }
            }
            catch (Exception ex)
            {
                ServiceContainer.Instance.GetService<IMessageBoxService>().ShowErrorMessage(ex.Message);
            }
        }

        private void UserControl_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Focus entering any part of the control enables both buttons and signals that an edit
            // has started.
            button_Cancel.IsEnabled = button_Ok.IsEnabled = true;
            RaiseEditStarted(sender, e);
        }

        private void textbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;

            if (textBox.Name == "textbox_DebouncingTime")
            {
                // Emptiness is recorded before validation, so the view model learns of an empty
                // box even though empty text is accepted below.
                debouncingViewModel.IsDebouncingTimeNull = string.IsNullOrEmpty(textBox.Text);
            }

            if (!string.IsNullOrEmpty(textBox.Text))
            {
                if (regex.IsMatch(textBox.Text))
                {
                    // Example: typing a after 1 gives 1a, which matches the regex, so the box goes
                    // back to 1 with the caret at the end. Setting Text raises this handler again
                    // with 1, which passes and is stored.
                    textBox.Text = previousText.ContainsKey(textBox.Name) ? previousText[textBox.Name] : "";
                    textBox.SelectionStart = textBox.Text.Length;
                    e.Handled = true;
                    return;
                }
            }

            // Reached only for empty or all-digit text, so the stored value is always an accepted
            // entry.
            previousText[textBox.Name] = textBox.Text;
        }

        private void OnFocusRequested(object sender, Components.Base.ViewModel.ParameterEventArgs e)
        {
            // The first parameter names the field to focus; only the value Debouncing is acted on.
            string requestedSender = e.Parameters[0].ToString();
            if (requestedSender == "Debouncing")
            {
                textbox_DebouncingTime.Focus();
            }
        }

        private void RaiseEditStarted(object sender, EventArgs e)
        {
            if (EditStarted != null)
            {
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

        private void UserControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marks selection changes from inside the control as handled, so they stop bubbling up
            // to ancestor elements.
            e.Handled = true;
        }

        #endregion
    }
}
