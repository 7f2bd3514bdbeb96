using System.Xml;
using System.Xml.Serialization;

namespace IEC61850.SCL
{
    // Optional attributes of a value type are kept in AnyAttr (tAnyAttributes): they are written
    // only when the file had them or the code set them. A new object reads the schema default.

    /// <summary>
    /// A control block of an LN0 or LN: its name and the dataset it sends.
    /// </summary>
    [XmlType(Namespace = SclNamespaces.SCL)]
    public abstract class tControl : tNaming
    {
        [XmlAttribute]
        public string datSet;

        [XmlIgnore]
        public uint confRev { get { return Get(0u); } set { Set(value); } }
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public abstract class tControlWithIEDName : tControl
    {
        [XmlAnyElement("IEDName", Namespace = SclNamespaces.SCL)]
        public XmlElement[] IEDName;
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public abstract class tControlWithTriggerOpt : tControl
    {
        public tTrgOps TrgOps;

        [XmlIgnore]
        public uint intgPd { get { return Get(0u); } set { Set(value); } }
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tReportControl : tControlWithTriggerOpt
    {
        public tReportControlOptFields OptFields;

        public tRptEnabled RptEnabled;

        [XmlAttribute]
        public string rptID;

        [XmlIgnore]
        public bool buffered { get { return Get(false); } set { Set(value); } }

        [XmlIgnore]
        public uint bufTime { get { return Get(0u); } set { Set(value); } }

        [XmlIgnore]
        public bool indexed { get { return Get(true); } set { Set(value); } }
    }

    /// <summary>
    /// The trigger options of a report (all off by default).
    /// </summary>
    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tTrgOps : tAnyAttributes
    {
        [XmlIgnore]
        public bool dchg { get { return Get(false); } set { Set(value); } }

        [XmlIgnore]
        public bool qchg { get { return Get(false); } set { Set(value); } }

        [XmlIgnore]
        public bool dupd { get { return Get(false); } set { Set(value); } }

        [XmlIgnore]
        public bool period { get { return Get(false); } set { Set(value); } }

        [XmlIgnore]
        public bool gi { get { return Get(false); } set { Set(value); } }
    }

    /// <summary>
    /// The optional fields of a report (all off by default).
    /// </summary>
    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tReportControlOptFields : tAnyAttributes
    {
        [XmlIgnore]
        public bool seqNum { get { return Get(false); } set { Set(value); } }

        [XmlIgnore]
        public bool timeStamp { get { return Get(false); } set { Set(value); } }

        [XmlIgnore]
        public bool dataSet { get { return Get(false); } set { Set(value); } }

        [XmlIgnore]
        public bool reasonCode { get { return Get(false); } set { Set(value); } }

        [XmlIgnore]
        public bool dataRef { get { return Get(false); } set { Set(value); } }

        [XmlIgnore]
        public bool entryID { get { return Get(false); } set { Set(value); } }

        [XmlIgnore]
        public bool configRef { get { return Get(false); } set { Set(value); } }

        [XmlIgnore]
        public bool bufOvfl { get { return Get(false); } set { Set(value); } }
    }

    /// <summary>
    /// The report instances of an indexed report (max, 1 by default) and their clients.
    /// </summary>
    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tRptEnabled : tUnNaming
    {
        [XmlAnyElement("ClientLN", Namespace = SclNamespaces.SCL)]
        public XmlElement[] ClientLN;

        [XmlIgnore]
        public uint max { get { return Get(1u); } set { Set(value); } }
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tGSEControl : tControlWithIEDName
    {
        [XmlAnyElement("Protocol", Namespace = SclNamespaces.SCL)]
        public XmlElement Protocol;

        [XmlAttribute]
        public string appID;

        [XmlIgnore]
        public bool fixedOffs { get { return Get(false); } set { Set(value); } }
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tSampledValueControl : tControlWithIEDName
    {
        public tSmvOpts SmvOpts;

        [XmlAttribute]
        public string smvID;

        [XmlIgnore]
        public bool multicast { get { return Get(true); } set { Set(value); } }

        [XmlAttribute]
        public uint smpRate;

        [XmlAttribute]
        public uint nofASDU;
    }

    /// <summary>
    /// The optional fields of a sampled values message (all off by default).
    /// </summary>
    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tSmvOpts : tAnyAttributes
    {
        [XmlIgnore]
        public bool refreshTime { get { return Get(false); } set { Set(value); } }

        [XmlIgnore]
        public bool sampleSynchronized { get { return Get(false); } set { Set(value); } }

        [XmlIgnore]
        public bool sampleRate { get { return Get(false); } set { Set(value); } }

        [XmlIgnore]
        public bool dataSet { get { return Get(false); } set { Set(value); } }

        [XmlIgnore]
        public bool security { get { return Get(false); } set { Set(value); } }
    }
}
