using System.Linq;
using System.Windows.Controls;
using Components.Communication.Objects;
using Components.Communication.Util;

namespace Components.Communication.View
{
    /// <summary>
    /// The serial line of the settings (COM port number, speed, data bits, parity, stop bits),
    /// shown by the communication setup window and the communication editor.
    /// </summary>
    public partial class SerialSettingsUserControl : UserControl
    {
        public SerialSettingsUserControl()
        {
            InitializeComponent();
            combobox_Speed.ItemsSource = new[] { "9600", "19200", "38400", "57600", "115200" };
            combobox_DataBits.ItemsSource = new[] { "7", "8" };
            combobox_Parity.ItemsSource = Constants.Parity.Keys.ToList();
            combobox_StopBits.ItemsSource = new[] { "1", "2" };
            Load();
        }

        /// <summary>
        /// A COM port number was given.
        /// </summary>
        public bool IsValid
        {
            get
            {
                int port;
                return int.TryParse(textbox_Port.Text, out port) && port > 0;
            }
        }

        public void Load()
        {
            textbox_Port.Text = Settings.Port;
            combobox_Speed.SelectedItem = Settings.Speed;
            combobox_DataBits.SelectedItem = Settings.DataBits;
            combobox_Parity.SelectedItem = Settings.Parity;
            combobox_StopBits.SelectedItem = Settings.StopBits;
        }

        public void Save()
        {
            Settings.Port = textbox_Port.Text.Trim();
            Settings.Speed = (string)combobox_Speed.SelectedItem;
            Settings.DataBits = (string)combobox_DataBits.SelectedItem;
            Settings.Parity = (string)combobox_Parity.SelectedItem;
            Settings.StopBits = (string)combobox_StopBits.SelectedItem;
        }
    }
}
