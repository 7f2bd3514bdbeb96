/*
 * Shows a tree of sampled-values items and, for a selected leaf item, an editor in a dock panel.
 * The view model is built on the first Loaded event or by calling Load. Selecting an item without
 * children builds a SampledValuesUserControl from that item's view model. Selecting an item that
 * has children only empties the panel. Edits lock the tree and report false through
 * MainWindowEditChanged. When an edit ends, the tree unlocks, true is reported and the editor and
 * selection are cleared.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Components.Base.ViewModel;
using MU320Configurator.ViewModel;
using Services;

namespace MU320Configurator.View
{
    public partial class TreeViewSampledValuesUserControl : UserControl
    {
        /// <summary>
        /// Null until Load runs; ClearSelectedItem resets it so the next Loaded event rebuilds it.
        /// </summary>
        private TreeViewSampledValuesViewModel tvsvViewModel;

        public event EventHandler<ParameterEventArgs> MainWindowEditChanged;

        public TreeViewSampledValuesUserControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (tvsvViewModel == null)
                {
                    this.Load();
                }
            }
            catch (Exception ex)
            {
                // The error is shown only when a message box service is registered.
                if (ServiceContainer.Instance.GetService<IMessageBoxService>() != null)
                {
                    ServiceContainer.Instance.GetService<IMessageBoxService>().ShowErrorMessage(ex.Message);
                }
            }
        }

        public void Load()
        {
            tvsvViewModel = new TreeViewSampledValuesViewModel();

            this.DataContext = tvsvViewModel;
        }

        private void treeview_SV_Selected(object sender, RoutedEventArgs e)
        {
            TreeViewItem tvi = e.OriginalSource as TreeViewItem;
            // WPF gives item containers that are cut off from their data a placeholder DataContext
            // of type MS.Internal.NamedObject; checking the type name skips those.
            if (tvi != null && tvi.DataContext.GetType().FullName != "MS.Internal.NamedObject")
            {
                SampledValuesHierarchicalObjectViewModel hierarchicalViewModel = tvi.DataContext as SampledValuesHierarchicalObjectViewModel;
                dockpanel_SV.Children.Clear();
                // Only leaf items get an editor; for a parent node the panel stays empty after the
                // Clear above.
                if (!hierarchicalViewModel.HasItems)
                {
                    scrollPanel.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                    scrollPanel.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                    // The editor gets the whole item view model, not selected fields of it.
                    SampledValuesUserControl uc = new SampledValuesUserControl(hierarchicalViewModel);
                    uc.EditStarted += new EventHandler<EventArgs>(EditStarted);
                    uc.EditEnded += new EventHandler<EventArgs>(EditEnded);
                    this.dockpanel_SV.Children.Add(uc);
                    DockPanel.SetDock(uc, Dock.Top);
                }
            }
        }

        private void EditStarted(object sender, EventArgs e)
        {
            // Locks the tree during the edit so the user cannot pick another item while the
            // current one is unsaved.
            this.treeview_SV.IsEnabled = false;
            this.RaiseMainWindowEditChanged(false);
        }

        private void EditEnded(object sender, EventArgs e)
        {
            this.treeview_SV.IsEnabled = true;
            this.RaiseMainWindowEditChanged(true);
            // Drops the editor after the edit; the item must be selected again to reopen it.
            this.Clear();
        }

        public void ClearSelectedItem()
        {
            this.Clear();
            tvsvViewModel = null;
        }

        private void Clear()
        {
            dockpanel_SV.Children.Clear();
            // Throws if the selected item is of another type; a null selection just skips the
            // deselect.
            SampledValuesHierarchicalObjectViewModel vm = (SampledValuesHierarchicalObjectViewModel)this.treeview_SV.SelectedItem;
            if (vm != null)
            {
                vm.IsSelected = false;
                treeview_SV.Focus();
            }
        }

        protected void RaiseMainWindowEditChanged(bool enable)
        {
            if (MainWindowEditChanged != null)
            {
                MainWindowEditChanged(this, new ParameterEventArgs(enable));
            }
        }
    }
}
