using System;
using System.Collections.Generic;
using System.Linq;
using Components.IEC61850.Util;
using IEC61850.SCL;
using NLog;

namespace Components.Dataset.Model
{
    /// <summary>
    /// Reads the datasets of a logical device (LN0) and finds and fixes dataset members (FCDA)
    /// whose data is not in the configuration: the logical device, logical node or data object
    /// instance they name does not exist.
    /// </summary>
    public static class DatasetModel
    {
        private static Logger logger = LogManager.GetLogger("Components.Dataset.Model.DatasetModel");

        #region Public methods

        public static List<DatasetObject> LoadDatasets(tLDevice device)
        {
            List<DatasetObject> datasets = new List<DatasetObject>();
            if (device == null || device.LN0 == null || device.LN0.DataSet == null)
                return datasets;

            foreach (tDataSet dataSet in device.LN0.DataSet)
            {
                datasets.Add(new DatasetObject()
                {
                    DatasetName = dataSet.name,
                    DatasetDesc = dataSet.desc,
                    ListFCDA = dataSet.FCDA != null ? dataSet.FCDA.ToList() : new List<tFCDA>()
                });
            }

            return datasets;
        }

        /// <summary>
        /// True when every member of the datasets of device references data of devices. Otherwise
        /// datasets receives the datasets that hold members without reference, and with log each of
        /// those members is logged.
        /// </summary>
        public static bool ValidateDatasets(tLDevice device, List<tLDevice> devices, ref List<tDataSet> datasets, bool log)
        {
            datasets = new List<tDataSet>();
            if (device == null || device.LN0 == null || device.LN0.DataSet == null)
                return true;

            foreach (tDataSet dataSet in device.LN0.DataSet)
            {
                List<tFCDA> withoutReference = dataSet.FCDA != null
                    ? dataSet.FCDA.Where(o => !HasReference(o, devices)).ToList()
                    : new List<tFCDA>();

                if (withoutReference.Count == 0)
                    continue;

                datasets.Add(dataSet);
                if (log)
                {
                    foreach (tFCDA fcda in withoutReference)
                        logger.Error(string.Format("Dataset {0} of {1}: no data for {2}.", dataSet.name, device.inst, FCDAModel.GetFCDAText(fcda)));
                }
            }

            return datasets.Count == 0;
        }

        /// <summary>
        /// Removes from the given datasets of the logical device ldInst the members without
        /// reference in devices (null: every logical device of sclObject). The control blocks of
        /// the device that send a changed dataset get the next configuration revision; a dataset
        /// left empty is removed with those control blocks and their addresses.
        /// </summary>
        public static bool UpdateDatasets(List<tDataSet> datasets, string ldInst, List<tLDevice> devices, OpenSCL.Object sclObject)
        {
            try
            {
                List<tLDevice> sclDevices = SCLObjectManagerBase.GetAllDevices(sclObject);
                if (devices == null)
                    devices = sclDevices;

                tLDevice device = sclDevices.FirstOrDefault(o => o.inst == ldInst);
                if (device == null || device.LN0 == null)
                {
                    logger.Error(string.Format("Unable to update datasets: logical device {0} not found.", ldInst));
                    return false;
                }

                tLN0 ln0 = device.LN0;
                foreach (tDataSet changed in datasets)
                {
                    tDataSet dataSet = ln0.DataSet != null ? ln0.DataSet.FirstOrDefault(o => o.name == changed.name) : null;
                    if (dataSet == null)
                        continue;

                    dataSet.FCDA = (dataSet.FCDA ?? new tFCDA[0]).Where(o => HasReference(o, devices)).ToArray();

                    if (dataSet.FCDA.Length > 0)
                    {
                        UpdateControlBlocks(ln0, dataSet.name);
                    }
                    else
                    {
                        ln0.DataSet = ln0.DataSet.Where(o => o != dataSet).ToArray();
                        RemoveControlBlocks(ln0, dataSet.name, device.inst, sclObject);
                    }

                    logger.Info(string.Format("Dataset {0} of {1} updated: members without reference removed.", dataSet.name, ldInst));
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("Unable to update datasets.", ex);
                return false;
            }

            return true;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The member's logical device, logical node (LLN0 is LN0) and data object instance exist.
        /// </summary>
        private static bool HasReference(tFCDA fcda, List<tLDevice> devices)
        {
            tLDevice device = devices != null ? devices.FirstOrDefault(o => o.inst == fcda.ldInst) : null;
            if (device == null)
                return false;

            tAnyLN ln = fcda.lnClass == "LLN0"
                ? (tAnyLN)device.LN0
                : (device.LN != null ? device.LN.FirstOrDefault(o => o.lnClass == fcda.lnClass && o.inst == fcda.lnInst && (o.prefix ?? string.Empty) == (fcda.prefix ?? string.Empty)) : null);
            if (ln == null)
                return false;

            string doName = (fcda.doName ?? string.Empty).Split('.')[0];
            return doName.Length == 0 || (ln.DOI != null && ln.DOI.Any(o => o.name == doName));
        }

        /// <summary>
        /// The control blocks of the LN0 that send the dataset get the next configuration revision.
        /// </summary>
        internal static void UpdateControlBlocks(tLN0 ln0, string dataSetName)
        {
            foreach (tControlWithIEDName control in ControlBlocks(ln0).Where(o => o.datSet == dataSetName))
                control.confRev++;

            if (ln0.ReportControl != null)
            {
                foreach (tReportControl report in ln0.ReportControl.Where(o => o.datSet == dataSetName))
                    report.confRev++;
            }
        }

        private static void RemoveControlBlocks(tLN0 ln0, string dataSetName, string ldInst, OpenSCL.Object sclObject)
        {
            List<string> removed = ControlBlocks(ln0).Where(o => o.datSet == dataSetName).Select(o => o.name).ToList();

            if (ln0.GSEControl != null)
                ln0.GSEControl = ln0.GSEControl.Where(o => o.datSet != dataSetName).ToArray();
            if (ln0.SampledValueControl != null)
                ln0.SampledValueControl = ln0.SampledValueControl.Where(o => o.datSet != dataSetName).ToArray();
            if (ln0.ReportControl != null)
                ln0.ReportControl = ln0.ReportControl.Where(o => o.datSet != dataSetName).ToArray();

            tCommunication communication = sclObject.Configuration.Communication;
            if (removed.Count == 0 || communication == null || communication.SubNetwork == null)
                return;

            foreach (tConnectedAP connectedAP in communication.SubNetwork.Where(o => o.ConnectedAP != null).SelectMany(o => o.ConnectedAP))
            {
                if (connectedAP.GSE != null)
                    connectedAP.GSE = connectedAP.GSE.Where(o => !(o.ldInst == ldInst && removed.Contains(o.cbName))).ToArray();
                if (connectedAP.SMV != null)
                    connectedAP.SMV = connectedAP.SMV.Where(o => !(o.ldInst == ldInst && removed.Contains(o.cbName))).ToArray();
            }
        }

        private static IEnumerable<tControlWithIEDName> ControlBlocks(tLN0 ln0)
        {
            IEnumerable<tControlWithIEDName> gse = ln0.GSEControl ?? new tGSEControl[0];
            IEnumerable<tControlWithIEDName> smv = ln0.SampledValueControl ?? new tSampledValueControl[0];
            return gse.Concat(smv);
        }

        #endregion
    }
}
