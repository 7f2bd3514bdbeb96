using Components.Base.ViewModel;
using Components.Dataset.Model;
using MU320Configurator.Model;
using MU320Configurator.Objects;
using Services;
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtility = Components.Base.Util.Utility;
using Properties = MU320Configurator.Util.Properties;

namespace MU320Configurator.ViewModel
{
    /// <summary>
    /// Editor of the GOOSE control blocks the CTRL device publishes. A block of the list is opened
    /// for editing, and OK replaces it in the configuration, or removes it when it is no longer
    /// enabled.
    /// </summary>
    public class GOOSETransmitViewModel : ControlViewModelBase
    {
        #region Private Members

        /// <summary>
        /// GOOSE APPIDs lie from 0x0000 to 0x3FFF (IEC 61850-8-1).
        /// </summary>
        private const int MAX_APP_ID = 0x3FFF;

        private GOOSE goose;
        private List<GOOSETransmitObject> gooseTransmitItemSource;
        private List<DatasetObject> datasetItemSource;
        private GOOSETransmitObject selectedGooseTransmit;
        private GOOSETransmitObject gooseTransmit;
        /// <summary>
        /// The block opened for editing; the list's selection may move while it is edited.
        /// </summary>
        private GOOSETransmitObject editedGooseTransmit;

        #endregion

        #region Labels

        public string TitleLabel { get { return Properties.Resources.Goose_Publisher; } }
        public string EnableLabel { get { return Properties.Resources.Enable; } }
        public string MessageNameLabel { get { return Properties.Resources.Message_Name; } }
        public string DescriptionLabel { get { return Properties.Resources.Description; } }
        public string GooseIDLabel { get { return Properties.Resources.Goose_ID; } }
        public string DatasetLabel { get { return Properties.Resources.DataSet; } }
        public string APPIDLabel { get { return Properties.Resources.APP_ID; } }
        public string MACAddressLabel { get { return Properties.Resources.MAC_Address; } }
        public string VLANPriorityLabel { get { return Properties.Resources.VLAN_PRIORITY; } }
        public string VLANIDLabel { get { return Properties.Resources.VLAN_ID; } }
        public string MinimumTimeLabel { get { return Properties.Resources.Minimum_Time; } }
        public string MaximumTimeLabel { get { return Properties.Resources.Maximum_Time; } }
        public string EncodingLabel { get { return Properties.Resources.Encoding; } }
        public string OkLabel { get { return Properties.Resources.Ok; } }
        public string CancelLabel { get { return Properties.Resources.Cancel; } }
        public string AppIDTooltip { get { return string.Format("0x{0:X4} - 0x{1:X4}", 0, MAX_APP_ID); } }
        public string VlanIDTooltip { get { return Util.Utility.GetVlanIDTooltip(); } }

        /// <summary>
        /// Range of the minimum time of the block being edited, e.g. "20 - 20 ms".
        /// </summary>
        public string MinimumTimeTooltip
        {
            get
            {
                if (GooseTransmit == null)
                    return string.Empty;
                int[] limits = MinimumTimeLimits(GooseTransmit.MessageName);
                return string.Format("{0} - {1} ms", limits[0], limits[1]);
            }
        }

        #endregion

        #region ItemSource

        /// <summary>
        /// The blocks of the device, and the driver's default block, disabled, when the device
        /// lacks it.
        /// </summary>
        public List<GOOSETransmitObject> GooseTransmitItemSource
        {
            get { return gooseTransmitItemSource; }
            set
            {
                gooseTransmitItemSource = value;
                RaisePropertyChanged("GooseTransmitItemSource");
            }
        }

        public List<DatasetObject> DatasetItemSource
        {
            get { return datasetItemSource; }
            set
            {
                datasetItemSource = value;
                RaisePropertyChanged("DatasetItemSource");
            }
        }

        public List<int> VLANPriorityItemSource { get { return Enumerable.Range(0, 8).ToList(); } }

        /// <summary>
        /// Fixed-offset encoding (true) or BER (false).
        /// </summary>
        public Dictionary<bool, string> EncodingItemSource
        {
            get { return new Dictionary<bool, string> { { false, Properties.Resources.BER }, { true, Properties.Resources.Fixed } }; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The block selected in the list.
        /// </summary>
        public GOOSETransmitObject SelectedGooseTransmit
        {
            get { return selectedGooseTransmit; }
            set
            {
                selectedGooseTransmit = value;
                RaisePropertyChanged("SelectedGooseTransmit");
            }
        }

        /// <summary>
        /// A copy of the selected block, edited by the view until OK or Cancel.
        /// </summary>
        public GOOSETransmitObject GooseTransmit
        {
            get { return gooseTransmit; }
            set
            {
                gooseTransmit = value;
                RaisePropertyChanged("GooseTransmit");
                RaisePropertyChanged("MinimumTimeTooltip");
                RaisePropertyChanged("EditEnable");
            }
        }

        /// <summary>
        /// A block is open for editing.
        /// </summary>
        public bool EditEnable
        {
            get { return GooseTransmit != null; }
        }

        #endregion

        public GOOSETransmitViewModel()
        {
            goose = new GOOSE(Parameters.ActiveConfiguration.GetLDevice("CTRL"));
            DatasetItemSource = DatasetModel.LoadDatasets(Parameters.ActiveConfiguration.GetLDevice("CTRL"));
            GooseTransmitItemSource = goose.LoadGOOSETransmit();
        }

        #region Public Methods

        /// <summary>
        /// Opens the selected block for editing.
        /// </summary>
        public void EditGooseTransmit()
        {
            if (SelectedGooseTransmit == null)
                return;

            editedGooseTransmit = SelectedGooseTransmit;
            GooseTransmit = Copy(SelectedGooseTransmit);
            RaiseEditStarted();
        }

        /// <summary>
        /// Removes a block that was disabled. Otherwise validates the fields and replaces the block
        /// in the configuration; a rejected field is reported and focused and the block is kept.
        /// </summary>
        protected override void OkClick()
        {
            if (GooseTransmit == null)
                return;

            bool inDevice = editedGooseTransmit.Enabled;

            if (!GooseTransmit.Enabled)
            {
                if (inDevice && !goose.RemoveGOOSETransmit(editedGooseTransmit))
                {
                    GetService<IMessageBoxService>().ShowErrorMessage(Properties.Resources.Error_removing_Goose_Publisher);
                    return;
                }
                EndEdit();
                return;
            }

            if (!ValidateFields())
                return;

            // The new name must be free; the block keeps its own, also the driver's default block
            // when it is enabled again. A block not yet in the device must also fit under the
            // driver's maximum number of blocks.
            if (!goose.ValidateNewMessageName(GooseTransmit.MessageName, editedGooseTransmit.MessageName))
            {
                GetService<IMessageBoxService>().ShowErrorMessage(Properties.Resources.Invalid_Parameter);
                RaiseSetFocusRequested("textbox_MessageName");
                return;
            }
            if (!inDevice && !goose.ValidateNewGooseControlBlock())
            {
                GetService<IMessageBoxService>().ShowErrorMessage(Properties.Resources.Max_number_of_allowed_goose_control_block_has_been_exceeded);
                return;
            }

            if ((inDevice && !goose.RemoveGOOSETransmit(editedGooseTransmit)) || !goose.SaveGOOSETransmit(GooseTransmit))
            {
                GetService<IMessageBoxService>().ShowErrorMessage(Properties.Resources.Error_saving_Goose_Publisher);
                return;
            }

            EndEdit();
        }

        protected override void CancelClick()
        {
            if (GetService<IMessageBoxService>().ShowQuestionMessage(Properties.Resources.Cancel_Edition, false) == MessageBoxResult.Yes)
            {
                GooseTransmit = null;
                RaiseEditEnded();
            }
        }

        #endregion

        #region Validation

        /// <summary>
        /// Checks the fields in order and stops at the first one that fails, naming its text box.
        /// </summary>
        public bool ValidateFields()
        {
            string field = null;
            int[] limits = MinimumTimeLimits(GooseTransmit.MessageName);

            if (string.IsNullOrEmpty(GooseTransmit.MessageName))
                field = "textbox_MessageName";
            else if (string.IsNullOrEmpty(GooseTransmit.GooseID))
                field = "textbox_GooseId";
            else if (string.IsNullOrEmpty(GooseTransmit.Dataset))
                field = "combobox_Dataset";
            else if (!BaseUtility.ValidateAppId(GooseTransmit.AppID) || Convert.ToInt32(GooseTransmit.AppID, 16) > MAX_APP_ID)
                field = "textbox_AppId";
            else if (!BaseUtility.ValidateMACAddress(GooseTransmit.MACAddress))
                field = "textbox_MacAddress";
            else if (!BaseUtility.ValidateVlanId(GooseTransmit.VLANID))
                field = "textbox_VlanId";
            else if (GooseTransmit.MinimumTime < limits[0] || GooseTransmit.MinimumTime > limits[1])
                field = "textbox_MinTime";
            else if (GooseTransmit.MaximumTime < GooseTransmit.MinimumTime)
                field = "textbox_MaxTime";

            if (field != null)
            {
                GetService<IMessageBoxService>().ShowErrorMessage(Properties.Resources.Invalid_Parameter);
                RaiseSetFocusRequested(field);
                return false;
            }

            // A well formed MAC address outside the range IEC recommends for GOOSE may be kept.
            if (Util.Utility.IsMACOutRecommendedRange(GooseTransmit.MACAddress, true))
            {
                string message = string.Format(Properties.Resources.The_MAC_address_is_outside_the_range_recommended_by_IEC, "01-0C-CD-01-00-00", "01-0C-CD-01-01-FF");
                if (GetService<IMessageBoxService>().ShowQuestionMessage(string.Format("{0}\n{1}", message, Properties.Resources.Would_you_like_to_continue), false) == MessageBoxResult.No)
                {
                    RaiseSetFocusRequested("textbox_MacAddress");
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The driver's default block is a fast GOOSE with its own range for the minimum time.
        /// </summary>
        private int[] MinimumTimeLimits(string messageName)
        {
            if (string.Equals(messageName, Parameters.ActiveDriver.GSEControlName, StringComparison.OrdinalIgnoreCase))
                return new[] { Parameters.ActiveDriver.FastGooseMinimumTimeLimit, Parameters.ActiveDriver.FastGooseMaximumTimeLimit };

            return new[] { Parameters.ActiveDriver.NormalGooseMinimumTimeLimit, Parameters.ActiveDriver.NormalGooseMaximumTimeLimit };
        }

        private void EndEdit()
        {
            GooseTransmitItemSource = goose.LoadGOOSETransmit();
            SelectedGooseTransmit = null;
            GooseTransmit = null;
            RaiseEditEnded();
        }

        private static GOOSETransmitObject Copy(GOOSETransmitObject source)
        {
            return new GOOSETransmitObject
            {
                MessageName = source.MessageName,
                Description = source.Description,
                GooseID = source.GooseID,
                Dataset = source.Dataset,
                Enabled = source.Enabled,
                AppID = source.AppID,
                MACAddress = source.MACAddress,
                VLANPriority = source.VLANPriority,
                VLANID = source.VLANID,
                MinimumTime = source.MinimumTime,
                MaximumTime = source.MaximumTime,
                Encoding = source.Encoding
            };
        }

        #endregion
    }
}
