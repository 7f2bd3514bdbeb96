using System.Xml;
using System.Xml.Serialization;

namespace IEC61850.SCL
{
    // Optional attributes of a value type are written only when the file had them or the code set
    // them (the xxxSpecified flag, set by each setter). A new object reads the schema default.

    /// <summary>
    /// A control block of an LN0 or LN: its name and the dataset it sends.
    /// </summary>
    [XmlType(Namespace = SclNamespaces.SCL)]
    public abstract class tControl : tNaming
    {
        [XmlAttribute]
        public string datSet;
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public abstract class tControlWithIEDName : tControl
    {
        [XmlAnyElement("IEDName", Namespace = SclNamespaces.SCL)]
        public XmlElement[] IEDName;

        [XmlAttribute]
        public uint confRev { get { return confRevValue; } set { confRevValue = value; confRevSpecified = true; } }
        private uint confRevValue;

        [XmlIgnore]
        public bool confRevSpecified;
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public abstract class tControlWithTriggerOpt : tControl
    {
        public tTrgOps TrgOps;

        [XmlAttribute]
        public uint intgPd { get { return intgPdValue; } set { intgPdValue = value; intgPdSpecified = true; } }
        private uint intgPdValue;

        [XmlIgnore]
        public bool intgPdSpecified;
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tReportControl : tControlWithTriggerOpt
    {
        public tReportControlOptFields OptFields;

        public tRptEnabled RptEnabled;

        [XmlAttribute]
        public string rptID;

        [XmlAttribute]
        public uint confRev { get { return confRevValue; } set { confRevValue = value; confRevSpecified = true; } }
        private uint confRevValue;

        [XmlIgnore]
        public bool confRevSpecified;

        [XmlAttribute]
        public bool buffered { get { return bufferedValue; } set { bufferedValue = value; bufferedSpecified = true; } }
        private bool bufferedValue;

        [XmlIgnore]
        public bool bufferedSpecified;

        [XmlAttribute]
        public uint bufTime { get { return bufTimeValue; } set { bufTimeValue = value; bufTimeSpecified = true; } }
        private uint bufTimeValue;

        [XmlIgnore]
        public bool bufTimeSpecified;

        [XmlAttribute]
        public bool indexed { get { return indexedValue; } set { indexedValue = value; indexedSpecified = true; } }
        private bool indexedValue = true;

        [XmlIgnore]
        public bool indexedSpecified;
    }

    /// <summary>
    /// The trigger options of a report (all off by default).
    /// </summary>
    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tTrgOps
    {
        [XmlAttribute]
        public bool dchg { get { return dchgValue; } set { dchgValue = value; dchgSpecified = true; } }
        private bool dchgValue;

        [XmlIgnore]
        public bool dchgSpecified;

        [XmlAttribute]
        public bool qchg { get { return qchgValue; } set { qchgValue = value; qchgSpecified = true; } }
        private bool qchgValue;

        [XmlIgnore]
        public bool qchgSpecified;

        [XmlAttribute]
        public bool dupd { get { return dupdValue; } set { dupdValue = value; dupdSpecified = true; } }
        private bool dupdValue;

        [XmlIgnore]
        public bool dupdSpecified;

        [XmlAttribute]
        public bool period { get { return periodValue; } set { periodValue = value; periodSpecified = true; } }
        private bool periodValue;

        [XmlIgnore]
        public bool periodSpecified;

        [XmlAttribute]
        public bool gi { get { return giValue; } set { giValue = value; giSpecified = true; } }
        private bool giValue;

        [XmlIgnore]
        public bool giSpecified;

        [XmlAnyAttribute]
        public XmlAttribute[] AnyAttr;
    }

    /// <summary>
    /// The optional fields of a report (all off by default).
    /// </summary>
    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tReportControlOptFields
    {
        [XmlAttribute]
        public bool seqNum { get { return seqNumValue; } set { seqNumValue = value; seqNumSpecified = true; } }
        private bool seqNumValue;

        [XmlIgnore]
        public bool seqNumSpecified;

        [XmlAttribute]
        public bool timeStamp { get { return timeStampValue; } set { timeStampValue = value; timeStampSpecified = true; } }
        private bool timeStampValue;

        [XmlIgnore]
        public bool timeStampSpecified;

        [XmlAttribute]
        public bool dataSet { get { return dataSetValue; } set { dataSetValue = value; dataSetSpecified = true; } }
        private bool dataSetValue;

        [XmlIgnore]
        public bool dataSetSpecified;

        [XmlAttribute]
        public bool reasonCode { get { return reasonCodeValue; } set { reasonCodeValue = value; reasonCodeSpecified = true; } }
        private bool reasonCodeValue;

        [XmlIgnore]
        public bool reasonCodeSpecified;

        [XmlAttribute]
        public bool dataRef { get { return dataRefValue; } set { dataRefValue = value; dataRefSpecified = true; } }
        private bool dataRefValue;

        [XmlIgnore]
        public bool dataRefSpecified;

        [XmlAttribute]
        public bool entryID { get { return entryIDValue; } set { entryIDValue = value; entryIDSpecified = true; } }
        private bool entryIDValue;

        [XmlIgnore]
        public bool entryIDSpecified;

        [XmlAttribute]
        public bool configRef { get { return configRefValue; } set { configRefValue = value; configRefSpecified = true; } }
        private bool configRefValue;

        [XmlIgnore]
        public bool configRefSpecified;

        [XmlAttribute]
        public bool bufOvfl { get { return bufOvflValue; } set { bufOvflValue = value; bufOvflSpecified = true; } }
        private bool bufOvflValue;

        [XmlIgnore]
        public bool bufOvflSpecified;

        [XmlAnyAttribute]
        public XmlAttribute[] AnyAttr;
    }

    /// <summary>
    /// The report instances of an indexed report (max, 1 by default) and their clients.
    /// </summary>
    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tRptEnabled : tUnNaming
    {
        [XmlAnyElement("ClientLN", Namespace = SclNamespaces.SCL)]
        public XmlElement[] ClientLN;

        [XmlAttribute]
        public uint max { get { return maxValue; } set { maxValue = value; maxSpecified = true; } }
        private uint maxValue = 1;

        [XmlIgnore]
        public bool maxSpecified;
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tGSEControl : tControlWithIEDName
    {
        [XmlAnyElement("Protocol", Namespace = SclNamespaces.SCL)]
        public XmlElement Protocol;

        [XmlAttribute]
        public string appID;

        [XmlAttribute]
        public bool fixedOffs { get { return fixedOffsValue; } set { fixedOffsValue = value; fixedOffsSpecified = true; } }
        private bool fixedOffsValue;

        [XmlIgnore]
        public bool fixedOffsSpecified;
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tSampledValueControl : tControlWithIEDName
    {
        public tSmvOpts SmvOpts;

        [XmlAttribute]
        public string smvID;

        [XmlAttribute]
        public bool multicast { get { return multicastValue; } set { multicastValue = value; multicastSpecified = true; } }
        private bool multicastValue = true;

        [XmlIgnore]
        public bool multicastSpecified;

        [XmlAttribute]
        public uint smpRate;

        [XmlAttribute]
        public uint nofASDU;
    }

    /// <summary>
    /// The optional fields of a sampled values message (all off by default).
    /// </summary>
    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tSmvOpts
    {
        [XmlAttribute]
        public bool refreshTime { get { return refreshTimeValue; } set { refreshTimeValue = value; refreshTimeSpecified = true; } }
        private bool refreshTimeValue;

        [XmlIgnore]
        public bool refreshTimeSpecified;

        [XmlAttribute]
        public bool sampleSynchronized { get { return sampleSynchronizedValue; } set { sampleSynchronizedValue = value; sampleSynchronizedSpecified = true; } }
        private bool sampleSynchronizedValue;

        [XmlIgnore]
        public bool sampleSynchronizedSpecified;

        [XmlAttribute]
        public bool sampleRate { get { return sampleRateValue; } set { sampleRateValue = value; sampleRateSpecified = true; } }
        private bool sampleRateValue;

        [XmlIgnore]
        public bool sampleRateSpecified;

        [XmlAttribute]
        public bool dataSet { get { return dataSetValue; } set { dataSetValue = value; dataSetSpecified = true; } }
        private bool dataSetValue;

        [XmlIgnore]
        public bool dataSetSpecified;

        [XmlAttribute]
        public bool security { get { return securityValue; } set { securityValue = value; securitySpecified = true; } }
        private bool securityValue;

        [XmlIgnore]
        public bool securitySpecified;

        [XmlAnyAttribute]
        public XmlAttribute[] AnyAttr;
    }
}
