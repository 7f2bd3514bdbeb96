/*
 * Maps the VT fuse-failure binary input of each VTR logical node in the MU01 and MU02 devices of
 * the active SCL configuration. LoadVTFuseFailure resets the flags and fills one dictionary per
 * device, keyed by node inst, with an input number or "---". SaveVTFuseFailure turns each entry
 * back into an InRef1 setSrcRef pointing at CTRL/BININGGIO1. LoadPDFSection reloads and turns the
 * same dictionaries into report fields. Reads use the DOI instance value and fall back to the data
 * type template default. Save only writes insts that a previous load stored.
 */
using IEC61850.SCL;
using IEC61850.TissueEngine.Model;
using MU320Configurator.Objects;
using MU320Configurator.Util;
using MU320DriverBase;
using MU320DriverBase.Params;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MU320Configurator.Model
{
    public class VTFuseFailure
    {
        /// <summary>
        /// Set only by LoadVTFuseFailure; true once a present device has been walked without an
        /// exception.
        /// </summary>
        public bool IsMU01Enabled { get; private set; }
        public bool IsMU02Enabled { get; private set; }
        public bool IsNeutral1Calc { get; private set; }
        public bool IsNeutral2Calc { get; private set; }

        /// <summary>
        /// Assigned only in LoadVTFuseFailure, so the description properties pass null before the
        /// first load.
        /// </summary>
        private string cortec;

        public List<object> LDMode;

        /// <summary>
        /// Every entry is looked up, but only "MU01" and "MU02" match a case in the switches.
        /// </summary>
        private List<string> lDevices;

        public Dictionary<string, string> DigitalInputs { get; private set; }

        /// <summary>
        /// Joins the slot description, the character built from code point 2192 and the VT fuse
        /// inputs resource text, with a trailing space.
        /// </summary>
        public string VTFuseFailureMU01Description
        {
            get
            {
                string Mu01desc = Utility.GetSlotDescription("MU01", cortec);
                return String.Format("{0} {1} {2} ", Mu01desc, Utility.UnicodeHexToString("2192"), MU320Configurator.Util.Properties.Resources.VT_Fuse_Inputs);
            }
        }

        public string VTFuseFailureMU02Description
        {
            get
            {
                string Mu02desc = Utility.GetSlotDescription("MU02", cortec);
                return String.Format("{0} {1} {2} ", Mu02desc, Utility.UnicodeHexToString("2192"), MU320Configurator.Util.Properties.Resources.VT_Fuse_Inputs);
            }
        }

        /// <summary>
        /// Key is the VTR node inst, and the value is an input number as text or "---". These
        /// dictionaries are cleared and refilled on each load.
        /// </summary>
        public Dictionary<string, string> vtFuseFailureInputsMU1 = new Dictionary<string, string>();
        public Dictionary<string, string> vtFuseFailureInputsMU2 = new Dictionary<string, string>();

        public VTFuseFailure()
        {
            lDevices = Constants.SampledValuesLDevices.ToList();
        }

        /// <summary>
        /// Resets the flags and the input lists and reloads the digital input list before walking
        /// the logical devices. A device missing from the configuration is skipped, and its flag
        /// stays false.
        /// </summary>
        public void LoadVTFuseFailure()
        {
            try
            {
                // With no active configuration, nothing is reset, and the previous flags and
                // inputs remain.
                if (Parameters.ActiveConfiguration != null)
                {
                    cortec = Parameters.ActiveConfiguration.Model;
                    IsMU01Enabled = false;
                    IsMU02Enabled = false;
                    IsNeutral1Calc = false;
                    IsNeutral2Calc = false;
                    vtFuseFailureInputsMU1.Clear();
                    vtFuseFailureInputsMU2.Clear();
                    // Refreshes DigitalInputs on every load. The CTRL device must exist in the
                    // configuration.
                    LoadDigitalInputs();
                    foreach (string currentLD in lDevices)
                    {
                        tLDevice device = Parameters.ActiveConfiguration.GetLDevice(currentLD);
                        if (device == null)
                            continue;
                        switch (currentLD)
                        {
                            case "MU01":
                                // A local is needed because a property with a private setter
                                // cannot be passed as a ref argument.
                                bool isNeutral1Calc = false;
                                IsMU01Enabled = LoadFuseFailureInputs(device.LN, vtFuseFailureInputsMU1, ref isNeutral1Calc);
                                IsNeutral1Calc = isNeutral1Calc;
                                break;

                            case "MU02":
                                bool isNeutral2Calc = false;
                                IsMU02Enabled = LoadFuseFailureInputs(device.LN, vtFuseFailureInputsMU2, ref isNeutral2Calc);
                                IsNeutral2Calc = isNeutral2Calc;
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.ErrorException("Error loading VT Fuse Failure parameters.", e);
            }
        }

        /// <summary>
        /// Writes each stored input back as an InRef1 reference. A VTR node whose inst was never
        /// loaded keeps its reference.
        /// </summary>
        public void SaveVTFuseFailure()
        {
            try
            {
                if (Parameters.ActiveConfiguration != null)
                {
                    foreach (string currentLD in lDevices)
                    {
                        tLDevice device = Parameters.ActiveConfiguration.GetLDevice(currentLD);
                        if (device == null)
                            continue;
                        switch (currentLD)
                        {
                            case "MU01":
                                foreach (tLN node in device.LN)
                                {
                                    string LNType = node.lnType;
                                    // TryGetValue skips insts the last load did not store, so
                                    // their references stay untouched.
                                    if ((LNType == "VTR-P" || LNType == "VTR-N") && vtFuseFailureInputsMU1.TryGetValue(node.inst, out string input))
                                    {
                                        SaveDAINode(node, "InRef1", "setSrcRef", input2InRef(input));
                                    }
                                }
                                break;

                            case "MU02":
                                foreach (tLN node in device.LN)
                                {
                                    string LNType = node.lnType;
                                    if ((LNType == "VTR-P" || LNType == "VTR-N") && vtFuseFailureInputsMU2.TryGetValue(node.inst, out string input))
                                    {
                                        SaveDAINode(node, "InRef1", "setSrcRef", input2InRef(input));
                                    }
                                }
                                break;
                        }

                        // Runs once for each device found, even if no node in it was written.
                        Parameters.MustSave = true;
                    }
                }
            }
            catch (Exception e)
            {
                logger.ErrorException("Error saving VT Fuse Failure parameters.", e);
            }
        }

        private string input2InRef(string input)
        {
            if (input == "---")
                return string.Empty;
            else
                return String.Format("{0}CTRL/BININGGIO1.Ind{1}", "@", input);
        }

        private string inRef2input_orDefault(string inRef, string defaultInput)
        {
            if (inRef == null || inRef == string.Empty)
                return "---";

            string[] refs = inRef.Split('.');
            if (refs.Length == 2)
                return refs[1].Substring("Ind".Length);
            else
                return defaultInput;
        }

        private void LoadDigitalInputs()
        {
            tLDevice device = Parameters.ActiveConfiguration.GetLDevice("CTRL");
            Dictionary<string, string> description = Parameters.ActiveDriver.GetDigitalInputsDescription(device);
            DigitalInputs = Utility.LoadDigitalInputs(description);
        }

        /// <summary>
        /// Keys each VTR-P node, and each VTR-N node whose D setting reads "false", by its inst,
        /// mapping it to its input; a VTR-N node whose D reads "true" (calculated neutral) maps to
        /// no input. Because &amp;&amp; binds tighter than ||, VTR-P nodes are taken whatever
        /// their D value. The return is always true once the loop finishes.
        /// </summary>
        private bool LoadFuseFailureInputs(tLN[] nodes, Dictionary<string, string> inputs, ref bool isNeutralCalc)
        {
            // Add throws on a duplicate inst. The exception reaches LoadVTFuseFailure's catch,
            // leaving that device's flag false and later devices unloaded.
            foreach (tLN node in nodes)
            {
                string LNType = node.lnType;
                if (LNType == "VTR-P" || LNType == "VTR-N" && ReadDOINode(node, "D", "setVal") == "false")
                {
                    // An unparsable reference falls back to input "1", and an empty one to "---".
                    string inRef = inRef2input_orDefault(ReadDOINode(node, "InRef1", "setSrcRef"), "1");
                    inputs.Add(node.inst, inRef);
                }
                else if (LNType == "VTR-N" && ReadDOINode(node, "D", "setVal") == "true")
                {
                    // A calculated neutral has no transformer, so no input; it is kept as such so
                    // that saving and the report find every VTR instance.
                    inputs.Add(node.inst, "---");
                    isNeutralCalc = true;
                }
            }

            return true;
        }

        /// <summary>
        /// Follows the template chain: the LNodeType whose id equals the node's lnType, its DO by
        /// name, the DOType named by that DO's type, then the DA by name. It returns the first Val,
        /// or null if any link is missing.
        /// </summary>
        private string ReadDOINodeFromTemplate(tAnyLN lNnode, string nameDOI, string nameDAI)
        {
            var sclConfiguration = Parameters.ActiveConfiguration.SCLObject.Configuration;

            var node = sclConfiguration.DataTypeTemplates.LNodeType.FirstOrDefault(o => o.id == lNnode.lnType);
            if (node == null)
                return null;

            var doItem = node.DO.FirstOrDefault(o => o.name == nameDOI);
            if (doItem == null)
                return null;

            var doType = sclConfiguration.DataTypeTemplates.DOType.FirstOrDefault(o => o.id == doItem.type);
            if (doType == null)
                return null;

            var valueDA = doType.DA.FirstOrDefault(o => o.name == nameDAI);
            if (valueDA == null || valueDA.Val == null)
                return null;

            return valueDA.Val[0].Value;
        }

        /// <summary>
        /// A DOI whose DAI is absent or has no Val also falls through to the template default.
        /// </summary>
        private string ReadDOINode(tAnyLN lNnode, string nameDOI, string nameDAI)
        {
            var node = lNnode.DOI.FirstOrDefault(o => o.name == nameDOI);
            if (node != null)
            {
                var valueDA = node.DAI.FirstOrDefault(o => o.name == nameDAI);
                if (valueDA != null)
                    if (valueDA.Val != null)
                        return valueDA.Val[0].Value;
            }

            return ReadDOINodeFromTemplate(lNnode, nameDOI, nameDAI);
        }

        /// <summary>
        /// Writes only when the DOI and DAI both exist on the instance. A value defined only in the
        /// template is never saved.
        /// </summary>
        private void SaveDAINode(tAnyLN lNnode, string nameDOI, string nameDAI, string value)
        {
            var node = lNnode.DOI.FirstOrDefault(o => o.name == nameDOI);
            if (node != null)
            {
                var valueDA = node.DAI.FirstOrDefault(o => o.name == nameDAI);
                if (valueDA != null)
                {
                    if (valueDA.Val != null)
                        valueDA.Val[0].Value = value;
                    else
                    {
                        // Only setSrcRef gets a new Val array. Any other DAI without a Val is left
                        // unchanged.
                        if (nameDAI == "setSrcRef")
                        {
                            tVal tValue = new tVal();
                            tValue.Value = value;
                            valueDA.Val = new tVal[] { tValue };
                        }
                    }
                }
            }
        }

        public PDFSection LoadPDFSection()
        {
            PDFSection vtFuseFailureWC = new PDFSection();
            try
            {
                // Reloading replaces any in-memory dictionary edits with the values from the
                // configuration.
                LoadVTFuseFailure();
                vtFuseFailureWC.Fields = new List<PDFFields>();
                PDFFields PDFField;

                if (IsMU01Enabled)
                {
                    PDFField = new PDFFields();
                    PDFField.TitleFields = VTFuseFailureMU01Description;
                    Dictionary<string, string> textFields = new Dictionary<string, string>();
                    {
                        // The indexer throws if insts "1" to "4" are not all present. The catch
                        // below then returns the section with the fields added so far.
                        textFields.Add(MU320Configurator.Util.Properties.Resources.VT_Fuse_Failure_PhaseA, vtFuseFailureInputsMU1["1"]);
                        textFields.Add(MU320Configurator.Util.Properties.Resources.VT_Fuse_Failure_PhaseB, vtFuseFailureInputsMU1["2"]);
                        textFields.Add(MU320Configurator.Util.Properties.Resources.VT_Fuse_Failure_PhaseC, vtFuseFailureInputsMU1["3"]);
                        textFields.Add(MU320Configurator.Util.Properties.Resources.VT_Fuse_Failure_Neutral, vtFuseFailureInputsMU1["4"]);
                    };
                    PDFField.TextFields = textFields;
                    vtFuseFailureWC.Fields.Add(PDFField);
                }

                if (IsMU02Enabled)
                {
                    PDFField = new PDFFields();
                    PDFField.TitleFields = VTFuseFailureMU02Description;
                    Dictionary<string, string> textFields = new Dictionary<string, string>();
                    {
                        textFields.Add(MU320Configurator.Util.Properties.Resources.VT_Fuse_Failure_PhaseA, vtFuseFailureInputsMU2["1"]);
                        textFields.Add(MU320Configurator.Util.Properties.Resources.VT_Fuse_Failure_PhaseB, vtFuseFailureInputsMU2["2"]);
                        textFields.Add(MU320Configurator.Util.Properties.Resources.VT_Fuse_Failure_PhaseC, vtFuseFailureInputsMU2["3"]);
                        textFields.Add(MU320Configurator.Util.Properties.Resources.VT_Fuse_Failure_Neutral, vtFuseFailureInputsMU2["4"]);
                    };
                    PDFField.TextFields = textFields;
                    vtFuseFailureWC.Fields.Add(PDFField);
                }
            }
            catch (Exception e)
            {
                logger.ErrorException("Error loading the VT Fuse Failure section to the configuration report.", e);
            }

            return vtFuseFailureWC;
        }

        /// <summary>
        /// Returns 0 if either argument is 0. Otherwise it ORs the values minus one, adds one and
        /// caps the result at 5. Example: mode 2 and parentBeh 3 give (1|2)+1 = 4, while 5 and 4
        /// give (4|3)+1 = 8, capped to 5.
        /// </summary>
        private int ModeMath(int mode, int parentBeh)
        {
            if (mode == 0 | parentBeh == 0)
                return 0;
            else
                return Math.Min((mode - 1 | parentBeh - 1) + 1, 5);
        }

        /// <summary>
        /// Shared by all instances; the catch blocks log load, save and report failures here.
        /// </summary>
        private static Logger logger = LogManager.GetLogger("Business.VTFuseFailure");
    }
}
