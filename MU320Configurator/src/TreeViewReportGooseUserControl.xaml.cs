/*
 * Shows a tree of report and GOOSE pages and, when an item is selected, clears the dock panel,
 * sets the outer scroll viewer's scroll-bar mode and builds an editor fed with devices and
 * settings from the view model. EditStarted and EditEnded toggle the tree and raise
 * MainWindowEditChanged for the host window. Status refresh requests from the editors are passed
 * to the view model's UpdateStatus, and the GOOSE subscriber's DataUpdated is relayed as this
 * control's DataUpdated. The view model is created on the first Loaded event and dropped by
 * ClearSelectedItem.
 */
using Components.Base.ViewModel;
using MU320Configurator.ViewModel;
using Services;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MU320Configurator.View
{
    /// <summary>
    /// Logica di interazione per TreeViewReportGooseUserControl.xaml
    /// </summary>
    public partial class TreeViewReportGooseUserControl : UserControl
    {

        /// <summary>
        /// Source of the data handed to each editor; the selection handler dereferences it, so Load
        /// must have run before an item is selected.
        /// </summary>
        TreeViewReportGooseViewModel tvgViewModel;
        public event EventHandler<ParameterEventArgs> MainWindowEditChanged;

        /// <summary>
        /// Relays the GOOSE subscriber editor's DataUpdated event with this control as the sender.
        /// </summary>
        public event EventHandler<EventArgs> DataUpdated;

        public TreeViewReportGooseUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Always builds a new view model and rebinds the DataContext.
        /// </summary>
        public void Load()
        {
            tvgViewModel = new TreeViewReportGooseViewModel();
            DataContext = tvgViewModel;
        }

        /// <summary>
        /// Removes the editor, deselects the item and drops the view model, so the next Loaded
        /// event rebuilds it.
        /// </summary>
        public void ClearSelectedItem()
        {
            dockpanel_GOOSE.Children.Clear();
            if (treeview_ReportGOOSE.SelectedItem is TreeViewItem tvi)
            {
                tvi.IsSelected = false;
                treeview_ReportGOOSE.Focus();
            }
            tvgViewModel = null;
        }

        /// <summary>
        /// The view model is created only when none exists; errors go to the message box service
        /// when one is registered.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if(tvgViewModel == null)
                {
                    Load();
                }
            }
            catch(Exception ex)
            {
                if(ServiceContainer.Instance.GetService<IMessageBoxService>() != null)
                {
                    ServiceContainer.Instance.GetService<IMessageBoxService>().ShowErrorMessage(ex.Message);
                }
            }
        }

        /// <summary>
        /// Dataset and GOOSE receive pages turn scrolling on, while transmit and report pages
        /// disable it, which constrains those editors to the visible area. An item name with no
        /// case leaves the panel empty.
        /// </summary>
        private void treeview_ReportGOOSE_Selected(object sender, RoutedEventArgs e)
        {
            if(e.OriginalSource is TreeViewItem tvi)
            {
                dockpanel_GOOSE.Children.Clear();

                switch (tvi.Name)
                {
                    case "treeviewitem_Dataset":
                        scrollPanel.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                        scrollPanel.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                        var datasetUC = new Components.Dataset.View.DatasetUserControl();
                        // The dataset editor works on the CTRL device, with the default name and
                        // limits taken from the view model; the remaining literal arguments are
                        // passed unchanged.
                        datasetUC.Load(tvgViewModel.ActiveSCLObject, tvgViewModel.GetDevice("CTRL"), tvgViewModel.DefaultDatasetName, tvgViewModel.AllowedDatasetMaxAttributes, tvgViewModel.AllowedDatasetMaxNumber, 32, true, true);
                        datasetUC.EditStarted += EditStarted;
                        datasetUC.EditEnded += EditEnded;
                        datasetUC.UpdateStatusRequested += UpdateStatus;
                        dockpanel_GOOSE.Children.Add(datasetUC);
                        DockPanel.SetDock(datasetUC, Dock.Top);
                        break;

                    case "treeviewitem_GooseReceive":
                        scrollPanel.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                        scrollPanel.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                        var gooseSubscriberUC = new Components.GOOSE.View.GooseSubscriberUserControl();
                        // Gets both the CTRL and DIG devices plus external references, and it is
                        // the only editor whose DataUpdated event is wired.
                        gooseSubscriberUC.Load(tvgViewModel.GetDevice("CTRL"), tvgViewModel.GetDevice("DIG"), tvgViewModel.GetExternalReference(), "MU320", true, true, true);
                        gooseSubscriberUC.EditEnded += EditEnded;
                        gooseSubscriberUC.EditStarted += EditStarted;
                        gooseSubscriberUC.UpdateStatusRequested += UpdateStatus;
                        gooseSubscriberUC.DataUpdated += UpdateData;
                        dockpanel_GOOSE.Children.Add(gooseSubscriberUC);
                        DockPanel.SetDock(gooseSubscriberUC, Dock.Top);
                        break;

                    case "treeviewitem_GooseTransmit":
                        scrollPanel.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                        scrollPanel.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                        // Built with no arguments and without status-update wiring, unlike the
                        // other editors.
                        var goosePublisherUC = new GOOSETransmitUserControl();
                        goosePublisherUC.EditStarted += EditStarted;
                        goosePublisherUC.EditEnded += EditEnded;
                        dockpanel_GOOSE.Children.Add(goosePublisherUC);
                        DockPanel.SetDock(goosePublisherUC, Dock.Top);
                        break;

                    case "treeviewitem_Report":
                        scrollPanel.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                        scrollPanel.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                        // Receives the CTRL device and the report control configuration through
                        // its constructor rather than through a Load call.
                        var reportControlBlockUserControl = new Components.ReportControlBlock.View.ReportControlBlockUserControl(
                            tvgViewModel.GetDevice("CTRL"),
                            tvgViewModel.ConfReportControl);
                        reportControlBlockUserControl.EditStarted += EditStarted;
                        reportControlBlockUserControl.EditEnded += EditEnded;
                        reportControlBlockUserControl.UpdateStatusRequested += UpdateStatus;
                        dockpanel_GOOSE.Children.Add(reportControlBlockUserControl);
                        DockPanel.SetDock(reportControlBlockUserControl, Dock.Top);
                        break;
                }
            }
        }

        /// <summary>
        /// Disabling the tree stops page changes while an edit is open.
        /// </summary>
        private void EditStarted(object sender, EventArgs e)
        {
            treeview_ReportGOOSE.IsEnabled = false;
            RaiseMainWindowEditChanged(false);
        }

        /// <summary>
        /// Unlike the IED tree, the editor stays in the panel and the item stays selected, so the
        /// user remains on the same page; the tree is re-enabled and focused before the window is
        /// notified.
        /// </summary>
        private void EditEnded(object sender, EventArgs e)
        {
            treeview_ReportGOOSE.IsEnabled = true;
            treeview_ReportGOOSE.Focus();
            RaiseMainWindowEditChanged(true);
        }

        /// <summary>
        /// Editors request a status refresh here; the work is delegated to the view model.
        /// </summary>
        private void UpdateStatus(object sender, EventArgs e)
        {
            tvgViewModel.UpdateStatus();
        }

        /// <summary>
        /// Re-raised with this control as the sender, so listeners subscribe here rather than to
        /// the inner editor.
        /// </summary>
        private void UpdateData(object sender, EventArgs e)
        {
            DataUpdated.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Skips raising when no handler is attached.
        /// </summary>
        protected void RaiseMainWindowEditChanged(bool enable)
        {
            if (MainWindowEditChanged != null)
            {
                MainWindowEditChanged(this, new ParameterEventArgs(enable));
            }
        }
    }
}
