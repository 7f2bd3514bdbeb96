/*
 * Hosts a timer-editing control that forwards Timer, Type and validation to a private
 * LogicTimerViewModel, which is also its data context. The view model's focus requests move the
 * caret into the pick-up or drop-off box. Its edit start and end notifications are raised again
 * with this control as the sender. Text boxes accept only digits, and Dispose detaches the
 * handlers that the constructor attached.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Components.Logic.Util;
using Components.Logic.Objects;
using Components.Logic.ViewModel;
using Components.Logic.Model;
using Components.Base.ViewModel;
using System.Text.RegularExpressions;

namespace Components.Logic.View
{
    /// <summary>
    /// Interaction logic for LogicTimer.xaml
    /// </summary>

    public partial class LogicTimer : UserControl, IDisposable
    {
        private LogicTimerViewModel ltViewModel = new LogicTimerViewModel();
        /// <summary>
        /// Holds the last digit-only text accepted for each text box, keyed by the box's Name, so
        /// that a rejected edit can be undone.
        /// </summary>
        private readonly Dictionary<string, string> previousText = new Dictionary<string,string>();

        /// <summary>
        /// The empty delegates let these events be raised without first checking for subscribers.
        /// </summary>
        public event EventHandler<EventArgs> EditStarted = delegate { };
        public event EventHandler<EventArgs> EditEnded = delegate { };

        public LogicTimer()
        {
            this.InitializeComponent();

            // These handlers are attached before the view model becomes the data context, and
            // Dispose removes the same three.
            this.ltViewModel.FocusRequested += SetFocusEvent;
            this.ltViewModel.EditStarted += RaiseEditStarted;
            this.ltViewModel.EditEnded += RaiseEditEnded;

            this.DataContext = this.ltViewModel;
        }

        public TimerObject Timer
        {
            get
            {
                return this.ltViewModel.Timer;
            }
            set
            {
                this.ltViewModel.Timer = value;
            }
        }

        public bool Validate(String IEC61850Name)
        {
            return ltViewModel.ValidateTimerObject(IEC61850Name);
        }

        public TimerType Type
        {
            get
            {
                return ltViewModel.Type;
            }
            set
            {
                ltViewModel.Type = value;
            }
        }

        /// <summary>
        /// Keeps a box digit-only. Text that fails the pattern is replaced with the last accepted
        /// text, or with empty text if none was stored, and the caret moves to the end: "12"
        /// followed by a typed "a" gives "12a", which reverts to "12". Empty text matches the
        /// pattern, so clearing a box is allowed. Setting Text here raises this handler again, but
        /// the restored text passes and is simply stored.
        /// </summary>
        private void textbox_TextChanged(object sender, TextChangedEventArgs e)
        {            
            e.Handled = true;
            TextBox textBox = sender as TextBox;
            Regex numericRegex = new Regex("^[0-9]*$");

            if (!numericRegex.IsMatch(textBox.Text))
            {
                textBox.Text = previousText.ContainsKey(textBox.Name) ? previousText[textBox.Name] : string.Empty;
                textBox.SelectionStart = textBox.Text.Length;
            }
            else
            {
                previousText[textBox.Name] = textBox.Text;
            }
        }

        private void RaiseEditStarted(object sender, EventArgs e)
        {
            EditStarted(this, new EventArgs());
        }

        private void RaiseEditEnded(object sender, EventArgs e)
        {
            EditEnded(this, new EventArgs());
        }

        private void SetFocusEvent(object sender, ParameterEventArgs e)
        {
            // Only the first parameter is read, and any value other than the two names is ignored.
            String param = e.Parameters[0].ToString();
            if (param == "TPICKUP")
            {
                this.textBox_timerPickUp.Focus();
            }
            else if (param == "TDROPOFF")
            {
                this.textBox_timerDropOff.Focus();
            }
        }

        public void Dispose()
        {
            this.ltViewModel.FocusRequested -= SetFocusEvent;
            this.ltViewModel.EditStarted -= RaiseEditStarted;
            this.ltViewModel.EditEnded -= RaiseEditEnded;

            // Unregisters events
            this.ltViewModel.UnregisterEvents();
        }
    }
}
