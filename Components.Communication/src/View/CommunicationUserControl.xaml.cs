using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Components.Base.ViewModel;
using Components.Communication.Util;
using IEC61850.SCL;
using Services;

namespace Components.Communication.View
{
    /// <summary>
    /// Edits the Ethernet ports of a configuration (IP address, network mask and gateway of each
    /// "Ethernet_n" access point), its network redundancy when the device offers it, and shows
    /// the serial line of the settings. OK writes the ports into the SCL and raises DataUpdated;
    /// the host binds <see cref="NetworkRedundancy"/> and saves it then.
    /// </summary>
    public partial class CommunicationUserControl : Components.Base.View.EditorUserControl
    {
        public static readonly DependencyProperty NetworkRedundancyProperty = DependencyProperty.Register(
            "NetworkRedundancy", typeof(NetworkRedundancyType), typeof(CommunicationUserControl),
            new FrameworkPropertyMetadata(NetworkRedundancyType.NONE, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (o, e) => ((CommunicationUserControl)o).ShowRedundancy()));

        public event EventHandler<ParameterEventArgs> DataUpdated;

        private OpenSCL.Object activeSCLObject;
        private OpenSCL.Object defaultSCLObject;
        private List<KeyValuePair<string, Model.Communication>> ports = new List<KeyValuePair<string, Model.Communication>>();
        private List<tLN> noRedundancyLCCHs = new List<tLN>();
        private List<tLN> prpLCCHs = new List<tLN>();
        private bool loading;
        private NetworkRedundancyType openedRedundancy;

        public CommunicationUserControl()
        {
            InitializeComponent();
            combobox_Redundancy.ItemsSource = new[] { NetworkRedundancyType.NONE, NetworkRedundancyType.PRP };
            EditStarted += (s, e) => openedRedundancy = NetworkRedundancy;
        }

        /// <summary>
        /// Redundancy of the ports: with PRP both ports form one network, set on Ethernet 1.
        /// </summary>
        public NetworkRedundancyType NetworkRedundancy
        {
            get { return (NetworkRedundancyType)GetValue(NetworkRedundancyProperty); }
            set { SetValue(NetworkRedundancyProperty, value); }
        }

        #region Public methods

        /// <summary>
        /// Shows the ports of the configuration.
        /// </summary>
        public void Load(OpenSCL.Object sclObject)
        {
            activeSCLObject = sclObject;
            LoadPorts();
        }

        /// <summary>
        /// The configuration template of the device: its access points are the ports shown.
        /// </summary>
        public void SetDefaultConfiguration(OpenSCL.Object sclObject)
        {
            defaultSCLObject = sclObject;
            LoadPorts();
        }

        public void ChangeSerialConfigEnabled(bool enabled)
        {
            serialSettings.IsEnabled = enabled;
        }

        /// <summary>
        /// Offers the choice of redundancy; the lists are the channel supervision nodes (LCCH) the
        /// configuration gets without redundancy and with PRP.
        /// </summary>
        public void EnableNetworkRedundancy(List<tLN> noRedundancyLCCHs, List<tLN> prpLCCHs)
        {
            this.noRedundancyLCCHs = noRedundancyLCCHs ?? new List<tLN>();
            this.prpLCCHs = prpLCCHs ?? new List<tLN>();
            groupbox_Redundancy.Visibility = Visibility.Visible;
            ShowRedundancy();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Shows again the ports the configuration holds and the redundancy the edit opened with
        /// (the one OK saved, after OK).
        /// </summary>
        protected override void Reload()
        {
            SetCurrentValue(NetworkRedundancyProperty, openedRedundancy);
            LoadPorts();
        }

        private void LoadPorts()
        {
            OpenSCL.Object portsObject = defaultSCLObject ?? activeSCLObject;
            int count = portsObject != null && portsObject.Configuration.Communication != null && portsObject.Configuration.Communication.SubNetwork != null
                ? portsObject.Configuration.Communication.SubNetwork.Length : 0;

            ports = new List<KeyValuePair<string, Model.Communication>>();
            for (int index = 0; index < count && activeSCLObject != null; index++)
            {
                Model.Communication port = new Model.Communication();
                port.LoadEthernet(activeSCLObject, index);
                ports.Add(new KeyValuePair<string, Model.Communication>(string.Format("{0} {1}", Properties.Resources.Ethernet, index + 1), port));
            }

            ShowRedundancy();
        }

        /// <summary>
        /// Shows the redundancy chosen, its LCCH nodes and the ports it leaves to set.
        /// </summary>
        private void ShowRedundancy()
        {
            bool prp = NetworkRedundancy == NetworkRedundancyType.PRP;
            loading = true;
            combobox_Redundancy.SelectedItem = NetworkRedundancy;
            loading = false;
            textblock_LCCH.Text = string.Join(", ", (prp ? prpLCCHs : noRedundancyLCCHs).Select(o => o.prefix + o.lnClass + o.inst));
            itemscontrol_Ports.ItemsSource = prp ? ports.Take(1).ToList() : ports;
        }

        private bool Validate()
        {
            IEnumerable<Model.Communication> shown = ((IEnumerable<KeyValuePair<string, Model.Communication>>)itemscontrol_Ports.ItemsSource).Select(o => o.Value);
            return shown.All(o => Base.Util.Utility.ValidateIpAddress(o.IpEthernet) && Base.Util.Utility.ValidateIpAddress(o.NetworkMask)
                && (string.IsNullOrEmpty(o.IpGateway) || Base.Util.Utility.ValidateIpAddress(o.IpGateway)))
                && (!serialSettings.IsEnabled || serialSettings.IsValid);
        }

        #endregion

        #region Events

        private void textbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Texts set while the ports are shown are no edition; typing in a focused box is.
            if (e.OriginalSource is TextBox textBox && textBox.IsKeyboardFocusWithin)
                StartEdit();
        }

        private void combobox_Redundancy_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (loading || combobox_Redundancy.SelectedItem == null)
                return;

            StartEdit();
            SetCurrentValue(NetworkRedundancyProperty, (NetworkRedundancyType)combobox_Redundancy.SelectedItem);
        }

        private void button_Ok_Click(object sender, RoutedEventArgs e)
        {
            if (!Validate())
            {
                IMessageBoxService messageBox = ServiceContainer.Instance.GetService<IMessageBoxService>();
                if (messageBox != null)
                    messageBox.ShowErrorMessage(Base.Properties.Resources.Invalid_Parameter);
                return;
            }

            foreach (var port in (IEnumerable<KeyValuePair<string, Model.Communication>>)itemscontrol_Ports.ItemsSource)
                port.Value.SaveEthernet(activeSCLObject, ports.IndexOf(port));
            if (serialSettings.IsEnabled)
                serialSettings.Save();

            DataUpdated?.Invoke(this, new ParameterEventArgs(NetworkRedundancy));
            openedRedundancy = NetworkRedundancy;
            EndEdit();
        }

        private void button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            EndEdit();
        }

        #endregion
    }
}
