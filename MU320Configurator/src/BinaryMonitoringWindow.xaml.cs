/*
 * Shows live binary-input, binary-output and GOOSE-input states in three kinds of panel. The
 * panels are filled from the view model's status event rather than in the constructor. On the
 * first BinaryUpdatedEvent each panel gets its components from BuildView. On later events only the
 * existing components' view models are rewritten and reloaded. The constructor sets the static
 * IsOpen flag and Window_Closed clears it, so it reflects whether a monitoring window is currently
 * shown.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using MU320Configurator.ViewModel;
using MU320Configurator.View.Monitoring;
using MU320Configurator.Util;
using Components.Base.ViewModel;
using System.Windows.Controls;

namespace MU320Configurator.View {
    public partial class BinaryMonitoringWindow : Window {

        private BinaryMonitoringViewModel binaryMonitoringViewModel = new BinaryMonitoringViewModel();
        /// <summary>
        /// Static, so it tracks the window type rather than one instance: it is set at the end of
        /// the constructor and cleared in Window_Closed.
        /// </summary>
        public static Boolean IsOpen { get; private set; }

        /// <summary>
        /// Each flag stays true until BinaryUpdatedEvent has built its panel once; after that the
        /// event only updates the components already in that panel.
        /// </summary>
        private Boolean firstTimeBI;
        private Boolean firstTimeBO;
        private Boolean firstTimeGOOSE;

        public BinaryMonitoringWindow() {
            InitializeComponent();
            binaryMonitoringViewModel.CloseRequested += OnCloseRequested;

            // Register to on status updated and update values event
            binaryMonitoringViewModel.OnBinaryStatusUpdated += BinaryUpdatedEvent;
            // The handler is attached before this call, so a status update raised by UpdateValues
            // reaches BinaryUpdatedEvent.
            binaryMonitoringViewModel.UpdateValues();
            DataContext = binaryMonitoringViewModel;

            firstTimeBI = true;
            firstTimeBO = true;
            firstTimeGOOSE = true;

            // When there are no binary inputs, the window opens on the tab at index 2 instead of
            // the default tab.
            if (!binaryMonitoringViewModel.HasBI) {
                tab_Control.SelectedIndex = 2;
            }

            IsOpen = true;
        }

        public void BuildView(IOType type) {

            // Derived from the configuration version; this one width is given to every slot and
            // GOOSE component before it is loaded.
            int userLabelDescriptionWith = Utility.GetUserLabelWidth(binaryMonitoringViewModel.GetConfigVersion);

            switch (type) {
                case IOType.BI:
                case IOType.BO:
                    //Create the components
                    foreach (string id in binaryMonitoringViewModel.GetSlotsIds(type)) {
                        SlotBinaryComponent slotBinaryComponent = new SlotBinaryComponent();
                        slotBinaryComponent.slotBinaryViewModel.UserLabelWidth = userLabelDescriptionWith;
                        slotBinaryComponent.slotBinaryViewModel.Load(type, id);
                        if (slotBinaryComponent.slotBinaryViewModel.HasIO) {
                            slotBinaryComponent.BuildView();

                            //Add stack panel
                            if (type == IOType.BI) {
                                panelBI.Children.Add(slotBinaryComponent);
                            } else {
                                panelBO.Children.Add(slotBinaryComponent);
                            }
                        }
                    }
                    break;

                // GOOSE inputs are numbered from 1 to GetGooseCount, and every getter takes that
                // 1-based index. With a count of 0 the loop never runs and both GOOSE panels stay
                // empty.
                case IOType.GOOSE:                    
                    int numberGooseInputs = binaryMonitoringViewModel.GetGooseCount();
                    for (int i = 1; i <= numberGooseInputs; i++) {

                        //Create the components
                        GooseInputComponent gooseInput = new GooseInputComponent();
                        gooseInput.gooseInputComponentViewModel.UserLabelWidth = userLabelDescriptionWith;
                        // The index i is passed to Load together with all current values;
                        // UpdateGoosePanel later reads each component's Id to query the same
                        // getters.
                        gooseInput.gooseInputComponentViewModel.Load(binaryMonitoringViewModel.GetGooseName(i),
                                                                     binaryMonitoringViewModel.GetGooseStatus(i),
                                                                     i,
                                                                     binaryMonitoringViewModel.GetGooseUserLabel(i),
                                                                     binaryMonitoringViewModel.GetGooseQuality(i),
                                                                     binaryMonitoringViewModel.GetGooseSubscriptionStatus(i),
                                                                     binaryMonitoringViewModel.GetGooseSubscriptionQuality(i),
                                                                     binaryMonitoringViewModel.IsSubscriptionQAvailable(i),
                                                                     binaryMonitoringViewModel.IsSubscriptionStatusAvailable(i),
                                                                     binaryMonitoringViewModel.GetGooseSrc(i),
                                                                     binaryMonitoringViewModel.GetGooseSrcCB(i));

                        //Add stack panel
                        if (i <= (numberGooseInputs / 2)) {
                            panelGOOSE1.Children.Add(gooseInput);
                        } else {
                            panelGOOSE2.Children.Add(gooseInput);
                        }
                        gooseInput.LoadAndUpdade();
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs on every status update. Each section builds its panel on the first call and
        /// refreshes it afterwards. BI and BO are refreshed only while the view model reports that
        /// type present. The two GOOSE panels are always refreshed, which is harmless when they are
        /// empty.
        /// </summary>
        private void BinaryUpdatedEvent(Object sender, EventArgs e) {
            if (firstTimeBI) {
                BuildView(IOType.BI);
                firstTimeBI = false;
            } else if (binaryMonitoringViewModel.HasBI) {
                UpdateBinaryPanel(panelBI);
            }

            if (firstTimeBO) {
                BuildView(IOType.BO);
                firstTimeBO = false;
            } else if (binaryMonitoringViewModel.HasBO) {
                UpdateBinaryPanel(panelBO);
            }

            if (firstTimeGOOSE) {
                BuildView(IOType.GOOSE);
                firstTimeGOOSE = false;
            } else {
                UpdateGoosePanel(panelGOOSE1);
                UpdateGoosePanel(panelGOOSE2);
            }
        }

        /// <summary>
        /// Re-reads each slot's status. For every status key that has a component, it sets IsOn,
        /// sets the user label when one exists for that key, and reloads the component; keys
        /// without a component are skipped. The foreach cast requires every child to be a
        /// SlotBinaryComponent, as BuildView adds.
        /// </summary>
        private void UpdateBinaryPanel(StackPanel panel) {
            foreach (SlotBinaryComponent slotBinaryComponent in panel.Children) {
                slotBinaryComponent.slotBinaryViewModel.UpdateStatus();
                foreach (KeyValuePair<string, bool> status in slotBinaryComponent.slotBinaryViewModel.StatusData) {
                    if (slotBinaryComponent.listComponents.ContainsKey(status.Key)) {
                        IOComponent ioComponent = slotBinaryComponent.listComponents[status.Key];
                        ioComponent.ioComponentViewModel.IsOn = status.Value;

                        // Update user label
                        if (slotBinaryComponent.slotBinaryViewModel.UserLabelData.ContainsKey(status.Key)) {
                            ioComponent.ioComponentViewModel.UserLabel = slotBinaryComponent.slotBinaryViewModel.UserLabelData[status.Key];
                        }

                        ioComponent.LoadAndUpdade();
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes every GOOSE component by asking the window's view model again for each value,
        /// using the component's Id as the index.
        /// </summary>
        private void UpdateGoosePanel(StackPanel panel) {
            foreach (GooseInputComponent gooseInput in panel.Children) {
                gooseInput.gooseInputComponentViewModel.IsOn = binaryMonitoringViewModel.GetGooseStatus(gooseInput.gooseInputComponentViewModel.Id);
                gooseInput.gooseInputComponentViewModel.UserLabel = binaryMonitoringViewModel.GetGooseUserLabel(gooseInput.gooseInputComponentViewModel.Id);
                gooseInput.gooseInputComponentViewModel.Quality = binaryMonitoringViewModel.GetGooseQuality(gooseInput.gooseInputComponentViewModel.Id);
                gooseInput.gooseInputComponentViewModel.SubscriptionIsOn = binaryMonitoringViewModel.GetGooseSubscriptionStatus(gooseInput.gooseInputComponentViewModel.Id);
                gooseInput.gooseInputComponentViewModel.SubscriptionQuality = binaryMonitoringViewModel.GetGooseSubscriptionQuality(gooseInput.gooseInputComponentViewModel.Id);
                gooseInput.gooseInputComponentViewModel.SubscriptionQAvailable = binaryMonitoringViewModel.IsSubscriptionQAvailable(gooseInput.gooseInputComponentViewModel.Id);
                gooseInput.gooseInputComponentViewModel.SubscriptionIsOnAvailable = binaryMonitoringViewModel.IsSubscriptionStatusAvailable(gooseInput.gooseInputComponentViewModel.Id);
                // The tooltip puts GetGooseSrc and GetGooseSrcCB on two lines; BuildView passes
                // these two values to Load separately instead.
                gooseInput.gooseInputComponentViewModel.LabelToolTip = string.Format("{0}\n{1}", binaryMonitoringViewModel.GetGooseSrc(gooseInput.gooseInputComponentViewModel.Id), binaryMonitoringViewModel.GetGooseSrcCB(gooseInput.gooseInputComponentViewModel.Id));
                gooseInput.LoadAndUpdade();
            }
        }

        /// <summary>
        /// When close request executes. Close the window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCloseRequested(Object sender, ParameterEventArgs e) {
            // A non-null first parameter is taken as a bool and becomes DialogResult, and setting
            // it closes a window shown as a dialog. Otherwise Close is queued on the current
            // dispatcher, so it runs after the current handler returns.
            if (e.Parameters.Length > 0 && e.Parameters[0] != null) {
                DialogResult = (Boolean)e.Parameters[0];
            } else {
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(
                        System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(() => {
                            Close();
                        }));

            }
        }

        /// <summary>
        /// Tells the view model the window has closed, passing false, and clears IsOpen.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e) {
            binaryMonitoringViewModel.CloseWindow(false);
            IsOpen = false;
        }
    }
}
