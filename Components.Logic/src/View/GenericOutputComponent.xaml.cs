/*
 * WPF control for one generic output equation, bound to its GenericOutputViewModel. Load copies
 * the equation's inputs, the LN list and the current operator into the child input and operator
 * controls. Save writes the inputs back before the operator, because the operators are derived
 * from the saved inputs. Dispose releases the input control and unregisters the view model's
 * events.
 */
using Components.Logic.ViewModel;
using System;
using System.Windows.Controls;

namespace Components.Logic.View
{
    public partial class GenericOutputComponent : UserControl, IDisposable
    {
        /// <summary>
        /// This instance becomes the DataContext, so callers set up the equation on it before
        /// calling Load.
        /// </summary>
        public GenericOutputViewModel goViewModel = new GenericOutputViewModel();

        public GenericOutputComponent()
        {
            InitializeComponent();
            DataContext = goViewModel;
        }

        public void Load()
        {
            logicInput.lisViewModel.Inputs = goViewModel.GetLogicElements();
            logicInput.lisViewModel.LogicLnList = goViewModel.LogicLnList;
            logicOperator.loViewModel.SelectedOperator = goViewModel.GetOperator();
        }

        public void Save()
        {
            goViewModel.SaveInputs(logicInput.lisViewModel.Inputs);
            goViewModel.SaveOperators(logicOperator.loViewModel.SelectedOperator);
        }

        public void Refresh()
        {
            goViewModel.RefreshTitle();
            logicInput.RefreshInputs();
        }

        public void Dispose()
        {
            logicInput.Dispose();
            goViewModel.UnregisterEvents();
        }
    }
}
