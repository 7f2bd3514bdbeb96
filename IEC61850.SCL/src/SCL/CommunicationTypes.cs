using System.Xml;
using System.Xml.Serialization;

namespace IEC61850.SCL
{
    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tCommunication : tUnNaming
    {
        [XmlElement("SubNetwork")]
        public tSubNetwork[] SubNetwork;
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tSubNetwork : tNaming
    {
        [XmlAnyElement("BitRate", Namespace = SclNamespaces.SCL)]
        public XmlElement BitRate;

        [XmlElement("ConnectedAP")]
        public tConnectedAP[] ConnectedAP;
    }

    /// <summary>
    /// The access point of an IED on a subnetwork, with its address and the addresses of its
    /// GOOSE (GSE) and sampled values (SMV) control blocks.
    /// </summary>
    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tConnectedAP : tUnNaming
    {
        public tAddress Address;

        [XmlElement("GSE")]
        public tGSE[] GSE;

        [XmlElement("SMV")]
        public tSMV[] SMV;

        [XmlAnyElement("PhysConn", Namespace = SclNamespaces.SCL)]
        public XmlElement[] PhysConn;

        [XmlAttribute]
        public string iedName;

        [XmlAttribute]
        public string apName;
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tAddress
    {
        [XmlElement("P")]
        public tP[] P;

        [XmlAnyElement]
        public XmlElement[] Any;

        [XmlAnyAttribute]
        public XmlAttribute[] AnyAttr;
    }

    /// <summary>
    /// An address parameter: its kind in type (IP, APPID, MAC-Address...) and its value. The kinds
    /// the code creates are subclasses that set their type; a file may name them with xsi:type.
    /// </summary>
    [XmlType(Namespace = SclNamespaces.SCL)]
    [XmlInclude(typeof(tP_APPID))]
    [XmlInclude(typeof(tP_MACAddress))]
    [XmlInclude(typeof(tP_VLANID))]
    [XmlInclude(typeof(tP_VLANPRIORITY))]
    public class tP
    {
        [XmlAttribute]
        public string type;

        [XmlText]
        public string Value;

        [XmlAnyAttribute]
        public XmlAttribute[] AnyAttr;
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tP_APPID : tP
    {
        public tP_APPID() { type = "APPID"; }
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tP_MACAddress : tP
    {
        public tP_MACAddress() { type = "MAC-Address"; }
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tP_VLANID : tP
    {
        public tP_VLANID() { type = "VLAN-ID"; }
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tP_VLANPRIORITY : tP
    {
        public tP_VLANPRIORITY() { type = "VLAN-PRIORITY"; }
    }

    /// <summary>
    /// The address of a control block of a logical device (ldInst, cbName).
    /// </summary>
    [XmlType(Namespace = SclNamespaces.SCL)]
    public abstract class tControlBlock : tUnNaming
    {
        public tAddress Address;

        [XmlAttribute]
        public string ldInst;

        [XmlAttribute]
        public string cbName;
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tGSE : tControlBlock
    {
        public tDurationInMilliSec MinTime;

        public tDurationInMilliSec MaxTime;
    }

    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tSMV : tControlBlock
    {
    }

    /// <summary>
    /// A time in milliseconds (its unit and multiplier attributes are kept in AnyAttr).
    /// </summary>
    [XmlType(Namespace = SclNamespaces.SCL)]
    public class tDurationInMilliSec
    {
        [XmlText]
        public decimal Value;

        [XmlAnyAttribute]
        public XmlAttribute[] AnyAttr;
    }
}
