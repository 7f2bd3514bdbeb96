/*
 * Edits one block output by loading its view model's inputs, latch and operator into the
 * logicInput, logicLatch and logicOperator child controls, and writing their selections back on
 * Save. The view model is created with the control and serves as its data context. Load and Save
 * each handle the inputs and latch before the operator.
 */
using Components.Base.Model;
using Components.Logic.Model;
using Components.Logic.Util;
using Components.Logic.ViewModel;
using NLog;
using Services;
using System;
using System.Windows.Controls;
using model = Components.Logic.Model;

namespace Components.Logic.View
{
    /// <summary>
    /// Interaction logic for BlockOutputComponent.xaml
    /// </summary>
    public partial class BlockOutputComponent : UserControl, IDisposable
    {
        public BlockOutputViewModel boViewModel = new BlockOutputViewModel();

        public BlockOutputComponent()
        {
            InitializeComponent();
            DataContext = boViewModel;
        }

        /// <summary>
        /// Call it when the components need to be saved.
        /// </summary>
        public void Save()
        {
            SaveInputs();
            SaveOperators();
        }

        /// <summary>
        /// Call it when the components need to be loaded.
        /// </summary>
        public void Load()
        {
            LoadInputs();
            LoadOperator();
        }

        private void SaveInputs()
        {
            boViewModel.SaveInputs(logicInput.lisViewModel.Inputs);
            boViewModel.SaveLatch(logicLatch.llViewModel.Latch);
        }

        private void SaveOperators()
        {
            // Save the selected operator
            boViewModel.SaveOperators(logicOperator.loViewModel.SelectedOperator);
        }

        private void LoadInputs()
        {
            // Load Inputs
            logicInput.lisViewModel.Inputs = boViewModel.GetLogicElements();
            // The input selection gets the block output's LogicLnList only after its Inputs are
            // set; the latch below follows the same order.
            logicInput.lisViewModel.LogicLnList = boViewModel.LogicLnList;
            
            // Load Latch
            logicLatch.llViewModel.Latch = boViewModel.GetLatchObject();
            logicLatch.llViewModel.LogicLnList = boViewModel.LogicLnList;
        }

        private void LoadOperator()
        {
            // Load Selected Operator
            logicOperator.loViewModel.SelectedOperator = boViewModel.GetOperator();
        }

        public void Refresh()
        {
            // Only the title and the inputs are refreshed; the latch and operator stay as they
            // are.
            boViewModel.RefreshTitle();
            logicInput.RefreshInputs();
        }
        
        public bool Validate()
        {
            // Only the latch is checked, with the view model's Title passed along; inputs and
            // operator are not validated here.
            return logicLatch.Validate(boViewModel.Title);
        }

        public void Dispose()
        {
            // Child controls are disposed before the view model drops its event registrations.
            logicLatch.Dispose();
            logicInput.Dispose();
            boViewModel.UnregisterEvents();
        }
    }
}
