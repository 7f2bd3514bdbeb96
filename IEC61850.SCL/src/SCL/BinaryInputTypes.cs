/*
 * XmlSerializer types for the vendor's binary-input private section. tBinaryInputs is the root:
 * each of its properties that is not null is written as a child element named after the property,
 * in declaration order, and each null one is left out. Each tBinaryInput writes its six settings
 * as XML attributes with no namespace. Both types set VendorNamespace through XmlType, so the
 * elements they produce belong to that namespace and not to the SCL one. Neither class checks its
 * values; the unit has to accept whatever is stored here.
 */
using System.Xml.Serialization;

namespace IEC61850.SCL
{
    /// <summary>
    /// Content of the REASON_BINARY_INPUTS private section ("eVN:BinaryInputs"): the timings of
    /// each binary input, in the property named "BinaryInput" plus its number (1 to 96: six slots
    /// of sixteen inputs). Inputs without settings stay null and are not written.
    /// </summary>
    [XmlRoot("BinaryInputs", Namespace = VendorNamespace)]
    [XmlType(Namespace = VendorNamespace)]
    public class tBinaryInputs
    {
        /// <summary>
        /// Namespace of the vendor's private content (prefix "eVN").
        /// </summary>
        public const string VendorNamespace = "http://www.vendor.example";

        /// <summary>
        /// Carries no XmlElement attribute, so the element name is the property name, and renaming
        /// the property changes the XML the unit reads. An element missing from the file leaves the
        /// property null.
        /// </summary>
        public tBinaryInput BinaryInput1 { get; set; }
        public tBinaryInput BinaryInput2 { get; set; }
        public tBinaryInput BinaryInput3 { get; set; }
        public tBinaryInput BinaryInput4 { get; set; }
        public tBinaryInput BinaryInput5 { get; set; }
        public tBinaryInput BinaryInput6 { get; set; }
        public tBinaryInput BinaryInput7 { get; set; }
        public tBinaryInput BinaryInput8 { get; set; }
        public tBinaryInput BinaryInput9 { get; set; }
        public tBinaryInput BinaryInput10 { get; set; }
        public tBinaryInput BinaryInput11 { get; set; }
        public tBinaryInput BinaryInput12 { get; set; }
        public tBinaryInput BinaryInput13 { get; set; }
        public tBinaryInput BinaryInput14 { get; set; }
        public tBinaryInput BinaryInput15 { get; set; }
        public tBinaryInput BinaryInput16 { get; set; }
        public tBinaryInput BinaryInput17 { get; set; }
        public tBinaryInput BinaryInput18 { get; set; }
        public tBinaryInput BinaryInput19 { get; set; }
        public tBinaryInput BinaryInput20 { get; set; }
        public tBinaryInput BinaryInput21 { get; set; }
        public tBinaryInput BinaryInput22 { get; set; }
        public tBinaryInput BinaryInput23 { get; set; }
        public tBinaryInput BinaryInput24 { get; set; }
        public tBinaryInput BinaryInput25 { get; set; }
        public tBinaryInput BinaryInput26 { get; set; }
        public tBinaryInput BinaryInput27 { get; set; }
        public tBinaryInput BinaryInput28 { get; set; }
        public tBinaryInput BinaryInput29 { get; set; }
        public tBinaryInput BinaryInput30 { get; set; }
        public tBinaryInput BinaryInput31 { get; set; }
        public tBinaryInput BinaryInput32 { get; set; }
        public tBinaryInput BinaryInput33 { get; set; }
        public tBinaryInput BinaryInput34 { get; set; }
        public tBinaryInput BinaryInput35 { get; set; }
        public tBinaryInput BinaryInput36 { get; set; }
        public tBinaryInput BinaryInput37 { get; set; }
        public tBinaryInput BinaryInput38 { get; set; }
        public tBinaryInput BinaryInput39 { get; set; }
        public tBinaryInput BinaryInput40 { get; set; }
        public tBinaryInput BinaryInput41 { get; set; }
        public tBinaryInput BinaryInput42 { get; set; }
        public tBinaryInput BinaryInput43 { get; set; }
        public tBinaryInput BinaryInput44 { get; set; }
        public tBinaryInput BinaryInput45 { get; set; }
        public tBinaryInput BinaryInput46 { get; set; }
        public tBinaryInput BinaryInput47 { get; set; }
        public tBinaryInput BinaryInput48 { get; set; }
        public tBinaryInput BinaryInput49 { get; set; }
        public tBinaryInput BinaryInput50 { get; set; }
        public tBinaryInput BinaryInput51 { get; set; }
        public tBinaryInput BinaryInput52 { get; set; }
        public tBinaryInput BinaryInput53 { get; set; }
        public tBinaryInput BinaryInput54 { get; set; }
        public tBinaryInput BinaryInput55 { get; set; }
        public tBinaryInput BinaryInput56 { get; set; }
        public tBinaryInput BinaryInput57 { get; set; }
        public tBinaryInput BinaryInput58 { get; set; }
        public tBinaryInput BinaryInput59 { get; set; }
        public tBinaryInput BinaryInput60 { get; set; }
        public tBinaryInput BinaryInput61 { get; set; }
        public tBinaryInput BinaryInput62 { get; set; }
        public tBinaryInput BinaryInput63 { get; set; }
        public tBinaryInput BinaryInput64 { get; set; }
        public tBinaryInput BinaryInput65 { get; set; }
        public tBinaryInput BinaryInput66 { get; set; }
        public tBinaryInput BinaryInput67 { get; set; }
        public tBinaryInput BinaryInput68 { get; set; }
        public tBinaryInput BinaryInput69 { get; set; }
        public tBinaryInput BinaryInput70 { get; set; }
        public tBinaryInput BinaryInput71 { get; set; }
        public tBinaryInput BinaryInput72 { get; set; }
        public tBinaryInput BinaryInput73 { get; set; }
        public tBinaryInput BinaryInput74 { get; set; }
        public tBinaryInput BinaryInput75 { get; set; }
        public tBinaryInput BinaryInput76 { get; set; }
        public tBinaryInput BinaryInput77 { get; set; }
        public tBinaryInput BinaryInput78 { get; set; }
        public tBinaryInput BinaryInput79 { get; set; }
        public tBinaryInput BinaryInput80 { get; set; }
        public tBinaryInput BinaryInput81 { get; set; }
        public tBinaryInput BinaryInput82 { get; set; }
        public tBinaryInput BinaryInput83 { get; set; }
        public tBinaryInput BinaryInput84 { get; set; }
        public tBinaryInput BinaryInput85 { get; set; }
        public tBinaryInput BinaryInput86 { get; set; }
        public tBinaryInput BinaryInput87 { get; set; }
        public tBinaryInput BinaryInput88 { get; set; }
        public tBinaryInput BinaryInput89 { get; set; }
        public tBinaryInput BinaryInput90 { get; set; }
        public tBinaryInput BinaryInput91 { get; set; }
        public tBinaryInput BinaryInput92 { get; set; }
        public tBinaryInput BinaryInput93 { get; set; }
        public tBinaryInput BinaryInput94 { get; set; }
        public tBinaryInput BinaryInput95 { get; set; }
        /// <summary>
        /// The last slot, number 96 (six slots of sixteen inputs). Elements are written in the
        /// order the properties are declared, so 1 to 96 stays ascending only as long as the
        /// declarations stay in that order.
        /// </summary>
        public tBinaryInput BinaryInput96 { get; set; }
    }

    /// <summary>
    /// The debounce, pickup and dropoff settings of one binary input (enable 0 or 1, time in ms).
    /// </summary>
    [XmlType(Namespace = tBinaryInputs.VendorNamespace)]
    public class tBinaryInput
    {
        /// <summary>
        /// Int is a value type with no Specified member, so this attribute is written every time,
        /// as "0" when never set, and reads as 0 when the file does not have it.
        /// </summary>
        [XmlAttribute]
        public int debounceEnable { get; set; }

        /// <summary>
        /// Time in ms; any int is accepted here, zero and negative values included.
        /// </summary>
        [XmlAttribute]
        public int debounceTime { get; set; }

        /// <summary>
        /// Pickup flag, 0 or 1; it is kept apart from pickupTime, so a time can be stored while the
        /// flag is 0.
        /// </summary>
        [XmlAttribute]
        public int pickupEnable { get; set; }

        /// <summary>
        /// Pickup time in ms; like every setting here, it is always written, even when it is 0.
        /// </summary>
        [XmlAttribute]
        public int pickupTime { get; set; }

        /// <summary>
        /// Dropoff flag, 0 or 1, paired with dropoffTime in the same way as the pickup pair.
        /// </summary>
        [XmlAttribute]
        public int dropoffEnable { get; set; }

        /// <summary>
        /// Dropoff time in ms; the attribute name is the property name, so it must keep this exact
        /// spelling and case.
        /// </summary>
        [XmlAttribute]
        public int dropoffTime { get; set; }
    }
}
