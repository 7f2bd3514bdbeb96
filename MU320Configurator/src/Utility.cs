/*
 * Static helpers for WPF view code: they walk grouped CollectionView items, locate DataGrid rows
 * and cells, search the visual and content trees, and check for or close the monitoring windows.
 * One block forwards calls unchanged to Util.Utility. GetUserLabelWidth picks a label width from
 * the configuration version. The DataGrid helpers build on the tree search: GetCell finds a row's
 * cell presenter with GetVisualChild, and both GetRow and GetCell scroll the grid so that
 * virtualized containers get generated.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Media;
using System.Collections.ObjectModel;
using Failures = MU320Configurator.Util.MU320Failures;
using System.Windows.Markup;
using MU320Configurator.ViewModel;
using Components.ReportControlBlock.ViewModel;

namespace MU320Configurator.View
{
    public static class Utility
    {
        /// <summary>
        /// Returns the grouping depth by following only the first group or T item at each level.
        /// E.g. two nested groups whose inner one is bottom-level give 2, and ungrouped T items
        /// give 1. An empty collection, or one holding neither type, returns inLevel unchanged.
        /// </summary>
        public static int GetLevel<T>(ReadOnlyObservableCollection<object> items, int inLevel = 0)
        {
            foreach (var item in items)
            {
                if (item is CollectionViewGroup)
                {
                    var collectionViewGroup = item as CollectionViewGroup;
                    if (collectionViewGroup.IsBottomLevel)
                        return inLevel + 1;

                    return GetLevel<T>(collectionViewGroup.Items, ++inLevel);
                }
                else if (item is T)
                {
                    return ++inLevel;
                }
            }

            return inLevel;
        }

        public static ObservableCollection<T> GetItems<T>(ReadOnlyObservableCollection<object> items)
        {
            // Flattens groups depth-first into a new collection, keeping the view's order. Items
            // that are neither groups nor T are dropped.
            var retValue = new ObservableCollection<T>();

            foreach (var item in items)
            {
                if (item is CollectionViewGroup)
                {
                    var collectionViewGroup = item as CollectionViewGroup;

                    var cv = GetItems<T>(collectionViewGroup.Items);
                    foreach (var cvItem in cv)
                        retValue.Add(cvItem);
                }
                if (item is T)
                {
                    retValue.Add((T)item);
                }
            }

            return retValue;
        }

        public static DataGridRow GetRow(DataGrid dataGrid, int index)
        {
            // ContainerFromIndex returns null for rows not yet realized under virtualization.
            // Scrolling to the item and running layout makes the generator create the row before
            // the second lookup.
            DataGridRow row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(index);
            if (row == null)
            {
                dataGrid.ScrollIntoView(dataGrid.Items[index]);
                dataGrid.UpdateLayout();
                row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(index);
            }
            return row;
        }

        public static DataGridCell GetCell(DataGrid grid, DataGridRow row, int column)
        {
            if (row != null)
            {
                var presenter = GetVisualChild<DataGridCellsPresenter>(row);

                if (presenter == null)
                {
                    // The cells presenter exists only once the row is rendered, so the row and
                    // target column are scrolled into view before searching again.
                    grid.ScrollIntoView(row, grid.Columns[column]);
                    presenter = GetVisualChild<DataGridCellsPresenter>(row);
                }

                DataGridCell cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                return cell;
            }
            return null;
        }

        public static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            // Pre-order depth-first search: each child is tested before its descendants, and the
            // first match ends the search. Returns default(T), i.e. null, when nothing matches.
            T child = default(T);

            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child != null)
                {
                    break;
                }
                child = GetVisualChild<T>(v);
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

        /// <summary>
        /// Collects every match at any depth, including matches nested inside other matches,
        /// appending them to the caller's list in pre-order.
        /// </summary>
        public static void GetVisualChild<T>(Visual parent, List<T> children) where T : Visual
        {
            T child = default(T);

            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child != null)
                {
                    children.Add(child);
                }
                GetVisualChild<T>(v, children);
            }
        }

        /// <summary>
        /// Climbs one parent at a time through GetParentObject and returns the nearest ancestor of
        /// type T, or null on reaching the top. The child itself is never tested.
        /// </summary>
        public static T TryFindParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parentObject = GetParentObject(child);

            if (parentObject == null)
                return null;

            T parent = parentObject as T;
            if (parent != null)
            {
                return parent;
            }
            else
            {
                return TryFindParent<T>(parentObject);
            }
        }

        public static DependencyObject GetParentObject(DependencyObject child)
        {
            if (child == null)
                return null;

            // Content elements are not visuals. Their parent comes from ContentOperations or,
            // failing that, from the logical Parent of a FrameworkContentElement.
            ContentElement contentElement = child as ContentElement;

            if (contentElement != null)
            {
                DependencyObject parent = ContentOperations.GetParent(contentElement);
                if (parent != null)
                    return parent;

                FrameworkContentElement fce = contentElement as FrameworkContentElement;
                return fce?.Parent;
            }

            return VisualTreeHelper.GetParent(child);
        }

        /// <summary>
        /// Calls action on each TSearch descendant but does not look inside a match, so a TSearch
        /// nested within another TSearch is skipped.
        /// </summary>
        public static void TraverseVisualTree<TSearch>(DependencyObject reference, Action<TSearch> action) where TSearch : class
        {
            int count = VisualTreeHelper.GetChildrenCount(reference);
            if (count == 0)
                return;

            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(reference, i);

                if (child is TSearch)
                {
                    action(child as TSearch);
                }
                else
                {
                    TraverseVisualTree(child, action);
                }
            }
        }

        public static void TraverseVisualTree<TSearch, TStop>(DependencyObject reference, Action<TSearch> action) where TSearch : class where TStop : class
        {
            int count = VisualTreeHelper.GetChildrenCount(reference);
            // A TStop is not descended into. It is still passed to action when it is also a
            // TSearch, because the type test runs in its parent's loop. A root that is a TStop
            // yields nothing.
            if (count == 0 || reference is TStop)
                return;

            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(reference, i);

                if (child is TSearch)
                {
                    action(child as TSearch);
                }
                else
                {
                    TraverseVisualTree<TSearch, TStop>(child, action);
                }
            }
        }
        public static int GetUserLabelWidth(decimal cfgVersion)
        {
            // Configuration version 6.2 and later gets the wider label, e.g. 6.1M gives 160 and
            // 6.2M gives 400.
            if (cfgVersion >= 6.2M)
                return 400;
            else
                return 160;
        }

        #region Board and value helpers of MU320Configurator.Util.Utility

        /// <summary>
        /// Each method in this region returns what the same-named Util.Utility method returns for
        /// the same arguments.
        /// </summary>
        public static List<string> GetBinarySlots(string cortec, Func<string, bool> hasBiBo)
        {
            return Util.Utility.GetBinarySlots(cortec, hasBiBo);
        }

        public static bool HasBO(string boardModel)
        {
            return Util.Utility.HasBO(boardModel);
        }

        public static bool HasBI(string boardModel)
        {
            return Util.Utility.HasBI(boardModel);
        }

        public static int[] GetOutputs(string slot, string cortec)
        {
            return Util.Utility.GetOutputs(slot, cortec);
        }

        public static int[] GetInputs(string slot, string cortec)
        {
            return Util.Utility.GetInputs(slot, cortec);
        }

        public static string GetSlotBoardModel(string slot, int slotPosition, string cortec)
        {
            return Util.Utility.GetSlotBoardModel(slot, slotPosition, cortec);
        }

        public static string GetBoardModel(int slotPosition, string cortec)
        {
            return Util.Utility.GetBoardModel(slotPosition, cortec);
        }

        public static int GetUserLabelMaxLength(decimal cfgVersion)
        {
            return Util.Utility.GetUserLabelMaxLength(cfgVersion);
        }

        public static string ConvertToHexa(string value)
        {
            return Util.Utility.ConvertToHexa(value);
        }

        public static Dictionary<decimal, string> GetConfigVersionFromCortec(string cortec)
        {
            return Util.Utility.GetConfigVersionFromCortec(cortec);
        }

        #endregion

        public static bool IsHMIRunning()
        {
            // Matches seven window types; a single open instance of any of them is enough to
            // return true.
            foreach (var w in Application.Current.Windows)
            {
                if (w is HMIWindow || w is StatusWindow || w is GeneralInformationWindow || w is BinaryMonitoringWindow || w is Monitoring.AnalogMonitoringWindow || w is SubscribedIEDsMonitoringWindow || w is LogWindow)
                {
                    return true;
                }
            }

            return false;
        }

        public static void CloseHMIWindows()
        {
            foreach (var w in Application.Current.Windows)
            {
                // Closes every open window of the same seven types that IsHMIRunning checks, so
                // the two type lists must be kept in step.
                if (w is HMIWindow || w is StatusWindow || w is GeneralInformationWindow || w is BinaryMonitoringWindow || w is Monitoring.AnalogMonitoringWindow || w is SubscribedIEDsMonitoringWindow || w is LogWindow)
                {
                    var window = (Window)w;
                    window.Close();
                }
            }
        }
    }
}
