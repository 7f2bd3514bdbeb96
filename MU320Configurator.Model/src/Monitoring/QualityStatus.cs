/*
 * Parses a string of quality bits into a QualityData record. GetQualityData reads the string by
 * character position: positions 0 and 1 give the validity, and positions 2 through 12 each give
 * one flag. Validity, Source and Test are mapped to typed values. The other flags keep their
 * single character as text.
 */
using MU320Configurator.Util;
using NLog;

namespace MU320Configurator.Model.Monitoring
{
    public class QualityStatus
    {
        private static Logger logger = LogManager.GetLogger("Model.QualityStatus");

        public class QualityData
        {
            public ValidityType Validity { get; set; }
            public string Overflow { get; set; }
            public string OutOfRange { get; set; }
            public string BadReference { get; set; }
            public string Oscillatory { get; set; }
            public string Failure { get; set; }
            public string OldData { get; set; }
            public string Inconsistent { get; set; }
            public string Inaccurate { get; set; }
            public SourceQualityType Source { get; set; }
            public bool Test { get; set; }
            public string OperatorBlocked { get; set; }
        }

        /// <summary>
        /// Length the parser expects: two validity bits followed by eleven one-bit flags, so
        /// indexes 0 through 12 are read.
        /// </summary>
        public const int BITS_QUALITY = 13;
        /// <summary>
        /// Bits are read left to right, with index 0 as the first character. Input shorter than
        /// BITS_QUALITY characters makes Substring throw. Characters past index 12 are ignored.
        /// </summary>
        public static QualityData GetQualityData(string binary)
        {
            QualityData data = new QualityData();

            //Bit index 0,1
            string validityStr = binary.Substring(0, 2);
            switch (validityStr)
            {
                case "00":
                    data.Validity = ValidityType.Good;
                    break;
                case "01":
                case "10":
                    data.Validity = ValidityType.Reserved;
                    break;
                case "11":
                    data.Validity = ValidityType.Invalid;
                    break;
                // Any other pair, such as non-binary characters, leaves Validity at the enum's
                // default value.
                default:
                    break;
            }

            //Bits index from 2 to 12
            int index = 2;
            // These flags are stored as their one-character text with no check that it is "0" or
            // "1".
            data.Overflow = binary.Substring(index, 1);
            data.OutOfRange = binary.Substring(index + 1, 1);
            data.BadReference = binary.Substring(index + 2, 1);
            data.Oscillatory = binary.Substring(index + 3, 1);
            data.Failure = binary.Substring(index + 4, 1);
            data.OldData = binary.Substring(index + 5, 1);
            data.Inconsistent = binary.Substring(index + 6, 1);
            data.Inaccurate = binary.Substring(index + 7, 1);
            // Only "0" maps to Process, and any other character gives Substituted. For
            // "0000000000100", index 10 is '1', so Source is Substituted, and Test, read from
            // index 11, is false.
            data.Source = binary.Substring(index + 8, 1) == "0" ? SourceQualityType.Process : SourceQualityType.Substituted;
            data.Test = binary.Substring(index + 9, 1) == "1";
            data.OperatorBlocked = binary.Substring(index + 10, 1);
            return data;
        }    
    }   

}
