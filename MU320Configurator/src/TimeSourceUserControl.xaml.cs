/*
 * Code-behind for a WPF control that edits time source settings. On the first Loaded event it
 * creates a TimeSourceViewModel, makes it the DataContext, and re-raises the view model's
 * edit-start and edit-end events as its own. Getting keyboard focus enables Ok and Cancel and also
 * signals edit start. Text boxes accept only digits by reverting to the last accepted text for
 * each box name. The VLAN ID value is mirrored into a hexadecimal box, and the view model can ask
 * for focus on a field by name.
 */
using MU320Configurator.Util;
using MU320Configurator.ViewModel;
using Services;
using System;
using Components.Base.ViewModel;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MU320Configurator.View
{
    /// <summary>
    /// Interaction logic for TimeSourceUserControl.xaml
    /// </summary>
    public partial class TimeSourceUserControl
    {
        private TimeSourceViewModel tsViewModel;
        /// <summary>
        /// Last accepted text for each text box, keyed by the control's Name.
        /// </summary>
        private readonly Dictionary<string, string> previousText;

        public event EventHandler<EventArgs> EditStarted;
        public event EventHandler<EventArgs> EditEnded;

        public TimeSourceUserControl()
        {
            InitializeComponent();
            this.previousText = new Dictionary<string, string>();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Load runs only once, so later Loaded events keep the existing view model and its
                // subscriptions.
                if (this.tsViewModel == null)
                {
                    this.Load();
                }
            }
            catch (Exception ex)
            {
                // An exception during loading is shown as an error message instead of being
                // propagated.
                ServiceContainer.Instance.GetService<Services.IMessageBoxService>().ShowErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Gets the view model specific to this control and sets it as its context. Registers for focus and edit events of the
        ///  view model, too.
        /// </summary>
        public void Load()
        {
            this.tsViewModel = new TimeSourceViewModel();

            this.tsViewModel.EditStarted += this.RaiseEditStarted;
            this.tsViewModel.EditEnded += this.RaiseEditEnded;
            this.tsViewModel.FocusRequested += OnFocusRequested;

            this.DataContext = this.tsViewModel;

        }

        private void UserControl_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            this.button_Cancel.IsEnabled = this.button_Ok.IsEnabled = true;
            this.RaiseEditStarted(sender, e);
        }

        private void textbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;

            // Matches any non-digit character, so "12a" is rejected while "" is accepted.
            Regex r = new Regex("[^0-9]");
            if (!string.IsNullOrEmpty(tb.Text) && r.IsMatch(tb.Text))
            {
                // Setting Text raises TextChanged again, and that call finds valid text and stores
                // it. For example, with "12" stored, typing "12a" restores "12" with the caret at
                // the end. With nothing stored yet, the box is cleared.
                tb.Text = this.previousText.ContainsKey(tb.Name) ? this.previousText[tb.Name] : string.Empty;
                tb.SelectionStart = tb.Text.Length;
                e.Handled = true;
            }
            else
            {
                this.previousText[tb.Name] = tb.Text;

                if (tb.Name == this.textbox_VlanId.Name)
                {
                    // An empty VLAN ID clears the hex box instead of being converted.
                    this.textbox_VlanIdHexa.Text = string.IsNullOrEmpty(tb.Text) ? string.Empty : Utility.ConvertToHexa(tb.Text);

                }
            }
        }

        private void RaiseEditStarted(object sender, EventArgs e)
        {
            if (this.EditStarted != null)
            {
                // Subscribers always see this control as the sender and fresh EventArgs, not the
                // view model's arguments.
                this.EditStarted(this, new EventArgs());
            }
        }

        private void RaiseEditEnded(object sender, EventArgs e)
        {
            if (this.EditEnded != null)
            {
                this.EditEnded(this, new EventArgs());
            }
        }

        /// <summary>
        /// Sets focus to the required UI element.
        /// </summary>
        private void OnFocusRequested(object sender, ParameterEventArgs e)
        {
            // Only the first parameter is used, and names not listed below are ignored.
            string p = e.Parameters[0].ToString();
            switch (p)
            {
                case "AnnounceReceiptTimeout":
                    this.textbox_AnnounceReceiptTimeout.Focus();
                    break;
                case "ID":
                    this.textbox_VlanId.Focus();
                    break;
                case "Priority":
                    this.textbox_Priority.Focus();
                    break;

            }
        }
    }
}
