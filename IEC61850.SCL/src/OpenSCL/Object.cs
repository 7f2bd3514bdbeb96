using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using IEC61850.SCL;

namespace OpenSCL
{
    /// <summary>
    /// An SCL file (.icd/.cid) loaded into the IEC61850.SCL classes. The code changes the file
    /// through Configuration and writes it with Serialize; what no class member names is kept as
    /// it was read.
    /// </summary>
    public class Object
    {
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(SCL));

        /// <summary>
        /// Loads the file. Throws when it cannot be read or is no SCL file.
        /// </summary>
        /// <param name="fileName">The .icd/.cid file.</param>
        /// <param name="edition">The SCL edition of the file, e.g. "Ed2".</param>
        public Object(string fileName, string edition)
        {
            Edition = edition;

            // No DTD or external entity is resolved while reading; the indentation that Serialize
            // writes is not read back as text nodes of the private sections' elements.
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null, IgnoreWhitespace = true };

            using (XmlReader reader = XmlReader.Create(fileName, settings))
            {
                Configuration = (SCL)serializer.Deserialize(reader);
            }
        }

        public string Edition { get; private set; }

        /// <summary>
        /// The root SCL element.
        /// </summary>
        public SCL Configuration { get; private set; }

        /// <summary>
        /// The IEDs of the file (the merging unit is the first).
        /// </summary>
        public tIED[] Devices
        {
            get { return Configuration.IED; }
        }

        public tIED GetIED(int index)
        {
            return Configuration.IED[index];
        }

        /// <summary>
        /// Writes the configuration to fileName (UTF-8, indented), with the namespace prefixes of
        /// the file it was read from.
        /// </summary>
        public void Serialize(string fileName)
        {
            // The address parameters the code creates are written with xsi:type, so the xsi prefix
            // is declared on the root next to those of the file.
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces(Configuration.Xmlns == null ? new XmlQualifiedName[0] : Configuration.Xmlns.ToArray());

            if (!namespaces.ToArray().Any(n => n.Name.Length == 0))
            {
                namespaces.Add(string.Empty, SclNamespaces.SCL);
            }

            if (!namespaces.ToArray().Any(n => n.Namespace == XmlSchema.InstanceNamespace))
            {
                namespaces.Add("xsi", XmlSchema.InstanceNamespace);
            }

            XmlWriterSettings settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };

            using (XmlWriter writer = XmlWriter.Create(fileName, settings))
            {
                serializer.Serialize(writer, Configuration, namespaces);
            }
        }
    }
}
