using IEC61850.SCL;

namespace Components.GOOSE.Objects
{
    /// <summary>
    /// One data attribute received from a GOOSE publisher (an SCL ExtRef): the publisher's data
    /// (IED, LD, LN, DO, DA) and its internal address, which reads
    /// "input;IED;control block LD;control block;dataset": the GOOSE input it feeds (e.g. "Ind3")
    /// and the publisher's control block and dataset that send the data.
    /// </summary>
    public class ExtRefObject
    {
        private const char SEPARATOR = ';';
        private const string SERVICE_TYPE = "GOOSE";

        #region Properties

        public string IEDName { get; set; }
        public string LDInst { get; set; }
        public string Prefix { get; set; }
        public string LNClass { get; set; }
        public string LNInst { get; set; }
        public string DOName { get; set; }
        public string DAName { get; set; }

        /// <summary>
        /// The GOOSE input fed by this data, e.g. "Ind3".
        /// </summary>
        public string Input { get; set; }

        /// <summary>
        /// Logical device of the publisher's control block.
        /// </summary>
        public string CBLDInst { get; set; }
        public string CBName { get; set; }
        public string DataSetName { get; set; }

        public string IntAddr
        {
            get { return string.Join(SEPARATOR.ToString(), Input, IEDName, CBLDInst, CBName, DataSetName); }
        }

        #endregion

        #region Constructors

        public ExtRefObject()
        {
        }

        public ExtRefObject(tExtRef extRef)
        {
            IEDName = extRef.iedName;
            LDInst = extRef.ldInst;
            Prefix = extRef.prefix;
            LNClass = extRef.lnClass;
            LNInst = extRef.lnInst;
            DOName = extRef.doName;
            DAName = extRef.daName;
            SetIntAddr(extRef.intAddr);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Reads the input, control block and dataset from an internal address; missing fields
        /// stay empty.
        /// </summary>
        public void SetIntAddr(string intAddr)
        {
            string[] fields = (intAddr ?? string.Empty).Split(SEPARATOR);

            Input = Field(fields, 0);
            CBLDInst = Field(fields, 2);
            CBName = Field(fields, 3);
            DataSetName = Field(fields, 4);
        }

        public tExtRef ToExtRef()
        {
            return new tExtRef()
            {
                iedName = IEDName,
                ldInst = LDInst,
                prefix = Prefix,
                lnClass = LNClass,
                lnInst = LNInst,
                doName = DOName,
                daName = DAName,
                intAddr = IntAddr,
                serviceType = SERVICE_TYPE,
                srcLDInst = CBLDInst,
                srcCBName = CBName
            };
        }

        /// <summary>
        /// Reference of the subscribed data, e.g. "IED1LD0/PTRC1.Op.general".
        /// </summary>
        public string Signal()
        {
            return string.Format("{0}{1}/{2}{3}{4}.{5}.{6}", IEDName, LDInst, Prefix, LNClass, LNInst, DOName, DAName);
        }

        #endregion

        private static string Field(string[] fields, int index)
        {
            return index < fields.Length ? fields[index] : string.Empty;
        }
    }
}
