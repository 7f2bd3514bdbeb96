using System.Collections.Generic;
using System.Linq;
using Components.Base.ViewModel;
using MU320Configurator.Model;
using MU320Configurator.Util;

namespace MU320Configurator.ViewModel.Monitoring
{
    /// <summary>
    /// View model of one slot's binary inputs or outputs in the binary monitoring window: the
    /// state and user label of each of them from the last read, keyed by name (Ind&lt;N&gt;).
    /// </summary>
    public class SlotBinaryComponentViewModel : ControlViewModelBase
    {
        /// <summary>
        /// Width of the name column of a row, beside its user label.
        /// </summary>
        private const int NAME_WIDTH = 100;

        #region Properties

        public IOType Type { get; private set; }
        public string SlotId { get; private set; }
        public string BoardModel { get; private set; }
        public bool HasIO { get; private set; }
        public int UserLabelWidth { get; set; }

        /// <summary>
        /// Width of a row: the name and the user label.
        /// </summary>
        public int StackPanelInWidth
        {
            get { return UserLabelWidth + NAME_WIDTH; }
        }

        public Dictionary<string, bool> StatusData { get; private set; }
        public Dictionary<string, string> UserLabelData { get; private set; }

        #endregion

        #region Constructor

        public SlotBinaryComponentViewModel()
        {
            StatusData = new Dictionary<string, bool>();
            UserLabelData = new Dictionary<string, string>();
        }

        #endregion

        #region Methods

        public void Load(IOType type, string slotId)
        {
            Type = type;
            SlotId = slotId;
            UpdateStatus();
        }

        /// <summary>
        /// Takes the slot's states and labels from the last read of its type.
        /// </summary>
        public void UpdateStatus()
        {
            BinaryStatus.SlotStatus slot = (Type == IOType.BinaryInput ? BinaryStatus.BI.Slots : BinaryStatus.BO.Slots)
                .FirstOrDefault(o => o.SlotId == SlotId);
            HasIO = slot != null && slot.HasIO && slot.indList != null;
            if (HasIO)
            {
                BoardModel = slot.BoardModel;
                StatusData = slot.indList.ToDictionary(o => o.Name, o => o.IsOn);
                UserLabelData = slot.indList.ToDictionary(o => o.Name, o => o.UserLabel);
            }
            RaisePropertyChanged(string.Empty);
        }

        #endregion
    }
}
