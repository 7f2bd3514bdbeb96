using System.Xml;
using System.Xml.Serialization;

namespace IEC61850.SCL
{
    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tDataTypeTemplates
    {
        [XmlElement("LNodeType")]
        public tLNodeType[] LNodeType;

        [XmlElement("DOType")]
        public tDOType[] DOType;

        [XmlElement("DAType")]
        public tDAType[] DAType;

        [XmlElement("EnumType")]
        public tEnumType[] EnumType;

        [XmlAnyElement]
        public XmlElement[] Any;

        [XmlAnyAttribute]
        public XmlAttribute[] AnyAttr;
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tLNodeType : tIDNaming
    {
        [XmlElement("DO")]
        public tDO[] DO;

        [XmlAttribute]
        public string lnClass;
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tDO : tUnNaming
    {
        [XmlAttribute]
        public string name;

        [XmlAttribute]
        public string type;
    }

    /// <summary>
    /// A data object type. Its SDO and DA children are held apart; a file that mixes them is saved
    /// with the SDOs first (the schema allows any order).
    /// </summary>
    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tDOType : tIDNaming
    {
        [XmlAnyElement("SDO", Namespace = SclNamespaces.SCL)]
        public XmlElement[] SDO;

        [XmlElement("DA")]
        public tDA[] DA;

        [XmlAttribute]
        public string cdc;
    }

    /// <summary>
    /// What DA and BDA have in common: name, basic type, type and values.
    /// </summary>
    [XmlType(Namespace = SclNamespaces.SCL)]
    public abstract class tAbstractDataAttribute : tUnNaming
    {
        [XmlElement("Val")]
        public tVal[] Val;

        [XmlAttribute]
        public string name;

        [XmlAttribute]
        public string bType;

        [XmlAttribute]
        public string type;
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tDA : tAbstractDataAttribute
    {
        [XmlAnyElement("ProtNs", Namespace = SclNamespaces.SCL)]
        public XmlElement[] ProtNs;

        [XmlAttribute]
        public string fc;
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tDAType : tIDNaming
    {
        [XmlElement("BDA")]
        public tBDA[] BDA;

        [XmlAnyElement("ProtNs", Namespace = SclNamespaces.SCL)]
        public XmlElement[] ProtNs;
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tBDA : tAbstractDataAttribute
    {
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tEnumType : tIDNaming
    {
        [XmlElement("EnumVal")]
        public tEnumVal[] EnumVal;
    }

    /// <summary>
    /// A value of an enumeration: its text and its ordinal (kept as written in the file).
    /// </summary>
    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tEnumVal
    {
        [XmlText]
        public string Value;

        [XmlAttribute]
        public string ord;

        [XmlAnyAttribute]
        public XmlAttribute[] AnyAttr;
    }
}
