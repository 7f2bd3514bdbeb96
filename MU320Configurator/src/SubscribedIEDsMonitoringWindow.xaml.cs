using Components.Base.ViewModel;
using MU320Configurator.Util;
using MU320Configurator.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MU320Configurator.View
{
    /// <summary>
    /// Interaction logic for SubscribedIEDsMonitoringWindow.xaml
    /// </summary>
    public partial class SubscribedIEDsMonitoringWindow : Window
    {
        /// <summary>
        /// ViewModel de la ventana de Subscribed IEDs Monitoring
        /// </summary>
        SubscribedIEDsMonitoringWindowViewModel subsIEDMonitoringviewModel;

        #region Propiedades

        /// <summary>
        /// Shared across all instances. It is set when a window is built and cleared when any
        /// window closes.
        /// </summary>
        public static bool IsOpen { get; private set; }

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public SubscribedIEDsMonitoringWindow()
        {
            InitializeComponent();

            //Creamos el ViewModel de la ventana
            subsIEDMonitoringviewModel = new SubscribedIEDsMonitoringWindowViewModel();           

            //Asignamos eventos del ViewModel
            subsIEDMonitoringviewModel.CloseRequested += OnCloseRequested;

            //Actualizamos los IEDs
            subsIEDMonitoringviewModel.UpdateValues();

            //Asignamos el ViewModel a la ventana
            this.DataContext = subsIEDMonitoringviewModel;
            IsOpen = true;
        }

        /// <summary>
        /// A non-null first parameter becomes the DialogResult, which closes a window shown as a
        /// dialog. Otherwise the close is queued on the dispatcher instead of running inside the
        /// view model's event.
        /// </summary>
        private void OnCloseRequested(object sender, ParameterEventArgs e)
        {
            if (e.Parameters.Length > 0 && e.Parameters[0] != null)
            {
                DialogResult = (bool?)e.Parameters[0];
                return;
            }

            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() => { Close(); }));
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Lets the view model finish its own close work before the open flag is cleared.
            subsIEDMonitoringviewModel.CloseWindow(false);
            IsOpen = false;
        }
    }
}
