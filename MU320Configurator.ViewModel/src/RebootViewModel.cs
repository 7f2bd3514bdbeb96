using Components.Base.ViewModel;
using MU320Configurator.Model;
using MU320Configurator.Util.Properties;
using Services;

namespace MU320Configurator.ViewModel
{
    /// <summary>
    /// View model of the reboot tool: after the user confirms, and logs in as ADM unless the
    /// connection already is ADM's, it asks the device to restart ("sudo user_reboot").
    /// </summary>
    public class RebootViewModel : DeviceToolViewModelBase
    {
        #region Methods

        /// <summary>
        /// The Execute button.
        /// </summary>
        protected override void OkClick()
        {
            if (GetService<IMessageBoxService>().ShowQuestionMessage(string.Format("{0}\n{1}",
                Resources.The_device_will_be_restarted, Resources.Do_you_want_to_continue), false) != MessageBoxResult.Yes)
                return;

            // Another user's connection, or none, sends the user through the login as ADM first.
            bool openConnection = Parameters.CommunicationConnection == null || !Parameters.IsConnected || Parameters.CommunicationConnection.User != "ADM".ToLower();
            if (openConnection && !LoggedIn("ADM", Resources.Unable_to_restart_the_device))
                return;

            // The device goes down: the session ends, and the next action logs in again.
            Run(openConnection, false, Resources.Restarting_the_device_please_wait, () => Transfer.RebootEquipment(Parameters.CommunicationConnection),
                Resources.The_device_is_being_started, Resources.Unable_to_restart_the_device,
                () => Mediator.NotifyColleagues(ViewModelMessages.DeviceDisconnected, this));
        }

        #endregion
    }
}
