using MU320Configurator.ViewModel.Monitoring;
using System.Collections.Generic;

namespace MU320Configurator.View.Monitoring
{
    /// <summary>
    /// Lógica de interacción para SlotAnalogComponent.xaml
    /// </summary>
    public partial class SlotAnalogComponent
    {
        public SlotAnalogComponentViewModel slotAnalogComponentViewModel = new SlotAnalogComponentViewModel();

        /// <summary>
        /// Maps each channel key to its row so callers can update one channel without rebuilding
        /// the panel.
        /// </summary>
        public Dictionary<int, AnalogComponent> listComponents;

        public SlotAnalogComponent()
        {
            InitializeComponent();
            this.DataContext = slotAnalogComponentViewModel;
        }
         
        /// <summary>
        /// Every key of PrimaryData must also be present in PhasorData, PhaseData, SecondaryData,
        /// QualityData and NominalSecondaryData, or the indexer throws KeyNotFoundException.
        /// </summary>
        public void BuildView()
        {
            // A new dictionary on each call, but rows already in AnalogChannels are not removed,
            // so a second call appends a second set of rows.
            listComponents = new Dictionary<int, AnalogComponent>();

            foreach (var item in slotAnalogComponentViewModel.PrimaryData)
            {
                // Get the correct data sources and type to be passed in the constructor for the new component
                var phasor = slotAnalogComponentViewModel.PhasorData[item.Key];
                double phase = slotAnalogComponentViewModel.PhaseData[item.Key];
                double secondary = slotAnalogComponentViewModel.SecondaryData[item.Key];
                var qualityData = slotAnalogComponentViewModel.QualityData[item.Key];
                var nominalSecondary = slotAnalogComponentViewModel.NominalSecondaryData[item.Key];

                // Build the componets width the correct params
                var analogComponet = new AnalogComponent();
                // item.Value is the primary value; the order of the arguments must match
                // SetValues.
                analogComponet.analogComponentViewModel.SetValues(item.Key, phasor, item.Value, phase, secondary, nominalSecondary);
                analogComponet.qualityComponent.qualityComponentViewModel.Quality = qualityData;

                // Add to the children in the stackpanel
                AnalogChannels.Children.Add(analogComponet);

                // Add to the list
                listComponents.Add(item.Key, analogComponet);
            }
        }
    }
}
