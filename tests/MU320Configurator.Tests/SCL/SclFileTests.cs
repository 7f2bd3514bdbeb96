using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using IEC61850.SCL;
using MU320Configurator.Util;
using Xunit;

namespace MU320Configurator.Tests.SCL
{
    /// <summary>
    /// An SCL file read into the object model, changed through it and saved (OpenSCL.Object, as
    /// Configuration.SaveFile does), and the checks DriverBase runs on a file before it is sent:
    /// the changes against the default ICD and the Ed2 schema. small.cid (copied beside the test
    /// assembly under SclFiles/, as SCL/ is the schema folder) holds what the model has no member for: a substation, a log control
    /// block, vendor content in a private section, other services.
    /// </summary>
    [Collection("TempFolder")]
    public class SclFileTests : IDisposable
    {
        private static readonly XNamespace Scl = "http://www.iec.ch/61850/2003/SCL";
        private readonly string source = Path.Combine(AppContext.BaseDirectory, "SclFiles", "small.cid");
        private readonly string workDir = Path.Combine(Path.GetTempPath(), "scl-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// DriverBase's protected checks, called as ValidateFile calls them.
        /// </summary>
        private class Driver : MU320DriverBase.DriverBase
        {
            public Driver() : base("Test") { }

            public bool Changes(string fileName) { return ValidateFileChanges(fileName); }

            public bool Schema(string fileName) { return ValidateSchema(fileName); }
        }

        public SclFileTests()
        {
            Directory.CreateDirectory(workDir);
        }

        public void Dispose()
        {
            Directory.Delete(workDir, true);
        }

        private static tLDevice Ctrl(OpenSCL.Object scl)
        {
            return scl.Devices[0].AccessPoint[0].Server.LDevice.First(d => d.inst == "CTRL");
        }

        /// <summary>
        /// Loads small.cid, lets edit change it and saves it under name.
        /// </summary>
        private string Save(string name, Action<OpenSCL.Object> edit)
        {
            OpenSCL.Object scl = new OpenSCL.Object(source, "Ed2");
            edit(scl);
            string fileName = Path.Combine(workDir, name);
            scl.Serialize(fileName);
            return fileName;
        }

        /// <summary>
        /// The element tree without namespace declarations and whitespace, attributes sorted.
        /// </summary>
        private static XElement Normalize(XElement element)
        {
            return new XElement(element.Name,
                element.Attributes().Where(a => !a.IsNamespaceDeclaration).OrderBy(a => a.Name.ToString()).Select(a => new XAttribute(a)),
                element.Nodes().Select(n => n is XElement child ? (XNode)Normalize(child) : n is XText text ? new XText(text.Value) : null));
        }

        [Fact]
        public void ChangedDoiValueAndDatasetAreSavedAndTheRestIsKept()
        {
            string saved = Save("changed.cid", scl =>
            {
                tLDevice ctrl = Ctrl(scl);
                ctrl.LN0.DOI.First(o => o.name == "Mod").DAI.First(o => o.name == "stVal").Val[0].Value = "off";
                tDataSet dataSet = ctrl.LN0.DataSet.First(o => o.name == "DigInput");
                dataSet.desc = "Inputs";
                dataSet.FCDA = dataSet.FCDA.Where(o => o.doName != "Ind2").ToArray();
            });

            OpenSCL.Object reloaded = new OpenSCL.Object(saved, "Ed2");
            Assert.Equal("off", Ctrl(reloaded).LN0.DOI.First(o => o.name == "Mod").DAI[0].Val[0].Value);
            Assert.Equal("Ind1", Assert.Single(Ctrl(reloaded).LN0.DataSet[0].FCDA).doName);

            // The same changes made on the original text: nothing else may differ, in content or order.
            XDocument expected = XDocument.Load(source);
            XElement ln0 = expected.Descendants(Scl + "LN0").First();
            ln0.Element(Scl + "DOI").Descendants(Scl + "Val").First().Value = "off";
            ln0.Element(Scl + "DataSet").SetAttributeValue("desc", "Inputs");
            ln0.Element(Scl + "DataSet").Elements(Scl + "FCDA").Last().Remove();

            Assert.Equal(Normalize(expected.Root).ToString(), Normalize(XDocument.Load(saved).Root).ToString());
            Assert.Equal("empty\n", XDocument.Load(saved).Descendants(Scl + "Private").First().Value);
        }

        [Fact]
        public void FileChangesAreRefusedOnlyUnderAProtectedLimit()
        {
            Directory.CreateDirectory(Constants.TEMP_PATH);
            File.Copy(source, Constants.DEFAULT_ICD_FILE, true);
            Driver driver = new Driver();

            string setting = Save("setting.cid", scl => Ctrl(scl).LN.First(o => o.lnClass == "TCTR").DOI[0].SDI.First(o => o.name == "setMag").DAI[0].Val[0].Value = "2");
            string limit = Save("limit.cid", scl => Ctrl(scl).LN.First(o => o.lnClass == "TCTR").DOI[0].SDI.First(o => o.name == "maxVal").DAI[0].sAddr = "Rat.other");

            Assert.True(driver.Changes(setting));
            // The changed attribute belongs to a DAI whose parent SDI is the maxVal limit.
            Assert.False(driver.Changes(limit));
        }

        [Fact]
        public void SchemaAcceptsASavedFileAndRefusesAMisplacedElement()
        {
            Driver driver = new Driver();
            string good = Save("good.cid", scl => Ctrl(scl).LN0.GSEControl[0].confRev = 2);
            XDocument document = XDocument.Load(good);
            XElement ln0 = document.Descendants(Scl + "LN0").First();
            ln0.Add(ln0.Element(Scl + "DOI"));
            string bad = Path.Combine(workDir, "bad.cid");
            document.Save(bad);

            Assert.True(driver.Schema(good));
            Assert.False(driver.Schema(bad));
        }
    }
}
