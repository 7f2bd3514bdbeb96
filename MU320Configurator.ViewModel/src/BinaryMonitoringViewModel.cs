/*
 * Polls a connected device for logical-device mode and behaviour, the simulated GOOSE flag, and
 * binary input, binary output and GOOSE input status, and exposes the results to a monitoring view
 * as display strings and per-Id lookups. UpdateValues runs the reads on a BackgroundWorker. Its
 * completion handler then refreshes bindings and acts on the result. The first successful update
 * also starts a five-second DispatcherTimer, whose ticks call UpdateValues again unless a cycle is
 * still running. The timer field and the updatingData flag are shared by these paths. StopTimer
 * and CloseWindow end polling, and most failures close the view after an error message.
 */
using MU320Configurator.Model;
using static MU320Configurator.Model.BinaryStatus;
using MU320Configurator.Util;
using Components.Base.ViewModel;
using Components.LanguageResources.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Threading;
using Properties = MU320Configurator.Util.Properties;

namespace MU320Configurator.ViewModel
{
    public class BinaryMonitoringViewModel : ControlViewModelBase
    {
        #region Private Members

        /// <summary>
        /// Null until the first successful update with a live connection. StopTimer sets it back to
        /// null, so a later success creates a new timer.
        /// </summary>
        private DispatcherTimer timer = null;
        /// <summary>
        /// True while a read cycle is in flight, so timer ticks do not start a second overlapping
        /// cycle.
        /// </summary>
        private bool updatingData;

        #endregion

        #region Public Members

        public string BinaryMonitoringLabel
        {
            get { return Properties.Resources.Binary_Monitoring; }
        }

        public string ModBehaviorLabel
        {
            get { return String.Format("{0}/{1}", Properties.Resources.Mode, Properties.Resources.Behavior); }
        }

        public string BaseLabel
        {
            get { return "BASE"; }
        }

        public string CtrlLabel
        {
            get { return "CTRL"; }
        }

        public string ModeLabel
        {
            get { return Properties.Resources.Mode; }
        }

        public string BehaviorLabel
        {
            get { return Properties.Resources.Behavior; }
        }

        public string SimulatedMessagesLabel
        {
            get { return Properties.Resources.Simulated_Messages; }
        }

        public string ReceiveSimulatedGOOSEMsgLabel
        {
            get { return Properties.Resources.Receive_Simulated_GOOSE_Message; }
        }

        public string StatusLabel
        {
            get { return Properties.Resources.Status; }
        }

        public string BinaryInputsLabel
        {
            get { return Resources.Binary_Inputs; }
        }

        public string BinaryOutputsLabel
        {
            get { return Resources.Binary_Outputs; }
        }

        public string GOOSEInputsLabel
        {
            get { return Resources.GOOSE_Inputs; }
        }

        public string BaseMod
        {
            // Reverse lookup: returns the first key whose value equals the LD_BASE mode. The
            // Contains check returns an empty string when nothing matches, instead of the default
            // pair's key.
            get { return Constants.ModBehValues.Values.Contains(BinaryGeneralStatus.GeneralStatus.LD_BASE.Mode) ? Constants.ModBehValues.FirstOrDefault(o => o.Value == BinaryGeneralStatus.GeneralStatus.LD_BASE.Mode).Key : String.Empty; }
        }

        public string BaseBehavior
        {
            // Same reverse lookup as BaseMod, applied to the LD_BASE behaviour.
            get { return Constants.ModBehValues.Values.Contains(BinaryGeneralStatus.GeneralStatus.LD_BASE.Behavior) ? Constants.ModBehValues.FirstOrDefault(o => o.Value == BinaryGeneralStatus.GeneralStatus.LD_BASE.Behavior).Key : String.Empty; }
        }

        public string CTRLMod
        {
            // Same reverse lookup, applied to the LD_CTRL mode.
            get { return Constants.ModBehValues.Values.Contains(BinaryGeneralStatus.GeneralStatus.LD_CTRL.Mode) ? Constants.ModBehValues.FirstOrDefault(o => o.Value == BinaryGeneralStatus.GeneralStatus.LD_CTRL.Mode).Key : String.Empty; }
        }

        public string CTRLBehavior
        {
            // Same reverse lookup, applied to the LD_CTRL behaviour.
            get { return Constants.ModBehValues.Values.Contains(BinaryGeneralStatus.GeneralStatus.LD_CTRL.Behavior) ? Constants.ModBehValues.FirstOrDefault(o => o.Value == BinaryGeneralStatus.GeneralStatus.LD_CTRL.Behavior).Key : String.Empty; }
        }

        public string StatusReceiveGOOSEMsg
        {
            get { return BinaryGeneralStatus.GeneralStatus.SimulatedGooseMsg ? Properties.Resources.True : Properties.Resources.False; }
        }

        public bool HasBI
        {
            // Differs from HasBO only in the false flag. The result decides whether UpdateValues
            // reads binary inputs.
            get { return Utility.HasDigital(EquipmentInfo.Cortec, false); }
        }

        public bool HasBO
        {
            get { return Utility.HasDigital(EquipmentInfo.Cortec, true); }
        }

        public decimal GetConfigVersion
        {
            // Throws if CfgVer is null or is not a decimal in the invariant number format.
            get { return Decimal.Parse(EquipmentInfo.CfgVer, CultureInfo.InvariantCulture); }
        }

        #endregion

        public BinaryMonitoringViewModel()
        {
            // The CloseView message stops polling and closes the view through CloseWindow's
            // default close=true.
            Mediator.Register(ViewModelMessages.CloseView, s => CloseWindow(), false);
        }

        #region Public Methods

        public int GetGooseCount()
        {
            return GooseInputs.indList.Count;
        }

        public string GetGooseName(int index)
        {
            // Matches on Id, not list position, so the index must be an existing Id. Every getter
            // below uses the same lookup.
            return GooseInputs.indList.FirstOrDefault(o => o.Id == index).Name;
        }

        public bool GetGooseStatus(int index)
        {
            return GooseInputs.indList.FirstOrDefault(o => o.Id == index).IsOn;
        }

        public string GetGooseUserLabel(int index)
        {
            return GooseInputs.indList.FirstOrDefault(o => o.Id == index).UserLabel;
        }

        public string GetGooseQuality(int index)
        {
            return GooseInputs.indList.FirstOrDefault(o => o.Id == index).Quality;
        }

        public bool GetGooseSubscriptionStatus(int index)
        {
            return GooseInputs.indList.FirstOrDefault(o => o.Id == index).SubscriptionIsOn;
        }

        public string GetGooseSubscriptionQuality(int index)
        {
            return GooseInputs.indList.FirstOrDefault(o => o.Id == index).SubscriptionQuality;
        }

        public bool IsSubscriptionQAvailable(int index)
        {
            return GooseInputs.indList.FirstOrDefault(o => o.Id == index).SubscriptionQAvailable;
        }

        public bool IsSubscriptionStatusAvailable(int index)
        {
            return GooseInputs.indList.FirstOrDefault(o => o.Id == index).SubscriptionStatusAvailable;
        }

        public string GetGooseSrc(int index)
        {
            return GooseInputs.indList.FirstOrDefault(o => o.Id == index).Src;
        }

        public string GetGooseSrcCB(int index)
        {
            return GooseInputs.indList.FirstOrDefault(o => o.Id == index).SrcCB;
        }

        /// <summary>
        /// Each call creates its own worker. DoWork runs off the UI thread. RunWorkerCompleted runs
        /// on the context captured when the worker starts, so starting from the UI thread keeps
        /// property notifications and message boxes there.
        /// </summary>
        public void UpdateValues()
        {
            updatingData = true;
            // DoWork writes this captured variable and the completion handler reads it, so the
            // switch sees whatever result the worker left.
            var status = MUResult.SUCCESS;
            var worker = new BackgroundWorker();
            ProgressBarVisibility = true;
            worker.DoWork += (s, args) =>
            {
                // When the general status read fails, none of the IO reads run, and its result
                // goes straight to the switch.
                status = BinaryGeneralStatus.ReadGeneralStatus(Parameters.CommunicationConnection);
                if (status == MUResult.SUCCESS)
                {
                    // All reads run, and the first failing read's result is kept, so an earlier
                    // binary input or output failure reaches the completion handler.
                    if (HasBI)
                        status = BinaryStatus.ReadIOStatus(IOType.BinaryInput, EquipmentInfo.Cortec, Parameters.CommunicationConnection, "binaryInputs", "sudo muget binaryInputs > binaryInputs");

                    if (HasBO)
                    {
                        var boStatus = BinaryStatus.ReadIOStatus(IOType.BinaryOutput, EquipmentInfo.Cortec, Parameters.CommunicationConnection, "binaryOutputs", "sudo muget binaryOutputs > binaryOutputs");
                        if (status == MUResult.SUCCESS)
                            status = boStatus;
                    }

                    // Runs whenever the general status read succeeds, whatever HasBI and HasBO
                    // return.
                    var gooseStatus = BinaryStatus.ReadIOStatus(IOType.Gooseinput, EquipmentInfo.Cortec, Parameters.CommunicationConnection, "gooseInputs", "sudo muget gooseInputs > gooseInputs");
                    if (status == MUResult.SUCCESS)
                        status = gooseStatus;
                }
            };
            worker.RunWorkerCompleted += (s, args) =>
            {
                ProgressBarVisibility = false;
                // Example: the general read succeeds but the binary output read returns
                // BINARY_STATUS_ERROR. The user then sees the IO error message, while the timer
                // keeps running and retries on the next tick.
                switch (status)
                {
                    case MUResult.SUCCESS:
                        RaiseBinaryUpdated();
                        // Only the first success creates the timer; later successful ticks skip
                        // this block. If the connection is down at that first success, the window
                        // closes instead of polling.
                        if (timer == null)
                        {
                            if (Parameters.IsConnected && Parameters.CommunicationConnection != null && Parameters.CommunicationConnection.IsConnected)
                            {
                                timer = new DispatcherTimer();
                                timer.Tick += timer_Event;
                                // Hours, minutes, seconds: a tick every five seconds.
                                timer.Interval = new TimeSpan(0, 0, 5);
                                timer.Start();
                            }
                            else
                            {
                                Mediator.NotifyColleagues(ViewModelMessages.CloseWindow, this);
                                GetService<Services.IMessageBoxService>().ShowErrorMessage(Properties.Resources.Error_connecting_to_device);
                            }
                        }
                        break;
                    // A connection failure stops polling before closing, so no further ticks try
                    // to use the dead connection.
                    case MUResult.MEDIATION_CONNECTION_ERROR:
                        StopTimer();
                        Mediator.NotifyColleagues(ViewModelMessages.CloseWindow, this);
                        GetService<Services.IMessageBoxService>().ShowErrorMessage(Properties.Resources.Error_connecting_to_device);
                        break;
                    // Unlike the other failures, this case leaves the timer running.
                    case MUResult.BINARY_STATUS_ERROR:
                        GetService<Services.IMessageBoxService>().ShowErrorMessage(Properties.Resources.Unable_to_read_io_status_from_device);
                        break;
                    // Any other result, such as a failed general status read, stops polling and
                    // asks the view to close.
                    default:
                        StopTimer();
                        GetService<Services.IMessageBoxService>().ShowErrorMessage(Properties.Resources.Unable_to_receive_mod_beh_status);
                        RaiseCloseRequested();
                        break;
                }
                // Cleared only after the result is handled, so ticks that arrive before completion
                // are skipped.
                updatingData = false;
            };
            try
            {
                // If this throws, the worker never runs and the completion handler never fires.
                // The catch therefore repeats its cleanup, including clearing updatingData.
                worker.RunWorkerAsync();
            }
            catch
            {
                StopTimer();
                GetService<Services.IMessageBoxService>().ShowErrorMessage(Properties.Resources.An_illegal_operation_was_performed_See_log_for_details);
                RaiseCloseRequested();
                updatingData = false;
            }
        }

        /// <summary>
        /// Returns the SlotId of each slot flagged HasIO, in list order. Any type other than
        /// BinaryInput or BinaryOutput gets an empty list.
        /// </summary>
        public List<string> GetSlotsIds(IOType type)
        {
            var slots = new List<SlotStatus>();
            if (type == IOType.BinaryInput)
                slots = BinaryStatus.BI.Slots.Where(o => o.HasIO == true).ToList();
            else if (type == IOType.BinaryOutput)
                slots = BinaryStatus.BO.Slots.Where(o => o.HasIO == true).ToList();

            var data = new List<string>();
            foreach (var slot in slots)
                data.Add(slot.SlotId);

            return data;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Can be called with no timer. Nulling the field lets a later successful UpdateValues
        /// start a fresh timer.
        /// </summary>
        private void StopTimer()
        {
            if (timer != null)
                timer.Stop();
            timer = null;
        }

        /// <summary>
        /// Skipping while updatingData is set means a slow read cycle delays polling instead of
        /// queueing extra reads.
        /// </summary>
        private void timer_Event(Object sender, EventArgs e)
        {
            if (!updatingData)
                UpdateValues();
        }

        #endregion

        #region Events

        public event EventHandler OnBinaryStatusUpdated;

        /// <summary>
        /// The mode, behaviour and GOOSE getters read BinaryGeneralStatus directly, so bindings
        /// only refresh when these notifications are raised after a read.
        /// </summary>
        protected void RaiseBinaryUpdated()
        {
            if (OnBinaryStatusUpdated != null)
                OnBinaryStatusUpdated(this, new EventArgs());
            RaisePropertyChanged("BaseMod");
            RaisePropertyChanged("BaseBehavior");
            RaisePropertyChanged("CTRLMod");
            RaisePropertyChanged("CTRLBehavior");
            RaisePropertyChanged("StatusReceiveGOOSEMsg");
        }

        /// <summary>
        /// Passing false stops polling but leaves the view open.
        /// </summary>
        public void CloseWindow(bool close = true)
        {
            StopTimer();
            if (close)
                RaiseCloseRequested();
        }

        #endregion
    }
}
