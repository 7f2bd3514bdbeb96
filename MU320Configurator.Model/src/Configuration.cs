/*
 * Wraps one MU320 SCL configuration file for the configurator. The constructor parses the file and
 * rejects it unless its model code maps to the MU320 equipment type; it then builds the unit list
 * and the private parameters and renames a template IED. Read-only properties read addresses,
 * naming and model data straight from the parsed SCL object. The private parameters are held as an
 * object between load and save, and SaveFile serializes them back into the REASON_PARAMETERS
 * private block before writing the SCL. Several steps read or write shared state in the static
 * Parameters class, such as the active configuration, its version and the MustSave flag.
 */
using IEC61850.SCL;
using MU320Configurator.Objects;
using MU320Configurator.Util;
using NLog;
using OpenSCL;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace MU320Configurator.Model
{
    public class Configuration
    {
        #region Private Members

        private static Logger logger = LogManager.GetLogger("Business.Configuration");

        #endregion

        #region Properties
        public string FileName { get; private set; }
        public OpenSCL.Object SCLObject { get; private set; }
        public Dictionary<string, string> UnitsItemSource { get; private set; }
        public reasonparameters_t PrivateParameters { get; private set; }
        /// <summary>
        /// True when the loaded file has the same file name, directory ignored, as
        /// Parameters.SelectedICD. SaveFile with activeConfig moves FileName, so saving under
        /// another name turns this false.
        /// </summary>
        public bool NewConfig
        {
            get
            {
                return Path.GetFileName(FileName) == Path.GetFileName(Parameters.SelectedICD);
            }
        }

        public string IPAddress
        {
            get
            {
                // Takes the first P of type IP in access point Ethernet_1 of the first subnetwork;
                // IPAddress2 does the same with Ethernet_2 of the second. Only a missing access
                // point yields an empty string.
                tConnectedAP ied = SCLObject.Configuration.Communication.SubNetwork[0].ConnectedAP.FirstOrDefault(o => o.apName == "Ethernet_1");
                if (ied != null) return ied.Address.P.Where(o => o.type == "IP").ToList()[0].Value;
                else return "";
            }
        }

        public string IPAddress2
        {
            get
            {
                tConnectedAP ied = SCLObject.Configuration.Communication.SubNetwork[1].ConnectedAP.FirstOrDefault(o => o.apName == "Ethernet_2");
                if (ied != null) return ied.Address.P.Where(o => o.type == "IP").ToList()[0].Value;
                else return "";
            }
        }
        public string IEDName { get { return ((tNaming)SCLObject.Devices[0]).name; } }
        /// <summary>
        /// Uses the invariant culture and allows only a decimal point, so "2.1" gives 2.1 on any
        /// locale, while a sign or surrounding spaces make Parse throw.
        /// </summary>
        public decimal ConfigVersion { get { return Decimal.Parse(SCLObject.Devices[0].configVersion, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture); } }
        /// <summary>
        /// Model and Vendor read the first Val of the DA named model or vendor in the DOType with
        /// id PhyNam.
        /// </summary>
        public string Model 
        {
            get
            {
                tDOType doType = SCLObject.Configuration.DataTypeTemplates.DOType.FirstOrDefault(o => o.id == "PhyNam");
                return ((tAbstractDataAttribute)doType.DA.FirstOrDefault(o => o.name == "model")).Val[0].Value;
            }
        }
        public string Vendor
        {
            get
            {
                tDOType doType = SCLObject.Configuration.DataTypeTemplates.DOType.FirstOrDefault(o => o.id == "PhyNam");
                return ((tAbstractDataAttribute)doType.DA.FirstOrDefault(o => o.name == "vendor")).Val[0].Value;
            }
        }

        #endregion

        #region Constructors

        public Configuration(string fileName)
        {
            FileName = fileName;
            SCLObject = new OpenSCL.Object(fileName, "Ed2");

            // The model code must map to MU320 before anything else is loaded; otherwise the error
            // is logged with the file name and an exception stops construction.
            if (!string.IsNullOrEmpty(Model) && Util.Utility.GetEquipmentTypeFromCortec(Model) == "MU320")
            {
                LoadCollections();
                // When the file has no usable private block, this calls Model.Substring(11, 1), so
                // the model code needs at least twelve characters.
                LoadPrivateParameters();

                // A template IED (TEMPLATE in any letter case) is renamed MU320, and every
                // connected access point of every subnetwork gets the same iedName.
                if (((tNaming)SCLObject.Devices[0]).name.ToUpper() == "TEMPLATE")
                {
                    ((tNaming)SCLObject.Devices[0]).name = "MU320";
                    foreach (tSubNetwork subnetwork in SCLObject.Configuration.Communication.SubNetwork)
                    {
                        foreach (tConnectedAP ap in subnetwork.ConnectedAP)
                            ap.iedName = "MU320";
                    }
                }
            }
            else
            {
                logger.Error(string.Format("{0} [{1}]", Util.Properties.Resources.Configuration_not_supported, fileName));
                throw new Exception(Util.Properties.Resources.Configuration_not_supported);
            }
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Retrieves a private section from the active configuration.
        /// </summary>
        /// <param name="name">Name of the private section.</param>
        /// <returns>Section found</returns>
        public tPrivate GetPrivateSection(string name)
        {
            tPrivate config;
            try
            {
                // The section type is upper-cased but name is not, so only an upper-case name such
                // as REASON_PARAMETERS can match. Null when nothing matches or the lookup throws.
                config = SCLObject.Devices[0].Private.FirstOrDefault(o => o.type.ToUpper() == name);
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("Private section '{0}' not found: [{1}]", name, ex.Message));
                config = null;
            }
            return config;
        }

        /// <summary>
        /// Add new private section to active configuration.
        /// </summary>
        /// <param name="section">Section to be added.</param>
        public void AddPrivateSection(tPrivate section)
        {
            try
            {
                // Concat builds a new array with the section at the end. If this throws, for
                // example on a null Private array, the failure is only logged and the section is
                // not added.
                SCLObject.Devices[0].Private = SCLObject.Devices[0].Private.Concat(new List<tPrivate>() { section }).ToArray();
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("Unable to add the private section '{0}' on active configuration: [{1}]", section.type, ex.Message));
            }
        }

        private void LoadPrivateParameters()
        {
            tPrivate reasonSection = SCLObject.Devices[0].Private.FirstOrDefault(o => o.type.ToUpper() == "REASON_PARAMETERS");
            XmlSerializer ser;
            TextReader tr;
            // Deserializes the XML text of the first Any node. A block without nodes, or whose
            // text contains empty followed by a newline, gets defaults instead.
            if (reasonSection != null && reasonSection.Any.Length > 0 && !reasonSection.Any[0].Value.Contains("empty\n"))
            {
                tr = new StringReader(reasonSection.Any[0].Value);
                ser = new XmlSerializer(typeof(reasonparameters_t));
                PrivateParameters = (reasonparameters_t)ser.Deserialize(tr);
            }
            else
            {
                PrivateParameters = new reasonparameters_t();
                PrivateParameters.TimeSourceConfiguration = new timesource_t();
                PrivateParameters.DigitalConfiguration = new digitalConfiguration_t();
                // The redundancy block is created only when the twelfth character of the model
                // code is B; otherwise it stays null, which LoadNetworkRedundancy treats as no
                // redundancy.
                if(Model.Substring(11,1) == "B")
                    PrivateParameters.NetworkRedundancyConfiguration = new networkRedundancy_t();
                // For configuration version 6, digital inputs default to an 11 ms debounce time
                // with debouncing disabled.
                if (Parameters.ConfigVersion == 6)
                {
                    PrivateParameters.DigitalConfiguration.debouncingTimeMs = 11;
                    PrivateParameters.DigitalConfiguration.debouncingEnable = 0;
                }
            }
        }

        private void SavePrivateParameters()
        {
            tPrivate reasonSection = SCLObject.Devices[0].Private.FirstOrDefault(o => o.type.ToUpper() == "REASON_PARAMETERS");

            // The Specified flags make XmlSerializer write debouncingEnable and debouncingTimeMs;
            // without them both values are left out of the stored XML.
            if (Parameters.ActiveConfiguration != null && Parameters.ActiveConfiguration.ConfigVersion == 6)
            {
                this.PrivateParameters.DigitalConfiguration.debouncingEnableSpecified = true;
                this.PrivateParameters.DigitalConfiguration.debouncingTimeMsSpecified = true;
            }

            // A file without the private block, whose parameters were built at load time, gets a
            // new one. An existing block without text is not rewritten; only an error is logged.
            if (reasonSection == null)
            {
                reasonSection = new tPrivate() { type = "REASON_PARAMETERS", Any = new XmlNode[] { new XmlDocument().CreateTextNode(string.Empty) } };
                AddPrivateSection(reasonSection);
            }

            // Replaces the text of the same first Any node that LoadPrivateParameters reads, so
            // load and save round-trip through that one value.
            if (reasonSection.Any != null && reasonSection.Any.Length > 0)
            {
                XmlSerializer ser1 = new XmlSerializer(typeof(reasonparameters_t));
                StringWriter writer = new StringWriter();
                ser1.Serialize(writer, this.PrivateParameters);
                reasonSection.Any[0].Value = writer.GetStringBuilder().ToString();
            }
            else
            {
                logger.Error("Private Parameters section not found.");
            }
        }

        private void LoadCollections()
        {
            tEnumVal[] tEnumValItems = null;

            if (SCLObject.Configuration.DataTypeTemplates.EnumType.Where(o => o.id == "SIUnit").ToList().Count > 0)
                tEnumValItems = SCLObject.Configuration.DataTypeTemplates.EnumType.Where(o => o.id == "SIUnit").ToList()[0].EnumVal;

            // Maps each ord of the SIUnit enum type to its text, keys compared case-insensitively;
            // duplicate ords, even ones differing only in case, make ToDictionary throw out of the
            // constructor. Without that enum type the dictionary is empty.
            if (tEnumValItems != null)
                UnitsItemSource = tEnumValItems.ToDictionary(g => g.ord, g => g.Value, StringComparer.OrdinalIgnoreCase);
            else UnitsItemSource = new Dictionary<string, string>();
        }

        public tLDevice GetLDevice(string inst)
        {
            tLDevice lDevice = null;
            try
            {
                // Searches the first server of the first access point of the first IED, comparing
                // inst case-insensitively. Null when nothing matches or the path throws, which is
                // logged.
                lDevice = SCLObject.Devices[0].AccessPoint[0].Server.LDevice.FirstOrDefault(o => o.inst.ToUpper() == inst.ToUpper());
            }
            catch (Exception ex)
            {
                logger.ErrorException(Util.Properties.Resources.Error_loading_LDevice + inst + ".", ex);
            }
            return lDevice;
        }

        public List<tLDevice> GetLDevices()
        {
            List<tLDevice> lDevices = null;
            try
            {
                // On failure the result is null, not an empty list.
                lDevices = SCLObject.Devices[0].AccessPoint[0].Server.LDevice.ToList();
            }
            catch (Exception ex)
            {
                logger.ErrorException(Util.Properties.Resources.Error_loading_LDevice + ".", ex);
            }
            return lDevices;
        }

        /// <summary>
        /// Saves icd file.
        /// </summary>
        /// <param name="name">File name to be saved.</param>
        /// <param name="activeConfig">True or False.</param>
        /// <param name="savePrivateSections">Save Private Section.</param>
        public void SaveFile(string name, bool activeConfig = true, bool savePrivateSections = true)
        {
            if (savePrivateSections)
            {
                if (Parameters.ActiveStructuredTextConfiguration != null)
                    Parameters.ActiveStructuredTextConfiguration.Save();

                if (Parameters.ActiveExternalReferences != null)
                    Parameters.ActiveExternalReferences.Save();

                // The binary input and GOOSE default state sets are saved only for versions above
                // 6.
                if (Parameters.ConfigVersion > 6)
                {
                    if (Parameters.ActiveBinaryInputSetting != null)
                        Parameters.ActiveBinaryInputSetting.Save();

                    if (Parameters.ActiveGooseInputDefaultState != null)
                        Parameters.ActiveGooseInputDefaultState.Save();
                }
            }

            // Runs whatever savePrivateSections says, so the REASON_PARAMETERS block is rewritten
            // on every save.
            SavePrivateParameters();

            SCLObject.Configuration.Header.toolID = string.Format("{0} - {1}", "MU320 Extended Configurator", Utility.GetSoftwareVersion(true));
            SCLObject.Serialize(name);
            // A copy saved with activeConfig false leaves this object tied to its old file name.
            if (activeConfig) FileName = name;
        }

        /// <summary>
        /// Removes the Measurement Detailed Default Profile from SCL
        /// </summary>
        /// <param name="configuration">Configuration Selected.</param>
        public void RemoveMeasurementProfile(Configuration configuration)
        {
            try
            {
                // Works on the configuration passed in, not this instance, and only when the first
                // access point of the first subnetwork has SMV entries.
                if (configuration != null && configuration.SCLObject.Configuration.Communication.SubNetwork[0].ConnectedAP[0].SMV != null)
                {
                    List<tSMV> ltmSMV = configuration.SCLObject.Configuration.Communication.SubNetwork[0].ConnectedAP[0].SMV.ToList();
                    foreach (string str in Constants.SampledValuesLDevices)
                    {
                        tLDevice lDevice = configuration.GetLDevice(str);

                        if (lDevice != null)
                        {
                            // For each sampled value logical device, drops its control block with
                            // sample rate 256 from LN0, then the SMV entries for that block.
                            tSampledValueControl SMV = lDevice.LN0.SampledValueControl.FirstOrDefault(t => t.smpRate == 256);
                            List<tSampledValueControl> listSMV = lDevice.LN0.SampledValueControl.ToList();
                            listSMV.Remove(SMV);
                            lDevice.LN0.SampledValueControl = listSMV.ToArray();

                            // cbName is upper-cased but the control name is not, so an entry
                            // matches only when the control name is stored in upper case; ldInst
                            // ignores case on both sides.
                            ltmSMV.RemoveAll(t => t.cbName.ToUpper() == ((tNaming)SMV).name && t.ldInst.ToUpper() == lDevice.inst.ToUpper());
                        }
                    }
                    // An exception before this point is logged and skips this write-back, while
                    // LN0 changes made earlier stay.
                    configuration.SCLObject.Configuration.Communication.SubNetwork[0].ConnectedAP[0].SMV = ltmSMV.ToArray();
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error removing measurement profile.", ex);
            }
        }

        /// <summary>
        /// Removes the Daylight Saving Time Dates from SCL
        /// </summary>
        /// <param name="configuration">Configuration Selected.</param>
        public void RemoveDaylightTimeDates(Configuration configuration)
        {
            try
            {
                if (configuration != null)
                {
                    tLDevice lDevice = configuration.GetLDevice("BASE");
                    if (lDevice != null)
                    {
                        // Removes the DOIs TmChgDayTm and TmChgStdTm from the first LTIM node of
                        // the BASE device, then the DOs of the same names from the LTIM node type.
                        List<tDOI> ltdDOI = ((tAnyLN)lDevice.LN.Where(o => o.lnClass == "LTIM").FirstOrDefault()).DOI.ToList();
                        if (ltdDOI != null && ltdDOI.Count > 0)
                        {
                            ltdDOI.RemoveAll(o => o.name == "TmChgDayTm");
                            ltdDOI.RemoveAll(o => o.name == "TmChgStdTm");
                            ((tAnyLN)lDevice.LN.Where(o => o.lnClass == "LTIM").FirstOrDefault()).DOI = ltdDOI.ToArray();
                        }
                    }

                    tLNodeType ltLTIM = configuration.SCLObject.Configuration.DataTypeTemplates.LNodeType.Where(o => o.lnClass == "LTIM").FirstOrDefault();
                    if (ltLTIM != null)
                    {
                        List<tDO> ltdDO = ltLTIM.DO.ToList();
                        ltdDO.RemoveAll(o => o.name == "TmChgDayTm");
                        ltdDO.RemoveAll(o => o.name == "TmChgStdTm");
                        ltLTIM.DO = ltdDO.ToArray();
                    }
                    Parameters.MustSave = true;
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error removing Daylight Saving Time Dates", ex);
            }
        }

        /// <summary>
        /// Adjust the configuration according to the selected configuration
        /// </summary>
        /// <param name="configuration">Service Configuration Selected.</param>
        public void AdjustNewConfiguration(Configuration configuration)
        {
            // Each step catches and logs its own errors, so the second runs even when the first
            // fails.
            RemoveMeasurementProfile(configuration);
            RemoveDaylightTimeDates(configuration);
        }

        public tServiceConfReportControl ConfReportControl()
        {
            return SCLObject.Configuration.IED[0].Services.ConfReportControl;
        }

        #endregion Public Methods
    }
}
