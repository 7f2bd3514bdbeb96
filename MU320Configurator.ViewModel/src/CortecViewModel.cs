using Components.Base.ViewModel;
using MU320Configurator.Model;
using MU320Configurator.Util;
using Services;
using Properties = MU320Configurator.Util.Properties;

namespace MU320Configurator.ViewModel
{
    /// <summary>
    /// View model of the dialog where a new configuration starts: the user enters the part number
    /// (cortec) of the merging unit, and then picks a configuration version in the dialog this one
    /// opens.
    /// </summary>
    public class CortecViewModel : ControlViewModelBase
    {
        #region Private Members

        /// <summary>
        /// Length of an MU320 part number, the same that opening a configuration requires.
        /// </summary>
        private const int PART_NUMBER_LENGTH = 25;

        private string selectedPartNumber;

        #endregion

        #region Labels

        public string TitleLabel { get { return Properties.Resources.Create_new_configuration; } }
        public string CortecLabel { get { return Properties.Resources.Cortec; } }
        public string OkLabel { get { return Properties.Resources.Ok; } }
        public string CancelLabel { get { return Properties.Resources.Cancel; } }

        #endregion

        #region Properties

        /// <summary>
        /// The part number as entered.
        /// </summary>
        public string SelectedPartNumber
        {
            get { return selectedPartNumber; }
            set
            {
                selectedPartNumber = value;
                RaisePropertyChanged("SelectedPartNumber");
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The rule of every configuration the program opens: 25 characters whose equipment type
        /// is MU320.
        /// </summary>
        public bool IsSelectedPartNumberValid()
        {
            return !string.IsNullOrEmpty(SelectedPartNumber) &&
                   SelectedPartNumber.Length == PART_NUMBER_LENGTH &&
                   Utility.GetEquipmentTypeFromCortec(SelectedPartNumber) == "MU320";
        }

        /// <summary>
        /// True when the part number lacks binary inputs or binary outputs, which the user must
        /// confirm before going on.
        /// </summary>
        public bool VerifyInputs()
        {
            return !Utility.HasDigital(SelectedPartNumber, false) || !Utility.HasDigital(SelectedPartNumber, true);
        }

        /// <summary>
        /// Asks whether to go on without binary inputs or outputs; true on Yes.
        /// </summary>
        public bool ShowQuestionMessage()
        {
            return GetService<IMessageBoxService>().ShowQuestionMessage(Properties.Resources.Do_you_want_to_continue_without_inputs_or_outputs_configured, false) == MessageBoxResult.Yes;
        }

        public void ShowErrorMessage(string message)
        {
            GetService<IMessageBoxService>().ShowErrorMessage(message);
        }

        /// <summary>
        /// The part number the new configuration's template is generated for.
        /// </summary>
        public void SetSelectedPartNumber()
        {
            Parameters.SelectedPartNumber = SelectedPartNumber;
        }

        /// <summary>
        /// The version whose driver generates the template.
        /// </summary>
        public void SetSelectedConfigVersion(decimal configVersion)
        {
            Parameters.ConfigVersion = configVersion;
        }

        /// <summary>
        /// Closes the dialog with a positive result, so the start window opens the new
        /// configuration.
        /// </summary>
        public void Close()
        {
            RaiseCloseRequested(true);
        }

        #endregion
    }
}
