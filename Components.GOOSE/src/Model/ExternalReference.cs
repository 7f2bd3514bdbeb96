using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Components.GOOSE.Objects;
using IEC61850.SCL;
using NLog;

namespace Components.GOOSE.Model
{
    /// <summary>
    /// The GOOSE subscriptions of the configuration: the data the device receives, one ExtRef per
    /// data attribute. They are kept in the REASON_GOOSE_REFERENCES private section and sent to the
    /// device as the .extref file, which carries the MD5 of the CID it belongs to:
    /// &lt;ExternalReferences hash="..."&gt;&lt;ExtRef iedName="..." ... intAddr="..."/&gt;...
    /// </summary>
    public class ExternalReference
    {
        private static Logger logger = LogManager.GetLogger("Components.GOOSE.Model.ExternalReference");

        private const string SECTION = "GOOSE REFERENCES";
        private const string ROOT = "ExternalReferences";
        private const string EXTREF = "ExtRef";
        private const string HASH = "hash";

        private tPrivate data;

        #region Properties

        public List<ExtRefObject> ExtRefs { get; set; }

        /// <summary>
        /// MD5 of the CID that the .extref file belongs to.
        /// </summary>
        public string Hash { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Reads the references of the private section; Save() writes them back there.
        /// </summary>
        public ExternalReference(tPrivate data)
        {
            this.data = data;
            ExtRefs = new List<ExtRefObject>();

            try
            {
                string text = PrivateSection.Read(data, SECTION);
                if (text != null)
                    Parse(text);
            }
            catch (Exception ex)
            {
                logger.ErrorException("External references of the private section could not be read", ex);
            }
        }

        /// <summary>
        /// Reads the references of an .extref file; none when the file does not exist.
        /// </summary>
        public ExternalReference(string fileName)
        {
            ExtRefs = new List<ExtRefObject>();

            try
            {
                if (File.Exists(fileName))
                    Parse(File.ReadAllText(fileName));
            }
            catch (Exception ex)
            {
                logger.ErrorException(string.Format("External references file {0} could not be read", fileName), ex);
            }
        }

        #endregion

        #region Save

        /// <summary>
        /// Writes the references into the private section they were read from.
        /// </summary>
        public bool Save()
        {
            return PrivateSection.Write(data, SECTION, ToXml(null).ToString());
        }

        /// <summary>
        /// Writes the references as an .extref file stamped with hash, the MD5 of its CID. With
        /// takeHash the references then carry that hash, as references read from the file do;
        /// without, they keep the one they were read with.
        /// </summary>
        public bool Save(string fileName, string hash, bool takeHash)
        {
            try
            {
                File.WriteAllText(fileName, ToXml(hash).ToString());
                if (takeHash)
                    Hash = hash;

                return true;
            }
            catch (Exception ex)
            {
                logger.ErrorException(string.Format("Unable to save the external references file {0}", fileName), ex);
                return false;
            }
        }

        #endregion

        #region Private methods

        private XElement ToXml(string hash)
        {
            XElement root = new XElement(ROOT);
            if (hash != null)
                root.SetAttributeValue(HASH, hash);

            foreach (ExtRefObject extRef in ExtRefs)
            {
                tExtRef sclExtRef = extRef.ToExtRef();
                root.Add(new XElement(EXTREF,
                    Attribute("iedName", sclExtRef.iedName),
                    Attribute("ldInst", sclExtRef.ldInst),
                    Attribute("prefix", sclExtRef.prefix),
                    Attribute("lnClass", sclExtRef.lnClass),
                    Attribute("lnInst", sclExtRef.lnInst),
                    Attribute("doName", sclExtRef.doName),
                    Attribute("daName", sclExtRef.daName),
                    Attribute("intAddr", sclExtRef.intAddr)));
            }

            return root;
        }

        /// <summary>
        /// The attribute, or null (left out) when it has no value.
        /// </summary>
        private static XAttribute Attribute(string name, string value)
        {
            return string.IsNullOrEmpty(value) ? null : new XAttribute(name, value);
        }

        private void Parse(string text)
        {
            XElement root = XElement.Parse(text);
            Hash = (string)root.Attribute(HASH);

            ExtRefs = root.Elements(EXTREF).Select(o => new ExtRefObject(new tExtRef()
            {
                iedName = (string)o.Attribute("iedName"),
                ldInst = (string)o.Attribute("ldInst"),
                prefix = (string)o.Attribute("prefix"),
                lnClass = (string)o.Attribute("lnClass"),
                lnInst = (string)o.Attribute("lnInst"),
                doName = (string)o.Attribute("doName"),
                daName = (string)o.Attribute("daName"),
                intAddr = (string)o.Attribute("intAddr")
            })).ToList();
        }

        #endregion
    }
}
