/*
 * Shows a tree of power-system items and, for the selected item, an editor in a dock panel. The
 * view model is built on the first Loaded event or by calling Load, and becomes the control's
 * DataContext. Selecting an item builds a new PowerSystemUserControl from that item's Text and
 * BoardDescription. While the editor is editing, the tree is disabled and MainWindowEditChanged
 * reports false. When editing ends, it reports true, removes the editor and deselects the item.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Components.Base.ViewModel;
using MU320Configurator.ViewModel;
using Services;

namespace MU320Configurator.View
{
    public partial class TreeViewPowerSystemUserControl : UserControl
    {
        /// <summary>
        /// Null until Load runs; ClearSelectedItem sets it back to null so the next Loaded event
        /// builds a fresh one.
        /// </summary>
        private TreeViewPowerSystemViewModel tvpsViewModel;

        public event EventHandler<ParameterEventArgs> MainWindowEditChanged;

        public TreeViewPowerSystemUserControl()
        {
            InitializeComponent();
        }

        public void Load()
        {
            tvpsViewModel = new TreeViewPowerSystemViewModel();

            this.DataContext = tvpsViewModel;
        }

        public void ClearSelectedItem()
        {
            this.Clear();
            tvpsViewModel = null;
        }

        private void Clear()
        {
            dockpanel_PS.Children.Clear();
            // The cast expects the selected item to be a SampledValuesHierarchicalObjectViewModel;
            // with no selection it yields null and the deselect step is skipped.
            SampledValuesHierarchicalObjectViewModel vm = (SampledValuesHierarchicalObjectViewModel)this.treeview_PS.SelectedItem;
            if (vm != null)
            {
                vm.IsSelected = false;
                treeview_PS.Focus();
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (tvpsViewModel == null)
                {
                    this.Load();
                }
            }
            catch (Exception ex)
            {
                // Errors from building the view model are shown only if a message box service is
                // registered; otherwise they are dropped.
                if (ServiceContainer.Instance.GetService<IMessageBoxService>() != null)
                {
                    ServiceContainer.Instance.GetService<IMessageBoxService>().ShowErrorMessage(ex.Message);
                }
            }
        }

        private void treeview_PS_Selected(object sender, RoutedEventArgs e)
        {
            TreeViewItem tvi = e.OriginalSource as TreeViewItem;
            if (tvi != null)
            {
                // Every TreeViewItem's DataContext is expected to be this type, because its Text
                // and BoardDescription are read below without a null check.
                SampledValuesHierarchicalObjectViewModel hierarchicalViewModel = tvi.DataContext as SampledValuesHierarchicalObjectViewModel;
                // Removes any earlier editor so the panel holds one at most.
                dockpanel_PS.Children.Clear();
                scrollPanel.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                scrollPanel.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                PowerSystemUserControl uc = new PowerSystemUserControl(hierarchicalViewModel.Text, hierarchicalViewModel.BoardDescription);
                uc.EditStarted += new EventHandler<EventArgs>(EditStarted);
                uc.EditEnded += new EventHandler<EventArgs>(EditEnded);
                this.dockpanel_PS.Children.Add(uc);
                DockPanel.SetDock(uc, Dock.Top);
            }
        }

        private void EditStarted(object sender, EventArgs e)
        {
            // Locks the tree so the selection cannot change mid-edit; false tells listeners that
            // editing elsewhere should be disabled.
            this.treeview_PS.IsEnabled = false;
            this.RaiseMainWindowEditChanged(false);
        }

        private void EditEnded(object sender, EventArgs e)
        {
            this.treeview_PS.IsEnabled = true;
            this.RaiseMainWindowEditChanged(true);
            // Removes the editor once editing ends, so the user must select an item again to edit
            // it.
            this.Clear();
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
