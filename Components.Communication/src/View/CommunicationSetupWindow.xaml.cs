using System.Windows;
using Components.Communication.Objects;
using Components.Communication.Util;
using Services;

namespace Components.Communication.View
{
    /// <summary>
    /// Edits the communication settings: the protocol, the device IP address and the serial line.
    /// OK saves them and closes with true; Cancel closes with false and keeps them.
    /// </summary>
    public partial class CommunicationSetupWindow : Window
    {
        /// <summary>
        /// The two numbers are the calling program's help topics for the window; this program
        /// ships no help file, so they are not shown.
        /// </summary>
        public CommunicationSetupWindow(int helpTopic, int serialHelpTopic)
        {
            InitializeComponent();

            radio_SSH.IsChecked = Settings.Protocol == CommunicationProtocol.SSH;
            radio_Serial.IsChecked = Settings.Protocol == CommunicationProtocol.SERIE;
            textbox_IpAddress.Text = Settings.IpAddress;
        }

        /// <summary>
        /// Offers the change of the serial line's speed, data bits, parity and stop bits or not;
        /// the protocol and the COM port can be chosen either way.
        /// </summary>
        public void ChangeSerialCommConfigEnabled(bool enabled)
        {
            serialSettings.combobox_Speed.IsEnabled = enabled;
            serialSettings.combobox_DataBits.IsEnabled = enabled;
            serialSettings.combobox_Parity.IsEnabled = enabled;
            serialSettings.combobox_StopBits.IsEnabled = enabled;
        }

        private void button_Ok_Click(object sender, RoutedEventArgs e)
        {
            bool serial = radio_Serial.IsChecked == true;
            string ipAddress = textbox_IpAddress.Text.Trim();

            if ((!serial && !Components.Base.Util.Utility.ValidateIpAddress(ipAddress)) || (serial && !serialSettings.IsValid))
            {
                IMessageBoxService messageBox = ServiceContainer.Instance.GetService<IMessageBoxService>();
                if (messageBox != null)
                    messageBox.ShowErrorMessage(Components.Base.Properties.Resources.Invalid_Parameter);
                return;
            }

            Settings.Protocol = serial ? CommunicationProtocol.SERIE : CommunicationProtocol.SSH;
            Settings.IpAddress = ipAddress;
            if (serialSettings.IsEnabled)
                serialSettings.Save();

            DialogResult = true;
        }
    }
}
