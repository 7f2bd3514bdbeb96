/*
 * Builds a tree of logic boards from a fresh TreeViewLogicViewModel: one binary output board per
 * slot that has outputs, monitoring boards grouped under their lnClass, and XCBR and XSWI boards
 * grouped under their ldInst. Each board is kept in one of four dictionaries, keyed by the Name of
 * the tree item that stands for it. Selecting an item looks that name up and docks the matching
 * board in the panel. Starting an edit on a docked board locks the tree and tells the main window
 * through MainWindowEditChanged; ending the edit unlocks both and clears the selection. Load must
 * run before the other public methods have anything to act on, and it disposes earlier boards
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using MU320Configurator.Util;
using MU320Configurator.ViewModel;
using Components.Logic.View;
using Components.Base.ViewModel;
using Components.Base.Util;

namespace MU320Configurator.View
{
    /// <summary>
    /// Interaction logic for TreeViewLogicUserControl.xaml
    /// </summary>
    public partial class TreeViewLogicUserControl : UserControl, IDisposable
    {
        /// <summary>
        /// Created by Load and set to null by ClearSelectedItem; the two public refresh methods do
        /// nothing while it is null.
        /// </summary>
        TreeViewLogicViewModel tvlViewModel;

        /// <summary>
        /// Starts with an empty handler, so RaiseMainWindowEditChanged can invoke it without a null
        /// check. The argument is false when an edit starts and true when it ends.
        /// </summary>
        public event EventHandler<ParameterEventArgs> MainWindowEditChanged = (d, e) => { };
        /// <summary>
        /// Keys are tree item names such as "treeviewitem_Monitoring_3". The selection handler and
        /// OnUpdatedPrefix map items back to boards only through these keys, so a key and its
        /// item's Name must stay equal.
        /// </summary>
        Dictionary<string, DataModelBoardComponent> dataModelBoards = new Dictionary<string, DataModelBoardComponent>();
        Dictionary<string, XcbrBoardComponent> xcbrBoards = new Dictionary<string, XcbrBoardComponent>();
        Dictionary<string, XswiBoardComponent> xswiBoards = new Dictionary<string, XswiBoardComponent>();
        Dictionary<string, BinaryBoardComponent> binaryBoards = new Dictionary<string, BinaryBoardComponent>();

        public TreeViewLogicUserControl()
        {
            InitializeComponent();
            
        }

        #region Child led UI elements
        /// <summary>
        /// Detaches this control's handlers from each board before disposing it. It then empties
        /// the four group nodes and the dictionaries, so the next build starts from nothing and can
        /// reuse numbered names without Add throwing on a duplicate key. Only binary boards have OK
        /// and Cancel detached, because only they get those handlers in BuildBinaryBoards.
        /// </summary>
        private void DisposeChildren()
        {
            foreach (BinaryBoardComponent bbc in binaryBoards.Values)
            {
                bbc.CancelButtonClicked -= OnCancelButtonClick;
                bbc.EditEnded -= EditEnded;
                bbc.EditStarted -= EditStarted;
                bbc.OkButtonClicked -= OnOKButtonClick;
                bbc.Dispose();
            }

            foreach (DataModelBoardComponent dmbc in dataModelBoards.Values)
            {
                dmbc.EditEnded -= EditEnded;
                dmbc.EditStarted -= EditStarted;
                dmbc.UpdatedPrefix -= OnUpdatedPrefix;
                dmbc.Dispose();
            }

            foreach (XcbrBoardComponent xbbc in xcbrBoards.Values)
            {
                xbbc.EditEnded -= EditEnded;
                xbbc.EditStarted -= EditStarted;
                xbbc.UpdatedPrefix -= OnUpdatedPrefix;
                xbbc.Dispose();
            }

            foreach (XswiBoardComponent xbbc in xswiBoards.Values)
            {
                xbbc.EditEnded -= EditEnded;
                xbbc.EditStarted -= EditStarted;
                xbbc.UpdatedPrefix -= OnUpdatedPrefix;
                xbbc.Dispose();
            }

            // Clearing the monitoring, XCBR and XSWI nodes also drops their lnClass and ldInst
            // group nodes; LoadTreeViewItem creates them again on the next build.
            this.treeviewitem_BinaryOutputs.Items.Clear();
            this.treeviewitem_DataModel.Items.Clear();
            this.treeviewitem_XCBR.Items.Clear();
            this.treeviewitem_XSWI.Items.Clear();
            binaryBoards.Clear();
            dataModelBoards.Clear();
            xcbrBoards.Clear();
            xswiBoards.Clear();
        }

        /// <summary>
        /// A prefix change on any one board refreshes every board, not only the sender, and
        /// rewrites each monitoring, XCBR and XSWI item header from the refreshed lnName. Items are
        /// found by their dictionary key through a recursive search, because they sit one level
        /// below a group node. Binary boards are only refreshed, since their header comes from
        /// Title.
        /// </summary>
        private void OnUpdatedPrefix(object sender, EventArgs e)
        {
            foreach (var item in dataModelBoards)
            {
                DataModelBoardComponent tmpDmbb = item.Value;

                tmpDmbb.Refresh();
                TreeViewItem tmpTvi = FindTreeViewByName(treeviewitem_DataModel, item.Key);
                if (tmpTvi != null)
                {
                    tmpTvi.Header = tmpDmbb.dmbViewModel.lnLogic.ln.lnName;
                }
            }

            foreach (var item in xcbrBoards)
            {
                XcbrBoardComponent tmpXbc = item.Value;

                tmpXbc.Refresh();
                TreeViewItem tmpTvi = FindTreeViewByName(treeviewitem_XCBR, item.Key);
                if (tmpTvi != null)
                {
                    tmpTvi.Header = tmpXbc.xcbrViewModel.XCBRLogic.ln.lnName;
                }
            }

            foreach (var item in xswiBoards)
            {
                XswiBoardComponent tmpXsbc = item.Value;

                tmpXsbc.Refresh();
                TreeViewItem tmpTvi = FindTreeViewByName(treeviewitem_XSWI, item.Key);
                if (tmpTvi != null)
                {
                    tmpTvi.Header = tmpXsbc.xswiViewModel.XSWILogic.ln.lnName;
                }
            }

            foreach (var item in binaryBoards.Values)
            {
                item.Refresh();
            }
        }
        #endregion Child led UI elements

        #region Public methods
        /// <summary>
        /// Calling Dispose first detaches and disposes the previous boards and unregisters the old
        /// view model's events, so Load can be called again to rebuild. The build order only sets
        /// which group is filled first; each build adds to its own root node.
        /// </summary>
        public void Load()
        {
            Dispose();
            tvlViewModel = new TreeViewLogicViewModel();
            DataContext = tvlViewModel;

            BuildBinaryBoards();
            BuildDataModelBoards();
            BuildXCBRBoards();
            BuildXSWIBoards();
        }

        /// <summary>
        /// Every board gets the same height, less a fixed 248; for example, a height of 800 gives
        /// each board 552.
        /// </summary>
        public void ResizeBoards(double height)
        {
            int sizeFixFactor = 248;
            double newSize = height - sizeFixFactor;

            foreach (BinaryBoardComponent item in binaryBoards.Values)
            {
                item.UpdateHeight(newSize);
            }
            foreach (DataModelBoardComponent item in dataModelBoards.Values)
            {
                item.UpdateHeight(newSize);
            }
            foreach (XcbrBoardComponent item in xcbrBoards.Values)
            {
                item.UpdateHeight(newSize);
            }
            foreach (XswiBoardComponent item in xswiBoards.Values)
            {
                item.UpdateHeight(newSize);
            }
        }

        /// <summary>
        /// The view model is updated before the boards refresh, so each board reads the new labels.
        /// </summary>
        public void RefreshUserLabels()
        {
            if (tvlViewModel != null)
            {
                tvlViewModel.RefreshUserLabels();
                RefreshData();
            }
        }

        /// <summary>
        /// Like RefreshUserLabels, this does nothing before Load or after ClearSelectedItem.
        /// </summary>
        public void RefreshSubscribedData()
        {
            if (tvlViewModel != null)
            {
                tvlViewModel.RefreshSubscribedData();
                RefreshData();
            }
        }

        /// <summary>
        /// Refreshes all four kinds of board without rebuilding them or changing any tree header.
        /// </summary>
        private void RefreshData()
        {
            foreach (BinaryBoardComponent item in binaryBoards.Values)
            {
                item.Refresh();
            }
            foreach (DataModelBoardComponent item in dataModelBoards.Values)
            {
                item.Refresh();
            }
            foreach (XcbrBoardComponent item in xcbrBoards.Values)
            {
                item.Refresh();
            }
            foreach (XswiBoardComponent item in xswiBoards.Values)
            {
                item.Refresh();
            }
        }

        #endregion Public methods

        #region Load board methods
        /// <summary>
        /// When binary outputs are disabled, the BinaryOutputs node stays empty. Otherwise each
        /// slot returned by GetBinarySlots with HasBO gets one board, and item names are numbered
        /// by position from 1, e.g. "treeviewitem_BinaryOutput_2" for the second slot.
        /// </summary>
        private void BuildBinaryBoards()
        {
            if (!tvlViewModel.BinaryOutputsEnabled)
                return;

            List<string> tmpSlots = Utility.GetBinarySlots(tvlViewModel.Cortec, Utility.HasBO);
            int boardsNum = tmpSlots.Count;
            for (int i = 0; i < boardsNum; i++)
            {
                // The board model comes from this slot's entry in Constants.Slots, and it decides
                // the form types of the outputs in GetFormTypes.
                string tmpBoardModel = Utility.GetBoardModel(Constants.Slots[tmpSlots[i]], tvlViewModel.Cortec);
                int[] tmpOutputs = Utility.GetOutputs(tmpSlots[i], tvlViewModel.Cortec);
                FormType[] tmpFormTypes = GetFormTypes(tmpBoardModel, tmpOutputs);

                BinaryBoardComponent tmpBbc = new BinaryBoardComponent(tmpSlots[i], tvlViewModel.Cortec, tmpBoardModel);
                // The view model gets its equations and LogicLnList before BuildView is called,
                // and the command-only flags are applied after it.
                tmpBbc.bbViewModel.Load(tvlViewModel.GetOutputsEquations(tmpOutputs, tmpFormTypes));
                tmpBbc.bbViewModel.LogicLnList = tvlViewModel.GetLogicLnList();
                tmpBbc.BuildView();
                tmpBbc.SetIsCommandOnly(tvlViewModel.ReadIsCommandOnly(tmpSlots[i]));
                // OK and Cancel are subscribed once here, for the board's whole life, while the
                // edit events are only attached when the board is selected.
                tmpBbc.OkButtonClicked += OnOKButtonClick;
                tmpBbc.CancelButtonClicked += OnCancelButtonClick;

                TreeViewItem tmpTwi = new TreeViewItem();
                tmpTwi.Header = tmpBbc.bbViewModel.Title;
                tmpTwi.Name = string.Format("treeviewitem_{0}_{1}", "BinaryOutput", i + 1);

                binaryBoards.Add(tmpTwi.Name, tmpBbc);
                this.treeviewitem_BinaryOutputs.Items.Add(tmpTwi);
            }
        }

        /// <summary>
        /// SIMG names come first, then SIML names, and one counter runs across both. For example,
        /// two SIMG and one SIML give Monitoring_1, Monitoring_2 and Monitoring_3.
        /// </summary>
        private void BuildDataModelBoards()
        {
            List<string> tmpLns = new List<string>();
            tmpLns.AddRange(tvlViewModel.GetSimgLogicNames());
            tmpLns.AddRange(tvlViewModel.GetSimlLogicNames());
            int tmpInd = 1;

            foreach (string ln in tmpLns)
            {
                DataModelBoardComponent tmpDmbb = new DataModelBoardComponent();
                tmpDmbb.dmbViewModel.Load(tvlViewModel.GetLnLogic(ln));
                tmpDmbb.dmbViewModel.LogicLnList = tvlViewModel.GetLogicLnList();
                tmpDmbb.BuildView();

                TreeViewItem tmpTvi = new TreeViewItem();
                tmpTvi.Header = tmpDmbb.dmbViewModel.lnLogic.ln.lnName;
                tmpTvi.Name = string.Format("treeviewitem_{0}_{1}", "Monitoring", tmpInd);
                string lnClass = tmpDmbb.dmbViewModel.lnLogic.ln.lnClass;
                // Names the group node after the class, e.g. "treeviewitem_Monitoring_SIMG";
                // LoadTreeViewItem reuses it for every later board of that class.
                string treeViewItemName = string.Format("treeviewitem_{0}_{1}", "Monitoring", lnClass);

                TreeViewItem tmpDMTwi = LoadTreeViewItem(this.treeviewitem_DataModel, treeViewItemName, lnClass);
                // Only SIMG and SIML items are added to their group. A board of any other class is
                // still stored and subscribed, but it has no tree item, so it can't be selected.
                if (lnClass == "SIMG")
                {
                    tmpDMTwi.Items.Add(tmpTvi);
                }
                else if (lnClass == "SIML")
                {
                    tmpDMTwi.Items.Add(tmpTvi);
                }
                dataModelBoards.Add(tmpTvi.Name, tmpDmbb);
                tmpDmbb.UpdatedPrefix += OnUpdatedPrefix;

                tmpInd++;
            }
        }

        /// <summary>
        /// Same pattern as the monitoring build, but boards are grouped by ldInst. The group node
        /// is named "treeviewitem_XCBR_" followed by the ldInst, and its header is the bare ldInst.
        /// </summary>
        private void BuildXCBRBoards()
        {
            List<string> tmpLns = tvlViewModel.GetXcbrLogicNames();
            int tmpInd = 1;

            foreach (string ln in tmpLns)
            {
                XcbrBoardComponent tmpXbc = new XcbrBoardComponent();
                tmpXbc.xcbrViewModel.Load(tvlViewModel.GetLnLogic(ln));
                tmpXbc.xcbrViewModel.LogicLnList = tvlViewModel.GetLogicLnList();
                tmpXbc.BuildView();

                TreeViewItem tmpTvi = new TreeViewItem();
                tmpTvi.Header = tmpXbc.xcbrViewModel.XCBRLogic.ln.lnName;
                tmpTvi.Name = string.Format("treeviewitem_{0}_{1}", "XCBR", tmpInd);
                string ldInst = tmpXbc.xcbrViewModel.XCBRLogic.ln.ldInst;
                string treeViewItemName = string.Format("treeviewitem_{0}_{1}", "XCBR", ldInst);

                TreeViewItem tmpLdw = LoadTreeViewItem(this.treeviewitem_XCBR, treeViewItemName, ldInst);
                xcbrBoards.Add(tmpTvi.Name, tmpXbc);
                tmpXbc.UpdatedPrefix += OnUpdatedPrefix;

                tmpLdw.Items.Add(tmpTvi);

                tmpInd++;
            }
        }

        /// <summary>
        /// Mirrors BuildXCBRBoards for XSWI boards, with groups named "treeviewitem_XSWI_" followed
        /// by the ldInst.
        /// </summary>
        private void BuildXSWIBoards()
        {
            List<string> tmpLns = tvlViewModel.GetXswiLogicNames();
            int tmpInd = 1;

            foreach (string ln in tmpLns)
            {
                XswiBoardComponent tmpXsbc = new XswiBoardComponent();
                tmpXsbc.xswiViewModel.Load(tvlViewModel.GetLnLogic(ln));
                tmpXsbc.xswiViewModel.LogicLnList = tvlViewModel.GetLogicLnList();
                tmpXsbc.BuildView();

                TreeViewItem tmpTvi = new TreeViewItem();
                tmpTvi.Header = tmpXsbc.xswiViewModel.XSWILogic.ln.lnName;
                tmpTvi.Name = string.Format("treeviewitem_{0}_{1}", "XSWI", tmpInd);
                string ldInst = tmpXsbc.xswiViewModel.XSWILogic.ln.ldInst;
                string treeViewItemName = string.Format("treeviewitem_{0}_{1}", "XSWI", ldInst);

                TreeViewItem tmpLdw = LoadTreeViewItem(this.treeviewitem_XSWI, treeViewItemName, ldInst);
                xswiBoards.Add(tmpTvi.Name, tmpXsbc);
                tmpXsbc.UpdatedPrefix += OnUpdatedPrefix;

                tmpLdw.Items.Add(tmpTvi);

                tmpInd++;
            }
        }

        /// <summary>
        /// Every output defaults to PulseOnToggle. On a B5 board, all outputs but the last two
        /// become Latched: with six outputs, indexes 0 to 3 are Latched and 4 and 5 stay
        /// PulseOnToggle. With two outputs or fewer, the loop does not run.
        /// </summary>
        private FormType[] GetFormTypes(string boardModel, int[] outputs)
        {
            FormType[] tmpFormTypes = outputs.Select(o => FormType.PulseOnToggle).ToArray();          
            if (boardModel == "B5")
            {
                for (int i = 0; i < tmpFormTypes.Length - 2; i++)
                {
                    tmpFormTypes[i] = FormType.Latched;
                }
            }

            return tmpFormTypes;
        }

        #endregion Load board methods

        #region Event handlers
        /// <summary>
        /// The Selected event bubbles up from the item, so OriginalSource is the item that was
        /// selected. The panel is cleared first, so at most one board is docked. Root and group
        /// nodes, whose names are not dictionary keys, leave the panel empty.
        /// </summary>
        private void treeview_Logic_Selected(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = e.OriginalSource as TreeViewItem;
            if (item != null)
            {
                dockpanel_Logic.Children.Clear();
                string name = item.Name;
                if (name.StartsWith("treeviewitem_BinaryOutput") && binaryBoards.ContainsKey(name))
                {
                    BinaryBoardComponent bbc = binaryBoards[name];
                    // Old subscriptions are removed first, so a board selected again calls each
                    // handler once; the other boards do the same.
                    bbc.EditEnded -= EditEnded;
                    bbc.EditStarted -= EditStarted;
                    bbc.EditEnded += EditEnded;
                    bbc.EditStarted += EditStarted;
                    dockpanel_Logic.Children.Add(bbc);
                    DockPanel.SetDock(bbc, Dock.Top);
                    return;
                }
                if (name.StartsWith("treeviewitem_Monitoring") && dataModelBoards.ContainsKey(name))
                {
                    DataModelBoardComponent dmbc = dataModelBoards[name];
                    dmbc.EditEnded -= EditEnded;
                    dmbc.EditStarted -= EditStarted;
                    dmbc.EditEnded += EditEnded;
                    dmbc.EditStarted += EditStarted;
                    dockpanel_Logic.Children.Add(dmbc);
                    DockPanel.SetDock(dmbc, Dock.Top);
                    return;
                }
                // Group nodes such as "treeviewitem_XCBR_" followed by an ldInst also pass the
                // prefix test. The ContainsKey check is what keeps them from matching.
                if (name.StartsWith("treeviewitem_XCBR") && xcbrBoards.ContainsKey(name))
                {
                    XcbrBoardComponent xbc = xcbrBoards[name];
                    xbc.EditEnded -= EditEnded;
                    xbc.EditStarted -= EditStarted;
                    xbc.EditEnded += EditEnded;
                    xbc.EditStarted += EditStarted;
                    dockpanel_Logic.Children.Add(xbc);
                    DockPanel.SetDock(xbc, Dock.Top);
                    return;
                }
                if (name.StartsWith("treeviewitem_XSWI") && xswiBoards.ContainsKey(name))
                {
                    XswiBoardComponent xsc = xswiBoards[name];
                    xsc.EditEnded -= EditEnded;
                    xsc.EditStarted -= EditStarted;
                    xsc.EditEnded += EditEnded;
                    xsc.EditStarted += EditStarted;
                    dockpanel_Logic.Children.Add(xsc);
                    DockPanel.SetDock(xsc, Dock.Top);
                    return;
                }
            }
        }

        /// <summary>
        /// The tree is disabled so no other board can be selected while this one is being edited,
        /// and the main window is told to lock its own editing.
        /// </summary>
        private void EditStarted(object sender, EventArgs e)
        {
            treeview_Logic.IsEnabled = false;
            RaiseMainWindowEditChanged(false);
        }

        /// <summary>
        /// After the main window and the tree are enabled again, Clear empties the panel and
        /// deselects the item, so the board must be selected again to reopen it.
        /// </summary>
        private void EditEnded(object sender, EventArgs e)
        {
            RaiseMainWindowEditChanged(true);
            treeview_Logic.IsEnabled = true;
            Clear();
        }

        /// <summary>
        /// Only the panel and selection are cleared, and the view model is dropped. The boards stay
        /// in their dictionaries until the next Load or Dispose.
        /// </summary>
        public void ClearSelectedItem()
        {
            Clear();
            tvlViewModel = null;
        }

        /// <summary>
        /// Deselecting the item lets the same item be selected again later. Focus goes back to the
        /// tree only when an item was selected.
        /// </summary>
        private void Clear()
        {
            dockpanel_Logic.Children.Clear();
            TreeViewItem tmpTvi = treeview_Logic.SelectedItem as TreeViewItem;
            if (tmpTvi != null)
            {
                tmpTvi.IsSelected = false;
                treeview_Logic.Focus();
            }
        }

        protected void RaiseMainWindowEditChanged(bool enable)
        {
            MainWindowEditChanged(this, new ParameterEventArgs(enable));
        }
        #region Loading menu methods
        /// <summary>
        /// Returns the first direct child whose Name matches; otherwise it adds the new item and
        /// returns that one. Only one level is searched, and every child is cast to TreeViewItem.
        /// When a match exists, the item built above is discarded.
        /// </summary>
        private TreeViewItem LoadTreeViewItem(TreeViewItem treeView, string name, string header)
        {
            TreeViewItem treeViewItem = new TreeViewItem();
            treeViewItem.Header = header;
            treeViewItem.Name = name;

            for (int i = 0; i < treeView.Items.Count; i++)
            {
                TreeViewItem tvi = (TreeViewItem)treeView.Items[i];
                if (tvi.Name == name)
                {
                    return tvi;
                }
            }

            treeView.Items.Add(treeViewItem);

            return treeViewItem;
        }

        /// <summary>
        /// Searches depth first and returns the first match, testing an item's own name before its
        /// children, or null when nothing matches.
        /// </summary>
        private TreeViewItem FindTreeViewByName(TreeViewItem treeView, string name)
        {
            foreach (TreeViewItem item in treeView.Items)
            {
                if (item.Name == name)
                {
                    return item;
                }
                else if (item.Items.Count > 0)
                {
                    var tmp = FindTreeViewByName(item, name);
                    if (tmp != null)
                    {
                        return tmp;
                    }
                }
            }
            return null;
        }

        #endregion Loading menu methods

        /// <summary>
        /// Clears the panel, detaches and disposes all boards, then unregisters the view model's
        /// events. The view model reference itself is kept.
        /// </summary>
        public void Dispose()
        {
            Clear();
            DisposeChildren();

            if (tvlViewModel != null)
            {
                tvlViewModel.UnregisterEvents();
            }
        }

        /// <summary>
        /// Marks the event handled so it goes no further up the tree. It then reloads the board's
        /// command-only flags from the view model for its slot, dropping the unsaved changes on the
        /// board. Any sender that is not a binary board is ignored.
        /// </summary>
        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            BinaryBoardComponent bbc = sender as BinaryBoardComponent;
            if (bbc == null)
            {
                return;
            }
            List<bool> tmpIsCommandOnly = tvlViewModel.ReadIsCommandOnly(bbc.Slot);
            bbc.SetIsCommandOnly(tmpIsCommandOnly);

        }

        /// <summary>
        /// UpdateStatus runs before the sender is checked, so it runs for any sender. Only a binary
        /// board then has its command-only flags written back for its slot.
        /// </summary>
        private void OnOKButtonClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            tvlViewModel.UpdateStatus();

            BinaryBoardComponent bbc = sender as BinaryBoardComponent;
            if (bbc == null)
            {
                return;
            }
            tvlViewModel.WriteIsCommandOnly(bbc.Slot, bbc.IsCommandOnly);
        }

        #endregion Event handlers
    }
}
