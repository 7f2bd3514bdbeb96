/*
 * Builds a tree of binary I/O editors and shows the editor for the selected node in a dock panel.
 * Load replaces the view model, then fills a name-keyed dictionary with one editor per binary
 * output board, one per binary input board, an optional debouncing editor and one GOOSE inputs
 * editor. Selecting a node looks its Name up in that dictionary, reloads the matching editor and
 * docks it. Editor edit start and end lock or unlock the tree and are passed to the main window
 * through MainWindowEditChanged, while data changes are passed on through DataUpdated. Dispose
 * detaches, disposes and forgets the editors before the next build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Components.Base.ViewModel;
using MU320Configurator.Util;
using Components.GOOSE.View;
using Components.Binary.View;
using System.Net.NetworkInformation;
using MU320Configurator.ViewModel;

namespace MU320Configurator.View
{
    public partial class TreeViewBinaryUserControl : System.Windows.Controls.UserControl
    {
        private const string TREEVIEW_ITEM = "treeviewitem_";
        /// <summary>
        /// Output node names are this prefix plus "_" and a 1-based board position, for example
        /// "treeviewitem_BinaryOutput_2"; selection and disposal match them with StartsWith.
        /// </summary>
        private const string TREEVIEW_ITEM_BINARY_OUTPUT = "treeviewitem_BinaryOutput";
        private const string TREEVIEW_ITEM_BINARY_INPUT = "treeviewitem_BinaryInput";
        /// <summary>
        /// No tree node is created in code for this key, so the GOOSE editor is shown only when a
        /// selected node carries exactly this Name.
        /// </summary>
        private const string TREEVIEW_ITEM_GOOSE = "treeviewitem_GooseInputs";
        private const string TREEVIEW_ITEM_DEBOUNCING_CONFIG = "treeviewitem_DebouncingConfiguration";

        /// <summary>
        /// Raised with false when an editor starts an edit and with true when it ends one.
        /// </summary>
        public event EventHandler<ParameterEventArgs> MainWindowEditChanged;
        /// <summary>
        /// Re-raised with this control as sender when a shown editor reports a data change.
        /// </summary>
        public event EventHandler<EventArgs> DataUpdated;

        /// <summary>
        /// Created by Load and used as DataContext; ClearSelectedItem sets it to null, so Load must
        /// run again before a node is selected or an editor asks for a status update.
        /// </summary>
        private TreeViewBinaryViewModel tvbViewModel;
        /// <summary>
        /// Maps a tree node's Name to its editor; Dictionary.Add throws on a repeated key, so each
        /// Load must start from an empty map.
        /// </summary>
        Dictionary<string, System.Windows.Controls.UserControl> binaryUserControl = new Dictionary<string, System.Windows.Controls.UserControl>();

        public TreeViewBinaryUserControl()
        {
            InitializeComponent();
        }

        public void Load()
        {
            // Dispose empties the editor dictionary and the board nodes; without it the rebuild
            // below would add the same item names again and Dictionary.Add would throw. It runs
            // before the view model is replaced, so it unregisters the old one's events.
            Dispose();

            tvbViewModel = new TreeViewBinaryViewModel();
            this.DataContext = tvbViewModel;

            // Each builder adds its editors to binaryUserControl; only the first two also add
            // child nodes to the tree.
            BuildBinaryOutputsBoards();
            BuildBinaryInputs();
            BuildGooseInputs();
        }

        /// <summary>
        /// Does the same as Clear and also drops the view model; the editors and their dictionary
        /// stay until the next Dispose.
        /// </summary>
        public void ClearSelectedItem()
        {
            dockpanel_Binary.Children.Clear();
            var treeViewItem = treeview_Binary.SelectedItem as TreeViewItem;
            if (treeViewItem != null)
            {
                treeViewItem.IsSelected = false;
                treeview_Binary.Focus();
            }
            tvbViewModel = null;
        }

        private void treeview_Binary_Selected(object sender, RoutedEventArgs e)
        {
            // OriginalSource is the node that was actually selected, not the tree that raised the
            // routed event.
            TreeViewItem item = e.OriginalSource as TreeViewItem;
            dockpanel_Binary.Children.Clear();

            // Nodes with no editor entry, such as the group nodes, leave the panel empty and stop
            // here.
            if (item == null || !binaryUserControl.ContainsKey(item.Name))
            {
                return;
            }

            // Scroll bars are switched to Auto only when an editor is about to be shown.
            this.scrollPanel.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            this.scrollPanel.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            string currentName = item.Name;

            if (currentName.StartsWith(TREEVIEW_ITEM_BINARY_OUTPUT))
            {
                // The cast holds because BuildBinaryOutputsBoards is the only code that creates
                // keys with this prefix.
                var uc = (Components.Binary.View.BinaryOutputsUserControl)binaryUserControl[currentName];
                uc.Load();
                // Old subscriptions are removed first, so an editor shown again calls each
                // handler once; the other branches do the same.
                uc.EditStarted -= UserControl_EditStarted;
                uc.EditEnded -= UserControl_EditEnded;
                uc.UpdateStatusRequested -= UserControl_UpdateStatus;
                uc.DataUpdated -= UserControl_DataUpdated;
                uc.EditStarted += UserControl_EditStarted;
                uc.EditEnded += UserControl_EditEnded;
                uc.UpdateStatusRequested += UserControl_UpdateStatus;
                uc.DataUpdated += UserControl_DataUpdated;
                dockpanel_Binary.Children.Add(uc);
                DockPanel.SetDock(uc, Dock.Top);
            }
            else if (currentName.StartsWith(TREEVIEW_ITEM_BINARY_INPUT))
            {
                var uc = (BinaryInputsUserControl)binaryUserControl[currentName];
                // The base-config flag and input setting are read from the view model at every
                // selection, so the editor sees its current state.
                uc.Load(tvbViewModel.IsBaseConfigVersion(), tvbViewModel.GetBinaryInputSetting());
                uc.EditStarted -= UserControl_EditStarted;
                uc.EditEnded -= UserControl_EditEnded;
                uc.UpdateStatusRequested -= UserControl_UpdateStatus;
                uc.DataUpdated -= UserControl_DataUpdated;
                uc.EditStarted += UserControl_EditStarted;
                uc.EditEnded += UserControl_EditEnded;
                uc.UpdateStatusRequested += UserControl_UpdateStatus;
                uc.DataUpdated += UserControl_DataUpdated;
                dockpanel_Binary.Children.Add(uc);
                DockPanel.SetDock(uc, Dock.Top);
            }
            else if (currentName == TREEVIEW_ITEM_DEBOUNCING_CONFIG)
            {
                var uc = (DebouncingUserControl)binaryUserControl[currentName];
                uc.Load();
                // The debouncing editor is wired only for edit start and end; it has no status or
                // data handlers here.
                uc.EditStarted -= UserControl_EditStarted;
                uc.EditEnded -= UserControl_EditEnded;
                uc.EditStarted += UserControl_EditStarted;
                uc.EditEnded += UserControl_EditEnded;
                dockpanel_Binary.Children.Add(uc);
                DockPanel.SetDock(uc, Dock.Top);
            }
            else if (currentName == TREEVIEW_ITEM_GOOSE)
            {
                var uc = (GooseInputsUserControl)binaryUserControl[currentName];
                uc.Load(tvbViewModel.IsBaseConfigVersion());
                uc.EditStarted -= UserControl_EditStarted;
                uc.EditEnded -= UserControl_EditEnded;
                uc.UpdateStatusRequested -= UserControl_UpdateStatus;
                uc.DataUpdated -= UserControl_DataUpdated;
                uc.EditStarted += UserControl_EditStarted;
                uc.EditEnded += UserControl_EditEnded;
                uc.UpdateStatusRequested += UserControl_UpdateStatus;
                uc.DataUpdated += UserControl_DataUpdated;
                dockpanel_Binary.Children.Add(uc);
                DockPanel.SetDock(uc, Dock.Top);
            }
        }   

        private void BuildBinaryOutputsBoards()
        {
            // With outputs disabled, no board nodes or output editors exist for this Load.
            if (!tvbViewModel.BinaryOutputsEnabled)
            {
                return;
            }
            var boardsWithBO = Utility.GetBinarySlots(tvbViewModel.Cortec(), Utility.HasBO);
            // i holds the board count and j the position; the name uses j + 1, so the third board
            // in the list becomes "treeviewitem_BinaryOutput_3", whatever its slot.
            for (int i = boardsWithBO.Count, j = 0; j < i; ++j)
            {
                var boardName = boardsWithBO[j];
                var outputs = Utility.GetOutputs(boardName, tvbViewModel.Cortec());

                TreeViewItem newItem = new TreeViewItem();
                // The header shows the board model for the slot and is also passed to the editor
                // as its title text.
                newItem.Header = Utility.GetSlotBoardModel(boardName, Constants.Slots[boardName], tvbViewModel.Cortec());
                newItem.Name = $"{TREEVIEW_ITEM_BINARY_OUTPUT}_{j + 1}";
                treeviewitem_BinaryOutputs.Items.Add(newItem);

                // Each editor gets the "CTRL" device, this board's outputs and a label length
                // limit derived from the config version.
                var uc = new Components.Binary.View.BinaryOutputsUserControl(tvbViewModel.GetDevice("CTRL"), outputs,
                    newItem.Header.ToString(), Utility.GetUserLabelMaxLength(tvbViewModel.ConfigVersion()));
                binaryUserControl.Add(newItem.Name, uc);
            }
        }

        private void BuildBinaryInputs()
        {
            if (!tvbViewModel.BinaryInputsEnabled)
            {
                return;
            }

            TreeViewItem binaryInputsItem = new TreeViewItem();

            // The debouncing node exists only when the config version equals 6 exactly, and it is
            // added before the board nodes so it appears first.
            if (tvbViewModel.ConfigVersion() == 6m)
            {
                binaryInputsItem.Header = MU320Configurator.Util.Properties.Resources.Debouncing_configuration;
                binaryInputsItem.Name = TREEVIEW_ITEM_DEBOUNCING_CONFIG;
                treeviewitem_BinaryInputs.Items.Add(binaryInputsItem);
                var uc = new DebouncingUserControl();
                binaryUserControl.Add(binaryInputsItem.Name, uc);
            }

            var boardsWithBI = Utility.GetBinarySlots(tvbViewModel.Cortec(), Utility.HasBI);
            for (int i = boardsWithBI.Count, j = 0; j < i; ++j)
            {
                var boardName = boardsWithBI[j];
                var inputs = Utility.GetInputs(boardName, tvbViewModel.Cortec());

                // The variable is reused for each board node after the debouncing node has been
                // added.
                binaryInputsItem = new TreeViewItem();
                binaryInputsItem.Header = Utility.GetSlotBoardModel(boardName, Constants.Slots[boardName], tvbViewModel.Cortec());
                binaryInputsItem.Name = $"{TREEVIEW_ITEM_BINARY_INPUT}_{j + 1}";
                treeviewitem_BinaryInputs.Items.Add(binaryInputsItem);

                // Unlike the output editor, the input editor also receives the raw board name.
                var uc = new BinaryInputsUserControl(tvbViewModel.GetDevice("CTRL"), inputs, boardName,
                    binaryInputsItem.Header.ToString(), Utility.GetUserLabelMaxLength(tvbViewModel.ConfigVersion()));
                binaryUserControl.Add(binaryInputsItem.Name, uc);
            }
        }

        private void BuildGooseInputs()
        {
            // One GOOSE editor is created per Load, whatever the input and output flags say.
            var uc = new GooseInputsUserControl(tvbViewModel.GetDevice("CTRL"), tvbViewModel.GetGooseInputDefaultState(),
                Utility.GetUserLabelMaxLength(tvbViewModel.ConfigVersion()));
            binaryUserControl.Add(TREEVIEW_ITEM_GOOSE, uc);
        }

        /// <summary>
        /// Clear empties the panel, DisposeChildren releases the editors, and then the view model's
        /// events are unregistered; on the first Load there is no view model yet.
        /// </summary>
        public void Dispose()
        {
            Clear();
            DisposeChildren();
            if (tvbViewModel != null)
            {
                tvbViewModel.UnregisterEvents();
            }
        }
        /// <summary>
        /// Every editor is unhooked from this control's handlers and disposed while the dictionary
        /// is still filled, since the keys are what select the cast for each one.
        /// </summary>
        private void DisposeChildren()
        {
            foreach (var itemName in binaryUserControl.Keys)
            {
                if (itemName.StartsWith(TREEVIEW_ITEM_BINARY_OUTPUT))
                {
                    var uc = (Components.Binary.View.BinaryOutputsUserControl)binaryUserControl[itemName];
                    uc.EditEnded -= UserControl_EditEnded;
                    uc.EditStarted -= UserControl_EditStarted;
                    uc.UpdateStatusRequested -= UserControl_UpdateStatus;
                    uc.DataUpdated -= UserControl_DataUpdated;
                    uc.Dispose();
                }
                else if (itemName.StartsWith(TREEVIEW_ITEM_BINARY_INPUT))
                {
                    var uc = (BinaryInputsUserControl)binaryUserControl[itemName];
                    uc.EditEnded -= UserControl_EditEnded;
                    uc.EditStarted -= UserControl_EditStarted;
                    uc.UpdateStatusRequested -= UserControl_UpdateStatus;
                    uc.DataUpdated -= UserControl_DataUpdated;
                    uc.Dispose();
                }
                else if (itemName == TREEVIEW_ITEM_DEBOUNCING_CONFIG)
                {
                    var uc = (DebouncingUserControl)binaryUserControl[itemName];
                    uc.EditEnded -= UserControl_EditEnded;
                    uc.EditStarted -= UserControl_EditStarted;
                    uc.Dispose();
                }
                else if (itemName == TREEVIEW_ITEM_GOOSE)
                {
                    var uc = (GooseInputsUserControl)binaryUserControl[itemName];
                    uc.EditEnded -= UserControl_EditEnded;
                    uc.EditStarted -= UserControl_EditStarted;
                    uc.UpdateStatusRequested -= UserControl_UpdateStatus;
                    uc.DataUpdated -= UserControl_DataUpdated;
                    uc.Dispose();
                }
            }

            // Only the generated board nodes are removed; the group nodes themselves stay in the
            // tree.
            treeviewitem_BinaryOutputs.Items.Clear();
            treeviewitem_BinaryInputs.Items.Clear();

            binaryUserControl.Clear();
        }

        private void UserControl_EditStarted(object sender, EventArgs e)
        {
            // The tree is locked so that no other editor can be selected while an edit is under
            // way.
            treeview_Binary.IsEnabled = false;
            RaiseMainWindowEditChanged(false);
        }
        private void UserControl_EditEnded(object sender, EventArgs e)
        {
            // After unlocking the tree and notifying the main window, Clear removes the editor and
            // deselects the node, so nothing is shown until a node is picked again.
            treeview_Binary.IsEnabled = true;
            treeview_Binary.Focus();
            RaiseMainWindowEditChanged(true);
            Clear();
        }

        private void UserControl_UpdateStatus(object sender, EventArgs e)
        {
            // Needs tvbViewModel to be set; it is null after ClearSelectedItem.
            tvbViewModel.UpdateStatus();
        }

        private void UserControl_DataUpdated(object sender, EventArgs e)
        {
            DataUpdated(this, new EventArgs());
        }
        /// <summary>
        /// Wraps the flag in ParameterEventArgs; it is false at edit start and true at edit end.
        /// </summary>
        protected void RaiseMainWindowEditChanged(bool enable)
        {
            if (MainWindowEditChanged != null)
            {
                MainWindowEditChanged(this, new ParameterEventArgs(enable));
            }
        }

        private void Clear()
        {
            // Focus returns to the tree after deselecting, so keyboard navigation continues there.
            dockpanel_Binary.Children.Clear();
            var treeViewItem = treeview_Binary.SelectedItem as TreeViewItem;
            if (treeViewItem != null)
            {
                treeViewItem.IsSelected = false;
                treeview_Binary.Focus();
            }
        }
    }
}
