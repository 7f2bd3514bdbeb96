namespace MU320Configurator.View
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Components.Base.ViewModel;
    using MU320Configurator.Util;
    using MU320Configurator.ViewModel;

    /// <summary>
    /// Code behind class for the status window.
    /// </summary>
    public partial class StatusWindow : Window
    {
        /// <summary>
        /// Static flag shared across instances, true from the end of construction until the window
        /// has closed.
        /// </summary>
        public static bool IsOpen { get; private set; }

        #region attributes

        private StatusWindowViewModel swViewModel;

        #endregion

        /// <summary>
        /// Initializes a new instance of the StatusWindow class.
        /// </summary>
        public StatusWindow()
        {
            this.InitializeComponent();

            // Create the view model and link its events            
            this.swViewModel = new StatusWindowViewModel();
            this.swViewModel.CloseRequested += new EventHandler<ParameterEventArgs>(this.OnCloseRequested);

            this.DataContext = this.swViewModel;

            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight - Constants.WINDOW_HEIGHT_DIFF;

            // Connects once at construction so the window shows current values when it first
            // appears.
            swViewModel.Connect(); //to initialice status for first time

            // Without battery voltage, the first column is collapsed to zero width and its label
            // and value are removed from the grid.
            if (this.swViewModel.VBATDisabled)
            {
                this.TableValues.ColumnDefinitions.ElementAt(0).Width = new GridLength(0);

                //Delete Items
                this.TableValues.Children.Remove(ColumnVBATLabel);
                this.TableValues.Children.Remove(ColumnVBATValue);
            }

            StatusWindow.IsOpen = true;
        }

        /// <summary>
        /// Event handler for close requested event
        /// </summary>
        /// <param name="sender">Object that rises event</param>
        /// <param name="e">Event information</param>
        private void OnCloseRequested(object sender, ParameterEventArgs e)
        {
            // A non-null first parameter becomes the DialogResult, which also closes the window
            // but only works when it was opened with ShowDialog. Otherwise closing is queued on
            // the dispatcher so it runs after the current handler returns.
            if (e.Parameters.Length != 0 && e.Parameters[0] != null)
                this.DialogResult = (bool)e.Parameters[0];
            else
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() => { this.Close(); }));
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Ends the status session in the view model before the open flag is cleared.
            this.swViewModel.CloseStatus(false);
            StatusWindow.IsOpen = false;
        }
    }
}
