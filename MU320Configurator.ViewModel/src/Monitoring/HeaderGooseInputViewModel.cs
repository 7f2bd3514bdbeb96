using System.Globalization;
using Components.Base.ViewModel;
using MU320Configurator.Model;

namespace MU320Configurator.ViewModel.Monitoring
{
    /// <summary>
    /// View model of the header row of the GOOSE inputs in the binary monitoring window.
    /// </summary>
    public class HeaderGooseInputViewModel : ControlViewModelBase
    {
        /// <summary>
        /// The configuration version of the device, which sets the width of the user labels.
        /// </summary>
        public decimal GetConfigVersion
        {
            get { return decimal.Parse(EquipmentInfo.CfgVer, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture); }
        }

        public int UserLabelWidth { get; set; }
    }
}
