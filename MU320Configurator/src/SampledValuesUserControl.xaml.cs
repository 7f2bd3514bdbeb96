using Components.Base.ViewModel;
using MU320Configurator.Util;
using MU320Configurator.ViewModel;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace MU320Configurator.View
{
    /// <summary>
    /// Interaction logic for SampledValuesUserControl.xaml
    /// </summary>
    public partial class SampledValuesUserControl : UserControl
    {
        /// <summary>
        /// Build - in events
        /// </summary>
        public event EventHandler<EventArgs> EditStarted;
        public event EventHandler<EventArgs> EditEnded;

        /// <summary>
        /// The smv view model
        /// </summary>
        private SampledValuesViewModel smvViewModel;

        /// <summary>
        /// The SMV hierarchical object
        /// </summary>
        private SampledValuesHierarchicalObjectViewModel smvObj;

        /// <summary>
        /// This dictionary stores the last text change for all textboxes found on the view
        /// It is used to get the previous user well formated text in a textbox
        /// </summary>
        private Dictionary<string, string> previousText;

        public SampledValuesUserControl(SampledValuesHierarchicalObjectViewModel smvObj)
        {
            InitializeComponent();
            this.smvObj = smvObj;
            this.previousText = new Dictionary<string, string>();
        }

        /// <summary>
        /// Validates the TextBox text with Regex
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The cast assumes this handler is attached only to TextBox controls, as it is in the
            // XAML. Each case below treats empty text as valid, so a field can always be cleared.
            TextBox textbox = sender as TextBox;
            bool isIncompatible = false;
            switch (textbox.Name)
            {
                case "textbox_MessageName":
                    // Accepts only text that starts with a letter, followed by letters, digits or
                    // underscores.
                    var nameRgx = new Regex(@"^([a-zA-Z]+[a-zA-Z0-9_]*)${1}");
                    isIncompatible = !string.IsNullOrEmpty(textbox.Text) && !nameRgx.IsMatch(textbox.Text);
                    break;

                case "textbox_Description":
                    // Rejects any text that contains '<', ',' or '>'.
                    var descriptionRgx = new Regex(@"[<,>]");
                    isIncompatible = string.IsNullOrEmpty(textbox.Text) ? false : descriptionRgx.IsMatch(textbox.Text);
                    break;

                case "textbox_SMVId":
                    // Allows only letters, digits, '_', '.', '\' and '-'.
                    var smvIdRgx = new Regex(@"^[a-zA-Z0-9_.\\-]+$");
                    isIncompatible = string.IsNullOrEmpty(textbox.Text) ? false : !smvIdRgx.IsMatch(textbox.Text);
                    break;

                case "textbox_VlanId":
                    // Matches any non-digit, so a single letter or sign is enough to revert the
                    // text.
                    var vlanIdRgx = new Regex("[^0-9]");
                    isIncompatible = string.IsNullOrEmpty(textbox.Text) ? false : vlanIdRgx.IsMatch(textbox.Text);
                    break;

                case "textbox_AppId":
                    var appIdRgx = new Regex(@"^[xa-fA-F0-9]+$");
                    // The text must begin with "0x" (in either case), or be a lone "0" so the
                    // prefix can be typed. Otherwise it goes back to
                    // the last accepted value before the regex runs. An empty field also fails
                    // this test, so it reverts to the last accepted text, or stays empty if there
                    // is none.
                    if (textbox.Text != "0" && textbox.Text.ToLower().IndexOf("0x") != 0)
                    {
                        textbox.Text = previousText.ContainsKey(textbox.Name) ? previousText[textbox.Name] : string.Empty;
                        textbox.SelectionStart = textbox.Text.Length;
                    }
                    // The class also admits 'x' at any position, so "0x1x" passes this check.
                    isIncompatible = !string.IsNullOrEmpty(textbox.Text) && !appIdRgx.IsMatch(textbox.Text);
                    break;

                case "textbox_MacAddress":
                    // Allows only hex digits and '-'. Group length and count are not checked here.
                    var macAddressRgx = new Regex(@"^[a-fA-F0-9\-]+$");
                    isIncompatible = string.IsNullOrEmpty(textbox.Text) ? false : !macAddressRgx.IsMatch(textbox.Text);
                    break;
                default:
                    break;
            }

            // If the text entered is wrong then revert the text to the last user right entered
            if (isIncompatible)
            {
                // Setting Text raises TextChanged again. The restored value is the last accepted
                // one, so the second pass accepts it and stores it unchanged.
                textbox.Text = previousText.ContainsKey(textbox.Name) ? previousText[textbox.Name] : string.Empty;
                textbox.SelectionStart = textbox.Text.Length;
                e.Handled = true;
                return;
            }

            // Save the current text in the previousText dictionary 
            previousText[textbox.Name] = textbox.Text;

            // The hex mirror is refreshed only after the decimal text was accepted, so it never
            // shows a rejected value.
            if (textbox.Name == textbox_VlanId.Name)
            {
                textbox_VlanIdHexa.Text = string.IsNullOrEmpty(textbox.Text) ? string.Empty : Utility.ConvertToHexa(textbox.Text);
            }
        }

        /// <summary>
        /// Initialize user control contents when the control is loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Loaded can fire again when the control is re-added to the visual tree. This
                // guard builds the view model and its event subscriptions only once.
                if (smvViewModel == null)
                {
                    Load();
                }
            }
            catch (Exception ex)
            {
                // If no message service is registered, a load failure is swallowed without any
                // message.
                if (Services.ServiceContainer.Instance.GetService<Services.IMessageBoxService>() != null)
                {
                    Services.ServiceContainer.Instance.GetService<Services.IMessageBoxService>().ShowErrorMessage(ex.Message);
                }
            }
        }


        public void Load()
        {
            // Handlers are attached before DataContext is set, so events raised during binding are
            // already forwarded.
            this.smvViewModel = new SampledValuesViewModel(smvObj);
            this.smvViewModel.FocusRequested += this.SetFocusEvent;
            this.smvViewModel.EditStarted += this.RaiseEditStarted;
            this.smvViewModel.EditEnded += this.RaiseEditEnded;

            DataContext = this.smvViewModel;

        }

        /// <summary>
        /// Keyboard focus bubbles up from any child, so entering any field enables OK and Cancel
        /// and reports an edit start.
        /// </summary>
        private void UserControl_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            button_Cancel.IsEnabled = button_Ok.IsEnabled = true;
            this.RaiseEditStarted(sender, e);
        }

        private void SetFocusEvent(object sender, ParameterEventArgs e)
        {
            // The first parameter must be the x:Name of a field. Names that match no text box are
            // ignored.
            string fieldName = e.Parameters[0].ToString();
            if (fieldName == textbox_MessageName.Name)
            {
                textbox_MessageName.Focus();
            }
            else if (fieldName == textbox_Description.Name)
            {
                textbox_Description.Focus();
            }
            else if (fieldName == textbox_SMVId.Name)
            {
                textbox_SMVId.Focus();
            }
            else if (fieldName == textbox_AppId.Name)
            {
                textbox_AppId.Focus();
            }
            else if (fieldName == textbox_VlanId.Name)
            {
                textbox_VlanId.Focus();
            }
            else if (fieldName == textbox_MacAddress.Name)
            {
                textbox_MacAddress.Focus();
            }
        }

        protected void RaiseEditEnded(object sender, EventArgs e)
        {
            // Forwards under this control as sender with fresh args, so listeners never see the
            // view model's sender.
            if (this.EditEnded != null) this.EditEnded(this, new EventArgs());
        }

        protected void RaiseEditStarted(object sender, EventArgs e)
        {
            // Same forwarding rule as RaiseEditEnded.
            if (this.EditStarted != null) this.EditStarted(this, new EventArgs());

        }
    }
}
