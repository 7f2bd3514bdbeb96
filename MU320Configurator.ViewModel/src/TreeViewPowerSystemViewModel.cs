using Components.Base.ViewModel;
using MU320Configurator.Model;
using MU320Configurator.Objects;
using MU320Configurator.Util;
using System.Collections.Generic;
using System.Linq;

namespace MU320Configurator.ViewModel
{
    /// <summary>
    /// Tree of the power system tab: one node per analog device (MU01, MU02) of the active
    /// configuration, named by its instance and described by its board.
    /// </summary>
    public class TreeViewPowerSystemViewModel : ControlViewModelBase
    {
        public List<SampledValuesHierarchicalObjectViewModel> Items { get; private set; }

        public TreeViewPowerSystemViewModel()
        {
            Items = LoadAnalogDevices().Select(device => new SampledValuesHierarchicalObjectViewModel(device)).ToList();
        }

        /// <summary>
        /// The analog devices the active configuration holds, e.g. "MU01" described as
        /// "MU01 (Slot G - Board P1)".
        /// </summary>
        internal static List<SampledValuesHierarchicalObject> LoadAnalogDevices()
        {
            List<SampledValuesHierarchicalObject> devices = new List<SampledValuesHierarchicalObject>();
            if (Parameters.ActiveConfiguration == null)
                return devices;

            foreach (string ldInst in Constants.SampledValuesLDevices)
            {
                if (Parameters.ActiveConfiguration.GetLDevice(ldInst) != null)
                    devices.Add(new SampledValuesHierarchicalObject { Text = ldInst, BoardDescription = Utility.GetSlotDescription(ldInst, Parameters.ActiveConfiguration.Model) });
            }

            return devices;
        }
    }
}
