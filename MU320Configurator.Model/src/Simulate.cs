/*
 * Reads and writes the "receive simulated GOOSE" setting held in the active configuration, and
 * renders it as a configuration report section. LoadSimulate copies the stval of the Sim data
 * object on the LPHD node of the BASE logical device into IsReceiveSimulatedGOOSEEnabled.
 * SaveSimulate writes the property back there and flags the configuration as needing a save.
 * LoadPDFSection reloads the value first, so the report reflects the configuration rather than any
 * unsaved property change.
 */
using IEC61850.SCL;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using MU320Configurator.Util;

namespace MU320Configurator.Model
{
    public class Simulate
    {
        private static Logger logger = LogManager.GetLogger("Business.Simulate");

        /// <summary>
        /// Logical device names to visit: the sampled-values devices plus CTRL and BASE. Only BASE
        /// has handling in the switches below.
        /// </summary>
        private List<string> lDevices;

        public bool IsReceiveSimulatedGOOSEEnabled
        {
            get;
            set;
        }

        public Simulate()
        {
            lDevices = Constants.SampledValuesLDevices.ToList();
            lDevices.Add("CTRL");
            lDevices.Add("BASE");
        }

        /// <summary>
        /// Does nothing without an active configuration. Any missing node, attribute or value
        /// throws and is logged, and the property then keeps its previous value.
        /// </summary>
        public void LoadSimulate()
        {
            try
            {
                if (Parameters.ActiveConfiguration != null)
                {
                    foreach (string lDevice in lDevices)
                    {
                        var ldevice = Parameters.ActiveConfiguration.GetLDevice(lDevice);
                        if (ldevice == null)
                            continue;
                        switch (lDevice)
                        {
                            case "BASE":
                                {
                                    var DOInode = ((tAnyLN)ldevice.LN.Where(o => o.lnClass == "LPHD").FirstOrDefault()).DOI.Where(o => o.name == "Sim").FirstOrDefault();
                                    // bool.Parse accepts "true" or "false" in any letter case; any
                                    // other stored text throws and is caught below.
                                    IsReceiveSimulatedGOOSEEnabled = bool.Parse(DOInode.DAI.Where(o => o.name == "stVal").FirstOrDefault().Val[0].Value);
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error loading simulate parameters.", ex);
            }
        }

        /// <summary>
        /// Writes "true" or "false" in lower case. MustSave is set for every logical device found
        /// in the configuration, not only BASE.
        /// </summary>
        public void SaveSimulate()
        {
            try
            {
                if (Parameters.ActiveConfiguration != null)
                {
                    foreach (string lDevice in lDevices)
                    {
                        var ldevice = Parameters.ActiveConfiguration.GetLDevice(lDevice);
                        if (ldevice == null)
                            continue;
                        switch (lDevice)
                        {
                            case "BASE":
                                {
                                    var lnodeBASE = ldevice.LN.Where(o => o.lnClass == "LPHD").FirstOrDefault();
                                    SaveDOINode(lnodeBASE, "Sim", IsReceiveSimulatedGOOSEEnabled.ToString().ToLower());
                                }
                                break;
                        }
                        Parameters.MustSave = true;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error saving simulate parameters.", ex);
            }
        }

        /// <summary>
        /// Sets the first value of the named data object's stVal attribute. It does nothing if the
        /// object or attribute is missing or has no Val array, but assumes Val has at least one
        /// element when present.
        /// </summary>
        private void SaveDOINode(tAnyLN lNnode, string nameDOI, string value)
        {
            var doiNode = lNnode.DOI.Where(o => o.name == nameDOI).FirstOrDefault();
            if (doiNode != null)
            {
                var daiNode = doiNode.DAI.Where(o => o.name == "stVal").FirstOrDefault();
                if (daiNode != null)
                {
                    if(daiNode.Val!=null)
                        daiNode.Val[0].Value = value;
                }
            }
        }

        /// <summary>
        /// Builds a report section with one field line, "&lt;label&gt;: &lt;Yes/No&gt;". If
        /// building it throws, the section is still returned, possibly with an empty field list.
        /// </summary>
        public PDFSection LoadPDFSection()
        {
            PDFSection pdfSection = new PDFSection();
            Dictionary<string, string> fieldsValues = new Dictionary<string, string>();
            PDFFields PDFFields = new PDFFields();
            try
            {
                pdfSection.Fields = new List<PDFFields>();
                this.LoadSimulate();

                PDFFields = new PDFFields();
                PDFFields.ValueFields = new List<string>();
                PDFFields.ValueFields.Add(string.Format("{0}: {1}", Util.Properties.Resources.Receive_Simulated_GOOSE_Message, IsReceiveSimulatedGOOSEEnabled ? Util.Properties.Resources.Yes : Util.Properties.Resources.No));
                pdfSection.Fields.Add(PDFFields);
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error loading the simulate section to the configuration report.", ex);
            }

            return pdfSection;
        }
    }
}
