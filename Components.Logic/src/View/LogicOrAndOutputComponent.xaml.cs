/*
 * Edits an OR/AND logic output by connecting the child logicFixed's input-selection and operator
 * view models to a LogicOrAndFixedViewModel. Load copies the elements and operator into the child
 * view models and refreshes the titles. Save writes them back. Dispose disposes the child and
 * unregisters the view model's events.
 */
using Components.Logic.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Components.Logic.View
{
    /// <summary>
    /// Interaction logic for LogicOrAndOutputComponent.xaml
    /// </summary>
    public partial class LogicOrAndOutputComponent : UserControl, IDisposable
    {
        /// <summary>
        /// Both view models are read through logicFixed on every access rather than being stored
        /// here.
        /// </summary>
        public LogicOrAndFixedViewModel LoafViewModel { get { return logicFixed.loafViewModel; } }
        private LogicInputSelectionViewModel LisViewModel { get { return logicFixed.logicInput.lisViewModel; } }
        public LogicOrAndViewModel loaViewModel = new LogicOrAndViewModel();

        public LogicOrAndOutputComponent()
        {
            InitializeComponent();
            this.DataContext = loaViewModel;
        }

        public void Load()
        {
            LoadInputs();
            LoadOperator();
        }

        public void Save()
        {
            SaveInputs();
            SaveOperators();
        }

        private void SaveInputs()
        {
            LoafViewModel.SaveInputs(LisViewModel.Inputs);
        }

        private void SaveOperators()
        {
            LoafViewModel.SaveOperators(logicFixed.logicOperator.loViewModel.SelectedOperator);
        }

        private void LoadInputs()
        {
            // LogicLnList is assigned after the inputs, and the titles are refreshed afterwards.
            LisViewModel.Inputs = LoafViewModel.GetLogicElements();
            LisViewModel.LogicLnList = loaViewModel.LogicLnList;
            Refresh();
        }

        private void LoadOperator()
        {
            logicFixed.logicOperator.loViewModel.SelectedOperator = LoafViewModel.GetOperator();
        }

        public void Refresh()
        {
            loaViewModel.RefreshTitle();
            LoafViewModel.RefreshTitles();
            logicFixed.logicInput.RefreshInputs();
        }

        /// <summary>
        /// Releases the child control first, then the view model's event registrations.
        /// </summary>
        public void Dispose()
        {
            logicFixed.Dispose();
            loaViewModel.UnregisterEvents();
        }

    }
}
