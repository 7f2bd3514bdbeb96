using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Components.Logic.Model;
using IEC61850.SCL;
using MU320Configurator.Model;
using MU320Configurator.Objects;
using MU320Configurator.Util;
using MU320DriverBase;
using PdfSharpCore.Pdf.IO;
using Xunit;

namespace MU320Configurator.Tests.Drivers
{
    /// <summary>
    /// The configuration jobs that need no device, through DriverUtility (the driver plug-ins in
    /// Constants.DRIVERS_PATH) and the model, joined as MainWindowViewModel joins them. They share
    /// Constants.TEMP_PATH and the static Parameters, so they run in the "TempFolder" collection.
    /// </summary>
    [Collection("TempFolder")]
    public class DriverTests : IDisposable
    {
        /// <summary>
        /// The device stand-in's part number: slots C to F hold binary boards B3, B4, B5 and B6,
        /// G and H the analog boards P1.
        /// </summary>
        private const string PartNumber = "MU320A1B3B4B5B6P1P1N1A04A";

        private readonly string workDir = Path.Combine(Path.GetTempPath(), "drivers-" + Guid.NewGuid().ToString("N"));

        public DriverTests()
        {
            Directory.CreateDirectory(workDir);
        }

        public void Dispose()
        {
            Parameters.ActiveConfiguration = null;
            Parameters.DefaultConfiguration = null;
            Directory.Delete(workDir, true);
        }

        #region The program's joins

        /// <summary>
        /// New configuration (CortecWindow, then MainWindowViewModel.OpenDefaultConfiguration):
        /// the driver of the chosen version writes the template for the part number, which is
        /// opened unsaved, then saved as fileName.
        /// </summary>
        private static void NewConfiguration(decimal configVersion, string partNumber, string fileName)
        {
            Parameters.SelectedPartNumber = partNumber;
            Parameters.ConfigVersion = configVersion;
            IMU320DriverBase driver = DriverUtility.LoadDriver(Parameters.ConfigVersion);
            Parameters.ActiveDriver = driver;
            Assert.True(driver.GenerateTemplate(Constants.DEFAULT_ICD_FILE, Parameters.SelectedPartNumber));
            Parameters.SelectedICD = Constants.DEFAULT_ICD_FILE;
            Load(Parameters.SelectedICD);
            Parameters.ActiveConfiguration.SaveFile(fileName, true, true);
        }

        /// <summary>
        /// Open a .cid (MainWindowViewModel.OpenConfig): the driver of the file's version
        /// regenerates the template for the file's part number, then the file is loaded.
        /// </summary>
        private static void Open(string fileName)
        {
            decimal configVersion = Utility.GetConfigVersionFromFile(fileName);
            var manager = new SCLManager();
            XmlDocument file = manager.Load(fileName);
            string cortec = file.SelectSingleNode("//scl:DOType[@id='PhyNam']/scl:DA[@name='model']/scl:Val", manager.XMLManager).InnerText;

            Parameters.SelectedPartNumber = cortec;
            IMU320DriverBase driver = DriverUtility.LoadDriver(configVersion);
            Parameters.ActiveDriver = driver;
            driver.GenerateTemplate(Constants.DEFAULT_ICD_FILE, cortec);
            Parameters.SelectedICD = Constants.DEFAULT_ICD_FILE;
            Parameters.ConfigVersion = configVersion;
            driver.UpdateModStatus(fileName, EquipmentInfo.Base_Mod, EquipmentInfo.MU01_Mod, EquipmentInfo.MU02_Mod, EquipmentInfo.Ctrl_Mod);
            Load(fileName);
        }

        /// <summary>
        /// The loading part of MainWindowViewModel.OpenConfig.
        /// </summary>
        private static void Load(string fileName)
        {
            Parameters.DefaultConfiguration = new Configuration(Parameters.SelectedICD);
            Parameters.ActiveConfiguration = new Configuration(fileName);
            Parameters.ActiveExternalReferences = new Components.GOOSE.Model.ExternalReference(PrivateSection("REASON_GOOSE_REFERENCES"));
            Parameters.ActiveStructuredTextConfiguration = new Logic(PrivateSection("REASON_LOGIC"), Parameters.ActiveConfiguration.SCLObject);
            Parameters.ActiveDriver.ActiveConfiguration = Parameters.ActiveConfiguration.SCLObject;
            Parameters.SetActiveNetworkConfiguration();
            if (Parameters.ConfigVersion > 6)
            {
                Parameters.ActiveBinaryInputSetting = new Components.Binary.Model.BinaryInputSetting(PrivateSection("REASON_BINARY_INPUTS"), Utility.GetAllInputs(Parameters.SelectedPartNumber));
                Parameters.ActiveGooseInputDefaultState = new Components.GOOSE.Model.GooseInputDefaultState(PrivateSection("REASON_GOOSE_INPUTS"), 32, "OFF");
            }
            var communication = new MU320Communication();
            communication.LoadNetworkRedundancy();
            Assert.True(Parameters.ActiveDriver.SaveLCCHSettings(Parameters.ActiveDriver.ActiveConfiguration, new Configuration(Constants.DEFAULT_ICD_FILE).SCLObject, communication.NetworkRedundancy));
            if (Parameters.ActiveConfiguration.NewConfig)
                Parameters.ActiveConfiguration.AdjustNewConfiguration(Parameters.ActiveConfiguration);
            else
                Synchronization.UpdatePtpProfile();
        }

        /// <summary>
        /// MainWindowViewModel.GetPrivateSection: a section the file lacks comes from the template.
        /// </summary>
        private static tPrivate PrivateSection(string name)
        {
            tPrivate section = Parameters.ActiveConfiguration.GetPrivateSection(name);
            if (section == null)
            {
                section = Parameters.DefaultConfiguration.GetPrivateSection(name);
                Parameters.ActiveConfiguration.AddPrivateSection(section);
            }
            return section;
        }

        private string SaveAndReopen(string name)
        {
            string fileName = Path.Combine(workDir, name);
            Parameters.ActiveConfiguration.SaveFile(fileName, true, true);
            Open(fileName);
            return fileName;
        }

        private static List<int> IndNumbers(tLDevice device, string lnType)
        {
            return device.LN.Where(ln => ln.lnType == lnType).SelectMany(ln => ln.DOI).Where(doi => doi.name.StartsWith("Ind")).Select(doi => int.Parse(doi.name.Substring("Ind".Length))).ToList();
        }

        #endregion

        [Fact]
        public void LoadDriverGivesTheDriverOfEachVersionAndNullForAnUnknownOne()
        {
            foreach (decimal version in new[] { 6.0m, 6.1m, 6.2m })
            {
                IMU320DriverBase driver = DriverUtility.LoadDriver(version);
                Assert.NotNull(driver);
                Assert.Equal(version, driver.ConfigVersion);
                Assert.Equal("MU320Driver_" + version.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture).Replace('.', '_'), driver.GetType().Name);
            }
            Assert.Null(DriverUtility.LoadDriver(5.1m));
            Assert.Null(DriverUtility.LoadDriver(null));
        }

        /// <summary>
        /// The template keeps the binary points of each slot's board (B3 inputs only, B4/B6 6
        /// inputs and 8 outputs, B5 6 of each) and the analog devices of the P1 boards; a part
        /// number without analog boards (XX) loses MU01 and MU02 and their sampled values.
        /// </summary>
        [Theory]
        [InlineData(PartNumber)]
        [InlineData("MU320A1B6B3XXB4XXXXN1A04A")]
        public void GenerateTemplateGivesTheSlotsOfThePartNumber(string partNumber)
        {
            string fileName = Path.Combine(workDir, "template.icd");
            Parameters.ConfigVersion = 6.2m;
            Parameters.SelectedPartNumber = partNumber;
            IMU320DriverBase driver = DriverUtility.LoadDriver(6.2m);
            Assert.True(driver.GenerateTemplate(fileName, partNumber));

            var template = new Configuration(fileName);
            Assert.Equal(partNumber, template.Model);
            tLDevice ctrl = template.GetLDevice("CTRL");
            Assert.Equal(Utility.GetAllInputs(partNumber), IndNumbers(ctrl, "BININ"));
            var outputs = Utility.GetBinarySlots(partNumber, Utility.HasBO).SelectMany(slot => Utility.GetOutputs(slot, partNumber)).ToList();
            Assert.Equal(outputs, IndNumbers(ctrl, "CMDOUT"));
            foreach (string slot in new[] { "G", "H" })
            {
                string inst = slot == "G" ? "MU01" : "MU02";
                Assert.Equal(Utility.HasAnalog(slot, partNumber), template.GetLDevice(inst) != null);
                Assert.Equal(Utility.HasAnalog(slot, partNumber), template.SCLObject.Configuration.Communication.SubNetwork.SelectMany(s => s.ConnectedAP).Where(ap => ap.SMV != null).SelectMany(ap => ap.SMV).Any(smv => smv.ldInst == inst));
            }
            Assert.Equal(Utility.HasAnalogSlot(partNumber), driver.HasAnalogic(partNumber));
        }

        [Fact]
        public void ChangedIdentificationIsSavedAndReloaded()
        {
            string fileName = Path.Combine(workDir, "new.cid");
            NewConfiguration(6.2m, PartNumber, fileName);
            Open(fileName);

            var identification = new Identification();
            Assert.Equal(PartNumber, identification.Model);
            identification.Identifier = "MU_BAY1";
            identification.Location = "Substation North";
            identification.Latitude = "-23.5";
            identification.Validate();
            identification.Save();

            SaveAndReopen("identification.cid");

            var reloaded = new Identification();
            Assert.Equal("MU_BAY1", reloaded.Identifier);
            Assert.Equal("Substation North", reloaded.Location);
            Assert.Equal("-23.5", reloaded.Latitude);
            Assert.Equal("MU_BAY1", Parameters.ActiveConfiguration.IEDName);
            Assert.All(Parameters.ActiveConfiguration.SCLObject.Configuration.Communication.SubNetwork.SelectMany(s => s.ConnectedAP), ap => Assert.Equal("MU_BAY1", ap.iedName));
        }

        [Fact]
        public void NewGooseControlBlockIsSavedAndReloaded()
        {
            string fileName = Path.Combine(workDir, "new.cid");
            NewConfiguration(6.2m, PartNumber, fileName);
            Open(fileName);

            var goose = new GOOSE(Parameters.ActiveConfiguration.GetLDevice("CTRL"));
            Assert.True(goose.ValidateNewGooseControlBlock());
            GOOSETransmitObject block = goose.LoadGOOSEDefault(Parameters.ActiveConfiguration, Parameters.ActiveDriver.GSEControlName);
            block.MessageName = "BayGOOSE";
            block.Dataset = Parameters.ActiveDriver.DataSetName;
            block.AppID = "0x3001";
            block.VLANID = "100";
            Assert.True(goose.ValidateNewMessageName(block.MessageName));
            Assert.False(goose.ValidateNewMessageName(Parameters.ActiveDriver.GSEControlName));
            Assert.True(goose.SaveGOOSETransmit(block));

            SaveAndReopen("goose.cid");

            List<GOOSETransmitObject> blocks = new GOOSE(Parameters.ActiveConfiguration.GetLDevice("CTRL")).LoadGOOSETransmit();
            GOOSETransmitObject reloaded = Assert.Single(blocks, b => b.MessageName == "BayGOOSE");
            Assert.Equal("0x3001", reloaded.AppID);
            Assert.Equal("100", reloaded.VLANID);
            Assert.Equal(Parameters.ActiveDriver.DataSetName, reloaded.Dataset);
            Assert.Contains(blocks, b => b.MessageName == Parameters.ActiveDriver.GSEControlName);
        }

        [Fact]
        public void ChangedLogicEquationIsSavedAndReloaded()
        {
            string fileName = Path.Combine(workDir, "new.cid");
            NewConfiguration(6.2m, PartNumber, fileName);
            Open(fileName);

            Logic logic = Parameters.ActiveStructuredTextConfiguration;
            LogicOutput output = logic.LnList.OfType<BinaryOutputLogic>().Single().IndList.First();
            LogicInput input = logic.LnList.OfType<BinaryInputLogic>().Single().IndList[2];
            var equation = new LogicEquation(output.dataAttribute);
            equation.LogicElements.Add(new LogicElement(input, true));
            output.SetLogicEquation(equation);

            SaveAndReopen("logic.cid");

            LogicOutput reloaded = Parameters.ActiveStructuredTextConfiguration.LnList.OfType<BinaryOutputLogic>().Single().IndList.First();
            LogicElement element = Assert.Single(reloaded.GetLogicElements());
            Assert.True(element.isNot);
            Assert.Equal(input.dataAttribute.fullName, element.Element.dataAttribute.fullName);
        }

        /// <summary>
        /// ValidateFile (run before a configuration is sent) accepts an edited, saved
        /// configuration and refuses one whose limit definitions (minVal, maxVal, stepSize) differ
        /// from the template's, even where the values still lie within them.
        /// </summary>
        [Theory]
        [InlineData(null, null, true)]
        [InlineData("minVal", "0.5", false)]
        [InlineData("maxVal", "60000", false)]
        [InlineData("stepSize", "0.5", false)]
        public void ValidateFileRefusesChangedLimitDefinitions(string limit, string value, bool valid)
        {
            string fileName = Path.Combine(workDir, "new.cid");
            NewConfiguration(6.2m, PartNumber, fileName);
            Open(fileName);
            var identification = new Identification();
            identification.Location = "Substation North";
            identification.Save();
            Parameters.ActiveConfiguration.SaveFile(fileName, true, true);

            if (limit != null)
            {
                var manager = new SCLManager();
                XmlDocument file = manager.Load(fileName);
                file.SelectSingleNode(string.Format("//scl:DAType[@id='Rat_{0}']//scl:Val", limit), manager.XMLManager).InnerText = value;
                file.Save(fileName);
            }

            Assert.Equal(valid, Parameters.ActiveDriver.ValidateFile(fileName, Parameters.SelectedPartNumber));
        }

        [Fact]
        public void ExportConfigurationAsPDFWritesTheReportSections()
        {
            string fileName = Path.Combine(workDir, "new.cid");
            NewConfiguration(6.2m, PartNumber, fileName);
            Open(fileName);
            string pdf = Path.Combine(workDir, "configuration.pdf");

            Assert.True(Parameters.ActiveDriver.ExportConfigurationAsPDF(pdf));

            using var document = PdfReader.Open(pdf, PdfDocumentOpenMode.ReadOnly);
            var titles = document.Outlines.Select(o => o.Title).ToList();
            var resources = MU320Configurator.Util.Properties.Resources.ResourceManager;
            foreach (string section in new[] { "IED", "Network", "Synchronization", "Mod_Beh", "Simulated_Messages", "Power_System", "GOOSE", "Sampled_Values", "VT_Fuse_Failure" })
                Assert.Contains(resources.GetString(section), titles);
        }

        /// <summary>
        /// Update CID to 6.2 (MainWindowViewModel.UpdateFile) on a 6.0 file: the content moves
        /// into the 6.2 template and the identification stays, with the new firmware revision.
        /// </summary>
        [Fact]
        public void UpdateTo62KeepsTheIdentification()
        {
            string fileName = Path.Combine(workDir, "v60.cid");
            NewConfiguration(6.0m, PartNumber, fileName);
            Open(fileName);
            var identification = new Identification();
            identification.Identifier = "MU_BAY1";
            identification.Location = "Substation North";
            identification.SerialNumber = "SN1234";
            identification.Save();
            SaveAndReopen("v60-edited.cid");

            Configuration activeConfiguration = Parameters.ActiveConfiguration;
            IMU320DriverBase driver = DriverUtility.LoadDriver(6.2m);
            driver.GenerateTemplate(Constants.DEFAULT_ICD_FILE, Parameters.SelectedPartNumber);
            var configVC = new Configuration(Constants.DEFAULT_ICD_FILE);
            if (activeConfiguration.ConfigVersion == 6)
                ConfigurationUpdate.Update(activeConfiguration, configVC, Parameters.SelectedPartNumber);
            Assert.Equal(MUResult.MUX0000MU320_SUCCESS, driver.SaveNewConfiguration(activeConfiguration.SCLObject, configVC.SCLObject, Parameters.SelectedPartNumber, string.Empty, "04A03"));
            string updated = Path.Combine(workDir, "v62.cid");
            activeConfiguration.SaveFile(updated, true, true);
            Open(updated);

            Assert.Equal(6.2m, Parameters.ActiveConfiguration.ConfigVersion);
            Assert.Equal(6.2m, Parameters.ActiveDriver.ConfigVersion);
            var reloaded = new Identification();
            Assert.Equal("MU_BAY1", reloaded.Identifier);
            Assert.Equal("Substation North", reloaded.Location);
            Assert.Equal("SN1234", reloaded.SerialNumber);
            Assert.Equal(PartNumber, reloaded.Model);
            Assert.Equal("04A03", reloaded.FirmwareVersion);
        }
    }
}
