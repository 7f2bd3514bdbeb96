using Components.Base.ViewModel;
using Services;
using System.Collections.Generic;
using Properties = MU320Configurator.Util.Properties;

namespace MU320Configurator.ViewModel
{
    /// <summary>
    /// Base of the editors of one section of the active configuration (identification, time
    /// source, local time, mode and behaviour, simulation, VT fuse failure, power system,
    /// debouncing): the editor works on the section as Load read it, OK saves it, and Cancel,
    /// once the user confirms, drops the edits by loading the section again.
    /// </summary>
    public abstract class EditorViewModelBase : ControlViewModelBase
    {
        #region Labels

        public string OkLabel { get { return Properties.Resources.Ok; } }
        public string CancelLabel { get { return Properties.Resources.Cancel; } }

        #endregion

        /// <summary>
        /// Choice that leaves a binary input unassigned, as the models store it.
        /// </summary>
        private const string NO_INPUT = "---";

        /// <summary>
        /// The binary inputs by number, with the choice of none first.
        /// </summary>
        protected static Dictionary<string, string> InputsWithNone(Dictionary<string, string> inputs)
        {
            Dictionary<string, string> items = new Dictionary<string, string> { { NO_INPUT, NO_INPUT } };
            if (inputs != null)
            {
                foreach (var input in inputs)
                    items[input.Key] = input.Value;
            }
            return items;
        }

        /// <summary>
        /// Reads the section from the active configuration into the editor.
        /// </summary>
        protected abstract void Load();

        /// <summary>
        /// Ends the edition only when the user answers Yes; the editor then shows the section as
        /// the configuration holds it.
        /// </summary>
        protected override void CancelClick()
        {
            if (GetService<IMessageBoxService>().ShowQuestionMessage(Properties.Resources.Cancel_Edition, false) == MessageBoxResult.Yes)
            {
                Load();
                RaiseEditEnded();
            }
        }
    }
}
