using Components.Base.ViewModel;
using Components.GOOSE.Model;
using IEC61850.SCL;
using MU320Configurator.Model;
using Properties = MU320Configurator.Util.Properties;

namespace MU320Configurator.ViewModel
{
    /// <summary>
    /// Tree of the GOOSE and report tab: datasets, GOOSE subscription, GOOSE publication and
    /// reports. It hands each editor the parts of the active configuration it works on.
    /// </summary>
    public class TreeViewReportGooseViewModel : ControlViewModelBase
    {
        #region Labels

        public string DatasetLabel { get { return Properties.Resources.DataSets; } }
        public string GooseReceiveLabel { get { return Properties.Resources.Goose_Subscription; } }
        public string GooseTransmitLabel { get { return Properties.Resources.Goose_Publisher; } }
        public string ReportLabel { get { return Properties.Resources.Report; } }

        #endregion

        #region Properties

        public OpenSCL.Object ActiveSCLObject { get { return Parameters.ActiveConfiguration.SCLObject; } }

        /// <summary>
        /// Name of the dataset that the driver keeps for its default GOOSE.
        /// </summary>
        public string DefaultDatasetName { get { return Parameters.ActiveDriver.DataSetName; } }

        public int AllowedDatasetMaxAttributes { get { return Parameters.ActiveDriver.AllowedDatasetMaxAttributes; } }

        public int AllowedDatasetMaxNumber { get { return Parameters.ActiveDriver.AllowedDatasetMaxNumber; } }

        public tServiceConfReportControl ConfReportControl { get { return Parameters.ActiveConfiguration.ConfReportControl(); } }

        #endregion

        #region Public Methods

        public tLDevice GetDevice(string ldInst)
        {
            return Parameters.ActiveConfiguration.GetLDevice(ldInst);
        }

        /// <summary>
        /// The subscriptions of the active configuration (its GOOSE references section).
        /// </summary>
        public ExternalReference GetExternalReference()
        {
            return Parameters.ActiveExternalReferences;
        }

        /// <summary>
        /// Flags the configuration as modified after an editor changed it.
        /// </summary>
        public void UpdateStatus()
        {
            Parameters.MustSave = true;
        }

        #endregion
    }
}
