/*
 * Backs the binary-I/O tree view with display labels, two enable flags and pass-through accessors
 * to the shared static Parameters state. The constructor sets the flags once from the selected
 * part number and leaves both false when there is none. Each property setter raises a change
 * notification so bound controls follow. The remaining methods read the active configuration, the
 * GOOSE input default state and the binary input setting, and UpdateStatus marks the configuration
 * as needing a save.
 */
using Components.Base.ViewModel;
using Components.GOOSE.Model;
using IEC61850.SCL;
using Components.LanguageResources.Properties;
using MU320Configurator.Model;
using MU320Configurator.Util;

namespace MU320Configurator.ViewModel
{
    public class TreeViewBinaryViewModel : ControlViewModelBase
    {
        private bool binaryOutputsEnabled;
        private bool binaryInputsEnabled;

        #region Properties

        public string BinaryOutputsLabel => Resources.Binary_Outputs;
        public string BinaryInputsLabel => Resources.Binary_Inputs;
        public string GooseInputsLabel => Resources.GOOSE_Inputs;

        public bool BinaryOutputsEnabled
        {
            get => binaryOutputsEnabled;
            set
            {
                binaryOutputsEnabled = value;
                RaisePropertyChanged(nameof(BinaryOutputsEnabled));
            }
        }

        public bool BinaryInputsEnabled
        {
            get => binaryInputsEnabled;
            set
            {
                binaryInputsEnabled = value;
                RaisePropertyChanged(nameof(BinaryInputsEnabled));
            }
        }

        #endregion

        public TreeViewBinaryViewModel()
        {
            if (Parameters.SelectedPartNumber != null)
            {
                // The second argument picks the kind: true asks about outputs, false about inputs.
                BinaryOutputsEnabled = Utility.HasDigital(Parameters.SelectedPartNumber, true);
                BinaryInputsEnabled = Utility.HasDigital(Parameters.SelectedPartNumber, false);
            }
        }

        public tLDevice GetDevice(string ldInst) => Parameters.ActiveConfiguration?.GetLDevice(ldInst);

        /// <summary>
        /// Prefers the active configuration's model and falls back to the selected part number,
        /// which may itself be null.
        /// </summary>
        public string Cortec()
        {
            if (Parameters.ActiveConfiguration != null)
                return Parameters.ActiveConfiguration.Model;
            return Parameters.SelectedPartNumber;
        }

        /// <summary>
        /// When no version is set, 6.2 is assumed.
        /// </summary>
        public decimal ConfigVersion()
            => Parameters.ConfigVersion ?? 6.2m;

        /// <summary>
        /// True only for exactly 6, so the 6.2 default yields false.
        /// </summary>
        public bool IsBaseConfigVersion()
            => ConfigVersion() == 6;

        public GooseInputDefaultState GetGooseInputDefaultState()
        {
            return Parameters.ActiveGooseInputDefaultState;
        }

        /// <summary>
        /// The debounce, pickup and dropoff settings of the binary inputs of the active configuration.
        /// </summary>
        public Components.Binary.Model.BinaryInputSetting GetBinaryInputSetting()
        {
            return Parameters.ActiveBinaryInputSetting;
        }

        public void UpdateStatus() => Parameters.MustSave = true;
    }
}
