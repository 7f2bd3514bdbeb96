using MU320Configurator.Model;
using NLog;
using Services;
using System;
using Properties = MU320Configurator.Util.Properties;

namespace MU320Configurator.ViewModel
{
    /// <summary>
    /// Editor of the IED identification (model, vendor, versions, names, location). The fields
    /// are edited on an Identification read from the active driver and written back on OK.
    /// </summary>
    public class IdentificationViewModel : EditorViewModelBase
    {
        private static Logger logger = LogManager.GetLogger("ViewModel.IdentificationViewModel");

        private Identification identification;

        #region Labels

        public string TitleLabel { get { return Properties.Resources.Identification; } }
        public string ModelLabel { get { return Properties.Resources.Model; } }
        public string VendorLabel { get { return Properties.Resources.Vendor; } }
        public string HardwareVersionLabel { get { return Properties.Resources.Hardware_Version; } }
        public string FirmwareVersionLabel { get { return Properties.Resources.Firmware_Version; } }
        public string SerialNumberLabel { get { return Properties.Resources.Serial_Number; } }
        public string IdentifierLabel { get { return Properties.Resources.IED_Name; } }
        public string LocationLabel { get { return Properties.Resources.Location; } }
        public string OwnerLabel { get { return Properties.Resources.Owner; } }
        public string ElectricPowerSystemLabel { get { return Properties.Resources.Electric_Power_System; } }
        public string PrimaryOperatorLabel { get { return Properties.Resources.Primary_Operator; } }
        public string SecondaryOperatorLabel { get { return Properties.Resources.Secondary_Operator; } }
        public string MasterResourceIdLabel { get { return Properties.Resources.Master_Resource_Id; } }
        public string LatitudeLabel { get { return Properties.Resources.Latitude; } }
        public string LongitudeLabel { get { return Properties.Resources.Longitude; } }
        public string AltitudeLabel { get { return Properties.Resources.Altitude; } }

        #endregion

        #region Properties

        /// <summary>
        /// The fields being edited; the view binds to its properties.
        /// </summary>
        public Identification Identification
        {
            get { return identification; }
            private set
            {
                identification = value;
                RaisePropertyChanged("Identification");
            }
        }

        #endregion

        public IdentificationViewModel()
        {
            Load();
        }

        #region Public Methods

        /// <summary>
        /// Validates and saves into the active configuration. A rejected field is reported and
        /// focused, and the editor stays open.
        /// </summary>
        protected override void OkClick()
        {
            try
            {
                Identification.Validate();
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("Invalid identification parameter: {0}", ex.Data["ParameterName"]));
                GetService<IMessageBoxService>().ShowErrorMessage(ex.Message);
                // The view names its fields in upper case, e.g. "LATITUDE".
                RaiseSetFocusRequested(Convert.ToString(ex.Data["ParameterName"]).ToUpper());
                return;
            }

            Identification.Save();
            RaiseEditEnded();
        }

        #endregion

        /// <summary>
        /// The stored identification, read from the active driver.
        /// </summary>
        protected override void Load()
        {
            Identification = new Identification();
        }
    }
}
