/*
 * Drives the HMI monitoring view models on a DeviceSession connection, as their windows would, and
 * checks the values they show. Read adds a DataUpdated handler before calling UpdateValues and
 * waits up to Timeout. Reads fill static state such as EquipmentStatus, EquipmentInfo and
 * BinaryStatus, so some tests clear it first to prove the values came from their own read. The
 * GOOSE test changes the device's configuration and sends it back without subscriptions in a
 * finally block.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Components.GOOSE.Model;
using Components.GOOSE.Objects;
using MU320Configurator.Model;
using MU320Configurator.Objects;
using MU320Configurator.Util;
using MU320Configurator.Util.Properties;
using MU320Configurator.ViewModel;
using MU320Configurator.ViewModel.Monitoring;
using Xunit;

namespace MU320Configurator.Tests.Monitoring
{
    /// <summary>
    /// The view models of the HMI monitoring windows against the device stand-in, run as their
    /// windows run them.
    /// </summary>
    [Collection("TempFolder")]
    public class MonitoringWindowTests : DeviceSession
    {
        /// <summary>
        /// Runs the read that the window starts and waits for its values.
        /// </summary>
        private static void Read(MonitoringViewModelBase viewModel)
        {
            using (ManualResetEventSlim updated = new ManualResetEventSlim())
            {
                // The handler is added before UpdateValues, so an update raised at once is not
                // missed. The event may be set from another thread.
                viewModel.DataUpdated += (s, e) => updated.Set();
                viewModel.UpdateValues();
                // The test fails, rather than hanging, if no update arrives within Timeout.
                Assert.True(updated.Wait(Timeout));
            }
        }

        /// <summary>
        /// HMIWindow opens the window of each type its view model raises, and its closing tells
        /// the monitoring windows (CloseHMINotification) to close with it.
        /// </summary>
        [Fact]
        public void HMI_ButtonsRaiseTheWindowsHMIWindowOpens_AndItsClosingClosesThem()
        {
            Assert.Equal(MUResult.OK, Connect("MON", "monpass", true));
            HMIWindowViewModel hmi = new HMIWindowViewModel();
            List<WindowType> opened = new List<WindowType>();
            hmi.OpenDialogRequested += (s, e) => opened.Add((WindowType)e.Parameters[0]);
            // The commands run in this order. The exact list expected below means each command
            // raises exactly one request.
            foreach (System.Windows.Input.ICommand command in new[] { hmi.StatusCommand, hmi.GeneralInformationCommand, hmi.BinaryMonitoringCommand,
                hmi.AnalogMonitoringCommand, hmi.LogCommand, hmi.GooseSubscriberMonitoringCommand })
                command.Execute(null);
            Assert.Equal(new[] { WindowType.Status, WindowType.GeneralInformation, WindowType.BinaryMonitoring, WindowType.AnalogMonitoring,
                WindowType.Log, WindowType.SubscribedIEDsMonitoring }, opened);
            // The fixture's part number has analog boards in slots G and H and its version is 6.2,
            // and both flags are true for that configuration.
            Assert.True(hmi.HasAnalog);
            Assert.True(hmi.IsNotBaseCfgVersion);

            StatusWindowViewModel status = new StatusWindowViewModel();
            status.Connect();
            GeneralInformationWindowViewModel information = new GeneralInformationWindowViewModel();
            int closeRequests = 0;
            status.CloseRequested += (s, e) => closeRequests++;
            information.CloseRequested += (s, e) => closeRequests++;

            // What HMIWindow's Closing does.
            hmi.CloseHMI(false);
            hmi.UnregisterEvents();

            // There is one close request for each of the two open monitoring windows.
            Assert.Equal(2, closeRequests);
            Assert.Empty(messages.Errors);
        }

        [Fact]
        public void Status_Connect_ShowsTheDeviceStatusAndRefreshesIt()
        {
            Assert.Equal(MUResult.OK, Connect("MON", "monpass", false));
            // Clearing the status values first makes sure the values checked below come from this
            // Connect.
            EquipmentStatus.ClearValues();
            StatusWindowViewModel viewModel = new StatusWindowViewModel();
            int updates = 0;
            viewModel.DataUpdated += (s, e) => Interlocked.Increment(ref updates);

            viewModel.Connect();

            // These are the device's reported values: 12.02 on the 12 V supply, 42.5 internal
            // temperature, Ethernet 0 up and Ethernet 1 down.
            Assert.Equal(12.02m, viewModel.Voltage_12_0);
            Assert.Equal(42.5m, viewModel.InternalTemperature);
            Assert.True(viewModel.Eth0);
            Assert.False(viewModel.Eth1);
            Assert.Equal(Resources.Ok, viewModel.PhyHealth);
            Assert.Equal(Resources.Without_Synch, viewModel.Synch);
            Assert.False(viewModel.VBATDisabled);
            // A date other than "---" shows that the device's time was read.
            Assert.NotEqual("---", viewModel.Date);
            // The window keeps showing the device's values: the refresh reads them again.
            Assert.True(SpinWait.SpinUntil(() => updates >= 2, Timeout));
            viewModel.CloseStatus(false);
        }

        [Fact]
        public void Status_Connect_WithoutConnection_ShowsTheErrorAndClosesTheWindow()
        {
            // No Connect is made, so there is no session and the status read fails.
            StatusWindowViewModel viewModel = new StatusWindowViewModel();
            bool closeRequested = false;
            viewModel.CloseRequested += (s, e) => closeRequested = true;

            viewModel.Connect();

            Assert.Equal(Resources.Error_reading_status_values, Assert.Single(messages.Errors));
            Assert.True(closeRequested);
            // After the failed read VBATDisabled is true, unlike in the connected test, where it
            // stays false.
            Assert.True(viewModel.VBATDisabled);
        }

        [Fact]
        public void GeneralInformation_UpdateValues_ShowsTheDeviceInfo()
        {
            Assert.Equal(MUResult.OK, Connect("MON", "monpass", false));
            // Clearing these three first makes sure the values shown come from this read.
            EquipmentInfo.Serial = EquipmentInfo.CfgVer = EquipmentInfo.Cortec = string.Empty;
            GeneralInformationWindowViewModel viewModel = new GeneralInformationWindowViewModel();

            Read(viewModel);

            Assert.Equal("MU2024000117", viewModel.Serial);
            Assert.Equal("6.2", viewModel.CfgVer);
            Assert.Equal(NewConfigurationFixture.PartNumber, viewModel.Cortec);
            Assert.Equal("A", viewModel.HwRev);
            // Slot C's text starts with B3, the board that the part number puts in slot C,
            // followed by further fields separated by " - "; for slot G only the P1 prefix is
            // checked.
            Assert.Equal("B3 - B3000117 - A", viewModel.SlotC);
            Assert.StartsWith("P1 - ", viewModel.SlotG);
            viewModel.CloseWindow(false);
        }

        /// <summary>
        /// Subscribes the GOOSE inputs as the GOOSE subscriber editor does, in the CID it sends.
        /// </summary>
        private static void SendSubscription(ExtRefObject extRef, params int[] inputs)
        {
            // The Goose model is built on the configuration's CTRL and DIG logical devices and its
            // external references, as the editor builds it.
            Goose goose = new Goose(Parameters.ActiveConfiguration.GetLDevice("CTRL"), Parameters.ActiveConfiguration.GetLDevice("DIG"), Parameters.ActiveExternalReferences, "MU320", true, true);
            List<GooseSubscriberObject> subscribers = goose.LoadGooseSubscriber();
            foreach (GooseSubscriberObject subscriber in subscribers)
                subscriber.ExtRef = inputs.Contains(subscriber.Index + 1) ? new ExtRefObject(extRef.ToExtRef()) : null;
            Assert.True(goose.SaveGooseSubscriber(subscribers));
            // Sending the changed CID puts the subscription on the device before the monitoring
            // read.
            Assert.Equal(MUResult.OK, ConfigurationTransfer.SendConfiguration(Parameters.CommunicationConnection, Parameters.ActiveDriver));
        }

        [Fact]
        public void SubscribedIEDs_UpdateValues_ListsTheSubscribedControlBlockWithItsInputs()
        {
            Assert.Equal(MUResult.OK, Connect("CFG", "cfgpass", true));
            Assert.Equal(MUResult.OK, ReceiveAndOpen());
            try
            {
                // Subscribes inputs 2 and 3 to P1's PTRC1 Op.general from dataset Trips, published
                // by control block GoCB1 in LD0.
                SendSubscription(new ExtRefObject { IEDName = "P1", LDInst = "LD0", LNClass = "PTRC", LNInst = "1", DOName = "Op", DAName = "general", CBLDInst = "LD0", CBName = "GoCB1", DataSetName = "Trips" }, 2, 3);
                SubscribedIEDsMonitoringWindowViewModel viewModel = new SubscribedIEDsMonitoringWindowViewModel();

                Read(viewModel);
                viewModel.CloseWindow(false);

                // The stand-in's live state has the subscribed values of inputs 2 and 3 on.
                SubscribedIEDsMonitoringWindowViewModel.SubscribedIED block = Assert.Single(viewModel.SubscribedIEDs);
                // The reference joins the IED name and LD instance with LLN0, GO and the block
                // name: "P1" + "LD0" + "/LLN0$GO$" + "GoCB1".
                Assert.Equal("P1LD0/LLN0$GO$GoCB1", block.ControlBlock);
                Assert.Equal("Ind2, Ind3", block.Inputs);
                Assert.True(block.SubscriptionIsOn);
                // The read also fills BinaryStatus.GooseInputs, where input 2's source is IED P1.
                Assert.Equal("P1", BinaryStatus.GooseInputs.indList.Single(o => o.Id == 2).Src);
                Assert.Empty(messages.Errors);
            }
            finally
            {
                // Every subscription is removed and the CID is sent again, so the device is left
                // without this subscription for later tests.
                SendSubscription(null);
            }
        }

        [Fact]
        public void Log_ShowsTheDeviceLogNewestFirst()
        {
            Assert.Equal(MUResult.OK, Connect("MON", "monpass", true));
            LogViewModel viewModel = new LogViewModel();
            // The view model starts its read when it is created; the test polls until records
            // arrive or Timeout passes.
            Assert.True(SpinWait.SpinUntil(() => viewModel.LogRecords.Count > 0, Timeout));
            viewModel.CloseLog(false);

            // Both logs are read: the old log's first line is event 1 and comes last; the main
            // log's events follow on from the old log's, so the newest is the last event number.
            List<LogObject> records = viewModel.LogRecords;
            Assert.Contains(records, o => o.Code == "001" && o.Description == "Equipment started");
            // The records are sorted by EventID in descending order. For N records the newest has
            // id N and the oldest has id 1.
            Assert.Equal(records.OrderByDescending(o => o.EventID), records);
            Assert.Equal(1u, records.Last().EventID);
            Assert.Equal((uint)records.Count, records.First().EventID);
        }

        [Fact]
        public void Log_FiltersByCodesAndGivesTheTimeBetweenTwoRecords()
        {
            Assert.Equal(MUResult.OK, Connect("MON", "monpass", false));
            LogViewModel viewModel = new LogViewModel();
            Assert.True(SpinWait.SpinUntil(() => viewModel.LogRecords.Count > 0, Timeout));
            viewModel.CloseLog(false);
            List<LogObject> all = viewModel.LogRecords;

            // Each number in the list matches a three-digit code, so "1,2" keeps codes 001 and
            // 002.
            viewModel.Codes = "1,2";
            Assert.Equal(all.Where(o => o.Code == "001" || o.Code == "002"), viewModel.LogRecords);
            Assert.NotEmpty(viewModel.LogRecords);
            // The ? matches any one character, so "00?" keeps every code starting with 00.
            viewModel.Codes = "00?";
            Assert.Equal(all.Where(o => o.Code.StartsWith("00")), viewModel.LogRecords);
            viewModel.Codes = string.Empty;
            // Clearing the filter shows every record again, so each filter is applied to the full
            // list from the read rather than to the previous result.
            Assert.Equal(all, viewModel.LogRecords);

            viewModel.UpdateTimestampDifference(all.Last(), all.First());
            // First is the newest and last the oldest, so the difference is not negative. It is
            // formatted as days.hh:mm:ss.fff, so 90.5 s shows as "0.00:01:30.500".
            Assert.Equal((all.First().TimeStamp - all.Last().TimeStamp).ToString(@"d\.hh\:mm\:ss\.fff"), viewModel.TimestampDifference);
            viewModel.UpdateTimestampDifference(null, null);
            // A null record on either side gives empty text.
            Assert.Equal(string.Empty, viewModel.TimestampDifference);
        }

        [Fact]
        public void Analog_UpdateValues_ShowsThePhasorsOfSlotsGAndH()
        {
            Assert.Equal(MUResult.OK, Connect("MON", "monpass", true));
            AnalogMonitoringViewModel viewModel = new AnalogMonitoringViewModel();

            Read(viewModel);
            viewModel.CloseWindow(false);

            Assert.Equal(new[] { "G", "H" }, viewModel.GetSlotsIds());
            // This component view model is made after the window has closed, yet it shows the
            // read's values, so Load takes them from the state the read left behind.
            SlotAnalogComponentViewModel slotG = new SlotAnalogComponentViewModel();
            slotG.Load("G");
            // Current 400 A at a ratio of 80, voltage 13800 V at a ratio of 120 (stand-in's live values).
            Assert.Equal("I1", slotG.PhasorData[1]);
            Assert.Equal(400, slotG.PrimaryData[1]);
            // The secondary values are the primary ones divided by the ratio: 400 / 80 = 5 for I1
            // and 13800 / 120 = 115 for V1.
            Assert.Equal(5, slotG.SecondaryData[1]);
            Assert.Equal(1, slotG.NominalSecondaryData[1]);
            Assert.Equal(-120, slotG.PhaseData[2]);
            Assert.Equal("V1", slotG.PhasorData[5]);
            Assert.Equal(115, slotG.SecondaryData[5]);
            SlotAnalogComponentViewModel slotH = new SlotAnalogComponentViewModel();
            slotH.Load("H");
            // Slot H's channels are numbered 9 to 16, following slot G's.
            Assert.Equal(Enumerable.Range(9, 8), slotH.PrimaryData.Keys);
        }

        [Fact]
        public void Analog_ReferencePhase_ShiftsThePhasesOfItsSlot()
        {
            Assert.Equal(MUResult.OK, Connect("MON", "monpass", true));
            AnalogMonitoringViewModel viewModel = new AnalogMonitoringViewModel();
            Read(viewModel);
            List<string> changed = new List<string>();
            viewModel.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            // Loading the items resets the selection to None and raises PropertyChanged for it.
            viewModel.LoadReferencePhaseItemSource();
            Assert.Equal(Resources.None, viewModel.SelectedReferencePhase);
            Assert.Contains("SelectedReferencePhase", changed);
            // Each item is named "slot - phasor".
            Assert.Contains("G - I2", viewModel.ReferencePhaseItemSource);

            viewModel.SelectedReferencePhase = "G - I2";
            Read(viewModel);
            viewModel.CloseWindow(false);

            SlotAnalogComponentViewModel slotG = new SlotAnalogComponentViewModel();
            slotG.Load("G");
            // After the shift I2, the reference, reads 0. Before it, the first test saw I2 at -120
            // without a reference, so the phases have moved by +120.
            Assert.Equal(new[] { 120d, 0d, -120d }, new[] { slotG.PhaseData[1], slotG.PhaseData[2], slotG.PhaseData[3] });
            SlotAnalogComponentViewModel slotH = new SlotAnalogComponentViewModel();
            slotH.Load("H");
            Assert.Equal(-120, slotH.PhaseData[10]);
        }

        [Fact]
        public void Analog_AfterAReadWithoutConnection_ReadsOnceConnected()
        {
            // With no session the read reports an error instead of raising DataUpdated, so the
            // error is what the test waits for.
            AnalogMonitoringViewModel closed = new AnalogMonitoringViewModel();
            closed.UpdateValues();
            Assert.True(messages.Errors.TryTake(out string error, Timeout));
            Assert.Equal(Resources.Unable_to_read_analog_status_from_device, error);

            Assert.Equal(MUResult.OK, Connect("MON", "monpass", true));
            // A new view model made after connecting reads normally, so the failed read does not
            // block later reads.
            AnalogMonitoringViewModel viewModel = new AnalogMonitoringViewModel();
            Read(viewModel);
            viewModel.CloseWindow(false);

            Assert.Equal(new[] { "G", "H" }, viewModel.GetSlotsIds());
        }
    }
}
