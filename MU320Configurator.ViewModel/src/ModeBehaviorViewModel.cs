using MU320Configurator.Model;
using System.Collections.Generic;
using Properties = MU320Configurator.Util.Properties;

namespace MU320Configurator.ViewModel.Objects
{
    /// <summary>
    /// Editor of the mode of each logical device (BASE, MU01, MU02, CTRL) and of how the BASE mode
    /// is controlled (remotely or by two binary inputs). The resulting behaviour of each device
    /// follows its mode and the BASE mode.
    /// </summary>
    public class ModeBehaviorViewModel : EditorViewModelBase
    {
        private ModeBehavior modeBehavior;

        #region Labels

        public string TitleLabel { get { return Properties.Resources.Mod_Beh; } }
        public string LogicalDeviceLabel { get { return Properties.Resources.Logical_Device; } }
        public string ModeLabel { get { return Properties.Resources.Mode; } }
        public string BehaviorLabel { get { return Properties.Resources.Behavior; } }
        public string ControlModeLabel { get { return Properties.Resources.BaseLDControlMode; } }
        public string RemoteControlLabel { get { return Properties.Resources.By_MMS; } }
        public string BinaryControlLabel { get { return Properties.Resources.By_Binary_Inputs; } }
        public string BinaryInputsLabel { get { return Properties.Resources.Binary_Inputs_to_control_LD_BASE_mode; } }
        public string TestLabel { get { return Properties.Resources.Test; } }
        public string BlockedLabel { get { return Properties.Resources.Blocked; } }

        #endregion

        #region ItemSource

        /// <summary>
        /// The modes the active driver allows, by name.
        /// </summary>
        public List<string> ModeItemSource { get { return modeBehavior.EnabledModesName; } }

        /// <summary>
        /// The binary inputs of the CTRL device by number, with the choice of none first.
        /// </summary>
        public Dictionary<string, string> InputItemSource { get { return InputsWithNone(modeBehavior.DigitalInputs); } }

        #endregion

        #region Properties

        public bool IsMU01Enabled { get { return modeBehavior.IsMU01Enabled; } }
        public bool IsMU02Enabled { get { return modeBehavior.IsMU02Enabled; } }
        public bool IsCTRLEnabled { get { return modeBehavior.IsCTRLEnabled; } }

        /// <summary>
        /// The BASE mode is set here only under remote control.
        /// </summary>
        public bool IsBASEEnabled { get { return modeBehavior.IsBASEEnabled; } }

        // Every setter refreshes all bindings, since each behaviour follows the BASE mode.
        public string BASEMode { get { return modeBehavior.BASEMode; } set { modeBehavior.BASEMode = value; RaisePropertyChanged(string.Empty); } }
        public string MU01Mode { get { return modeBehavior.MU01Mode; } set { modeBehavior.MU01Mode = value; RaisePropertyChanged(string.Empty); } }
        public string MU02Mode { get { return modeBehavior.MU02Mode; } set { modeBehavior.MU02Mode = value; RaisePropertyChanged(string.Empty); } }
        public string CTRLMode { get { return modeBehavior.CTRLMode; } set { modeBehavior.CTRLMode = value; RaisePropertyChanged(string.Empty); } }

        public string BASEBehavior { get { return modeBehavior.BASEBehavior; } }
        public string MU01Behavior { get { return modeBehavior.MU01Behavior; } }
        public string MU02Behavior { get { return modeBehavior.MU02Behavior; } }
        public string CTRLBehavior { get { return modeBehavior.CTRLBehavior; } }

        public bool IsBinaryControlChecked { get { return modeBehavior.IsBinaryControlChecked; } set { modeBehavior.IsBinaryControlChecked = value; RaisePropertyChanged(string.Empty); } }
        public bool IsRemoteControlChecked { get { return modeBehavior.IsRemoteControlChecked; } set { modeBehavior.IsRemoteControlChecked = value; RaisePropertyChanged(string.Empty); } }

        public string TestInput { get { return modeBehavior.TestInput; } set { modeBehavior.TestInput = value; RaisePropertyChanged("TestInput"); } }
        public string BlockedInput { get { return modeBehavior.BlockedInput; } set { modeBehavior.BlockedInput = value; RaisePropertyChanged("BlockedInput"); } }

        #endregion

        public ModeBehaviorViewModel()
        {
            Load();
        }

        #region Public Methods

        protected override void OkClick()
        {
            modeBehavior.SaveModBeh();
            RaiseEditEnded();
        }

        #endregion

        protected override void Load()
        {
            modeBehavior = new ModeBehavior();
            modeBehavior.LoadModBeh();
            RaisePropertyChanged(string.Empty);
        }
    }
}
