/*
 * Builds, validates and migrates IEC 61850 SCL configurations for the merging-unit device, adding
 * to the shared DriverBase logic. GenerateTemplate copies the default ICD file and tailors it to a
 * part number: it writes the model name, drops or rescales the MU01/MU02 logical devices and sets
 * digital I/O slot options. ValidateFile runs that generation first and then a chain of checks.
 * SaveNewConfiguration either carries identification into a new configuration or, when a firmware
 * version is given, migrates an old configuration in place against the loaded default (SCLObject).
 * Parameter, identification and PDF methods read and write ActiveConfiguration, so it must be
 * assigned before they are called.
 */
namespace MU320DriverBase_6_X
{
    using Components.Dataset.Model;
    using IEC61850.SCL;
    using MU320Configurator.Objects;
    using MU320Configurator.Util;
    using MU320DriverBase;
    using NLog;
    using OpenSCL;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml;
    using NetworkRedundancyType = Components.Communication.Util.NetworkRedundancyType;
    using static Components.IEC61850.Util.SCLObjectManagerBase;
    using resource = MU320Configurator.Util.Properties.Resources;

    public class DriverBase_6_X : DriverBase, IMU320DriverBase
    {
        /// <summary>
        /// Static, so all instances share it; each constructor replaces it, and the most recently
        /// built driver's name is the one used for logging.
        /// </summary>
        static private Logger logger;

        /// <summary>
        /// The configuration being edited. Identification, parameter lookups (GetParameter) and PDF
        /// export all read it, so it must be set before those calls. SCLObject, by contrast, holds
        /// the loaded default.
        /// </summary>
        public OpenSCL.Object ActiveConfiguration
        {
            get;
            set;
        }

        public DriverBase_6_X(string driverName) : base(driverName)
        {
            logger = LogManager.GetLogger(driverName);
            logger.Error(driverName);

        }

        #region ILoadFile and IConfigFile Members

        /// <summary>
        /// Metodo publico que retorna o modelo do equipamento
        /// </summary>
        public string Model
        {
            get
            {
                // Follows DOType "PhyNam" to its DA "model" and returns the first Val. This throws
                // NullReferenceException if the DOType or DA is missing from the loaded template.
                return SCLObject.Configuration.DataTypeTemplates.DOType.FirstOrDefault(o => o.id == "PhyNam").DA.FirstOrDefault(o => o.name == "model").Val[0].Value;
            }
        }

        public override decimal ConfigVersion
        {
            get
            {
                // Formatted as "0.0" with the invariant culture when it is stamped into migrated
                // IEDs; for example, a version of 6 is written as "6.0".
                return base.ConfigVersion;
            }
        }

        public int AllowedDatasetMaxNumber
        {
            get
            {
                // Reads ConfDataSet.max from the first device's Services.
                return Convert.ToInt32(SCLObject.Devices[0].Services.ConfDataSet.max);
            }
        }

        public int AllowedGseControlMaxNumber
        {
            get
            {
                // Reads GOOSE.max from the first device's Services; this caps how many GSE
                // controls may be configured.
                return Convert.ToInt32(SCLObject.Devices[0].Services.GOOSE.max);
            }
        }

        /// <summary>
        /// Returns false only when an exception is caught, such as a part number shorter than 19
        /// characters, a missing PhyNam/model node or a file error. The output file is rewritten
        /// from the tailored document.
        /// </summary>
        public bool GenerateTemplate(string fileName, string partNumber)
        {
            try
            {
                if (Load())
                {
                    // Overwrites any existing file at fileName, then reloads it as XML so that it
                    // can be edited with XPath through the manager's namespace table.
                    System.IO.File.Copy(this.DefaultICDFileName, fileName, true);
                    XmlDocument xmlDoc = Manager.Load(fileName);
                    // Finds DOType id="PhyNam", then its descendant DA name="model" and its Val
                    // child. If the DOType is absent, the second SelectSingleNode is called on
                    // null and the exception is caught below.
                    XmlNode modelNode = xmlDoc.SelectSingleNode(string.Format("//scl:{0}/scl:{1}[@{2}='{3}']", "DataTypeTemplates", "DOType", "id", "PhyNam"), Manager.XMLManager).SelectSingleNode(string.Format("descendant::scl:{0}[@{1}='{2}']/scl:{3}", "DA", "name", "model", "Val"), Manager.XMLManager);
                    if (modelNode != null)
                        modelNode.FirstChild.Value = partNumber;

                    // Resets these process-wide counts on every call, before the slots are
                    // processed: 6 × 16 = 96 inputs and 3 × 16 = 48 outputs.
                    Constants.ACTIVE_BINARY_INPUTS = 6 * 16;
                    Constants.ACTIVE_BINARY_OUTPUTS = 3 * 16;

                    // Characters 15–16 of the part number select the MU01 analogue option. Any
                    // code other than P1, P5 or ME removes the logical device; for example, "P5"
                    // keeps it and sets its ratio maximums from the "P5" entry.
                    string mu01 = partNumber.Substring(15, 2);
                    if (mu01 != "P1" && mu01 != "P5" && mu01 != "ME")
                    {
                        RemoveModule(xmlDoc, "MU01");
                    }
                    else
                    {
                        this.ChangeRatMaxVal(xmlDoc, "MU01", mu01);
                    }

                    // Characters 17–18 choose MU02 in the same way. These are the same positions
                    // later read as inputs G and H, so one code pair drives both the analogue
                    // module and the slot option.
                    string mu02 = partNumber.Substring(17, 2);
                    if (mu02 != "P1" && mu02 != "P5" && mu02 != "ME")
                    {
                        RemoveModule(xmlDoc, "MU02");
                    }
                    else
                    {
                        this.ChangeRatMaxVal(xmlDoc, "MU02", mu02);
                    }

                    // Slots C–H take consecutive two-character codes at offsets 7, 9, 11, 13, 15
                    // and 17; each slot's InputsSlots value (1–6) tells the option setter which
                    // slot it is.
                    string inputC = partNumber.Substring(7, 2);
                    string inputD = partNumber.Substring(9, 2);
                    string inputE = partNumber.Substring(11, 2);
                    string inputF = partNumber.Substring(13, 2);
                    string inputG = partNumber.Substring(15, 2);
                    string inputH = partNumber.Substring(17, 2);

                    this.SetDigitalInputsOutputsOption(xmlDoc, inputC, (int)InputsSlots.C);
                    this.SetDigitalInputsOutputsOption(xmlDoc, inputD, (int)InputsSlots.D);
                    this.SetDigitalInputsOutputsOption(xmlDoc, inputE, (int)InputsSlots.E);
                    this.SetDigitalInputsOutputsOption(xmlDoc, inputF, (int)InputsSlots.F);
                    this.SetDigitalInputsOutputsOption(xmlDoc, inputG, (int)InputsSlots.G);
                    this.SetDigitalInputsOutputsOption(xmlDoc, inputH, (int)InputsSlots.H);

                    // CheckFCDAList returns the document to save, and its result replaces xmlDoc,
                    // so whatever it does to the document is what gets written.
                    xmlDoc = CheckFCDAList(xmlDoc);

                    // CreateText truncates the file copied above before the edited document is
                    // written back.
                    using (System.IO.TextWriter fileStream = System.IO.File.CreateText(fileName))
                    {
                        xmlDoc.Save(fileStream);
                        fileStream.Close();
                    }
                }

                return true;

            }

            catch (Exception ex)
            {
                // Logs the part number together with the exception, then reports failure with
                // false.
                logger.ErrorException(string.Format("Error generating template to {0}", partNumber), ex);
                return false;
            }
        }

        /// <summary>
        /// Numbering starts at 1, so C=1 up to H=6; these integers are what
        /// SetDigitalInputsOutputsOption receives.
        /// </summary>
        protected enum InputsSlots : int
        {
            C = 1,
            D,
            E,
            F,
            G,
            H
        }

        public bool ValidateFile(string fileName, string partNumber)
        {
            // First regenerates the default ICD file for the part number, so that later checks
            // compare against a matching template. The && chain stops at the first failing check
            // and returns false.
            return this.GenerateTemplate(Constants.DEFAULT_ICD_FILE, partNumber) &&
                   this.ValidateSchema(fileName) &&
                   this.ValidateFileChanges(fileName) &&
                   this.ValidateLimits(fileName) &&
                   this.ValidateGoosePublisher(fileName) &&
                   this.ValidateDataSet(fileName);
        }

        public IdentificationObject GetIdentificationParameters()
        {
            // The identification is built from the active configuration and this driver's
            // ConfigVersion.
            return DriverUtility.LoadIdentification(this.ActiveConfiguration, this.ConfigVersion);
        }

        public bool SaveIdentificationParameters(IdentificationObject identification)
        {
            try
            {
                // The new identifier becomes both the IED name and the iedName of every
                // ConnectedAP in every subnetwork, keeping the communication section pointing at
                // the renamed IED.
                this.ActiveConfiguration.Devices[0].name = identification.Identifier;
                foreach (tSubNetwork subNetwork in this.ActiveConfiguration.Configuration.Communication.SubNetwork)
                {
                    foreach (tConnectedAP connectedAP in subNetwork.ConnectedAP)
                    {
                        connectedAP.iedName = identification.Identifier;
                    }
                }
                // Any exception while renaming or saving is logged and reported as false.
                DriverUtility.SaveIdentification(this.ActiveConfiguration, this.ConfigVersion, identification);
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error saving identification parameter", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// With fwVersion set, oldConfig is updated in place to this driver's format, using
        /// newConfig and the loaded default as references. Without it, only identification is
        /// copied into newConfig. Both paths end in MUFileCopyOK unless a step fails.
        /// </summary>
        public MUResult SaveNewConfiguration(OpenSCL.Object oldConfig, OpenSCL.Object newConfig, string cortec, string hwRev, string fwVersion = null)
        {
            try
            {
                if (fwVersion != null)
                {
                    // The GSE entries for GOOSE timing come from the ConnectedAP named
                    // "Ethernet_1" in the first subnetwork.
                    tConnectedAP connectedAP = oldConfig.Configuration.Communication.SubNetwork[0].ConnectedAP.FirstOrDefault(o => o.apName == "Ethernet_1");
                    // The manufacturer of the new configuration is written into the migrated IED and
                    // the vendor and owner fields.
                    string newManufacturer = newConfig.GetIED(0).manufacturer;

                    // Raises every MinTime below NormalGooseMinimumTimeLimit up to that limit,
                    // except for the control block "FastGOOSE1", which keeps its own value.
                    foreach (var gse in connectedAP.GSE)
                    {
                        if (gse.cbName != "FastGOOSE1" && Convert.ToDouble(gse.MinTime.Value) < NormalGooseMinimumTimeLimit)
                        {
                            gse.MinTime.Value = (decimal)NormalGooseMinimumTimeLimit;
                        }
                    }

                    tIED oldIEDNode = oldConfig.GetIED(0);
                    double.Parse(oldIEDNode.configVersion, CultureInfo.InvariantCulture);
                    // Stamps the old IED with this driver's version, "0.0" formatted with the
                    // invariant culture, and gives it the new configuration's manufacturer and
                    // Services.
                    oldIEDNode.configVersion = this.ConfigVersion.ToString("0.0", CultureInfo.InvariantCulture);
                    oldIEDNode.manufacturer = newManufacturer;
                    oldIEDNode.Services = newConfig.GetIED(0).Services;

                    tLDevice devNode = oldIEDNode.AccessPoint[0].Server.LDevice.FirstOrDefault(o => o.inst == "BASE");
                    tLDevice devNode1 = this.SCLObject.GetIED(0).AccessPoint[0].Server.LDevice.FirstOrDefault(o => o.inst == "BASE");
                    // Saves the old BASE Mod.stVal value before the LN0 is replaced, so the user's
                    // mode setting survives the swap below.
                    tDAI mode = devNode.LN0.DOI.FirstOrDefault(o => o.name == "Mod").DAI.FirstOrDefault(o => o.name == "stVal");
                    // BASE's LN0 becomes the loaded default's LN0, and then the saved Mod.stVal
                    // Val is written back onto it.
                    devNode.LN0 = devNode1.LN0;
                    devNode.LN0.DOI.FirstOrDefault(o => o.name == "Mod").DAI.FirstOrDefault(o => o.name == "stVal").Val = mode.Val;

                    tLN clockNode = devNode.LN.FirstOrDefault(o => o.lnClass == "LTIM");
                    tLN clockNode1 = devNode1.LN.FirstOrDefault(o => o.lnClass == "LTIM");
                    tDAI timeQuality = clockNode1.DOI.FirstOrDefault(o => o.name == "TmDT").DAI.FirstOrDefault(o => o.name == "q");
                    // Copies the short address of LTIM.TmDT.q from the default's clock node onto
                    // the old configuration's clock node.
                    clockNode.DOI.FirstOrDefault(o => o.name == "TmDT").DAI.FirstOrDefault(o => o.name == "q").sAddr = timeQuality.sAddr;

                    // MU01 and MU02 are optional. When present, each is brought up to date by
                    // UpdateLDevice, and a failure aborts with MUFileCopyError.
                    tLDevice devNode2 = oldIEDNode.AccessPoint[0].Server.LDevice.FirstOrDefault(o => o.inst == "MU01");
                    if (devNode2 != null)
                    {
                        if (!this.UpdateLDevice(devNode2))
                        {
                            return MUResult.MUFileCopyError;
                        }
                    }
                    tLDevice devNode3 = oldIEDNode.AccessPoint[0].Server.LDevice.FirstOrDefault(o => o.inst == "MU02");
                    if (devNode3 != null)
                    {
                        if (!this.UpdateLDevice(devNode3))
                        {
                            return MUResult.MUFileCopyError;
                        }
                    }
                    tLDevice devNode4 = oldIEDNode.AccessPoint[0].Server.LDevice.FirstOrDefault(o => o.inst == "CTRL");

                    if (devNode4 != null)
                    {
                        if (!this.UpdateLDevice(devNode4))
                        {
                            return MUResult.MUFileCopyError;
                        }
                        List<tDataSet> dataSets = new List<tDataSet>();
                        // When the CTRL datasets do not pass validation against all devices, they
                        // are updated. If that update also fails, the result is
                        // MUCommonConfigurationError rather than a copy error.
                        if (!DatasetModel.ValidateDatasets(devNode4, GetAllDevices(oldConfig), ref dataSets, false))
                        {
                            if (!DatasetModel.UpdateDatasets(dataSets, "CTRL", null, oldConfig))
                            {
                                return MUResult.MUCommonConfigurationError;
                            }
                        }
                    }
                    else 
                    {
                        // When the old IED has no CTRL device, the new configuration's CTRL device
                        // is appended to the old LDevice array.
                        tLDevice ctrlNode = newConfig.GetIED(0).AccessPoint[0].Server.LDevice.FirstOrDefault(o => o.inst == "CTRL");

                        List<tLDevice> tLDeviceList = oldIEDNode.AccessPoint[0].Server.LDevice.ToList();
                        tLDeviceList.Add(ctrlNode);
                        oldIEDNode.AccessPoint[0].Server.LDevice = tLDeviceList.ToArray();
                    }


                    tDOType typeDOI = oldConfig.Configuration.DataTypeTemplates.DOType.FirstOrDefault(o => o.id == "PhyNam");
                    // Updates the software revision in the old PhyNam type. typeDOI keeps pointing
                    // at this old type after the templates are swapped below, so its values can
                    // still be read.
                    DriverUtility.UpdateSwRev(typeDOI, fwVersion);

                    var firmVersion = typeDOI.DA.Where(o => o.name == "model").ToList()[0];
                    // Both vendor and owner take the new manufacturer; "vendor" and "owner" DAs
                    // must exist or indexing [0] throws.
                    typeDOI.DA.Where(o => o.name == "vendor").ToList()[0].Val[0].Value = newManufacturer;
                    typeDOI.DA.Where(o => o.name == "owner").ToList()[0].Val[0].Value = newManufacturer;

                    // The software revision is also updated in the old NamPlt and NamPlt_LSR
                    // types; both ids must be present.
                    DriverUtility.UpdateSwRev(oldConfig.Configuration.DataTypeTemplates.DOType.Where(o => o.id == "NamPlt").ToList()[0], fwVersion);
                    DriverUtility.UpdateSwRev(oldConfig.Configuration.DataTypeTemplates.DOType.Where(o => o.id == "NamPlt_LSR").ToList()[0], fwVersion);

                    // The whole DataTypeTemplates section is replaced by the new configuration's.
                    oldConfig.Configuration.DataTypeTemplates = newConfig.Configuration.DataTypeTemplates;

                    tDA[] oldPhyNamDas = oldConfig.Configuration.DataTypeTemplates.DOType.FirstOrDefault(o => o.id == "PhyNam").DA;
                    // Refills each DA in the new PhyNam type with the value of the same-named DA
                    // from the old type. A name missing from the old type throws, and the
                    // migration ends in MUFileCopyError.
                    for (int index = 0; index < oldPhyNamDas.Length; ++index)
                    {
                        tDA tDANode = oldPhyNamDas[index];
                        tDANode.Val[0].Value = typeDOI.DA.FirstOrDefault(o => o.name == tDANode.name).Val[0].Value;
                    }

                    // Finally, NamPlt.swRev in the new templates is set to the firmware version
                    // passed in.
                    oldConfig.Configuration.DataTypeTemplates.DOType.FirstOrDefault(o => o.id == "NamPlt").DA.FirstOrDefault(o => o.name == "swRev").Val[0].Value = fwVersion;

                    newConfig = oldConfig;
                }
                else
                {
                    try
                    {
                        string identifier = oldConfig.Devices[0].name;
                        // The identifier from the old configuration is carried over to the new
                        // configuration's IED name and to every ConnectedAP iedName.
                        newConfig.Devices[0].name = identifier;

                        foreach (tSubNetwork subNetwork in newConfig.Configuration.Communication.SubNetwork)
                        {
                            foreach (tConnectedAP connectedAP in subNetwork.ConnectedAP)
                            {
                                connectedAP.iedName = identifier;
                            }
                        }

                        // The old version is parsed with only a decimal point allowed (no sign or
                        // thousands separators), such as "5.1". The parsed value selects how the
                        // old identification is read.
                        decimal configVersion = decimal.Parse(oldConfig.Devices[0].configVersion, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);

                        IdentificationObject identification = DriverUtility.LoadIdentification(oldConfig, configVersion);

                        // Writes the identification using this driver's ConfigVersion along with
                        // the given cortec, hardware revision and firmware version.
                        DriverUtility.SaveIdentification(newConfig, this.ConfigVersion, identification, cortec, hwRev, fwVersion);
                    }
                    catch (Exception ex)
                    {
                        logger.ErrorException("Error saving identification parameter in new configuration", ex);
                        return MUResult.MUFileCopyError;
                    }

                    return MUResult.MUFileCopyOK;
                }
               
                
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error saving new configuration. ", ex);
                return MUResult.MUFileCopyError;
            }
            return MUResult.MUFileCopyOK;

        }

        /// <summary>
        /// Ratings ARtg, VRtg and HzRtg are integers (setMag.i); every other setting reads
        /// setMag.f. Min, Max, StepSize and Unit come from the DA types in DataTypeTemplates. Value
        /// parsing uses the invariant culture and throws if malformed.
        /// </summary>
        public ParameterObject GetSDIParameter(tDOI node)
        {
            ParameterObject obj = new ParameterObject();

            if ((node.name == "ARtg") || (node.name == "VRtg") || (node.name == "HzRtg"))
            {
                obj.Value = Decimal.Parse(node.SDI.Where(a => a.name == "setMag").ToList()[0].DAI.Where(a => a.name == "i").ToList()[0].Val[0].Value, CultureInfo.InvariantCulture);
                // Min, Max and StepSize fall back to 0 when the template lookup fails, because
                // GetDecimalParameter catches the parse error. Unit falls back to an empty string.
                obj.Min = this.GetDecimalParameter(node.name, "minVal", "i");
                obj.Max = this.GetDecimalParameter(node.name, "maxVal", "i");
                obj.StepSize = this.GetDecimalParameter(node.name, "stepSize", "i");
                obj.Unit = this.GetParameter(node.name, "units", "SIUnit");
            }
            else
            {
                obj.Value = Decimal.Parse(node.SDI.Where(a => a.name == "setMag").ToList()[0].DAI.Where(a => a.name == "f").ToList()[0].Val[0].Value, CultureInfo.InvariantCulture);
                obj.Min = this.GetDecimalParameter(node.name, "minVal", "f");
                obj.Max = this.GetDecimalParameter(node.name, "maxVal", "f");
                obj.StepSize = this.GetDecimalParameter(node.name, "stepSize", "f");
                obj.Unit = this.GetParameter(node.name, "units", "SIUnit");
            }

            return obj;
        }

        /// <summary>
        /// Writes the raw string without parsing it. A null node is a no-op that still returns
        /// true, while a missing setMag SDI or i/f DAI throws inside the try and returns false.
        /// </summary>
        public bool SaveSDIParameter(tDOI node, string value)
        {
            try
            {
                if (node != null)
                {
                    if ((node.name == "ARtg") || (node.name == "VRtg") || (node.name == "HzRtg"))
                    {
                        node.SDI.Where(a => a.name == "setMag").ToList()[0].DAI.Where(a => a.name == "i").ToList()[0].Val[0].Value = value;
                    }
                    else
                    {
                        node.SDI.Where(a => a.name == "setMag").ToList()[0].DAI.Where(a => a.name == "f").ToList()[0].Val[0].Value = value;
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns 1 when D.setVal parses as true and 0 when it parses as false or when there is no
        /// D DOI. A setVal that is not "true" or "false" (in any case) makes bool.Parse throw to
        /// the caller.
        /// </summary>
        public int GetNeutral(tLN node)
        {
            tDOI dNode = node.DOI.FirstOrDefault(o => o.name == "D");

            if (dNode != null)
            {
                tDAI setValNode = dNode.DAI.FirstOrDefault(o => o.name == "setVal");
                bool value = bool.Parse(setValNode.Val[0].Value);
                return Convert.ToInt32(value);
            }
            else return 0;
        }

        public void SaveNeutral(tLN node, int value)
        {
            tDOI dNode = node.DOI.FirstOrDefault(o => o.name == "D");
            if (dNode != null)
            {
                // Any non-zero value is stored as "true" and zero as "false". ToLower turns the
                // "True"/"False" from Boolean.ToString into lowercase text. Nothing is written
                // when there is no D DOI.
                dNode.DAI.FirstOrDefault(o => o.name == "setVal").Val[0].Value = Convert.ToBoolean(value).ToString().ToLower();
            }
        }

        public string LnTypeInput { get { return DefaultLnTypeInput; } }
        public string LnTypeOutput { get { return DefaultLnTypeOutput; } }
        public string DataSetName { get { return DefaultDataSetName; } }
        public string GSEControlName { get { return DefaultGSEControlName; } }

        public bool ExportConfigurationAsPDF(string fileName)
        {

            try
            {
                PDFManager pdf = new PDFManager();
                // Builds all the pages first and then saves them with the configuration version;
                // any exception, including one from building the pages, gives false.
                return pdf.Save(fileName, this.LoadPDFPage(pdf), this.ConfigVersion);
            }
            catch
            {
                return false;
            }
        }

        public int AllowedDatasetMaxAttributes
        {
            get
            {
                // Reads ConfDataSet.maxAttributes from the first device's Services, the
                // per-dataset attribute limit.
                return Convert.ToInt32(SCLObject.Devices[0].Services.ConfDataSet.maxAttributes);
            }
        }

        /// <summary>
        /// Uses the same positions and codes as GenerateTemplate. For example, "P1" at 15–16 or
        /// "ME" at 17–18 makes this true. Part numbers shorter than 19 characters throw.
        /// </summary>
        public bool HasAnalogic(string partNumber)
        {
            string mu01 = partNumber.Substring(15, 2);

            string mu02 = partNumber.Substring(17, 2);

            return (mu01 == "P1" || mu01 == "P5" || mu01 == "ME") ||
                      (mu02 == "P1" || mu02 == "P5" || mu02 == "ME");

        }

        public Dictionary<string, string> GetDigitalInputsDescription(tLDevice lDeviceControl)
        {
            var inputs = new Dictionary<string, string>();
            var tDOIList = GettDoiList(lDeviceControl);

            foreach (var tDOI in tDOIList)
            {
                // The key is the text after "Ind", so "Ind05" gives the key "05" and the value
                // "Ind05 - " plus its description. A repeated DOI name makes Dictionary.Add throw
                // ArgumentException.
                var inputNumberXX = tDOI.name.Substring("Ind".Length);
                inputs.Add(inputNumberXX, $"{tDOI.name} - {tDOI.desc}");
            }

            return inputs;
        }

        /// <summary>
        /// Returns an empty list instead of throwing when the device, its LN array, the first LN
        /// with prefix "BININ" or that LN's DOI array is missing.
        /// </summary>
        private List<tDOI> GettDoiList(tLDevice lDeviceControl)
        {
            var emptyDOIList = new List<tDOI>();
            if (lDeviceControl == null || lDeviceControl.LN == null)
            {
                return emptyDOIList;
            }

            var tLN = lDeviceControl.LN.FirstOrDefault(o => o.prefix == "BININ");
            if (tLN == null || tLN.DOI == null)
            {
                return emptyDOIList;
            }

            var tDOINodes = tLN.DOI.Where(o => o.name.StartsWith("Ind")).ToList();
            return tDOINodes;
        }

        public bool UpdateModStatus(string filename, string base_mod, string mu01_mod,
            string mu02_mod, string ctrl_mod)
        {
            try
            {
                // Any exception from the base update is swallowed and reported as false.
                base.UpdateModStatus(filename, base_mod, mu01_mod, mu02_mod, ctrl_mod);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Hides the base member with new, so callers using this type or the interface reach this
        /// wrapper, which simply delegates.
        /// </summary>
        public new bool SaveLCCHSettings(OpenSCL.Object config, OpenSCL.Object defaultConfig, NetworkRedundancyType networkRedundancy)
        {
            return base.SaveLCCHSettings(config, defaultConfig, networkRedundancy);
        }

        #endregion ILoadFile and IConfigFile Members

        #region Private Members
        /// <summary>
        /// Resolves a value through the templates: DOType id=doiName, its DA daName, that DA's
        /// DAType, and the BDA bdaName's first Val. For example, ("ARtg", "minVal", "i") reads the
        /// i field of the minVal type. A missing DA or DAType gives an empty string; a missing
        /// DOType or BDA throws and is caught, also giving empty.
        /// </summary>
        private string GetParameter(string doiName, string daName, string bdaName)
        {
            try
            {
                tDataTypeTemplates dataTypeTemplateNode = this.ActiveConfiguration.Configuration.DataTypeTemplates;

                tDA daNode = dataTypeTemplateNode.DOType.FirstOrDefault(a => a.id == doiName).DA.FirstOrDefault(a => a.name == daName);

                if (daNode != null)
                {
                    tDAType daTypeNode = dataTypeTemplateNode.DAType.FirstOrDefault(a => a.id == daNode.type);
                    if (daTypeNode != null)
                    {
                        tBDA bdaNode = daTypeNode.BDA.FirstOrDefault(a => a.name == bdaName);

                        return bdaNode.Val[0].Value;
                    }
                }
                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        private decimal GetDecimalParameter(string doiName, string daName, string bdaName)
        {
            try
            {
                // An empty or malformed string from GetParameter makes Decimal.Parse throw, so the
                // result becomes 0.
                return Decimal.Parse(this.GetParameter(doiName, daName, bdaName), CultureInfo.InvariantCulture);
            }
            catch
            {
                return Decimal.Zero;
            }
        }

        /// <summary>
        /// For the LDevice with the given inst, sets Rat.maxVal.f of every TCTR node to the ratio
        /// text stored in CurrentRatioValues for the option code. Any missing level is skipped
        /// silently.
        /// </summary>
        private void ChangeRatMaxVal(XmlDocument xmlDoc, string inst, string cortecOption)
        {
            try
            {

                XmlNode lDeviceNode = xmlDoc.SelectSingleNode(string.Format("//scl:{0}[@{1}='{2}']", "LDevice", "inst", inst), Manager.XMLManager);
                if (lDeviceNode == null)
                    return;

                XmlNodeList lnList = lDeviceNode.SelectNodes(string.Format("descendant::scl:{0}[@{1}='{2}']", "LN", "lnClass", "TCTR"), Manager.XMLManager);
                if (lnList == null)
                    return;

                foreach (XmlNode lnNode in lnList)
                {
                    XmlNode ratNode = lnNode.SelectSingleNode(string.Format("descendant::scl:{0}[@{1}='{2}']", "DOI", "name", "Rat"), Manager.XMLManager);

                    if (ratNode != null)
                    {
                        XmlNode maxVal = ratNode.SelectSingleNode(string.Format("descendant::scl:{0}[@{1}='{2}']", "SDI", "name", "maxVal"), Manager.XMLManager);

                        if (maxVal != null)
                        {
                            XmlNode floatNode = maxVal.SelectSingleNode(string.Format("descendant::scl:{0}[@{1}='{2}']", "DAI", "name", "f"), Manager.XMLManager);

                            if (floatNode != null)
                            {
                                XmlNode val = floatNode.SelectSingleNode(string.Format("descendant::scl:{0}", "Val"), Manager.XMLManager);

                                if (val != null)
                                {
                                    // An option code with no entry in CurrentRatioValues throws
                                    // KeyNotFoundException, which is caught and logged; nodes
                                    // already changed stay changed.
                                    val.InnerXml = MU320Configurator.Util.Constants.CurrentRatioValues[cortecOption];
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                logger.Error("Unable to change the maximum value to ratio. ", ex);
            }
        }

        /// <summary>
        /// For each LN of the old device, First finds the LN in the new device with the same inst
        /// and lnClass, throwing if there is none. It then adds that LN's FuFail and InRef1 DOIs to
        /// the old DOI array. Union leaves out items that tDOI equality judges to be duplicates.
        /// </summary>
        private bool AddFuFail2MU(tLDevice oldLd, tLDevice newLd)
        {
            for (int index = 0; index < oldLd.LN.Length; index++)
            {
                tLN oldLn = oldLd.LN[index];
                tLN newLn0 = newLd.LN.First((item) => item.inst == oldLn.inst && item.lnClass == oldLn.lnClass);
                oldLn.DOI = ((tLN)oldLd.LN[index]).DOI.Union(newLn0.DOI.Where((item) =>
                    item.name == "FuFail" || item.name == "InRef1")).ToArray();
            }
            return true;
        }


        /// <summary>
        /// Checks the CTRL device's "DigInput" dataset. Once a BININ Ind*.stVal entry has appeared,
        /// no other kind of entry may follow. For example, [Ind01.stVal, Ind02.stVal, other] fails,
        /// while [other, Ind01.stVal] passes. A missing CTRL device or an empty dataset passes.
        /// </summary>
        private bool ValidateDataSet(string fileName)
        {
            try
            {
                XmlNode lDeviceNode = Manager.Load(fileName).SelectSingleNode(string.Format("//scl:{0}[@{1}='{2}']", "LDevice", "inst", "CTRL"), Manager.XMLManager);
                if (lDeviceNode != null)
                {
                    XmlNodeList fcdaNodes = lDeviceNode.SelectNodes(string.Format("descendant::scl:{0}/scl:{1}[@{2}='{3}']/scl:{4}", "LN0", "DataSet", "name", "DigInput", "FCDA"), Manager.XMLManager);
                    if (fcdaNodes != null && fcdaNodes.Count > 0)
                    {
                        bool inputsDatasetIsOk = false;
                        foreach (XmlNode fcdaNode in fcdaNodes)
                        {
                            var attributes = fcdaNode.Attributes;
                            // An FCDA lacking prefix, doName or daName gives a null from
                            // GetNamedItem; reading .Value then throws and the check returns
                            // false.
                            var prefix = attributes.GetNamedItem("prefix").Value;
                            var doName = attributes.GetNamedItem("doName").Value;
                            var daName = attributes.GetNamedItem("daName").Value;

                            if (prefix == "BININ" && doName.StartsWith("Ind") && daName == "stVal")
                            {
                                inputsDatasetIsOk = true;
                            }
                            else if (inputsDatasetIsOk)
                            {
                                // There are fcda after
                                return false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error Validating DataSet", ex);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Aligns an old logical device with the loaded default device of the same inst. Any
        /// missing node along the way throws, and the error is logged and returned as false.
        /// </summary>
        private bool UpdateLDevice(tLDevice tLDeviceNode)
        {
            try
            {
                tLDevice defaultLDevice = SCLObject.GetIED(0).AccessPoint[0].Server.LDevice.FirstOrDefault(o => o.inst == tLDeviceNode.inst);

                // In MU02, a dataset named PhsMeas2 is renamed PhsMeas1 and takes the default's
                // description, and every sampled value control is pointed at PhsMeas1. A PhsMeas1
                // dataset must then exist.
                if (tLDeviceNode.inst == "MU02")
                {
                    if (tLDeviceNode.LN0.DataSet.Any(o => o.name == "PhsMeas2"))
                    {
                        tLDeviceNode.LN0.DataSet.FirstOrDefault(o => o.name == "PhsMeas2").name = "PhsMeas1";
                    }
                    tLDeviceNode.LN0.DataSet.FirstOrDefault(o => o.name == "PhsMeas1").desc = defaultLDevice.LN0.DataSet.FirstOrDefault(o => o.name == "PhsMeas1").desc;
                    if (tLDeviceNode.LN0.SampledValueControl != null)
                    {
                        foreach (var sampled in tLDeviceNode.LN0.SampledValueControl)
                        {
                            sampled.datSet = "PhsMeas1";
                        }
                    }

                }

                // Clears the Val of Beh.stVal in LN0; the same is done below for every LN.
                tLDeviceNode.LN0.DOI.FirstOrDefault(o => o.name == "Beh").DAI.FirstOrDefault(o => o.name == "stVal").Val = null;

                tDOI doI = tLDeviceNode.LN0.DOI.FirstOrDefault(o => o.name == "Mod");
                tDOI defaultMod = defaultLDevice.LN0.DOI.FirstOrDefault(o => o.name == "Mod");

                // The stVal, t and q short addresses of Mod are copied from the default device so
                // they match the default's addressing.
                doI.DAI.FirstOrDefault(o => o.name == "stVal").sAddr = defaultMod.DAI.FirstOrDefault(o => o.name == "stVal").sAddr;
                doI.DAI.FirstOrDefault(o => o.name == "t").sAddr = defaultMod.DAI.FirstOrDefault(o => o.name == "t").sAddr;
                doI.DAI.FirstOrDefault(o => o.name == "q").sAddr = defaultMod.DAI.FirstOrDefault(o => o.name == "q").sAddr;

                List<tDAI> daiList = doI.DAI.ToList();
                // When Mod lacks ctlModel, one is added with the default's ctlModel Val. An
                // existing ctlModel is left unchanged.
                tDAI daiCtlModel = daiList.Find(o => o.name == "ctlModel");
                if (daiCtlModel == null)
                {
                    daiCtlModel = new tDAI();
                    daiCtlModel.name = "ctlModel";

                    daiCtlModel.Val = defaultMod.DAI.FirstOrDefault(o => o.name == "ctlModel").Val;
                    daiList.Add(daiCtlModel);
                    doI.DAI = daiList.ToArray();
                }

                // Removes any Health DOI from LN0.
                tLDeviceNode.LN0.DOI = tLDeviceNode.LN0.DOI.Where(o => o.name != "Health").ToArray();

                tDOI doiGrRef = tLDeviceNode.LN0.DOI.FirstOrDefault(o => o.name == "GrRef");
                tDOI defaultGrRef = defaultLDevice.LN0.DOI.FirstOrDefault(o => o.name == "GrRef");

                daiList = doiGrRef.DAI.ToList();
                tDAI daiPurpose = daiList.Find(o => o.name == "purpose");
                // Likewise adds a GrRef "purpose" DAI with the default's value only when it is
                // absent. This requires GrRef to exist in both devices.
                if (daiPurpose == null)
                {
                    daiPurpose = new tDAI();
                    daiPurpose.name = "purpose";

                    daiPurpose.Val = defaultGrRef.DAI.FirstOrDefault(o => o.name == "purpose").Val;
                    daiList.Add(daiPurpose);
                    doiGrRef.DAI = daiList.ToArray();
                }

                foreach (tLN lNNode in tLDeviceNode.LN)
                {
                    tDAI stValNode = lNNode.DOI.FirstOrDefault(item => item.name == "Beh").DAI.FirstOrDefault(item => item.name == "stVal");
                    stValNode.Val = null;

                    // For MU devices (anything but CTRL), the t attribute is removed from the
                    // AmpSv and VolSv DOIs of each LN that has them.
                    if (tLDeviceNode.inst != "CTRL")
                    {
                        var ampSvNode = lNNode.DOI.FirstOrDefault(item => item.name == "AmpSv");
                        if (ampSvNode != null)
                        {
                            lNNode.DOI.FirstOrDefault(item => item.name == "AmpSv").DAI = lNNode.DOI.FirstOrDefault(item => item.name == "AmpSv").DAI.Where(item => item.name != "t").ToArray();
                        }
                    }

                    if (tLDeviceNode.inst != "CTRL")
                    {
                        var volSvNode = lNNode.DOI.FirstOrDefault(item => item.name == "VolSv");
                        if (volSvNode != null)
                        {
                            lNNode.DOI.FirstOrDefault(item => item.name == "VolSv").DAI = lNNode.DOI.FirstOrDefault(item => item.name == "VolSv").DAI.Where(item => item.name != "t").ToArray();
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                logger.ErrorException($"Error saving device configuration [{tLDeviceNode.inst}]. ", ex);
                return false;
            }

        }
        #endregion Private Members

        /// <summary>
        /// The fixed sections are added in order: IED, network, synchronization, binary inputs,
        /// mode/behaviour and simulated messages. The device-dependent sections follow only when
        /// getDevices returns at least one device; a section with nothing to show gets a "No
        /// settings" placeholder.
        /// </summary>
        private List<PDFPage> LoadPDFPage(PDFManager pdf)
        {
            List<PDFPage> pages = new List<PDFPage>();
            var nullSection = new PDFSection() { Subtitle = resource.No_settings };

            pdf.AddContent(pages, resource.IED, new MU320Configurator.Model.Identification().LoadPDFSection());
            pdf.AddContent(pages, resource.Network, new MU320Configurator.Model.MU320Communication().LoadPDFSection());
            pdf.AddContent(pages, resource.Synchronization, new MU320Configurator.Model.Synchronization().LoadPDFSection());
            pdf.AddContent(pages, Components.LanguageResources.Properties.Resources.Binary_Inputs, new MU320Configurator.Model.Digital().LoadPDFSection());
            pdf.AddContent(pages, resource.Mod_Beh, new MU320Configurator.Model.ModeBehavior().LoadPDFSection());
            pdf.AddContent(pages, resource.Simulated_Messages, new MU320Configurator.Model.Simulate().LoadPDFSection());

            var devices = this.getDevices(this.ActiveConfiguration);
            if (devices != null && devices.Count > 0)
            {
                var powerSystemContents = new List<PDFSection>();
                foreach (var dev in devices)
                {
                    // One power system section is collected for each MU01 or MU02 device, in
                    // device order.
                    if (dev.inst == "MU01" || dev.inst == "MU02")
                        powerSystemContents.Add(new MU320Configurator.Model.PowerSystem(dev.inst).LoadPDFSection());
                }
                if (powerSystemContents.Count > 0)
                    pdf.AddContent(pages, resource.Power_System, powerSystemContents);
                else
                    pdf.AddContent(pages, resource.Power_System, nullSection);


                // The GOOSE section is built from the CTRL device when there is one.
                var goosePublisher = devices.Where(o => o.inst == "CTRL").FirstOrDefault();
                if (goosePublisher != null)
                    pdf.AddContent(pages, resource.GOOSE, new MU320Configurator.Model.GOOSE(goosePublisher).LoadPDFSection());
                else
                    pdf.AddContent(pages, resource.GOOSE, nullSection);

                powerSystemContents = new List<PDFSection>();
                foreach (var dev in devices)
                {
                    if (dev.inst == "MU01" || dev.inst == "MU02")
                        powerSystemContents.AddRange(new MU320Configurator.Model.SampledValue(dev.inst).LoadPDFSection());
                }
                // Sampled value sections from all MU devices are gathered into one list, and when
                // there are more than two, the third starts a new page. For instance, if each MU
                // device gives two sections, the break falls where the second device's sections
                // begin.
                if (powerSystemContents.Count > 2)
                    powerSystemContents.ElementAt(2).IsPageBreak = true;

                if (powerSystemContents.Count > 0)
                    pdf.AddContent(pages, resource.Sampled_Values, powerSystemContents);
                else
                    pdf.AddContent(pages, resource.Sampled_Values, nullSection);

                // The VT fuse failure section closes the device-dependent part and is not added
                // when there are no devices.
                pdf.AddContent(pages, resource.VT_Fuse_Failure, new MU320Configurator.Model.VTFuseFailure().LoadPDFSection());
            }

            return pages;
        }

    }
}
