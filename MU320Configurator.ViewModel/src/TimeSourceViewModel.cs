/*
 * Lets the user pick the device's time source and, for PTP, its settings, all held in one
 * Synchronization model. The constructor loads a fresh model through Load. TimeSource writes
 * through to that model, and the view shows or hides the PTP fields from IsPTP, which derives from
 * TimeSource. OkClick validates the model and saves it only when no exception was thrown;
 * otherwise it reports the error, focuses the field at fault and leaves the editor open.
 */
using MU320Configurator.Model;
using NLog;
using Services;
using System;
using System.Collections.Generic;
using System.Linq;
using static MU320Configurator.Util.Constants;
using Properties = MU320Configurator.Util.Properties;

namespace MU320Configurator.ViewModel
{
    /// <summary>
    /// Editor of the time source: IRIG-B, PTP with its profile, domain, network protocol, VLAN,
    /// delay mechanism and announce receipt timeout, or no synchronization.
    /// </summary>
    public class TimeSourceViewModel : EditorViewModelBase
    {
        private static Logger logger = LogManager.GetLogger("ViewModel.TimeSourceViewModel");

        private Synchronization synchronization;

        #region Labels

        public string TitleLabel { get { return Properties.Resources.Time_Source; } }
        public string ProfileLabel { get { return Properties.Resources.Profile; } }
        public string DomainNumberLabel { get { return Properties.Resources.Domain_Number; } }
        public string NetworkProtocolLabel { get { return Properties.Resources.Network_Protocol; } }
        public string VLANLabel { get { return Properties.Resources.VLAN; } }
        public string VLANIDLabel { get { return Properties.Resources.VLAN_ID; } }
        public string VLANPriorityLabel { get { return Properties.Resources.VLAN_PRIORITY; } }
        public string DelayMechanismLabel { get { return Properties.Resources.Delay_Mechanism; } }
        public string AnnounceReceiptTimeoutLabel { get { return Properties.Resources.Announce_Receipt_Timeout; } }

        #endregion

        #region ItemSource

        public Dictionary<int, string> TimeSourceItemSource
        {
            get
            {
                // A new dictionary is built on each read, keyed by the TimeSourceType values cast
                // to int, so the int TimeSource selects its entry directly. For example, choosing
                // the PTP entry sets TimeSource to (int)TimeSourceType.PTP, and IsPTP then becomes
                // true.
                return new Dictionary<int, string>
                {
                    { (int)TimeSourceType.IRIGB, "IRIG-B" },
                    { (int)TimeSourceType.PTP, "PTP" },
                    { (int)TimeSourceType.WITHOUT_SYNCH, Properties.Resources.Without_Synch }
                };
            }
        }

        public Dictionary<int, string> ProfileItemSource { get { return Synchronization.GetProfile(); } }
        public Dictionary<int, string> NetworkProtocolItemSource { get { return Synchronization.GetNetworkProtocol(); } }
        public Dictionary<int, string> DelayMechanismItemSource { get { return Synchronization.GetDelayMechanism(); } }

        /// <summary>
        /// PTP domain numbers (IEEE 1588: 0 to 127).
        /// </summary>
        public List<int> DomainNumberItemSource { get { return Enumerable.Range(0, 128).ToList(); } }

        #endregion

        #region Properties

        /// <summary>
        /// The PTP fields being edited; the view binds to its properties.
        /// </summary>
        public Synchronization Synchronization
        {
            get { return synchronization; }
            private set
            {
                synchronization = value;
                RaisePropertyChanged("Synchronization");
                // TimeSource and IsPTP are read through the model, so swapping the model must
                // refresh them too.
                RaisePropertyChanged("TimeSource");
                RaisePropertyChanged("IsPTP");
            }
        }

        public int TimeSource
        {
            // This needs the model to be set; the constructor's Load does that before any binding
            // reads it.
            get { return Synchronization.TimeSource; }
            set
            {
                // IsPTP is raised with it so the PTP fields appear or hide as soon as the choice
                // changes.
                Synchronization.TimeSource = value;
                RaisePropertyChanged("TimeSource");
                RaisePropertyChanged("IsPTP");
            }
        }

        /// <summary>
        /// The PTP settings are shown only for the PTP source.
        /// </summary>
        public bool IsPTP { get { return TimeSource == (int)TimeSourceType.PTP; } }

        #endregion

        public TimeSourceViewModel()
        {
            Load();
        }

        #region Public Methods

        protected override void OkClick()
        {
            try
            {
                // This throws on a bad value; the exception's Data may carry the ParameterName of
                // the field to focus.
                Synchronization.ValidateTimeSource();
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("Invalid time source parameter: {0}", ex.Data["ParameterName"]));
                GetService<IMessageBoxService>().ShowErrorMessage(Properties.Resources.Invalid_Parameter);
                // A number the model cannot read names no field; the timeout is the one free
                // number box then.
                RaiseSetFocusRequested(ex.Data.Contains("ParameterName") ? ex.Data["ParameterName"].ToString() : "AnnounceReceiptTimeout");
                return;
            }

            // This is reached only when validation threw nothing, so no invalid value is saved.
            Synchronization.SaveTimeSource();
            RaiseEditEnded();
        }

        #endregion

        protected override void Load()
        {
            // The model is loaded fully before it is assigned, so the setter's one round of change
            // notifications already shows the loaded values.
            Synchronization synch = new Synchronization();
            synch.LoadTimeSource();
            Synchronization = synch;
        }
    }
}
