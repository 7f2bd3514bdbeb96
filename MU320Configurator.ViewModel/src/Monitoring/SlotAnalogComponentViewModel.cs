using System.Collections.Generic;
using System.Linq;
using Components.Base.ViewModel;
using MU320Configurator.Model;

namespace MU320Configurator.ViewModel.Monitoring
{
    /// <summary>
    /// View model of one analog slot in the analog monitoring window: the values of its channels
    /// from the last read, each keyed by the channel's id.
    /// </summary>
    public class SlotAnalogComponentViewModel : ControlViewModelBase
    {
        #region Members

        private bool showSecondary;

        #endregion

        #region Properties

        public string SlotId { get; private set; }
        public string BoardModel { get; private set; }
        public Dictionary<int, double> PrimaryData { get; private set; }
        public Dictionary<int, string> PhasorData { get; private set; }
        public Dictionary<int, double> PhaseData { get; private set; }
        public Dictionary<int, double> SecondaryData { get; private set; }
        public Dictionary<int, string> QualityData { get; private set; }
        public Dictionary<int, double> NominalSecondaryData { get; private set; }

        public bool ShowSecondary
        {
            get { return showSecondary; }
            set
            {
                showSecondary = value;
                RaisePropertyChanged("ShowSecondary");
            }
        }

        #endregion

        #region Constructor

        public SlotAnalogComponentViewModel()
        {
            PrimaryData = new Dictionary<int, double>();
        }

        #endregion

        #region Methods

        public void Load(string slotId)
        {
            SlotId = slotId;
            UpdateStatus();
        }

        /// <summary>
        /// Takes the slot's values from the last read; false, with the values kept, when the read
        /// gave none for the slot.
        /// </summary>
        public bool UpdateStatus()
        {
            AnalogStatus.SlotStatus slot = AnalogStatus.Analog.Slots.FirstOrDefault(o => o.SlotId == SlotId);
            if (slot == null || !slot.HasData)
                return false;

            BoardModel = slot.BoardModel;
            PrimaryData = slot.Channels.ToDictionary(o => o.Id, o => o.PrimaryValue);
            PhasorData = slot.Channels.ToDictionary(o => o.Id, o => o.Phasor);
            PhaseData = slot.Channels.ToDictionary(o => o.Id, o => o.Phase);
            SecondaryData = slot.Channels.ToDictionary(o => o.Id, o => o.SecondaryValue);
            QualityData = slot.Channels.ToDictionary(o => o.Id, o => o.Quality);
            NominalSecondaryData = slot.Channels.ToDictionary(o => o.Id, o => o.NominalSecondary);
            RaisePropertyChanged(string.Empty);
            return true;
        }

        #endregion
    }
}
