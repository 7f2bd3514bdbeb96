/*
 * Code-behind for a control that pairs two fixed OR/AND blocks, logicFixed1 and logicFixed2, under
 * one LogicOrAndViewModel that serves as the data context. Load copies each block's stored inputs
 * and operator from its LogicOrAndFixedViewModel into that block's input-selection and operator
 * view models. Save writes them back the same way. Both blocks share the node list held by the
 * outer view model.
 */
using Components.Logic.Model;
using Components.Logic.ViewModel;
using System;
using System.Windows.Controls;

namespace Components.Logic.View
{
    /// <summary>
    /// Interaction logic for LogicOrDoubleAndOrComponent.xaml
    /// </summary>
    public partial class LogicOrDoubleAndOrComponent : UserControl, IDisposable
    {
        public LogicOrAndFixedViewModel LoafViewModel1 { get { return logicFixed1.loafViewModel; } }
        private LogicInputSelectionViewModel LisViewModel1 { get { return logicFixed1.logicInput.lisViewModel; } }

        public LogicOrAndFixedViewModel LoafViewModel2 { get { return logicFixed2.loafViewModel; } }
        private LogicInputSelectionViewModel LisViewModel2 { get { return logicFixed2.logicInput.lisViewModel; } }

        public LogicOrAndViewModel loaViewModel = new LogicOrAndViewModel();

        public LogicOrDoubleAndOrComponent()
        {
            InitializeComponent();
            DataContext = loaViewModel;
        }

        public void Load()
        {
            LoadInputs();
            LoadOperators();
        }

        public void Save()
        {
            SaveInputs();
            SaveOperators();
        }

        private void SaveInputs()
        {
            LoafViewModel1.SaveInputs(LisViewModel1.Inputs);
            LoafViewModel2.SaveInputs(LisViewModel2.Inputs);
        }
        private void SaveOperators()
        {
            LoafViewModel1.SaveOperators(logicFixed1.logicOperator.loViewModel.SelectedOperator);
            LoafViewModel2.SaveOperators(logicFixed2.logicOperator.loViewModel.SelectedOperator);
        }
        private void LoadInputs()
        {
            LisViewModel1.Inputs = LoafViewModel1.GetLogicElements();
            LisViewModel2.Inputs = LoafViewModel2.GetLogicElements();
            // Both input lists are pointed at the outer view model's LogicLnList object, so all
            // three refer to one list. This is assigned before the Refresh call that ends the
            // input load.
            LisViewModel1.LogicLnList = LisViewModel2.LogicLnList = loaViewModel.LogicLnList;
            Refresh();
        }
        private void LoadOperators()
        {
            logicFixed1.logicOperator.loViewModel.SelectedOperator = LoafViewModel1.GetOperator();
            logicFixed2.logicOperator.loViewModel.SelectedOperator = LoafViewModel2.GetOperator();
        }

        /// <summary>
        /// Refreshes titles first, from the outer view model down to each block's fixed view model,
        /// then redraws each block's input display.
        /// </summary>
        public void Refresh()
        {
            loaViewModel.RefreshTitle();
            LoafViewModel1.RefreshTitles();
            LoafViewModel2.RefreshTitles();
            logicFixed1.logicInput.RefreshInputs();
            logicFixed2.logicInput.RefreshInputs();
        }

        /// <summary>
        /// Disposes both child blocks and detaches the outer view model's event handlers.
        /// </summary>
        public void Dispose() {
            logicFixed1.Dispose();
            logicFixed2.Dispose();
            loaViewModel.UnregisterEvents();
        }
    }
}
