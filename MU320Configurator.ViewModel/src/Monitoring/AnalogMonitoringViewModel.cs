using System;
using System.Collections.Generic;
using System.Linq;
using MU320Configurator.Model;
using MU320Configurator.Util;
using MU320Configurator.Util.Properties;

namespace MU320Configurator.ViewModel.Monitoring
{
    /// <summary>
    /// View model of the analog monitoring window: the phasors of the analog boards (slots G and
    /// H) from "muget analog", read when the window opens and every few seconds while it stays
    /// open, the phases taken relative to a reference channel when one is chosen.
    /// </summary>
    public class AnalogMonitoringViewModel : MonitoringViewModelBase
    {
        #region Members

        /// <summary>
        /// Separates the slot from the channel in a reference phase item, e.g. "G - I1".
        /// </summary>
        private const string REFERENCE_SEPARATOR = " - ";

        private bool showSecondary;
        private List<string> referencePhaseItemSource = new List<string>();

        #endregion

        #region Properties

        /// <summary>
        /// Whether the secondary values are shown beside the primary ones.
        /// </summary>
        public bool ShowSecondary
        {
            get { return showSecondary; }
            set
            {
                showSecondary = value;
                RaisePropertyChanged("ShowSecondary");
                if (OnSecondaryVisibilityUpdated != null)
                    OnSecondaryVisibilityUpdated(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// "None" and a "slot - channel" item for each channel of the slots read.
        /// </summary>
        public List<string> ReferencePhaseItemSource
        {
            get { return referencePhaseItemSource; }
            private set
            {
                referencePhaseItemSource = value;
                RaisePropertyChanged("ReferencePhaseItemSource");
            }
        }

        /// <summary>
        /// The reference phase item chosen; the next read takes the phases relative to it.
        /// </summary>
        public string SelectedReferencePhase { get; set; }

        protected override string ReadErrorMessage
        {
            get { return Resources.Unable_to_read_analog_status_from_device; }
        }

        #endregion

        #region Events

        public event EventHandler OnAnalogStatusUpdated;
        public event EventHandler OnSecondaryVisibilityUpdated;

        #endregion

        #region Constructor

        public AnalogMonitoringViewModel() : base(true)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// The slots whose analog values were read.
        /// </summary>
        public List<string> GetSlotsIds()
        {
            return AnalogStatus.Analog.Slots.Where(slot => slot.HasData).Select(slot => slot.SlotId).ToList();
        }

        public void LoadReferencePhaseItemSource()
        {
            List<string> items = new List<string> { Resources.None };
            foreach (AnalogStatus.SlotStatus slot in AnalogStatus.Analog.Slots.Where(slot => slot.HasData))
                items.AddRange(slot.Channels.Select(channel => slot.SlotId + REFERENCE_SEPARATOR + channel.Phasor));

            ReferencePhaseItemSource = items;
            if (SelectedReferencePhase == null)
                SelectedReferencePhase = Resources.None;
            // The list shows the choice again once its items are there.
            RaisePropertyChanged("SelectedReferencePhase");
        }

        protected override MUResult ReadValues()
        {
            string[] reference = (SelectedReferencePhase ?? string.Empty).Split(new[] { REFERENCE_SEPARATOR }, StringSplitOptions.None);
            bool hasReference = reference.Length == 2;

            return AnalogStatus.ReadAnalogStatus(EquipmentInfo.Cortec, Parameters.CommunicationConnection, "analog", "sudo muget analog > analog",
                hasReference ? reference[0] : null, hasReference ? reference[1] : null);
        }

        protected override void ShowValues()
        {
            if (OnAnalogStatusUpdated != null)
                OnAnalogStatusUpdated(this, EventArgs.Empty);
        }

        #endregion
    }
}
