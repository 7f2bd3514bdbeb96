using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Serialization;

namespace IEC61850.SCL
{
    /// <summary>
    /// XML namespaces of the SCL files (IEC 61850-6).
    /// </summary>
    public static class SclNamespaces
    {
        /// <summary>
        /// Namespace of every SCL element.
        /// </summary>
        public const string SCL = "http://www.iec.ch/61850/2003/SCL";
    }

    /// <summary>
    /// Attributes that no member names are kept in AnyAttr. The optional attributes of a value
    /// type are kept there too, as the file had them, and read and set by their members through
    /// Get and Set: only those that the file held or the code set are written, and an absent one
    /// reads as the schema default.
    /// </summary>
    [XmlType(Namespace = SclNamespaces.SCL)]
    public abstract class tAnyAttributes
    {
        [XmlAnyAttribute]
        public XmlAttribute[] AnyAttr;

        protected bool Get(bool schemaDefault, [CallerMemberName] string name = null)
        {
            XmlAttribute attribute = Attribute(name);
            return attribute == null ? schemaDefault : XmlConvert.ToBoolean(attribute.Value);
        }

        protected uint Get(uint schemaDefault, [CallerMemberName] string name = null)
        {
            XmlAttribute attribute = Attribute(name);
            return attribute == null ? schemaDefault : XmlConvert.ToUInt32(attribute.Value);
        }

        protected void Set(object value, [CallerMemberName] string name = null)
        {
            XmlAttribute attribute = Attribute(name);
            if (attribute == null)
            {
                attribute = new XmlDocument().CreateAttribute(name);
                AnyAttr = (AnyAttr ?? new XmlAttribute[0]).Append(attribute).ToArray();
            }
            attribute.Value = value is bool flag ? XmlConvert.ToString(flag) : System.Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private XmlAttribute Attribute(string name)
        {
            return AnyAttr?.FirstOrDefault(o => o.LocalName == name && o.NamespaceURI.Length == 0);
        }
    }

    /// <summary>
    /// Base of the SCL elements: elements of other namespaces, Text and the Private sections.
    /// Elements and attributes that no member names are kept in Any and AnyAttr, so a file saves
    /// back with all it held. Elements are written in member order, base class first, which is the
    /// order the schema sets.
    /// </summary>
    [XmlType(Namespace = SclNamespaces.SCL)]
    public abstract class tBaseElement : tAnyAttributes
    {
        [XmlAnyElement]
        public XmlElement[] Any;

        [XmlAnyElement("Text", Namespace = SclNamespaces.SCL)]
        public XmlElement Text;

        [XmlElement("Private")]
        public tPrivate[] Private;
    }

    /// <summary>
    /// An SCL element with an optional description.
    /// </summary>
    [XmlType(Namespace = SclNamespaces.SCL)]
    public abstract class tUnNaming : tBaseElement
    {
        [XmlAttribute]
        public string desc;
    }

    /// <summary>
    /// An SCL element with a name and an optional description.
    /// </summary>
    [XmlType(Namespace = SclNamespaces.SCL)]
    public abstract class tNaming : tBaseElement
    {
        [XmlAttribute]
        public string name;

        [XmlAttribute]
        public string desc;
    }

    /// <summary>
    /// An SCL element identified by id (data type templates).
    /// </summary>
    [XmlType(Namespace = SclNamespaces.SCL)]
    public abstract class tIDNaming : tBaseElement
    {
        [XmlAttribute]
        public string id;

        [XmlAttribute]
        public string desc;
    }

    /// <summary>
    /// A Private section: free content of a tool, found by its type. Any holds its text and its
    /// elements in document order (mixed content).
    /// </summary>
    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tPrivate
    {
        [XmlText]
        [XmlAnyElement]
        public XmlNode[] Any;

        [XmlAttribute]
        public string type;

        [XmlAttribute]
        public string source;

        [XmlAnyAttribute]
        public XmlAttribute[] AnyAttr;
    }

    /// <summary>
    /// A value (Val) of a data attribute.
    /// </summary>
    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tVal
    {
        [XmlText]
        public string Value;

        [XmlAnyAttribute]
        public XmlAttribute[] AnyAttr;
    }
}
