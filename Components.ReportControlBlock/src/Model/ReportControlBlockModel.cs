/*
 * Reads and edits the report control blocks held on a logical device's LN0 in an SCL model,
 * mapping each tReportControl to a ReportControlBlockObject and back. LoadReport builds the view
 * objects sorted by name, SaveReport appends a new block built from one, and RemoveReport deletes
 * blocks by name. The device's ReportControl array is the shared state: each change copies it to a
 * list, edits the list and assigns a new array back. Callers are expected to check
 * ValidateNewReportControlBlock and ValidateNewMessageName before saving, since SaveReport itself
 * checks neither capacity nor duplicate names. Most failures are logged and turned into an empty
 * list or false.
 */
using IEC61850.SCL;
using System.Collections.Generic;
using System.Linq;
using NLog;

using Components.ReportControlBlock.Objects;

namespace Components.ReportControlBlock.Model
{
    public class ReportControlBlockModel
    {
        private tLDevice device;
        private tServiceConfReportControl confReportControl;        
        public ReportControlBlockModel(tLDevice device, tServiceConfReportControl confReportControl) {
            this.device = device;
            this.confReportControl = confReportControl;
        }

        /// <summary>
        /// Counts used instances as 1 per non-indexed block and, per indexed block, RptEnabled.max
        /// (or 1 when RptEnabled is absent). For example, one non-indexed block plus an indexed one
        /// with max 5 gives 6, so with a configured max of 10 the result is 4. When configured
        /// reaches or exceeds max it returns 0 instead of subtracting, because uint subtraction
        /// would wrap around.
        /// </summary>
        public uint AvailableReportInstances
        {
            get
            {
                uint configured = 0;
                if (device.LN0.ReportControl != null)
                    configured = (uint)device.LN0.ReportControl.Sum(item => item.indexed ? (item.RptEnabled == null ? 1 : item.RptEnabled.max) : 1);
                uint max = confReportControl.max;
                return configured >= max ? 0u : max - configured;
            }
        }

        /// <summary>
        /// Returns the dataset names on LN0, or an empty list when the device or its DataSet array
        /// is null or when reading fails.
        /// </summary>
        public List<string> LoadDatasets()
        {
            List<string> datasets = new List<string>();
            try
            {
                if (device != null && device.LN0.DataSet != null)
                    datasets = device.LN0.DataSet.Select(o => o.name).ToList();

            }
            catch (System.Exception ex)
            {
                logger.ErrorException("Error loading Dataset.", ex);
            }
            return datasets;
        }

        /// <summary>
        /// True while at least one more report instance fits under the configured maximum.
        /// </summary>
        public bool ValidateNewReportControlBlock()
        {
            return AvailableReportInstances != 0;
        }

        /// <summary>
        /// Converts every block through CreateReportControlBlockObject; if any conversion throws,
        /// the whole result is replaced by an empty list rather than a partial one.
        /// </summary>
        public List<ReportControlBlockObject> LoadReport()
        {
            List<ReportControlBlockObject> ReportControlBlockObjects = new List<ReportControlBlockObject>();

            try
            {
                if (device != null && device.LN0.ReportControl != null)
                {
                    ReportControlBlockObjects = device.LN0.ReportControl.Select(o => { var result = CreateReportControlBlockObject(o); return result; }).ToList();
                }
            }
            catch (System.Exception ex)
            {
                logger.ErrorException("Error loading Report Control Block.", ex);
                ReportControlBlockObjects = new List<ReportControlBlockObject>();
            }

            return ReportControlBlockObjects.OrderBy(o => o.MessageName).ToList();
        }

        /// <summary>
        /// Always appends a new block with confRev 1 and never replaces one of the same name.
        /// bufTime is set only for buffered blocks and intgPd only when the integrity trigger is
        /// on, so otherwise they keep their defaults. An empty ReportID is stored as null.
        /// </summary>
        public bool SaveReport(ReportControlBlockObject objReport)
        {
            try
            {
                tReportControl instance = new tReportControl();
                instance.confRev = 1;
                instance.name = objReport.MessageName;
                instance.datSet = objReport.Dataset;
                instance.desc = objReport.Description;
                instance.buffered = objReport.Bufferd;
                if (objReport.Bufferd)
                    instance.bufTime = objReport.BuferTime;
                if (objReport.IntegrityTrigger)
                    instance.intgPd = objReport.IntegritPeriod;
                instance.indexed = objReport.Indexed;
                instance.rptID = string.IsNullOrEmpty(objReport.ReportID) ? null : objReport.ReportID;
                List<tReportControl> reports;
                if (device.LN0.ReportControl != null)
                    reports = device.LN0.ReportControl.ToList();
                else
                    reports = new List<tReportControl>();
                tTrgOps trgOps = new tTrgOps();
                trgOps.dchg = objReport.DChgTrigger;
                trgOps.qchg = objReport.QChgTrigger;
                trgOps.dupd = objReport.DUpdTrigger;
                trgOps.period = objReport.IntegrityTrigger;
                trgOps.gi = objReport.GiTrigger;
                // TrgOps is attached only when at least one of its five flags differs from a
                // freshly constructed tTrgOps; OptFields, by contrast, is always attached.
                if (!Compare(trgOps, new tTrgOps()))
                    instance.TrgOps = trgOps;

                tReportControlOptFields optFields  = new tReportControlOptFields();
                optFields.seqNum = objReport.SeqNumOpt;
                optFields.timeStamp = objReport.ReportTimeStampOpt;
                optFields.dataSet = objReport.DataSetNameOpt;
                optFields.reasonCode = objReport.ReasonForInclusionOpt;
                optFields.dataRef = objReport.DataRefOpt;
                optFields.entryID = objReport.EntryIdOpt;
                optFields.configRef = objReport.ConfigRefOpt;
                optFields.bufOvfl = objReport.BufOvflOpt;
                instance.OptFields = optFields;

                // Only indexed blocks get RptEnabled, whose max is what AvailableReportInstances
                // counts for them.
                if (objReport.Indexed)
                {
                    instance.RptEnabled = new tRptEnabled();
                    instance.RptEnabled.max = objReport.NumInstances;
                }

                reports.Add(instance);
                // Assigning a new array is what makes the added block visible on the device.
                device.LN0.ReportControl = reports.ToArray();

                return true;
            }
            catch (System.Exception ex)
            {
                logger.ErrorException("Error saving Report Control Block.", ex);
                return false;
            }
        }

        /// <summary>
        /// Field-by-field equality of the five trigger flags; used to detect a trigger set left
        /// entirely at defaults.
        /// </summary>
        private static bool Compare (tTrgOps a, tTrgOps b)
        {
            if (a.dchg != b.dchg)
                return false;
            if (a.qchg != b.qchg)
                return false;
            if (a.dupd != b.dupd)
                return false;
            if (a.period != b.period)
                return false;
            else if (a.gi != b.gi)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Removes every block whose name matches case-insensitively, so duplicates differing only
        /// in case all go. A null ReportControl array makes ToList throw, which ends up as a logged
        /// false.
        /// </summary>
        public bool RemoveReport(ReportControlBlockObject objReport)
        {
            try
            {
                List<tReportControl> reports = device.LN0.ReportControl.ToList();
                reports.RemoveAll(t => t.name.ToUpper() == objReport.MessageName.ToUpper());

                device.LN0.ReportControl = reports.ToArray();
                return true;
            }
            catch (System.Exception ex)
            {
                logger.ErrorException("Error removing Report Control Block.", ex);
                return false;
            }
        }

        /// <summary>
        /// True when no existing block matches name case-insensitively, ignoring a block named
        /// editName so an edited block may keep its own name. Example: existing "Rpt1", name
        /// "rpt1", editName "RPT1" gives true; with editName empty it gives false. Any exception
        /// also gives false.
        /// </summary>
        public bool ValidateNewMessageName(string name, string editName = "")
        {
            List<tReportControl> reports = new List<tReportControl>();
            try
            {
                if (device.LN0.ReportControl != null)
                   reports = device.LN0.ReportControl.Where(t => t.name.ToUpper() == name.ToUpper() && t.name.ToUpper() != editName.ToUpper()).ToList();
            }
            catch (System.Exception ex)
            {
                logger.ErrorException("Error validating message name.", ex);
                return false;
            }

            return reports.Count == 0;
        }

        /// <summary>
        /// Missing TrgOps, OptFields or RptEnabled are replaced by new default instances, so their
        /// flags and NumInstances read as those types' defaults instead of failing on null.
        /// </summary>
        private ReportControlBlockObject CreateReportControlBlockObject(tReportControl rptControl)
        {
            ReportControlBlockObject objRptControlBlock = new ReportControlBlockObject();
            objRptControlBlock.MessageName = rptControl.name;
            objRptControlBlock.Description = rptControl.desc;
            objRptControlBlock.Dataset = rptControl.datSet;
            objRptControlBlock.ReportID = rptControl.rptID;
            objRptControlBlock.ConfRev = rptControl.confRev;
            objRptControlBlock.Bufferd = rptControl.buffered;
            objRptControlBlock.BuferTime = rptControl.bufTime;
            objRptControlBlock.Indexed = rptControl.indexed;
            objRptControlBlock.IntegritPeriod = rptControl.intgPd;
            tTrgOps trgOps = rptControl.TrgOps == null ? new tTrgOps() : rptControl.TrgOps;
            objRptControlBlock.DChgTrigger = trgOps.dchg;
            objRptControlBlock.QChgTrigger = trgOps.qchg;
            objRptControlBlock.DUpdTrigger = trgOps.dupd;
            objRptControlBlock.IntegrityTrigger = trgOps.period;
            objRptControlBlock.GiTrigger = trgOps.gi;
            tReportControlOptFields optField = rptControl.OptFields == null ? new tReportControlOptFields() : rptControl.OptFields;
            objRptControlBlock.SeqNumOpt = optField.seqNum;
            objRptControlBlock.ReportTimeStampOpt = optField.timeStamp;
            objRptControlBlock.DataSetNameOpt = optField.dataSet;
            objRptControlBlock.ReasonForInclusionOpt = optField.reasonCode;
            objRptControlBlock.DataRefOpt = optField.dataRef;
            objRptControlBlock.EntryIdOpt = optField.entryID;
            objRptControlBlock.ConfigRefOpt = optField.configRef;
            objRptControlBlock.BufOvflOpt = optField.bufOvfl;
            tRptEnabled rptEnabled = rptControl.RptEnabled == null ? new tRptEnabled() : rptControl.RptEnabled;
            objRptControlBlock.NumInstances = rptEnabled.max;
            return objRptControlBlock;
        }

        // adding the logger object
        private static Logger logger = LogManager.GetLogger("Components.ReportControlBlock.Model.ReportControlBlock");
    }
}
