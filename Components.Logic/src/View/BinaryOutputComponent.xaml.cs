/*
 * Code-behind for a user control that edits one binary output; it uses its own
 * BinaryOutputViewModel as DataContext and drives child controls for inputs, operator, latch and
 * timer. Load copies the view model's elements, operator and mode into the children, then pulls in
 * a timer or a latch object depending on the mode. Save sends the children's current values back
 * the other way. The combo box handler switches latch enablement and timer type when the selection
 * changes. Validate delegates to the timer or latch control for the active mode only, and Dispose
 * releases the children and the view model's event registrations.
 */
using Components.Base.Util;
using Components.Logic.Util;
using Components.Logic.ViewModel;
using System;
using System.Windows.Controls;


namespace Components.Logic.View
{
    /// <summary>
    /// Interaction logic for BinaryOutputComponent.xaml
    /// </summary>
    public partial class BinaryOutputComponent : UserControl
    {
        public BinaryOutputViewModel boViewModel = new BinaryOutputViewModel();

        public bool IsCommandOnly
        {
            get { return logicInput.IsCommandOnly; }
            set { logicInput.IsCommandOnly = value; }
        }

        /// <summary>
        /// FormType.B and FormType.C each pick their own image; any other value falls back to the
        /// form A image.
        /// </summary>
        public BinaryOutputComponent(FormType formType)
        {
            InitializeComponent();

            DataContext = boViewModel;

            // The latch checkbox is hidden, and the command-only option is shown and switched on
            // from the start.
            logicLatch.llViewModel.IsCheckboxVisible = false;

            logicInput.SetCommandOnlyVisibility(System.Windows.Visibility.Visible);
            logicInput.IsCommandOnly = true;
            switch (formType)
            {
                case FormType.B:
                    image_FormType.Source = Base.Properties.ImageResources.formB.ToBitmapImage();
                    break;
                case FormType.C:
                    image_FormType.Source = Base.Properties.ImageResources.formC.ToBitmapImage();
                    break;
                default:
                    image_FormType.Source = Base.Properties.ImageResources.formA.ToBitmapImage();
                    break;
            }
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            logicLatch.Enabled = boViewModel.IsLatch();
            logicTimer.Type = boViewModel.GetTimerType();

            // Marking the routed event handled stops this selection change from bubbling to parent
            // controls.
            e.Handled = true;
        }

        public void Load()
        {
            LoadInputs();
            LoadOperator();
        }

        public void Save()
        {
            // When the mode is neither timer nor latch, nothing is saved.
            if (boViewModel.IsTimer())
                boViewModel.Save(logicInput.lisViewModel.Inputs, logicTimer.Timer, logicOperator.loViewModel.SelectedOperator);
            else if (boViewModel.IsLatch())
                boViewModel.Save(logicInput.lisViewModel.Inputs, logicLatch.Latch, logicOperator.loViewModel.SelectedOperator);
        }

        private void LoadOperator()
        {
            logicOperator.loViewModel.SelectedOperator = boViewModel.GetOperator();
        }

        private void LoadInputs()
        {
            logicInput.lisViewModel.Inputs = boViewModel.GetLogicElements();
            logicInput.lisViewModel.LogicLnList = boViewModel.LogicLnList;
            logicLatch.llViewModel.LogicLnList = boViewModel.LogicLnList;
            // LoadMode is called before the timer and latch checks that follow, so the branch
            // reads the mode after loading.
            boViewModel.LoadMode();
            if (boViewModel.IsTimer())
                logicTimer.Timer = boViewModel.GetTimerObject();
            else if (boViewModel.IsLatch())
                logicLatch.Latch = boViewModel.GetLatchObject();
        }

        public void Refresh()
        {
            logicInput.RefreshInputs();

            boViewModel.SetTitle();
        }

        public bool Validate()
        {
            // A NONE mode skips validation. Otherwise the title is passed so that any error
            // message names this output.
            if (boViewModel.Mode == LogicHelper.Mode.NONE)
                return true;
            if (boViewModel.IsTimer())
                return logicTimer.Validate(boViewModel.Title);
            if (boViewModel.IsLatch())
                return logicLatch.Validate(boViewModel.Title);
            else
                return true;
        }

        public void Dispose()
        {
            logicInput.Dispose();
            logicLatch.Dispose();
            logicTimer.Dispose();

            boViewModel.UnregisterEvents();
        }
    }
}
