/*
 * Shows analog monitoring data grouped by slot, driven by events from its view model. The first
 * status update builds one SlotAnalogComponent per slot id. Each later update refreshes the
 * existing panels' values, quality and visibility instead of rebuilding them. Requests to show
 * secondary values are pushed down to every slot and channel. The static IsOpen flag is set in the
 * constructor and cleared when the window closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using Components.Base.ViewModel;
using Components.Logic.Enum;

namespace MU320Configurator.View.Monitoring
{
    public partial class AnalogMonitoringWindow : Window
    {
        private ViewModel.Monitoring.AnalogMonitoringViewModel analogMonitoringViewModel = new ViewModel.Monitoring.AnalogMonitoringViewModel();
        public static bool IsOpen { get; private set; }
        /// <summary>
        /// True until the first status update has built the panel, so BuildView runs only once per
        /// window.
        /// </summary>
        private bool firstTime;
        public AnalogMonitoringWindow()
        {
            InitializeComponent();

            analogMonitoringViewModel.CloseRequested += OnCloseRequested;
            analogMonitoringViewModel.OnAnalogStatusUpdated += AnalogUpdatedEvent;
            analogMonitoringViewModel.OnSecondaryVisibilityUpdated += SecondaryVisibilityEvent;

            analogMonitoringViewModel.UpdateValues();

            this.DataContext = analogMonitoringViewModel;

            firstTime = true;
            // IsOpen is static, so it reflects the most recently constructed or closed window
            // rather than one particular instance.
            IsOpen = true;

        }

        private void AnalogUpdatedEvent(object sender, EventArgs e)
        {
            if (firstTime)
            {
                BuildView();
                firstTime = false;
            }
            else
            {
                UpdateAnalogPanel();
            }
        }
        private void SecondaryVisibilityEvent(object sender, EventArgs e)
        {
            // Each child of panelAnalog must be a SlotAnalogComponent, or the foreach cast throws.
            // Only channels present in both PrimaryData and listComponents receive the flag.
            foreach (SlotAnalogComponent sac in panelAnalog.Children)
            {
                sac.slotAnalogComponentViewModel.ShowSecondary = analogMonitoringViewModel.ShowSecondary;
                foreach (KeyValuePair<int, double> pair in sac.slotAnalogComponentViewModel.PrimaryData)
                {
                    if (sac.listComponents.ContainsKey(pair.Key))
                        sac.listComponents[pair.Key].analogComponentViewModel.ShowSecondary = analogMonitoringViewModel.ShowSecondary;
                }
            }
            if (analogMonitoringViewModel.ShowSecondary)
            {
                // The window widens to 1110 only when more than one slot is shown with secondary
                // values. A single-slot window keeps its width.
                if (panelAnalog?.Children?.Count > 1 && this.Width < 1110)
                    this.Width = 1110;
            }
        }

        private void BuildView()
        {
            foreach (string slotId in analogMonitoringViewModel.GetSlotsIds())
            {
                SlotAnalogComponent slot = new SlotAnalogComponent();
                slot.slotAnalogComponentViewModel.Load(slotId);
                slot.BuildView();
                panelAnalog.Children.Add(slot);
            }
            analogMonitoringViewModel.LoadReferencePhaseItemSource();
        }

        private void UpdateAnalogPanel()
        {
            SlotAnalogComponent sac;
            foreach (UIElement child in panelAnalog.Children)
            {
                sac = (SlotAnalogComponent)child;
                // UpdateStatus also decides visibility. A slot for which it returns false is
                // collapsed and takes no space, but its channel values below are still refreshed.
                if (!sac.slotAnalogComponentViewModel.UpdateStatus())
                {
                    child.Visibility = Visibility.Collapsed;
                }
                else
                {
                    child.Visibility = Visibility.Visible;
                }
                foreach (KeyValuePair<int, double> pair in sac.slotAnalogComponentViewModel.PrimaryData)
                {
                    if (sac.listComponents.ContainsKey(pair.Key))
                    {
                        // PrimaryData drives the loop, so the phasor, phase, secondary, quality
                        // and nominal-secondary dictionaries must hold every key it holds. A
                        // missing key throws KeyNotFoundException.
                        string phasorId = sac.slotAnalogComponentViewModel.PhasorData[pair.Key];
                        double phaseAngle = sac.slotAnalogComponentViewModel.PhaseData[pair.Key];
                        double secondaryData = sac.slotAnalogComponentViewModel.SecondaryData[pair.Key];
                        string quality = sac.slotAnalogComponentViewModel.QualityData[pair.Key];
                        double nominalSecondary = sac.slotAnalogComponentViewModel.NominalSecondaryData[pair.Key];
                        AnalogComponent ac = sac.listComponents[pair.Key];
                        ac.analogComponentViewModel.SetValues(pair.Key, phasorId, pair.Value, phaseAngle, secondaryData, nominalSecondary);
                        ac.qualityComponent.qualityComponentViewModel.Quality = quality;
                    }
                }
            }
            // Forces an immediate layout pass so the changed visibilities and values are measured
            // before the handler returns.
            panelAnalog.UpdateLayout();
        }

        private void OnCloseRequested(object sender, ParameterEventArgs e)
        {
            // A non-null first parameter becomes the dialog result, which closes a window shown
            // with ShowDialog. Otherwise Close is queued on the dispatcher at Normal priority
            // rather than being called inside the view model's event.
            if (e.Parameters.Length > 0 && e.Parameters[0] != null)
            {
                this.DialogResult = (bool?)e.Parameters[0];
            }
            else
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    Close();
                }));
            }
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            // Runs whichever way the window was closed. It tells the view model with false, then
            // clears IsOpen.
            analogMonitoringViewModel.CloseWindow(false);
            IsOpen = false;
        }
    }
}

// Namespace imported above while no type lives in it. It is declared here, where it is imported,
// and not in Components.Logic: there it would take the place of System.Enum for all of its code.
namespace Components.Logic.Enum { }
