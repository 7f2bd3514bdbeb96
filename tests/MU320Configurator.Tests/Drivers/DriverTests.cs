using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using IEC61850.SCL;
using MU320Configurator.Model;
using MU320Configurator.Util;
using MU320DriverBase;
using Xunit;

namespace MU320Configurator.Tests.Drivers
{
    /// <summary>
    /// The driver plug-ins (Constants.DRIVERS_PATH) through DriverUtility: discovery, the template
    /// of a part number, and the checks a configuration passes before it is sent. They share
    /// Constants.TEMP_PATH and the static Parameters, so they run in the "TempFolder" collection.
    /// </summary>
    [Collection("TempFolder")]
    public class DriverTests : IClassFixture<NewConfigurationFixture>
    {
        private static readonly XNamespace Scl = "http://www.iec.ch/61850/2003/SCL";

        private readonly NewConfigurationFixture fixture;

        public DriverTests(NewConfigurationFixture fixture)
        {
            this.fixture = fixture;
        }

        private static List<int> IndNumbers(tLDevice device, string lnType)
        {
            return device.LN.Where(ln => ln.lnType == lnType).SelectMany(ln => ln.DOI).Where(doi => doi.name.StartsWith("Ind")).Select(doi => int.Parse(doi.name.Substring("Ind".Length))).ToList();
        }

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
        [InlineData(NewConfigurationFixture.PartNumber)]
        [InlineData("MU320A1B6B3XXB4XXXXN1A04A")]
        public void GenerateTemplateGivesTheSlotsOfThePartNumber(string partNumber)
        {
            string fileName = Path.Combine(fixture.Folder, "template.icd");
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

        /// <summary>
        /// ValidateFile (run before a configuration is sent) accepts an edited, saved
        /// configuration; it refuses one whose limit definitions (minVal, maxVal, stepSize) differ
        /// from the template's, even where the values still lie within them, one with a number
        /// for a mode (which has no limits of its own), and one the SCL schema refuses.
        /// </summary>
        [Fact]
        public void ValidateFileAcceptsAnEditedFileAndRefusesAChangedLimitOrAnInvalidFile()
        {
            var identification = new Identification();
            identification.Location = "Substation North";
            identification.Save();
            string fileName = Path.Combine(fixture.Folder, "valid.cid");
            Parameters.ActiveConfiguration.SaveFile(fileName, false, true);
            IMU320DriverBase driver = Parameters.ActiveDriver;

            Assert.True(driver.ValidateFile(fileName, NewConfigurationFixture.PartNumber));

            XDocument file = XDocument.Load(fileName);
            file.Descendants(Scl + "DAType").First(o => (string)o.Attribute("id") == "Rat_minVal").Descendants(Scl + "Val").First().Value = "0.5";
            string limit = Path.Combine(fixture.Folder, "limit.cid");
            file.Save(limit);
            Assert.False(driver.ValidateFile(limit, NewConfigurationFixture.PartNumber));

            file = XDocument.Load(fileName);
            file.Descendants(Scl + "DOI").First(o => (string)o.Attribute("name") == "Mod").Descendants(Scl + "Val").First().Value = "1";
            string number = Path.Combine(fixture.Folder, "number.cid");
            file.Save(number);
            Assert.False(driver.ValidateFile(number, NewConfigurationFixture.PartNumber));

            file = XDocument.Load(fileName);
            // A data object after the GOOSE control block: the schema orders them the other way.
            XElement ln0 = file.Descendants(Scl + "GSEControl").First().Parent;
            ln0.Add(ln0.Element(Scl + "DOI"));
            string invalid = Path.Combine(fixture.Folder, "invalid.cid");
            file.Save(invalid);
            Assert.False(driver.ValidateFile(invalid, NewConfigurationFixture.PartNumber));
        }
    }
}
