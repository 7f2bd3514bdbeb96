/*
 * Shows a tree of IED settings pages and, when an item is selected, replaces the dock panel's
 * content with a new editor control for that page. Each editor's EditStarted and EditEnded events
 * disable and re-enable the tree and raise MainWindowEditChanged, so the host window can lock its
 * own controls while an edit is open. When an edit ends, the editor is removed and the tree
 * selection is cleared. The view model is created on the first Loaded event and dropped by
 * ClearSelectedItem, so the next Loaded event builds a fresh one.
 */
using Components.Base.ViewModel;
using MU320Configurator.ViewModel;
using Services;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MU320Configurator.View
{
    public partial class TreeViewIEDUserControl : UserControl
    {
        /// <summary>
        /// Bound as the DataContext; a null value means the next Loaded event will create it again.
        /// </summary>
        TreeViewIEDViewModel tviViewModel;
        /// <summary>
        /// Kept in a field only for the identification page, so ReloadIdentification can reach the
        /// editor on screen; it is replaced each time that item is selected.
        /// </summary>
        IdentificationUserControl identUserControl;
        /// <summary>
        /// Raised with false when a child editor starts an edit and with true when it ends.
        /// </summary>
        public event EventHandler<ParameterEventArgs> MainWindowEditChanged;

        public TreeViewIEDUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The null check creates the view model only on the first load or after ClearSelectedItem.
        /// Exceptions are shown through the message box service when one is registered, and
        /// otherwise dropped.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (tviViewModel == null)
                {
                    Load();
                }
            }
            catch (Exception ex)
            {
                if (ServiceContainer.Instance.GetService<IMessageBoxService>() != null)
                {
                    ServiceContainer.Instance.GetService<IMessageBoxService>().ShowErrorMessage(ex.Message);
                }
            }
        }

        /// <summary>
        /// Always replaces any existing view model, so calling it directly forces a rebuild.
        /// </summary>
        public void Load()
        {
            tviViewModel = new TreeViewIEDViewModel();
            DataContext = tviViewModel;
        }

        /// <summary>
        /// Pages are matched by the TreeViewItem's name, so an item whose name has no case leaves
        /// the panel empty, because the panel is cleared first.
        /// </summary>
        private void treeview_IED_Selected(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is TreeViewItem tvi)
            {
                // Clearing before adding keeps at most one editor in the panel.
                dockpanel_IED.Children.Clear();

                switch (tvi.Name)
                {
                    case "treeviewitem_Communication":
                        var communicationUC = new CommunicationUserControl();
                        communicationUC.EditStarted += EditStarted;
                        communicationUC.EditEnded += EditEnded;
                        dockpanel_IED.Children.Add(communicationUC);
                        DockPanel.SetDock(communicationUC, Dock.Top);
                        break;

                    case "treeviewitem_TimeSource":
                        var timesourceUC = new TimeSourceUserControl();
                        timesourceUC.EditStarted += EditStarted;
                        timesourceUC.EditEnded += EditEnded;
                        dockpanel_IED.Children.Add(timesourceUC);
                        DockPanel.SetDock(timesourceUC, Dock.Top);
                        break;

                    case "treeviewitem_LocalTime":
                        var localtimesettingsUC = new LocalTimeSettingsUserControl();
                        localtimesettingsUC.EditStarted += EditStarted;
                        localtimesettingsUC.EditEnded += EditEnded;
                        dockpanel_IED.Children.Add(localtimesettingsUC);
                        DockPanel.SetDock(localtimesettingsUC, Dock.Top);
                        break;

                    case "treeviewitem_Identification":
                        // Stored in the field rather than a local so that ReloadIdentification can
                        // call Load on it later.
                        identUserControl = new IdentificationUserControl();
                        identUserControl.EditStarted += EditStarted;
                        identUserControl.EditEnded += EditEnded;
                        dockpanel_IED.Children.Add(identUserControl);
                        DockPanel.SetDock(identUserControl, Dock.Top);
                        break;

                    case "treeviewitem_ModBeh":
                        var modebehaviorUC = new ModeBehaviorUserControl();
                        modebehaviorUC.EditStarted += EditStarted;
                        modebehaviorUC.EditEnded += EditEnded;
                        dockpanel_IED.Children.Add(modebehaviorUC);
                        DockPanel.SetDock(modebehaviorUC, Dock.Top);
                        break;

                    case "treeviewitem_Simulate":
                        var simulateUC = new SimulateUserControl();
                        simulateUC.EditStarted += EditStarted;
                        simulateUC.EditEnded += EditEnded;
                        dockpanel_IED.Children.Add(simulateUC);
                        DockPanel.SetDock(simulateUC, Dock.Top);
                        break;

                    case "treeviewitem_VTFuseFailure":
                        var vtFuseFailureUC = new VTFuseFailureUserControl();
                        vtFuseFailureUC.EditStarted += EditStarted;
                        vtFuseFailureUC.EditEnded += EditEnded;
                        dockpanel_IED.Children.Add(vtFuseFailureUC);
                        DockPanel.SetDock(vtFuseFailureUC, Dock.Top);
                        break;
                }
            }
        }

        /// <summary>
        /// Disabling the tree stops the user from switching pages mid-edit, which would clear the
        /// editor from the panel.
        /// </summary>
        private void EditStarted(object sender, EventArgs e)
        {
            treeview_IED.IsEnabled = false;
            RaiseMainWindowEditChanged(false);
        }

        /// <summary>
        /// The window is notified first, then the tree is re-enabled, and Clear removes the editor
        /// and deselects the item, so every finished edit returns the user to the bare tree.
        /// </summary>
        private void EditEnded(object sender, EventArgs e)
        {
            RaiseMainWindowEditChanged(true);
            treeview_IED.IsEnabled = true;
            Clear();
        }

        /// <summary>
        /// Acts only while the identification item is selected, the case in which identUserControl
        /// holds the editor currently shown.
        /// </summary>
        public void ReloadIdentification()
        {
            if (treeview_IED.SelectedItem is TreeViewItem tvi && tvi.Name == "treeviewitem_Identification")
            {
                identUserControl.Load();
            }
        }

        /// <summary>
        /// Nulling the view model after clearing makes the next Loaded event call Load again.
        /// </summary>
        public void ClearSelectedItem()
        {
            Clear();
            tviViewModel = null;
        }

        /// <summary>
        /// After the item is deselected, focus goes back to the tree itself.
        /// </summary>
        private void Clear()
        {
            dockpanel_IED.Children.Clear();
            if(treeview_IED.SelectedItem is TreeViewItem tvi)
            {
                tvi.IsSelected = false;
                treeview_IED.Focus();
            }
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
