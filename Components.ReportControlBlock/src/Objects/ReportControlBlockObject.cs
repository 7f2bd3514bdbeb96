namespace Components.ReportControlBlock.Objects
{
    /// <summary>
    /// Report Control Block Object
    /// </summary>
    public class ReportControlBlockObject
    {
        /// <summary>
        /// Gets or Sets MessageName
        /// </summary>
        public string MessageName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or Sets Description
        /// </summary>
        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or Sets Dataset
        /// </summary>
        public string Dataset
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or Sets ReportID
        /// </summary>
        public string ReportID
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or Sets IntegritPeriod
        /// </summary>
        public uint IntegritPeriod
        {
            // Period as a uint. The view model only accepts 1000 to 3600000 for it while the
            // integrity trigger is on.
            get;
            set;
        }

        /// <summary>
        /// Gets or Sets ConfRev
        /// </summary>
        public uint ConfRev
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or Sets Bufferd
        /// </summary>
        public bool Bufferd
        {
            // Marks the block as buffered; BuferTime is range-checked only when this is true.
            get;
            set;
        }

        /// <summary>
        /// Gets or Sets BuferTime
        /// </summary>
        public uint BuferTime
        {
            // Buffer time as a uint. The view model accepts 1 to 3600000 for it when the block is
            // buffered.
            get;
            set;
        }

        /// <summary>
        /// Gets or Sets Indexed
        /// </summary>
        public bool Indexed
        {
            // Marks the block as indexed; NumInstances is range-checked only when this is true.
            get;
            set;
        }

        /// <summary>
        /// Gets or Sets NumInstances
        /// </summary>
        public uint NumInstances
        {
            // Instances this block takes from the device's pool. The view model adds them back to
            // the available count when the block is edited.
            get;
            set;
        }

        /// <summary>
        /// Gets or Sets DChgTrigger
        /// </summary>
        public bool DChgTrigger
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or Sets QChgTrigger
        /// </summary>
        public bool QChgTrigger
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or Sets DUpdTrigger
        /// </summary>
        public bool DUpdTrigger
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or Sets IntegrityTrigger
        /// </summary>
        public bool IntegrityTrigger
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or Sets GiTrigger
        /// </summary>
        public bool GiTrigger
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or Sets SeqNumOpt
        /// </summary>
        public bool SeqNumOpt
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or Sets ReportTimeStampOpt
        /// </summary>
        public bool ReportTimeStampOpt
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or Sets DataSetNameOpt
        /// </summary>
        public bool DataSetNameOpt
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or Sets ReasonForInclusionOpt
        /// </summary>
        public bool ReasonForInclusionOpt
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or Sets DataRefOpt
        /// </summary>
        public bool DataRefOpt
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or Sets EntryIdOpt
        /// </summary>
        public bool EntryIdOpt
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or Sets ConfigRefOpt
        /// </summary>
        public bool ConfigRefOpt
        {
            // The view model's ConfigRevOpt is stored here under this name.
            get;
            set;
        }

        /// <summary>
        /// Gets or Sets BufOvflOpt
        /// </summary>
        public bool BufOvflOpt
        {
            get;
            set;
        }
    }
}
