/*
 * Adds PRP network redundancy settings and a report section to the Ethernet port settings of the
 * base class. The redundancy values live in the NetworkRedundancyConfiguration of the active
 * configuration's private parameters. LoadNetworkRedundancy copies them into the properties,
 * converting units and formats for display, and SaveNetworkRedundancy converts them back and
 * replaces that block. LoadPDFSection fills the properties through these load methods and turns
 * them into report sections. All three methods log and swallow their exceptions.
 */
using MU320Configurator.Objects;
using MU320Configurator.Util;
using NLog;
using OpenSCL;
using System;
using System.Collections.Generic;
using System.Resources;
using System.Xml.Serialization;

namespace MU320Configurator.Model
{
    public class MU320Communication : Components.Communication.Model.Communication
    {
        private static Logger logger = LogManager.GetLogger("MU320Configurator.Model.Communication");

        public Components.Communication.Util.NetworkRedundancyType NetworkRedundancy { get; set; }
        public int Profile { get; set; }
        public string MulticastAddress { get; set; }
        public string LifeCheckInterval { get; set; }
        public string EntryForgetTime { get; set; }
        public string NodeRebootInterval { get; set; }
        public string VLAN { get; set; }
        public bool DuplicateDiscard { get; set; }
        public bool TransparentReception { get; set; }

        /// <summary>
        /// Report labels for Profile: 0 is default, 1 is custom. Any other value makes the lookup
        /// in LoadPDFSection throw, which ends the report early.
        /// </summary>
        private Dictionary<int, string> SourceProfile = new Dictionary<int, string>()
        {
            { 0, Util.Properties.Resources.Default },
            { 1, Util.Properties.Resources.Custom }
        };

        public void LoadNetworkRedundancy()
        {
            try
            {
                networkRedundancy_t networkRedundancy = Parameters.ActiveConfiguration.PrivateParameters.NetworkRedundancyConfiguration;
                // A missing block, description or item means no redundancy; on that path the PRP
                // properties keep their earlier values.
                if (networkRedundancy != null && networkRedundancy.networkRedundancyDesc != null && networkRedundancy.networkRedundancyDesc.Item != null)
                {
                    // The stored integer is cast straight to the enum, matching the (int) cast
                    // SaveNetworkRedundancy writes.
                    NetworkRedundancy = (Components.Communication.Util.NetworkRedundancyType)networkRedundancy.redundancyType;
                    if (NetworkRedundancy == Components.Communication.Util.NetworkRedundancyType.PRP)
                    {
                        // Cast without a check: a PRP type whose item is of another kind throws,
                        // and the error is logged.
                        prp_redundancy_t prp_redundancy = (prp_redundancy_t)networkRedundancy.networkRedundancyDesc.Item;
                        Profile = prp_redundancy.prpProfile;
                        MulticastAddress = prp_redundancy.multicastAddress;
                        LifeCheckInterval = prp_redundancy.lifeCheckInterval;
                        // Stored in tens of milliseconds, shown in milliseconds: a stored 40
                        // becomes 400.
                        EntryForgetTime = (Convert.ToInt32(prp_redundancy.entryForgetTime) * 10).ToString();
                        NodeRebootInterval = prp_redundancy.nodeRebootInterval;
                        // Decimal text becomes hexadecimal with a 0x prefix: a stored 100 becomes
                        // 0x64. Non-numeric text throws, leaving the properties set before it
                        // changed.
                        VLAN = string.Format("{0}{1:X}", "0x", Convert.ToInt32(prp_redundancy.prpVlan));
                        DuplicateDiscard = prp_redundancy.duplicateDiscard;
                        TransparentReception = prp_redundancy.transparentReception;
                    }
                }
                else NetworkRedundancy = Components.Communication.Util.NetworkRedundancyType.NONE;
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error loading link redundancy parameters.", ex);
            }
        }

        public void SaveNetworkRedundancy()
        {
            try
            {
                // A fresh block each time, so nothing else from the previous block is carried
                // over.
                networkRedundancy_t networkRedundancy = new networkRedundancy_t();
                networkRedundancy.networkRedundancyDesc = new redundancy_types_t();
                // For any other enum value Item stays null.
                switch (NetworkRedundancy)
                {
                    case Components.Communication.Util.NetworkRedundancyType.NONE:
                        none_redundancy_t _none = new none_redundancy_t();
                        networkRedundancy.networkRedundancyDesc.Item = _none;
                        break;
                    case Components.Communication.Util.NetworkRedundancyType.PRP:
                        prp_redundancy_t prp_redundancy = new prp_redundancy_t();
                        // The values of a loaded PRP block are written back. Without one, the new
                        // block keeps its defaults.
                        if (MulticastAddress != null)
                        {
                            prp_redundancy.prpProfile = Profile;
                            prp_redundancy.multicastAddress = MulticastAddress;
                            prp_redundancy.lifeCheckInterval = LifeCheckInterval;
                            prp_redundancy.nodeRebootInterval = NodeRebootInterval;
                            // Base 16 conversion accepts the 0x prefix, so 0x64 is stored as 100,
                            // reversing the load step.
                            prp_redundancy.prpVlan = Convert.ToInt32(VLAN, 16).ToString();
                            prp_redundancy.duplicateDiscard = DuplicateDiscard;
                            prp_redundancy.transparentReception = TransparentReception;
                            // Divides by ten to store the value in units of ten milliseconds, the
                            // reverse of the load step.
                            prp_redundancy.entryForgetTime = (Convert.ToInt32(EntryForgetTime) / 10).ToString();
                        }
                        networkRedundancy.networkRedundancyDesc.Item = prp_redundancy;
                        break;
                }
                networkRedundancy.redundancyType = (int)NetworkRedundancy;
                // The new block replaces the old one before the driver step, so if a later step
                // throws, it is kept but MustSave stays unset.
                Parameters.ActiveConfiguration.PrivateParameters.NetworkRedundancyConfiguration = networkRedundancy;

                // Loads the default ICD as a separate configuration for the driver; its
                // constructor throws if that file's model does not map to MU320.
                Configuration configuration = new Configuration(Constants.DEFAULT_ICD_FILE);
                Parameters.ActiveDriver.SaveLCCHSettings(Parameters.ActiveDriver.ActiveConfiguration, configuration.SCLObject, NetworkRedundancy);
                Parameters.MustSave = true;
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error saving link redundancy parameters.", ex);
            }
        }

        /// <summary>
        /// Load the communication section of the configuration report.
        /// </summary>
        /// <returns>List of objects containing the configuration report fields.</returns>
        public List<PDFSection> LoadPDFSection()
        {
            List<PDFSection> listPDFSection = new List<PDFSection>();
            PDFSection section = new PDFSection();
            Dictionary<string, string> fields = new Dictionary<string, string>();
            PDFFields fieldsSection = new PDFFields();
            try
            {

                // The redundancy section depends on the twelfth character of the part number being
                // B, the same test Configuration applies to the model code.
                bool supportsRedundancy = (Parameters.SelectedPartNumber.Substring(11, 1) == "B");
                if (supportsRedundancy)
                {
                    section.Subtitle = Components.Communication.Properties.Resources.Network_Redundancy;
                    section.Fields = new List<PDFFields>();
                    // NetworkRedundancy is refreshed only here; without redundancy support it
                    // keeps its earlier value, which still decides below whether Ethernet 2 is
                    // listed.
                    LoadNetworkRedundancy();
                    switch (NetworkRedundancy)
                    {
                        case Components.Communication.Util.NetworkRedundancyType.NONE:
                            fields.Add(Components.Communication.Properties.Resources.Network_Redundancy, Components.Communication.Properties.Resources.None);
                            break;
                        case Components.Communication.Util.NetworkRedundancyType.PRP:
                            fields.Add(Components.Communication.Properties.Resources.Network_Redundancy, NetworkRedundancy.ToString());
                            fields.Add(Util.Properties.Resources.Profile, SourceProfile[Profile]);
                            fields.Add(Util.Properties.Resources.Multicast_Address, MulticastAddress);
                            fields.Add(Util.Properties.Resources.Life_Check_Interval, LifeCheckInterval + "s");
                            fields.Add(Util.Properties.Resources.Entry_Forget_Time, EntryForgetTime + "ms");
                            fields.Add(Util.Properties.Resources.Node_Reboot_Interval, NodeRebootInterval + "ms");
                            fields.Add(Util.Properties.Resources.VLAN, VLAN);
                            fields.Add(Util.Properties.Resources.Duplicate_Discard, DuplicateDiscard ? Util.Properties.Resources.Enabled : Util.Properties.Resources.Disabled);
                            fields.Add(Util.Properties.Resources.Transparent_Reception, TransparentReception ? Util.Properties.Resources.Enabled : Util.Properties.Resources.Disabled);
                            break;
                    }

                    fieldsSection.TextFields = fields;
                    section.Fields.Add(fieldsSection);
                    listPDFSection.Add(section);
                    section.AddSpaceAfter = true;

                    // Fresh section, field group and dictionary so the Ethernet 1 entries do not
                    // land in the redundancy section.
                    section = new PDFSection();
                    fieldsSection = new PDFFields();
                    fields = new Dictionary<string, string>();
                }

                section.Subtitle = Components.Communication.Properties.Resources.Ethernet + " 1";
                section.Fields = new List<PDFFields>();

                // Port 1 is index 0; entries the SCL lacks appear as empty strings.
                LoadEthernet(Parameters.ActiveConfiguration.SCLObject, 0);
                fields.Add(Components.Communication.Properties.Resources.IP_Address, IpEthernet);
                fields.Add(Components.Communication.Properties.Resources.Network_Mask, NetworkMask);

                fieldsSection.TitleFields = Components.Communication.Properties.Resources.Ethernet;
                fieldsSection.TextFields = fields;
                section.Fields.Add(fieldsSection);

                //Gateway
                fields = new Dictionary<string, string>();
                // The gateway gets its own field group under its own title, reusing the IP address
                // label.
                fields.Add(Components.Communication.Properties.Resources.IP_Address, IpGateway);

                fieldsSection = new PDFFields();
                fieldsSection.TitleFields = Components.Communication.Properties.Resources.Gateway;
                fieldsSection.TextFields = fields;
                section.Fields.Add(fieldsSection);

                listPDFSection.Add(section);

                // Ethernet 2 is listed only when the redundancy type is NONE.
                if (NetworkRedundancy == Components.Communication.Util.NetworkRedundancyType.NONE)
                {
                    section.AddSpaceAfter = true;

                    section = new PDFSection();
                    fieldsSection = new PDFFields();
                    fields = new Dictionary<string, string>();

                    section.Subtitle = Components.Communication.Properties.Resources.Ethernet + " 2";
                    section.Fields = new List<PDFFields>();

                    // Overwrites the inherited properties with port 2 values, replacing the port 1
                    // values read above.
                    LoadEthernet(Parameters.ActiveConfiguration.SCLObject, 1);
                    fields.Add(Components.Communication.Properties.Resources.IP_Address, IpEthernet);
                    fields.Add(Components.Communication.Properties.Resources.Network_Mask, NetworkMask);

                    fieldsSection.TitleFields = Components.Communication.Properties.Resources.Ethernet;
                    fieldsSection.TextFields = fields;
                    section.Fields.Add(fieldsSection);

                    //Gateway
                    fields = new Dictionary<string, string>();
                    fields.Add(Components.Communication.Properties.Resources.IP_Address, IpGateway);

                    fieldsSection = new PDFFields();
                    fieldsSection.TitleFields = Components.Communication.Properties.Resources.Gateway;
                    fieldsSection.TextFields = fields;
                    section.Fields.Add(fieldsSection);

                    listPDFSection.Add(section);
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error loading the communication section to the configuration report.", ex);
            }
            // After an exception, the sections already added are returned.
            return listPDFSection;
        }
    }
}
