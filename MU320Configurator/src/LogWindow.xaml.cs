/*
 * Code-behind for a log window that builds a LogViewModel, binds it as DataContext, and reacts to
 * its close, focus and data-update events. The static IsOpen flag is set once the view model is
 * wired up and cleared when the window closes, after the log is closed on the view model. The code
 * text box accepts only letters, digits, question marks and commas by reverting to the last
 * accepted text. Selecting exactly two records asks the view model for their timestamp difference,
 * and auto refresh stays on only while nothing is selected.
 */
using Components.Base.ViewModel;
using MU320Configurator.ViewModel;
using Services;
using NLog;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace MU320Configurator.View
{
    public partial class LogWindow
    {
        private LogViewModel logViewModel;
        /// <summary>
        /// Last text accepted by TextBox_TextChanged, restored when a new edit fails the pattern.
        /// </summary>
        private string oldValue;
        private const int MAX_NUMBER_OF_SELECTED_ITEMS = 2;

        public static bool IsOpen { get; private set; }

        public LogWindow()
        {
            this.InitializeComponent();
            try
            {
                logViewModel = new LogViewModel();
                logViewModel.CloseRequested += OnCloseRequested;
                logViewModel.FocusRequested += OnFocusRequested;
                logViewModel.DataUpdated += UpdateData;

                DataContext = logViewModel;
                IsOpen = true;
            }
            catch (Exception ex)
            {
                // If construction fails, IsOpen stays false and the error is shown only when a
                // message box service is registered.
                if (ServiceContainer.Instance.GetService<IMessageBoxService>() != null)
                {
                    ServiceContainer.Instance.GetService<IMessageBoxService>().ShowErrorMessage(ex.Message);
                }
            }
        }

        private void OnCloseRequested(object sender, ParameterEventArgs e)
        {
            if (e.Parameters.Length > 0 && e.Parameters[0] != null)
            {
                // A non-null first parameter is cast to bool and becomes the dialog result;
                // otherwise the close is queued on the dispatcher instead of run at once.
                DialogResult = (bool)e.Parameters[0];
            }
            else
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => { Close(); }));
            }
        }

        private void OnFocusRequested(object sender, ParameterEventArgs e)
        {
            textBox_Codes.Focus();
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            Regex regexCode = new Regex(@"^[a-zA-Z0-9\?,]*$");
            if (!string.IsNullOrEmpty(tb.Text) && (!regexCode.IsMatch(tb.Text)))
            {
                tb.Text = oldValue;
                // Puts the caret at the end of the restored text.
                tb.SelectionStart = tb.Text.Length;
                e.Handled = true;
            }
            else
            {
                oldValue = tb.Text;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            logViewModel.CloseLog(false);
            IsOpen = false;
        }

        private void listview_Records_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView currentListView = (ListView)sender;
            if (currentListView.SelectedItems.Count == MAX_NUMBER_OF_SELECTED_ITEMS)
            {
                logViewModel.UpdateTimestampDifference(currentListView.SelectedItems[0], currentListView.SelectedItems[1]);
            }
            else if (currentListView.SelectedItems.Count > MAX_NUMBER_OF_SELECTED_ITEMS)
            {
                // A selection beyond two drops the item at index 1, so the first pick is kept.
                currentListView.SelectedItems.RemoveAt(1);
            }
            else
            {
                logViewModel.UpdateTimestampDifference(null, null);
            }

            logViewModel.AutoRefreshEnabled = currentListView.SelectedItems.Count == 0;
        }

        private void UpdateData(object sender, EventArgs e)
        {
            //For columns to adjust their width to ListView, Description's has to be resized
            ResizeDescriptionColumn();
        }

        private void ResizeDescriptionColumn()
        {
            // When Width is already NaN, it is first set to the actual width so that the reset to
            // NaN below is a real change and the column auto-sizes again.
            if (double.IsNaN(columnDescription.Width))
            {
                columnDescription.Width = columnDescription.ActualWidth;
            }
            columnDescription.Width = double.NaN;
        }
    }
}
