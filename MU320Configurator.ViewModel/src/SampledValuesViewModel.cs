/*
 * Lets the user edit one sampled value entry picked in a tree, using bindable copies of its
 * fields, and then either saves the edits or removes the entry. The constructor copies each field
 * of the node's SampledValueObject into a property, loads the dataset choices, and sets the
 * warning flag from the count of enabled entries. OkClick removes the entry when Enabled is off.
 * When Enabled is on, it validates the fields, replaces the old entry with a newly built object
 * and stores that object back on the node. CancelClick ends the edit after the user confirms. All
 * store work goes through the one SampledValue instance created in the constructor.
 */
using Components.Base.Util;
using Components.Base.ViewModel;
using Components.Dataset.Model;
using IEC61850.SCL;
using MU320Configurator.Model;
using MU320Configurator.Objects;
using MU320Configurator.Util.Properties;
using Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MU320Configurator.ViewModel
{
    /// <summary>
    ///     Class <c>SampledValuesViewModel</c> Sampled Values View Model class.
    /// </summary>
    public class SampledValuesViewModel : ControlViewModelBase
    {
        #region Properties

        #region Private Variables

        /// <summary>
        /// Created in the constructor from the parent node's Text. Dataset loading, the enabled
        /// count, the name check, removal and saving all go through this one instance, so every
        /// later call depends on the constructor having run.
        /// </summary>
        private SampledValue smv;
        private List<DatasetObject> dataSetItemSource;
        private List<SampledValueObject> sampledValueItemSource;
        private SampledValueObject selectedSampledValue;
        /// <summary>
        /// The tree node being edited. Its Data.SampledValue is read in the constructor and is
        /// replaced by the saved or disabled object in OkClick.
        /// </summary>
        private SampledValuesHierarchicalObjectViewModel selectedSampledValueObj;

        /// <summary>
        /// Set only once, in the constructor, from the enabled-entry count.
        /// </summary>
        private bool visibilityWarningMessage;
        private bool enabled;
        private bool refreshTimeEnable;
        private bool sampleSynchronizedEnable;
        private bool securityEnable;
        private string messageName;
        private string description;
        private string smvID;
        private string dataset;
        private uint smpRate;
        private uint nofASDU;
        private bool multicast;
        private bool dataRef;
        private bool refreshTime;
        private bool sampleRate;
        private bool sampleSynchronized;
        private bool security;
        private string appID;
        private string macAddress;
        private int vlanPriority;
        private string vlanID;
        /// <summary>
        /// Starts false, and the constructor leaves it unchanged.
        /// </summary>
        private bool editEnable = false;

        #endregion


        #region Public Properties

        /// <summary>
        /// Builds "&lt;board description&gt; &lt;separator&gt; &lt;node text&gt; " with a trailing
        /// space. The separator comes from Utility.UnicodeHexToString. It reads through
        /// SelectedSampledValueObj.Parent, so both must be non-null whenever the title is read.
        /// </summary>
        public string TitleLabel => $"{SelectedSampledValueObj.Parent.BoardDescription} {Util.Utility.UnicodeHexToString("2192")} {SelectedSampledValueObj.Text} ";
        public string EnableLabel => Resources.Enable;
        public string MessageNameLabel => Resources.Message_Name;
        public string WarningMessageLabel => Resources.Max_number_of_allowed_SVCB_has_been_exceeded;
        public string DescriptionLabel => Resources.Description;
        public string SVIDLabel => Resources.SV_ID;
        public string DatasetLabel => Resources.DataSet;
        public string MessageTypeLabel => Resources.Message_Type;
        public string NofASDULabel => Resources.Number_Of_ASDUs;
        public string OptionsLabel => Resources.Options;
        public string DataRefLabel => Resources.Data_Ref;
        public string RefreshTimeLabel => Resources.Refresh_Time;
        public string SampleSynchronizedLabel => Resources.Sample_Synchronized;
        public string SampleRateLabel => Resources.Sample_Rate;
        public string SecurityLabel => Resources.Security;
        public string APPIDLabel => Resources.APP_ID;
        public string MACAddressLabel => Resources.MAC_Address;
        public string VLANPriorityLabel => Resources.VLAN_PRIORITY;
        public string VLANIDLabel => Resources.VLAN_ID;

        #region Tooltips

        /// <summary>
        /// The tooltips are fixed display strings. ValidateFields does not check these character
        /// sets.
        /// </summary>
        public string NameIdTooltip => "a-z, A-Z, 0-9, _";
        public string DescriptionTooltip => $"{Resources.Except_Characters}: < , >";
        public string SMVIDTooltip => "a-z, A-Z, 0-9, - _ . \\";
        public string SVIDTooltip => Resources.SMV_ID;
        public string MACAddressTooltip => "0-9, a-f, A-F, -";
        public string VlanIDTooltip => Util.Utility.GetVlanIDTooltip();
        /// <summary>
        /// Formats the bounds as hex, giving "0x4000 - 0x7FFF". These are the same numbers, 16384
        /// and 32767, that ValidateFields enforces on AppID.
        /// </summary>
        public string AppIDTooltip => $"0x{16384:X} - 0x{32767:X}";

        #endregion Tooltips

        #region ItemSource

        /// <summary>
        ///     Sampled Value List
        /// </summary>
        public List<SampledValueObject> SampledValueItemSource
        {
            get => sampledValueItemSource;

            set
            {
                // Replaces the whole list reference and then notifies. Changing items inside the
                // existing list raises no notification here.
                sampledValueItemSource = value;
                RaisePropertyChanged(nameof(SampledValueItemSource));
            }
        }

        /// <summary>
        ///     Dataset List
        /// </summary>
        public List<DatasetObject> DatasetItemSource
        {
            get => dataSetItemSource;

            set
            {
                // Filled once in the constructor from smv.LoadDatasets().
                dataSetItemSource = value;
                RaisePropertyChanged(nameof(DatasetItemSource));
            }
        }

        /// <summary>
        ///     Message Type list
        /// </summary>
        public Dictionary<bool, string> MessageTypeItemSource => new Dictionary<bool, string>
        {
            {
                true, "Multicast"
            }
        };

        /// <summary>
        ///     VLAN Priority List
        /// </summary>
        public List<int> VLANPriorityItemSource => Enumerable.Range(0, 8).ToList();

        #endregion ItemSource

        #region Non-Visibility Properties

        /// <summary>
        ///     Enabled property
        /// </summary>
        public bool RefreshTimeEnable
        {
            get => refreshTimeEnable;

            set
            {
                // The constructor sets this and the two other *Enable flags to false, and no
                // method in this class sets them back to true.
                refreshTimeEnable = value;
                RaisePropertyChanged(nameof(RefreshTimeEnable));
            }
        }
        /// <summary>
        ///     Enabled property
        /// </summary>
        public bool SampleSynchronizedEnable
        {
            get => sampleSynchronizedEnable;

            set
            {
                sampleSynchronizedEnable = value;
                RaisePropertyChanged(nameof(SampleSynchronizedEnable));
            }
        }
        /// <summary>
        ///     Enabled property
        /// </summary>
        public bool SecurityEnable
        {
            get => securityEnable;

            set
            {
                securityEnable = value;
                RaisePropertyChanged(nameof(SecurityEnable));
            }
        }
        public bool EditEnable
        {
            get => editEnable;
            set
            {
                editEnable = value;
                RaisePropertyChanged(nameof(EditEnable));
            }
        }

        /// <summary>
        ///     Selected Sampled Value item
        /// </summary>
        public SampledValueObject SelectedSampledValue
        {
            get => selectedSampledValue;

            set
            {
                // Holds the entry as it was loaded. Edits go to the separate bound properties, so
                // this object is left as loaded until OkClick, and CancelClick discards nothing
                // from it.
                selectedSampledValue = value;
                RaisePropertyChanged(nameof(SelectedSampledValue));
            }
        }

        /// <summary>
        ///     Selected Sampled Value hierarchical object
        /// </summary>
        public SampledValuesHierarchicalObjectViewModel SelectedSampledValueObj
        {
            get => selectedSampledValueObj;

            set
            {
                selectedSampledValueObj = value;
                RaisePropertyChanged(nameof(SelectedSampledValueObj));
            }
        }

        /// <summary>
        /// ECVFM: EditControlVisibilityForMessage
        /// Represents the logic for editing controls visibility for different messages.
        /// </summary>
        public bool EditEnabled => Enabled || (!Enabled && !VisibilityWarningMessage);

        public bool VisibilityWarningMessage
        {
            get => visibilityWarningMessage;

            set
            {
                // Bound to the warning text. It is true only when the constructor's count of other
                // enabled entries is exactly 2.
                visibilityWarningMessage = value;
                RaisePropertyChanged(nameof(VisibilityWarningMessage));
            }
        }

        #endregion Non-Visibility Properties

        #region View

        /// <summary>
        ///     Enabled property
        /// </summary>
        public bool Enabled
        {
            get => enabled;

            set
            {
                enabled = value;
                RaisePropertyChanged(nameof(Enabled));
            }
        }


        /// <summary>
        ///     Messsage Name property
        /// </summary>
        public string MessageName
        {
            get => messageName;

            set
            {
                messageName = value;
                RaisePropertyChanged(nameof(MessageName));
            }
        }

        /// <summary>
        ///     Description property
        /// </summary>
        public string Description
        {
            get => description;

            set
            {
                description = value;
                RaisePropertyChanged(nameof(Description));
            }
        }

        /// <summary>
        ///     SMV ID property
        /// </summary>
        public string SMVID
        {
            get => smvID;

            set
            {
                smvID = value;
                RaisePropertyChanged(nameof(SMVID));
            }
        }

        /// <summary>
        ///     Dataset property
        /// </summary>
        public string Dataset
        {
            get => dataset;

            set
            {
                dataset = value;
                RaisePropertyChanged(nameof(Dataset));
            }
        }

        /// <summary>
        ///     Smp Rate property
        /// </summary>
        public uint SmpRate
        {
            get => smpRate;

            set
            {
                smpRate = value;
                RaisePropertyChanged(nameof(SmpRate));
            }
        }

        /// <summary>
        ///     Nof ASDU property
        /// </summary>
        public uint NofASDU
        {
            get => nofASDU;

            set
            {
                nofASDU = value;
                RaisePropertyChanged(nameof(NofASDU));
            }
        }

        /// <summary>
        ///     Message Type property
        /// </summary>
        public bool MessageType
        {
            // Backed by the field multicast. OkClick copies it to SampledValueObject.Multicast.
            get => multicast;

            set
            {
                multicast = value;
                RaisePropertyChanged(nameof(MessageType));
            }
        }

        /// <summary>
        ///     Data Ref property
        /// </summary>
        public bool DataRef
        {
            get => dataRef;

            set
            {
                dataRef = value;
                RaisePropertyChanged(nameof(DataRef));
            }
        }

        /// <summary>
        ///     Refresh Time property
        /// </summary>
        public bool RefreshTime
        {
            get => refreshTime;

            set
            {
                refreshTime = value;
                RaisePropertyChanged(nameof(RefreshTime));
            }
        }

        /// <summary>
        ///     Sample Rate property
        /// </summary>
        public bool SampleRate
        {
            get => sampleRate;

            set
            {
                sampleRate = value;
                RaisePropertyChanged(nameof(SampleRate));
            }
        }

        /// <summary>
        ///     Sample Synchronized property
        /// </summary>
        public bool SampleSynchronized
        {
            get => sampleSynchronized;

            set
            {
                sampleSynchronized = value;
                RaisePropertyChanged(nameof(SampleSynchronized));
            }
        }

        /// <summary>
        ///     Security property
        /// </summary>
        public bool Security
        {
            get => security;

            set
            {
                security = value;
                RaisePropertyChanged(nameof(Security));
            }
        }

        /// <summary>
        ///     App ID property
        /// </summary>
        public string AppID
        {
            get => appID;

            set
            {
                appID = value;
                RaisePropertyChanged(nameof(AppID));
            }
        }

        /// <summary>
        ///     MAC Address property
        /// </summary>
        public string MACAddress
        {
            get => macAddress;

            set
            {
                macAddress = value;
                RaisePropertyChanged(nameof(MACAddress));
            }
        }

        /// <summary>
        ///     VLAN Priority property
        /// </summary>
        public int VLANPriority
        {
            get => vlanPriority;

            set
            {
                vlanPriority = value;
                RaisePropertyChanged(nameof(VLANPriority));
            }
        }

        /// <summary>
        ///     VLAN ID property
        /// </summary>
        public string VLANID
        {
            get => vlanID;

            set
            {
                vlanID = value;
                RaisePropertyChanged(nameof(VLANID));
            }
        }

        #endregion View
        #endregion Public Properties
        #endregion Properties

        #region Constructor

        /// <summary>
        ///     Constructor of the <c>SampledValuesViewModel</c> class.
        /// </summary>
        public SampledValuesViewModel(SampledValuesHierarchicalObjectViewModel smvObj)
        {
            // Set first because the next steps and TitleLabel read from this node.
            SelectedSampledValueObj = smvObj;

            // The entry being edited. Every field copy below reads from it, so
            // smvObj.Data.SampledValue must not be null.
            SelectedSampledValue = smvObj.Data.SampledValue;

            // The store is keyed by the parent node's Text. Datasets are loaded once here for the
            // dataset list.
            smv = new SampledValue(smvObj.Parent.Text);
            DatasetItemSource = smv.LoadDatasets();

            // Each field is copied into its own property, so edits in the view stay in this view
            // model until OkClick builds a new object from them.
            Enabled = SelectedSampledValue.Enabled;
            MessageName = SelectedSampledValue.MessageName;
            Description = SelectedSampledValue.Description;
            SMVID = SelectedSampledValue.SMVID;
            Dataset = SelectedSampledValue.Dataset;
            // Forced to true whatever value is stored, matching the single entry in
            // MessageTypeItemSource.
            MessageType = true;
            SmpRate = SelectedSampledValue.SmpRate;
            NofASDU = SelectedSampledValue.NofASDU;
            DataRef = SelectedSampledValue.DataRef;
            RefreshTime = SelectedSampledValue.RefreshTime;
            SampleRate = SelectedSampledValue.SampleRate;
            SampleSynchronized = SelectedSampledValue.SampleSynchronized;
            Security = SelectedSampledValue.Security;
            AppID = SelectedSampledValue.AppID;
            MACAddress = SelectedSampledValue.MACAddress;
            VLANPriority = SelectedSampledValue.VLANPriority;
            VLANID = SelectedSampledValue.VLANID;
            // The chained assignment runs right to left and sets all three flags to false.
            SampleSynchronizedEnable = RefreshTimeEnable = SecurityEnable = false;

            // One is subtracted when this entry is enabled. For example, Enabled true with a count
            // of 3 gives 2 and shows the warning. Enabled false with a count of 2 also gives 2 and
            // shows it. Enabled false with a count of 3 gives 3 and does not.
            var numberOfSampledValuesEnabled = Enabled ? smv.GetNumberOfSampledValuesEnabled() - 1 : smv.GetNumberOfSampledValuesEnabled();
            VisibilityWarningMessage = numberOfSampledValuesEnabled == 2;
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        ///     Handles the ok button, ok button is the OkCommand
        /// </summary>
        protected override void OkClick()
        {
            // Disabling skips validation entirely. It marks the loaded object as not enabled,
            // writes it back to the node, and removes it from the store. Any other edits made in
            // the view are dropped on this path.
            if (!Enabled)
            {
                SelectedSampledValue.Enabled = Enabled;
                selectedSampledValueObj.Data.SampledValue = SelectedSampledValue;

                smv.RemoveSampledValue(SelectedSampledValue);
                // Cleared before the edit ends, so the view model no longer holds the entry.
                SelectedSampledValue = null;

                RaiseEditEnded();
                return;
            }


            // On failure ValidateFields has already shown an error and moved focus, so returning
            // here leaves the editor open with nothing changed.
            if (!ValidateFields())
            {
                return;
            }

            if (SelectedSampledValue != null)
            {
                // Checks the new name against the old one before anything is removed. A rejected
                // name leaves the store untouched and focuses the name box.
                if (!smv.ValidateNewMessageName(MessageName, SelectedSampledValue.MessageName))
                {
                    GetService<IMessageBoxService>().ShowErrorMessage(Resources.Invalid_Parameter);
                    RaiseSetFocusRequested("textbox_MessageName");
                    return;
                }
                // The old entry is removed before the replacement is saved, so the store does not
                // hold both the old and new versions.
                smv.RemoveSampledValue(SelectedSampledValue);
            }

            // A new object is built rather than editing the loaded one. Every bound property is
            // copied onto it, including Enabled, which is true on this path.
            var svcb = new SampledValueObject();

            svcb.Enabled = Enabled;
            svcb.MessageName = MessageName;
            svcb.Description = Description;
            svcb.SMVID = SMVID;
            svcb.Dataset = Dataset;
            svcb.Multicast = MessageType;
            svcb.SmpRate = SmpRate;
            svcb.NofASDU = NofASDU;
            svcb.DataRef = DataRef;
            svcb.RefreshTime = RefreshTime;
            svcb.SampleRate = SampleRate;
            svcb.SampleSynchronized = SampleSynchronized;
            svcb.Security = Security;
            svcb.AppID = AppID;
            svcb.MACAddress = MACAddress;
            svcb.VLANPriority = VLANPriority;
            svcb.VLANID = VLANID;
            // Saves the new object through the same store instance that removed the old entry.
            smv.SaveSampledValue(svcb);

            // Points the tree node at the new object so the node reflects the saved values.
            selectedSampledValueObj.Data.SampledValue = svcb;

            SelectedSampledValue = null;

            RaiseEditEnded();


        }

        /// <summary>
        ///     Handles the cancel button, cancel button is the CancelCommand
        /// </summary>
        protected override void CancelClick()
        {
            // On any answer other than Yes, nothing changes and the editor stays open. On Yes the
            // edits are discarded, since no stored object was changed while editing.
            var result = GetService<IMessageBoxService>().ShowQuestionMessage(Resources.Cancel_Edition, false);
            if (result == MessageBoxResult.Yes)
            {
                SelectedSampledValue = null;

                RaiseEditEnded();
            }
        }

        #endregion Public Methods

        #region Validation
        /// <summary>
        /// Checks run in a fixed order and stop at the first failure. Each failure shows the same
        /// Invalid_Parameter error and moves focus to that field's textbox. The method returns true
        /// only if every check passes and the user does not decline the MAC range question.
        /// </summary>
        public bool ValidateFields()
        {
            if (string.IsNullOrEmpty(MessageName))
            {
                GetService<IMessageBoxService>().ShowErrorMessage(Resources.Invalid_Parameter);
                RaiseSetFocusRequested("textbox_MessageName");
                return false;
            }
            else if (string.IsNullOrEmpty(SMVID))
            {
                GetService<IMessageBoxService>().ShowErrorMessage(Resources.Invalid_Parameter);
                RaiseSetFocusRequested("textbox_SMVId");
                return false;
            }
            else if (!Utility.ValidateAppId(AppID) || Convert.ToInt32(AppID, 16) < 16384 || Convert.ToInt32(AppID, 16) > 32767)
            {
                GetService<IMessageBoxService>().ShowErrorMessage(Resources.Invalid_Parameter);
                RaiseSetFocusRequested("textbox_AppId");
                return false;
            }
            else if (!Utility.ValidateMACAddress(MACAddress))
            {
                GetService<IMessageBoxService>().ShowErrorMessage(Resources.Invalid_Parameter);
                RaiseSetFocusRequested("textbox_MacAddress");
                return false;
            }
            else if(!Utility.ValidateVlanId(VLANID))
            {
                GetService<IMessageBoxService>().ShowErrorMessage(Resources.Invalid_Parameter);
                RaiseSetFocusRequested("textbox_VlanId");
                return false;
            }
            else
            {
                // An address outside the recommended range is only a warning. The message shows
                // the range 01-0C-CD-04-00-00 to 01-0C-CD-04-01-FF and asks whether to continue.
                if (Util.Utility.IsMACOutRecommendedRange(MACAddress, false))
                {
                    var message = string.Format(Resources.The_MAC_address_is_outside_the_range_recommended_by_IEC, "01-0C-CD-04-00-00", "01-0C-CD-04-01-FF");

                    var result = GetService<IMessageBoxService>().ShowQuestionMessage($"{message}\n{Resources.Would_you_like_to_continue}", false);

                    // No returns false and focuses the MAC box. Any other answer falls through to
                    // success.
                    if (result == MessageBoxResult.No)
                    {
                        RaiseSetFocusRequested("textbox_MacAddress");
                        return false;
                    }
                }
                
                // Reached only when every earlier check passed and the MAC range question, if it
                // was asked, was not answered No.
                return true;
            }
        }
        #endregion
    }
}
