using System.IO;
using System.Linq;
using System.Xml.Linq;
using IEC61850.SCL;
using MU320Configurator.Tests.ComponentModels;
using Xunit;

namespace MU320Configurator.Tests.SCL
{
    /// <summary>
    /// An SCL file read into the object model, changed through it and saved (OpenSCL.Object, as
    /// Configuration.SaveFile does).
    /// </summary>
    public class SclFileTests : ComponentsCid
    {
        private static readonly XNamespace Scl = "http://www.iec.ch/61850/2003/SCL";

        /// <summary>
        /// The element tree without namespace declarations and whitespace, attributes sorted.
        /// </summary>
        private static XElement Normalize(XElement element)
        {
            return new XElement(element.Name,
                element.Attributes().Where(a => !a.IsNamespaceDeclaration).OrderBy(a => a.Name.ToString()).Select(a => new XAttribute(a)),
                element.Nodes().Select(n => n is XElement child ? (XNode)Normalize(child) : n is XText text ? new XText(text.Value) : null));
        }

        /// <summary>
        /// What the model has no member for (the substation, the log control block, vendor content
        /// in a private section, other services) is written back unchanged, in content and order.
        /// </summary>
        [Fact]
        public void ChangedDoiValueAndDatasetAreSavedAndTheRestIsKept()
        {
            OpenSCL.Object scl = Load();
            tLDevice ctrl = Ctrl(scl);
            ctrl.LN0.DOI.First(o => o.name == "Mod").DAI.First(o => o.name == "stVal").Val[0].Value = "off";
            tDataSet dataSet = ctrl.LN0.DataSet.First(o => o.name == "DigInput");
            dataSet.desc = "Inputs";
            dataSet.FCDA = dataSet.FCDA.Where(o => o.doName != "Ind9").ToArray();
            string saved = Path.Combine(folder, "changed.cid");
            scl.Serialize(saved);

            OpenSCL.Object reloaded = new OpenSCL.Object(saved, "Ed2");
            Assert.Equal("off", Ctrl(reloaded).LN0.DOI.First(o => o.name == "Mod").DAI[0].Val[0].Value);
            Assert.Equal(new[] { "Ind1", "Ind2", "Mod" }, Ctrl(reloaded).LN0.DataSet[0].FCDA.Select(o => o.doName));

            // The same changes made on the original text: nothing else may differ.
            XDocument expected = XDocument.Load(Source);
            XElement ln0 = expected.Descendants(Scl + "LN0").First();
            ln0.Element(Scl + "DOI").Descendants(Scl + "Val").First().Value = "off";
            ln0.Element(Scl + "DataSet").SetAttributeValue("desc", "Inputs");
            ln0.Element(Scl + "DataSet").Elements(Scl + "FCDA").Last().Remove();

            Assert.Equal(Normalize(expected.Root).ToString(), Normalize(XDocument.Load(saved).Root).ToString());
            Assert.Equal("empty\n", XDocument.Load(saved).Descendants(Scl + "Private").First().Value);
        }
    }
}
