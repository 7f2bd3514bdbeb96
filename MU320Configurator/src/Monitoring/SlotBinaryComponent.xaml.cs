using MU320Configurator.ViewModel.Monitoring;
using System.Collections.Generic;
using System.Windows.Controls;

namespace MU320Configurator.View.Monitoring
{
    /// <summary>
    /// Lógica de interacción para SlotBinaryComponent.xaml
    /// </summary>
    public partial class SlotBinaryComponent : UserControl
    {
        public SlotBinaryComponentViewModel slotBinaryViewModel = new SlotBinaryComponentViewModel();

        /// <summary>
        /// Keyed by input name; the keys come from the StatusData dictionary, so they are unique.
        /// </summary>
        public Dictionary<string, IOComponent> listComponents;

        public SlotBinaryComponent()
        {
            InitializeComponent();
            this.DataContext = slotBinaryViewModel;
        }

        // Builds the view for the specified input
        public void BuildView()
        {
            // A new dictionary on each call, but SlotPanel is not cleared, so building twice
            // duplicates the rows.
            listComponents = new Dictionary<string, IOComponent>();

            // For each input we create a new component and we add to the stackpanel children
            // Also we add the component to the component's list
            foreach (var item in slotBinaryViewModel.StatusData)
            {
                // Inputs with no entry in UserLabelData get an empty label instead of an
                // exception.
                string userLabel = string.Empty;

                // Get the user label data
                if (slotBinaryViewModel.UserLabelData.ContainsKey(item.Key))
                    userLabel = slotBinaryViewModel.UserLabelData[item.Key];

                var input = new IOComponent();
                // The widths are set before Load and LoadAndUpdade, so the row is laid out with
                // the slot's widths from the start.
                input.ioComponentViewModel.UserLabelWidth = slotBinaryViewModel.UserLabelWidth;
                input.ioComponentViewModel.StackPanelWidth = slotBinaryViewModel.StackPanelInWidth;
                input.ioComponentViewModel.Load(item.Key, item.Value, slotBinaryViewModel.Type, userLabel);

                // Without this call the inner status panel would show default values, because Load
                // only fills the view model.
                input.LoadAndUpdade();
                SlotPanel.Children.Add(input);

                // Add to the components dictionary. 
                listComponents.Add(item.Key, input);
            }
        }
    }
}
