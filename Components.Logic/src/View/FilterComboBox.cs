/*
 * An editable WPF combo box that narrows its drop-down list to entries matching the typed text.
 * AllItemsSource holds the full list. Typing restarts a 500 ms one-shot timer. Its Elapsed handler
 * runs off the UI thread and queues UpdateFilter to the dispatcher, which replaces ItemsSource
 * with Utility.LoadInputs' result for the current text, opens the drop-down and raises
 * FilterChanged. Return raises ValueSelected with the text, and Escape calls Reset to restore the
 * full list and clear text and selection. Dispose detaches both handlers and disposes the timer,
 * and the finalizer calls it too.
 */
namespace Components.Logic.View
{
    /// <summary>
    /// The FilterComboBox control works exactly like a normal ComboBox control with the following exception
    /// while the dropdown is open and the . Usually, the text gets being auto filled with the first hit
    /// in the itemslist that begins with the char just entered. However due to the auto complete behavior
    /// the behaviour of the backspace button breaks the usability. 
    /// </summary>
    using System;
    using System.Collections;
    using System.Linq;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.ComponentModel;
    using System.Windows.Threading;
    using Components.Logic.Util;
 
    public class FilterComboBox:ComboBox,IDisposable
    {

        #region Ctor

        static FilterComboBox()
        {
            // The property is registered in the static constructor so that AllItemsSourceProperty
            // is set before any instance constructor passes it to AddPropertyChangeEvent.
            AllItemsSourceProperty = DependencyProperty.Register("AllItemsSource",typeof(IEnumerable), typeof(FilterComboBox));
        }

        public FilterComboBox()
        {
            IsEditable = true;
            // Without this, the built-in prefix search would auto-fill the text, and the filter
            // would run on the completed text instead of what was typed.
            IsTextSearchEnabled = false; //disable auto text completion
            // With AutoReset off, the timer fires once per Start, so a burst of keystrokes gives
            // one filter update 500 ms after the last restart.
            filterTimer.AutoReset = false;
            filterTimer.Elapsed += new ElapsedEventHandler(FilterTimerElapsed);
            // A value set through a binding or SetValue bypasses the CLR setter. This handler
            // routes it back through the setter, so Reset still runs.
            AddPropertyChangeEvent(AllItemsSourceProperty, OnAllItemsSourceChanged);
        }

        ~FilterComboBox()
        {
            Dispose();
        }
        #endregion

        #region IEnumerable AllItemsSource
        public IEnumerable AllItemsSource
        {
            get { return (IEnumerable)GetValue(AllItemsSourceProperty); }
            set 
            {
                SetValue(AllItemsSourceProperty, value);
                // Any new list also clears the typed text and closes the drop-down.
                Reset();
            }
        }          
        public static readonly DependencyProperty AllItemsSourceProperty;
        #endregion

        #region Events

        public event EventHandler<TextEventArg> FilterChanged
        {
            add { filterChanged += value; }
            remove { filterChanged -= value; }
        }
        public event EventHandler<TextEventArg> ValueSelected
        {
            add { valueSelected += value; }
            remove { valueSelected -= value; }
        }
        #endregion

        #region Methods

        public void Reset()
        {
            // Stopping the timer first keeps a pending filter from reopening the drop-down after
            // the reset.
            filterTimer.Stop();
            ItemsSource = AllItemsSource;
            IsDropDownOpen = false;
            SelectedIndex = -1;
            Text = string.Empty;
        }
       
        #endregion

        #region Event overrides

        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    // Base handling comes first so a highlighted item is committed to Text before
                    // ValueSelected reads it. Handled stops the second base call below.
                    base.OnKeyDown(e);
                    valueSelected(this, new TextEventArg(this.Text));
                    e.Handled = true;
                    break;
                // Tab and the Shift keys leave the filter timer alone, so moving focus or starting
                // a capital letter does not refilter.
                case Key.Tab:
                    break;
                case Key.LeftShift:
                    break;
                case Key.RightShift:
                    break;
                default:
                    RestartFilterTimer();
                    break;
            }

            if (!e.Handled)
            {
                base.OnKeyDown(e);
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
        }
        
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Prior:
                case Key.Next:
                case Key.Up:
                case Key.Down:
                    // If the list is closed, the key is swallowed and only opens it. If it is
                    // already open, base handling moves through the items.
                    e.Handled = !IsDropDownOpen;
                    IsDropDownOpen = true;
                    break;
                case Key.Escape:
                    e.Handled = true;
                    Reset();
                    break;
                default:
                    // With no selection, the timer is held while the key is down. For example,
                    // typing "a" stops it here, OnKeyDown restarts it, and OnPreviewKeyUp starts
                    // it again.
                    if (SelectedIndex == -1)
                    {
                        filterTimer.Stop();
                    }
                    else
                    {
                        CloseDropDown();  
                    }

                    break;
            }
            if (!e.Handled)
            {
                base.OnPreviewKeyDown(e);
            }
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    // eat the escape key
                    break;
                case Key.Prior:
                case Key.Next:
                case Key.Up:
                case Key.Down:
                    break;
                default:
                    if (SelectedIndex == -1)
                    {
                        filterTimer.Start();
                    }
                    break;
            }

            if (!e.Handled)
            {
                base.OnPreviewKeyUp(e);
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {

            // Selection changes are passed on only while the list is open, so programmatic changes
            // such as Reset's SelectedIndex = -1 do not raise SelectionChanged.
            if (IsDropDownOpen)
            {
                base.OnSelectionChanged(e);
            }
            e.Handled = true;
        }

        protected override void OnDropDownOpened(EventArgs e)
        {
            base.OnDropDownOpened(e);
            // Moving the caret to the end with no selection keeps the next keystroke from
            // replacing text highlighted on open.
            ClearSelection();
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            // Clearing SelectedIndex can change Text in an editable combo box, so the text is
            // saved and restored. The index goes back to -1, which lets the key handlers keep
            // filtering.
            string oldText = Text;
            SelectedIndex = -1;
            Text = oldText;
            ClearSelection();
        }
        #endregion

        #region Private methods

        /// <summary>
        /// This method processes the timer's Elapsed event by queueing the actual 
        /// work to the dispatcher at ApplicationIdle priority
        /// </summary>
        private void FilterTimerElapsed(object sender, ElapsedEventArgs e)
        {
            Action deferredFilterUpdate = () => UpdateFilter();
            // System.Timers.Timer raises Elapsed on a thread-pool thread, but control properties
            // must be set on the dispatcher thread. ApplicationIdle lets queued input run first.
            Dispatcher.BeginInvoke(deferredFilterUpdate, DispatcherPriority.ApplicationIdle, null);
        }

        protected void OnAllItemsSourceChanged(object sender, EventArgs e)
        {
            // Assigning the value to itself runs the setter only for its Reset call.
            AllItemsSource = AllItemsSource;
        }

        private void ClearSelection()
        {
            string currentText = new string(Text.ToCharArray());
            // PART_EditableTextBox is the standard name of the text box inside an editable
            // ComboBox template.
            var textBox = (TextBox)Template.FindName("PART_EditableTextBox", this);
            textBox.SelectionLength = 0;
            textBox.SelectionStart = currentText.Length;
            textBox.CaretIndex = currentText.Length;
        }

        private void CloseDropDown()
        {
            filterTimer.Stop();
            IsDropDownOpen = false;
        }

        private void RestartFilterTimer()
        {
            filterTimer.Stop();
            filterTimer.Start();
        }

        protected void AddPropertyChangeEvent(DependencyProperty property, EventHandler handler)
        {
            // Removal works because method-group delegates for the same method and target are
            // equal, so Dispose's RemovePropertyChangeEvent call matches this registration.
            DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromProperty(property, GetType());
            descriptor.AddValueChanged(this, handler);
        }

        protected void RemovePropertyChangeEvent(DependencyProperty property, EventHandler handler)
        {
            DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromProperty(property, GetType());
            descriptor.RemoveValueChanged(this, handler);
        }

        private void UpdateFilter()
        {
            TextEventArg args = new TextEventArg(Text);
            // The Cast to string throws InvalidCastException on enumeration if AllItemsSource
            // holds non-string items.
            ItemsSource = Utility.LoadInputs(AllItemsSource.Cast<string>(), args.text);
            IsDropDownOpen = true;
            filterChanged(this, args);
        }
        public void Dispose()
        {
            RemovePropertyChangeEvent(AllItemsSourceProperty, OnAllItemsSourceChanged);
            filterTimer.Elapsed -= FilterTimerElapsed;
            filterTimer.Dispose();
        }
        #endregion

        #region Member variables

        /// <summary>
        /// Starting with an empty delegate means invoking it never hits null, even with no
        /// subscribers, because outside code cannot remove this instance.
        /// </summary>
        private EventHandler<TextEventArg> filterChanged = delegate(object e, TextEventArg o) { return; };
        private EventHandler<TextEventArg> valueSelected = delegate(object e, TextEventArg o) { return; };
        private Timer filterTimer = new Timer(500);
        #endregion
    }
}
