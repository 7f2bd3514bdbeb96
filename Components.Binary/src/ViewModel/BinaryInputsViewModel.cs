/*
 * Builds the editable list of binary inputs for one logical device and writes edits back into the
 * shared BinaryInputSetting. Load takes the BININ node's data objects whose names begin with Ind
 * and keeps those that match the requested indexes. It fills their timing either from fixed
 * base-configuration values or from the matching BinaryInputN settings entry. Save, run on OK,
 * saves each row, copies its timing into that entry and raises status, data and edit-ended events.
 * Load must run before Save, which walks Data. This class never calls BinaryInputSetting.Save, so
 * writing to the private section is left to the caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Components.Base.ViewModel;
using Components.Base.Objects;
using Services;
using NLog;
using IEC61850.SCL;
using Components.LanguageResources;
using Components.Binary.Model;
using Components.Base.Util;

namespace Components.Binary.ViewModel
{
    public class BinaryInputsViewModel : ControlViewModelBase
    {
        #region Private Members

        private static Logger logger = LogManager.GetLogger(typeof(BinaryInputsViewModel).ToString());

        #endregion

        #region Public Members

        /// <summary>
        /// Contains the Binary Inputs list
        /// </summary>
        public ObservableCollection<BinaryInput> Data
        {
            get;
            private set;
        }

        /// <summary>
        /// Contains the Binary Inputs settings data
        /// </summary>
        public BinaryInputSetting BinarySettings
        {
            get;
            private set;
        }

        /// <summary>
        /// Label for the Binary Inputs
        /// </summary>
        public string BinaryInputLabel
        {
            get
            {
                return Components.LanguageResources.Properties.Resources.Binary_Input;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public BinaryInputsViewModel()
        {
            
        }

        #endregion
        
        #region Public Methods

        /// <summary>
        /// Parses the Binary Inputs data from the IED definition
        /// </summary>
        public void Load(tLDevice parentDevice, int[] inputs, string title, bool isBaseCfgVersion, BinaryInputSetting binarySettings)
        {
            // Starts empty so that a device with no BININ node falls through to the count check
            // below.
            List<tDOI> binaryInputs = new List<tDOI>();
            // Replaced on every call before any check, so after an early return Data is an empty
            // collection, not the previous list.
            Data = new ObservableCollection<BinaryInput>();

            // Stored before validation, so it is set even when Load returns early.
            this.BinarySettings = binarySettings;

            try
            {
                if (inputs == null)
                {
                    logger.Error(string.Format("There are no Binary Inputs indexes in {0}.", title));
                    return;
                }

                if (parentDevice == null)
                {
                    logger.Error("Parent device of Binary Inputs does not exist.");
                    return;
                }

                // Gets the BININ logical node from the given LDevice
                tLN bininLN = parentDevice.LN.FirstOrDefault(o => o.lnType == "BININ");

                if (bininLN != null)
                {
                    // Gets the Ind Binary Inputs 
                    binaryInputs = bininLN.DOI.Where(o =>
                        o.name.StartsWith("Ind")
                        )
                        .ToList();
                }

                if (binaryInputs.Count == 0)
                {
                    logger.Error(string.Format("There is no Binary Inputs in configuration [lnType = '{0}'].", "BININ"));
                    return;
                }

                // Build the Binary Inputs available
                int pos = 1;
                // Rows follow the order of inputs, and pos counts only added rows: inputs {2, 5,
                // 7} with no Ind5 give rows 1 - Ind2 and 2 - Ind7.
                foreach (int i in inputs)
                {
                    string doiName = string.Format("{0}{1}", "Ind", i);

                    tDOI binaryDescr = binaryInputs.FirstOrDefault(o => o.name == doiName);

                    if (binaryDescr != null)
                    {
                        // Base configuration ignores stored settings and passes 0 and 1 in the
                        // enable and time positions the settings branch uses, so every input
                        // starts disabled with time 1.
                        if (isBaseCfgVersion)
                        {
                            Data.Add(new BinaryInput(binaryDescr, i, 0, 1, 0, 1, 0, 1)
                            {
                                Input = string.Format("{0} - {1}", pos++, binaryDescr.name)
                            });
                        }
                        else if (BinarySettings.BinaryInputSettings != null)
                        {
                            // An index without a BinaryInputN entry gets no row, even when its Ind
                            // object exists.
                            tBinaryInput binaryInput = (tBinaryInput)Utility.GetPropValue(BinarySettings.BinaryInputSettings, "BinaryInput" + i);

                            if (binaryInput != null)
                            {
                                Data.Add(new BinaryInput(binaryDescr, i, binaryInput.debounceEnable, binaryInput.debounceTime, binaryInput.pickupEnable, binaryInput.pickupTime, binaryInput.dropoffEnable, binaryInput.dropoffTime)
                                {
                                    Input = string.Format("{0} - {1}", pos++, binaryDescr.name)
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Rows added before the exception stay in Data.
                logger.Error(string.Format("Error loading Binary inputs data: [{0}]", ex.Message));
            }
        }

        #endregion

        #region Override Members

        /// <summary>
        /// Saves data when OK button is pressed
        /// </summary>
        public void Save()
        {
            try
            {
                // Saves each Binary Input and updates its settings
                foreach (var item in Data)
                {
                    // The row's own Save runs before its timing is copied; an exception here stops
                    // the loop, and rows earlier in the loop keep their changes.
                    item.Save();

                    if (BinarySettings != null && BinarySettings.BinaryInputSettings != null)
                    {
                        tBinaryInput binaryInput = (tBinaryInput)Utility.GetPropValue(BinarySettings.BinaryInputSettings, "BinaryInput" + item.Index);

                        if (binaryInput != null)
                        {
                            // Compared before the copy below overwrites the stored values, e.g.
                            // stored debounce 11 and edited 20 sets TimeChanged; only times count,
                            // so toggling an enable flag alone leaves it false.
                            item.TimeChanged = item.DebounceTime.Value != binaryInput.debounceTime ||
                                item.PickupTime.Value != binaryInput.pickupTime ||
                                item.DropoffTime.Value != binaryInput.dropoffTime;

                            binaryInput.debounceTime = item.DebounceTime.Value;
                            // Enabled is stored as 1 or 0, the same encoding the settings element
                            // is read with.
                            binaryInput.debounceEnable = item.DebounceTime.Enabled ? 1 : 0;
                            binaryInput.pickupTime = item.PickupTime.Value;
                            binaryInput.pickupEnable = item.PickupTime.Enabled ? 1 : 0;
                            binaryInput.dropoffTime = item.DropoffTime.Value;
                            binaryInput.dropoffEnable = item.DropoffTime.Enabled ? 1 : 0;
                        }
                    }
                }

                // Update events fire only if some row changed its label or a time; EditEnded fires
                // on every save that gets this far.
                if (Data.FirstOrDefault(o => o.UserLabelChanged || o.TimeChanged) != null)
                {
                    RaiseUpdateStatus(string.Empty);
                    RaiseDataUpdated(true);
                }

                RaiseEditEnded();
            }
            catch (Exception ex)
            {
                // On failure EditEnded is not raised; a ParameterName entry in the exception's
                // Data, upper-cased, names the field to focus.
                GetService<IMessageBoxService>().ShowErrorMessage(ex.Message);

                if (ex.Data.Contains("ParameterName"))
                {
                    RaiseSetFocusRequested(ex.Data["ParameterName"].ToString().ToUpper());
                }
            }
        }

        /// <summary>
        /// Defines what to do when OkButton is pressed.
        /// </summary>
        protected override void OkClick()
        {
            // Calls the save method
            Save();
        }

        #endregion
    }
}
