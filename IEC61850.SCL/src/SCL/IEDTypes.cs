using System.Xml;
using System.Xml.Serialization;

namespace IEC61850.SCL
{
    /// <summary>
    /// The root element of an SCL file.
    /// </summary>
    [XmlRoot("SCL", Namespace = SclNamespaces.SCL)]
    [XmlType(Namespace = SclNamespaces.SCL)]
    public class SCL : tBaseElement
    {
        /// <summary>
        /// Namespace declarations of the root element, kept so a saved file keeps its prefixes.
        /// </summary>
        [XmlNamespaceDeclarations]
        public XmlSerializerNamespaces Xmlns;

        public tHeader Header;

        [XmlAnyElement("Substation", Namespace = SclNamespaces.SCL)]
        public XmlElement[] Substation;

        public tCommunication Communication;

        [XmlElement("IED")]
        public tIED[] IED;

        public tDataTypeTemplates DataTypeTemplates;

        [XmlAnyElement("Line", Namespace = SclNamespaces.SCL)]
        public XmlElement[] Line;

        [XmlAnyElement("Process", Namespace = SclNamespaces.SCL)]
        public XmlElement[] Process;
    }

    /// <summary>
    /// The Header of an SCL file; its Text and History are kept as they are.
    /// </summary>
    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tHeader
    {
        [XmlAnyElement]
        public XmlElement[] Any;

        [XmlAttribute]
        public string toolID;

        [XmlAnyAttribute]
        public XmlAttribute[] AnyAttr;
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tIED : tNaming
    {
        public tServices Services;

        [XmlElement("AccessPoint")]
        public tAccessPoint[] AccessPoint;

        [XmlAnyElement("KDC", Namespace = SclNamespaces.SCL)]
        public XmlElement[] KDC;

        [XmlAttribute]
        public string type;

        [XmlAttribute]
        public string manufacturer;

        [XmlAttribute]
        public string configVersion;
    }

    /// <summary>
    /// The services of an IED. Only the capabilities the configurator reads are members; the
    /// others are kept in Any (the schema lets them come in any order).
    /// </summary>
    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tServices
    {
        [XmlAnyElement]
        public XmlElement[] Any;

        public tServiceForConfDataSet ConfDataSet;

        public tServiceConfReportControl ConfReportControl;

        public tGOOSEcapabilities GOOSE;

        [XmlAnyAttribute]
        public XmlAttribute[] AnyAttr;
    }

    /// <summary>
    /// A service capability with a maximum number of instances.
    /// </summary>
    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tServiceWithMax : tAnyAttributes
    {
        [XmlAttribute]
        public uint max;
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tServiceForConfDataSet : tServiceWithMax
    {
        [XmlIgnore]
        public uint maxAttributes { get { return Get(0u); } set { Set(value); } }
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tServiceConfReportControl : tServiceWithMax
    {
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tGOOSEcapabilities : tServiceWithMax
    {
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tAccessPoint : tNaming
    {
        public tServer Server;

        [XmlAnyElement("LN", Namespace = SclNamespaces.SCL)]
        public XmlElement[] LN;

        [XmlAnyElement("ServerAt", Namespace = SclNamespaces.SCL)]
        public XmlElement ServerAt;

        [XmlAnyElement("Services", Namespace = SclNamespaces.SCL)]
        public XmlElement Services;

        [XmlAnyElement("GOOSESecurity", Namespace = SclNamespaces.SCL)]
        public XmlElement[] GOOSESecurity;

        [XmlAnyElement("SMVSecurity", Namespace = SclNamespaces.SCL)]
        public XmlElement[] SMVSecurity;
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tServer : tUnNaming
    {
        [XmlAnyElement("Authentication", Namespace = SclNamespaces.SCL)]
        public XmlElement Authentication;

        [XmlElement("LDevice")]
        public tLDevice[] LDevice;

        [XmlAnyElement("Association", Namespace = SclNamespaces.SCL)]
        public XmlElement[] Association;
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tLDevice : tUnNaming
    {
        public tLN0 LN0;

        [XmlElement("LN")]
        public tLN[] LN;

        [XmlAnyElement("AccessControl", Namespace = SclNamespaces.SCL)]
        public XmlElement AccessControl;

        [XmlAttribute]
        public string inst;

        [XmlAttribute]
        public string ldName;
    }

    /// <summary>
    /// What LN0 and LN have in common: datasets, report control blocks, data object instances and
    /// the GOOSE inputs (Inputs/ExtRef).
    /// </summary>
    [XmlType(Namespace = SclNamespaces.SCL)]
    public abstract class tAnyLN : tUnNaming
    {
        [XmlElement("DataSet")]
        public tDataSet[] DataSet;

        [XmlElement("ReportControl")]
        public tReportControl[] ReportControl;

        [XmlAnyElement("LogControl", Namespace = SclNamespaces.SCL)]
        public XmlElement[] LogControl;

        [XmlElement("DOI")]
        public tDOI[] DOI;

        public tInputs Inputs;

        [XmlAnyElement("Log", Namespace = SclNamespaces.SCL)]
        public XmlElement[] Log;

        [XmlAttribute]
        public string lnType;
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tLN0 : tAnyLN
    {
        [XmlElement("GSEControl")]
        public tGSEControl[] GSEControl;

        [XmlElement("SampledValueControl")]
        public tSampledValueControl[] SampledValueControl;

        [XmlAnyElement("SettingControl", Namespace = SclNamespaces.SCL)]
        public XmlElement SettingControl;
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tLN : tAnyLN
    {
        [XmlAttribute]
        public string prefix;

        [XmlAttribute]
        public string lnClass;

        [XmlAttribute]
        public string inst;
    }

    /// <summary>
    /// A data object instance. Its SDI and DAI children are held in two lists, each in document
    /// order; a file that mixes them is saved with the SDIs first (the schema allows any order).
    /// </summary>
    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tDOI : tUnNaming
    {
        [XmlElement("SDI")]
        public tSDI[] SDI;

        [XmlElement("DAI")]
        public tDAI[] DAI;

        [XmlAttribute]
        public string name;
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tSDI : tUnNaming
    {
        [XmlElement("SDI")]
        public tSDI[] SDI;

        [XmlElement("DAI")]
        public tDAI[] DAI;

        [XmlAttribute]
        public string name;
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tDAI : tUnNaming
    {
        [XmlElement("Val")]
        public tVal[] Val;

        [XmlAttribute]
        public string name;

        [XmlAttribute]
        public string sAddr;
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tDataSet : tNaming
    {
        [XmlElement("FCDA")]
        public tFCDA[] FCDA;

        [XmlAnyElement("FCCB", Namespace = SclNamespaces.SCL)]
        public XmlElement[] FCCB;
    }

    /// <summary>
    /// A reference to data of a logical node: its logical device, LN, data object and attribute.
    /// </summary>
    [XmlType(Namespace = SclNamespaces.SCL)]
    public abstract class tDataReference : tUnNaming
    {
        [XmlAttribute]
        public string ldInst;

        [XmlAttribute]
        public string prefix;

        [XmlAttribute]
        public string lnClass;

        [XmlAttribute]
        public string lnInst;

        [XmlAttribute]
        public string doName;

        [XmlAttribute]
        public string daName;
    }

    /// <summary>
    /// A member of a dataset: the functionally constrained data it points to.
    /// </summary>
    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tFCDA : tDataReference
    {
        [XmlAttribute]
        public string fc;
    }

    /// <summary>
    /// The inputs of an LN: references to data of other IEDs (GOOSE subscriptions).
    /// </summary>
    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tInputs : tUnNaming
    {
        [XmlElement("ExtRef")]
        public tExtRef[] ExtRef;
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tExtRef : tDataReference
    {
        [XmlAttribute]
        public string iedName;

        [XmlAttribute]
        public string intAddr;

        [XmlAttribute]
        public string serviceType;

        [XmlAttribute]
        public string srcLDInst;

        [XmlAttribute]
        public string srcCBName;
    }
}
