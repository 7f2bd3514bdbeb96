/*
 * Turns the TCTR and TVTR logical nodes of one LDevice in the active SCL configuration into
 * editable parameter objects: nominal frequency, rated current and voltage, CT and VT ratios,
 * neutral modes and sampled-value scaling. Load builds every property from the nodes, and Save
 * writes the edited values back to the nodes and sets Parameters.MustSave. Save and Validate read
 * properties that only Load assigns, so Load must run first. LoadPDFSection calls Load itself and
 * formats the freshly loaded values into report fields. For phase and neutral transformers, one
 * representative node per kind is read, and Save writes its value to every node of that kind.
 */
using IEC61850.SCL;
using MU320Configurator.Objects;
using MU320Configurator.Util;
using MU320Configurator.Util.Properties;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MU320Configurator.Model
{
    public class PowerSystem
    {
        /// <summary>
        /// Instance name of the LDevice being edited.
        /// </summary>
        private string ldInst;

        /// <summary>
        /// Gets or sets the nominal frequency.
        /// </summary>
        /// <value>
        /// The nominal frequency.
        /// </value>
        public SDIParameter NominalFrequency { get; set; }

        /// <summary>
        /// Gets or sets the nominal primary current.
        /// </summary>
        /// <value>
        /// The nominal primary current.
        /// </value>
        public SDIParameter NominalPrimaryCurrent { get; set; }

        /// <summary>
        /// Gets or sets the nominal primary voltage.
        /// </summary>
        /// <value>
        /// The nominal primary voltage.
        /// </value>
        public SDIParameter NominalPrimaryVoltage { get; set; }

        /// <summary>
        /// Gets or sets the current transformer phase.
        /// </summary>
        /// <value>
        /// The current transformer phase.
        /// </value>
        public SDIParameter CurrentTRPhase { get; set; }

        /// <summary>
        /// Gets or sets the current transformer neutral.
        /// </summary>
        /// <value>
        /// The current transformer neutral.
        /// </value>
        public SDIParameter CurrentTRNeutral { get; set; }

        /// <summary>
        /// Gets or sets the potential transformer phase.
        /// </summary>
        /// <value>
        /// The potential transformer phase.
        /// </value>
        public SDIParameter PotentialTRPhase { get; set; }

        /// <summary>
        /// Gets or sets the potential transformer neutral.
        /// </summary>
        /// <value>
        /// The potential transformer neutral.
        /// </value>
        public SDIParameter PotentialTRNeutral { get; set; }

        /// <summary>
        /// Gets or sets the instantaneous current.
        /// </summary>
        /// <value>
        /// The instantaneous current.
        /// </value>
        public SVCParameter InstantaneousCurrent { get; set; }

        /// <summary>
        /// Gets or sets the instantaneous voltage.
        /// </summary>
        /// <value>
        /// The instantaneous voltage.
        /// </value>
        public SVCParameter InstantaneousVoltage { get; set; }

        /// <summary>
        /// Gets or sets the current neutral.
        /// </summary>
        /// <value>
        /// The current neutral.
        /// </value>
        public int CurrentNeutral { get; set; }

        /// <summary>
        /// Gets or sets the potential neutral.
        /// </summary>
        /// <value>
        /// The potential neutral.
        /// </value>
        public int PotentialNeutral { get; set; }

        /// <summary>
        /// Gets the neutral.
        /// </summary>
        /// <returns></returns>
        public static Dictionary<int, string> GetNeutral()
        {
            // Keys 0 and 1 are the only neutral modes this class can turn into a label.
            // LoadPDFSection looks up CurrentNeutral and PotentialNeutral here, so any other value
            // throws KeyNotFoundException, which its catch block logs.
            return new Dictionary<int, string> { { 0, Resources.Measured }, { 1, Resources.Calculated } };
        }

        /// <summary>
        /// Variable responsible for registering log messages from the current class.
        /// </summary>
        private static Logger logger = LogManager.GetLogger("Business.PowerSystem");

        /// <summary>
        /// List of TCTR nodes
        /// </summary>
        private List<tLN> nodesTCTR;

        /// <summary>
        /// List of TVTR nodes
        /// </summary>
        private List<tLN> nodesTVTR;

        /// <summary>
        /// All nodes of devices
        /// </summary>
        private List<tLN> allNodesOfDevices;

        /// <summary>
        /// Initializes a new instance of the <see cref="PowerSystem"/> class.
        /// </summary>
        /// <param name="ldInst">Instance of LDevice.</param>
        public PowerSystem(string ldInst)
        {
            // The node lists start empty, not null. Save on an unloaded instance runs no loop
            // bodies, reads no property, and only sets Parameters.MustSave.
            this.ldInst = ldInst;
            this.nodesTCTR = new List<tLN>();
            this.nodesTVTR = new List<tLN>();
            this.allNodesOfDevices = new List<tLN>();
        }

        /// <summary>
        /// Loads this instance.
        /// </summary>
        public void Load()
        {
            // These are the only nominal frequencies Load accepts; anything else is replaced
            // below.
            int frequency50 = 50;
            int frequency60 = 60;

            // With no active configuration, Load returns without changing anything, so every
            // property keeps its previous value or stays null.
            if (Parameters.ActiveConfiguration != null)
            {
                // Collects the TVTR and TCTR nodes of every sampled-values LDevice, not just this
                // one, because Save writes the nominal frequency to all of them. LDevices that are
                // absent are skipped. The class comparison is case-insensitive because both sides
                // are upper-cased.
                foreach (String ldInst in Constants.SampledValuesLDevices)
                {
                    tLDevice device_to_read = Parameters.ActiveConfiguration.GetLDevice(ldInst);
                    if (device_to_read != null)
                        this.allNodesOfDevices = this.allNodesOfDevices.Concat(device_to_read.LN.Where(ln => ln.lnClass.ToUpper() == "TVTR".ToUpper() || ln.lnClass.ToUpper() == "TCTR".ToUpper())).ToList();
                }

                // The LDevice named by ldInst must exist in the active configuration; its LN list
                // is used here without a null check.
                tLDevice currentDevice = Parameters.ActiveConfiguration.GetLDevice(ldInst);
                this.nodesTCTR = currentDevice.LN.Where(o => o.lnClass.ToUpper() == "TCTR".ToUpper()).ToList();
                this.nodesTVTR = currentDevice.LN.Where(o => o.lnClass.ToUpper() == "TVTR".ToUpper()).ToList();

                if (this.nodesTCTR != null && this.nodesTCTR.Count > 0)
                {
                    // The first TCTR node, whatever its prefix, supplies the frequency, rated
                    // current and sampled-current scaling for the whole LDevice.
                    this.NominalFrequency = new SDIParameter(this.nodesTCTR[0], Resources.Nominal_Frequency, "HzRtg");

                    // A missing value or one outside 50/60 becomes 60, so 55 reads back as 60. The
                    // change lives only in the parameter object until Save writes it.
                    if (this.NominalFrequency.ParameterValue == null || (this.NominalFrequency.ParameterValue != frequency50 && this.NominalFrequency.ParameterValue != frequency60))
                        this.NominalFrequency.ParameterValue = frequency60;
 
                    this.NominalPrimaryCurrent = new SDIParameter(this.nodesTCTR[0], Resources.Nominal_Primary_Current, "ARtg");

                    this.InstantaneousCurrent = new SVCParameter(this.nodesTCTR[0], Resources.Instantaneous_Current_Value, "AmpSv");

                    // Phase CTs Ratio
                    tLN nodePhase = this.nodesTCTR.FirstOrDefault(t => t.prefix.ToUpper().EndsWith("A"));
                    // The first TCTR whose prefix ends in "A" represents all phase CTs. Save later
                    // copies its ratio to the B and C nodes as well.
                    if (nodePhase != null)
                    {
                        this.CurrentTRPhase = new SDIParameter(nodePhase, Resources.Phase_CTs_Ratio, "Rat");

                        // A null result means the maxVal lookup failed, so the limit SDIParameter
                        // already set is left in place.
                        decimal? valRatAFE = this.GetRatMaxVal(this.CurrentTRPhase);
                        if (valRatAFE != null) { this.CurrentTRPhase.ParameterMax = valRatAFE; }
                    }

                    // Ground Neutral CT
                    tLN nodeNeutral = this.nodesTCTR.FirstOrDefault(t => t.prefix.ToUpper().EndsWith("N"));
                    // Only the first TCTR with a prefix ending in "N" is read, but Save writes to
                    // every such node.
                    if (nodeNeutral != null)
                    {
                        this.CurrentTRNeutral = new SDIParameter(nodeNeutral, Resources.Ground_Neutral_CT, "Rat");

                        decimal? valRatBFE = this.GetRatMaxVal(this.CurrentTRNeutral);
                        if (valRatBFE != null) { this.CurrentTRNeutral.ParameterMax = valRatBFE; }

                        // The neutral mode is read through the active driver and must be 0 or 1
                        // for the report lookup in GetNeutral to succeed.
                        this.CurrentNeutral = Parameters.ActiveDriver.GetNeutral(nodeNeutral);
                    }
                }

                // This mirrors the CT block, except that no maxVal limit is applied to the VT
                // ratios.
                if (this.nodesTVTR != null && this.nodesTVTR.Count > 0)
                {
                    this.NominalPrimaryVoltage = new SDIParameter(this.nodesTVTR[0], Resources.Nominal_Primary_Voltage, "VRtg");
                    this.InstantaneousVoltage = new SVCParameter(this.nodesTVTR[0], Resources.Instantaneous_Voltage_Value, "VolSv");

                    // Phase VT
                    tLN nodePhase = this.nodesTVTR.FirstOrDefault(t => t.prefix.ToUpper().EndsWith("A"));
                    if (nodePhase != null)
                        this.PotentialTRPhase = new SDIParameter(nodePhase, Resources.Phase_VT_Ratios, "Rat");

                    // Neutral VT
                    tLN nodeNeutral = this.nodesTVTR.FirstOrDefault(t => t.prefix.ToUpper().EndsWith("N"));
                    if (nodeNeutral != null)
                    {
                        this.PotentialTRNeutral = new SDIParameter(nodeNeutral, Resources.Aux_Neutral_VT_Ratio, "Rat");

                        this.PotentialNeutral = Parameters.ActiveDriver.GetNeutral(nodeNeutral);
                    }
                }
            }
        }


        /// <summary>
        /// Save this instance.
        /// </summary>
        public void Save()
        {
            // Save the nominal frequency to the transformer nodes of all sampled values devices
            foreach (tLN node in this.allNodesOfDevices)
            {
                // The label is empty because this parameter is only used to write HzRtg. The loop
                // also covers the transformer nodes of the other sampled-values LDevices gathered
                // in Load.
                SDIParameter parameter = new SDIParameter(node, string.Empty, "HzRtg");
                parameter.ParameterValue = this.NominalFrequency.ParameterValue;
                parameter.Save();
            }

            // Save CTs and neutral
            foreach (tLN node in this.nodesTCTR)
            {
                // Every TCTR node gets the same rated current, whatever its prefix.
                SDIParameter parameter = new SDIParameter(node, string.Empty, "ARtg");
                parameter.ParameterValue = this.NominalPrimaryCurrent.ParameterValue;
                parameter.Save();

                // Phase CT
                var prefix = node.prefix.ToUpper();
                // Prefixes ending in A, B or C count as phase CTs and all take the ratio Load read
                // from the A node. Prefixes ending in N are neutral, and any other prefix receives
                // only ARtg.
                if (prefix.EndsWith("A") || prefix.EndsWith("B") || prefix.EndsWith("C"))
                {
                    parameter = new SDIParameter(node, string.Empty, "Rat");
                    parameter.ParameterValue = this.CurrentTRPhase.ParameterValue;
                    parameter.Save();
                }
                // Ground Neutral CT
                else if (prefix.EndsWith("N"))
                {
                    // The neutral mode goes through the driver rather than an SDIParameter, and it
                    // is written before the neutral ratio.
                    Parameters.ActiveDriver.SaveNeutral(node, this.CurrentNeutral);

                    parameter = new SDIParameter(node, string.Empty, "Rat");
                    parameter.ParameterValue = this.CurrentTRNeutral.ParameterValue;
                    parameter.Save();
                }
            }

            // Save VTs and neutral
            foreach (tLN node in this.nodesTVTR)
            {
                // This mirrors the CT loop, with VRtg written to every TVTR node.
                SDIParameter parameter = new SDIParameter(node, string.Empty, "VRtg");
                parameter.ParameterValue = this.NominalPrimaryVoltage.ParameterValue;
                parameter.Save();

                // Phase VT
                var prefix = node.prefix.ToUpper();
                if (prefix.EndsWith("A") || prefix.EndsWith("B") || prefix.EndsWith("C"))
                {
                    parameter = new SDIParameter(node, string.Empty, "Rat");
                    parameter.ParameterValue = this.PotentialTRPhase.ParameterValue;
                    parameter.Save();
                }
                // Neutral VT
                else if (prefix.EndsWith("N"))
                {
                    Parameters.ActiveDriver.SaveNeutral(node, this.PotentialNeutral);

                    parameter = new SDIParameter(node, string.Empty, "Rat");
                    parameter.ParameterValue = this.PotentialTRNeutral.ParameterValue;
                    parameter.Save();
                }
            }

            // Marks the configuration as modified so the changes written to the nodes are
            // persisted later.
            Parameters.MustSave = true;
        }

        /// <summary>
        /// Validates this instance.
        /// </summary>
        public void Validate()
        {
            // Each of the nine properties must have been assigned by Load. One left null, for
            // example when no "N" CT node exists, throws here.
            this.NominalFrequency.Validate();
            this.NominalPrimaryCurrent.Validate();
            this.NominalPrimaryVoltage.Validate();
            this.CurrentTRPhase.Validate();
            this.CurrentTRNeutral.Validate();
            this.PotentialTRPhase.Validate();
            this.PotentialTRNeutral.Validate();
            this.InstantaneousCurrent.Validate();
            this.InstantaneousVoltage.Validate();
        }

        /// <summary>
        /// Load PDF section
        /// </summary>
        public PDFSection LoadPDFSection()
        {
            // These objects are created before the try block so that a partially filled section
            // can still be returned when a step fails.
            PDFSection pdfSection = new PDFSection();
            Dictionary<string, string> lstFields = new Dictionary<string, string>();
            PDFFields pdfField = new PDFFields();

            try
            {
                pdfSection.Subtitle = this.ldInst;
                pdfSection.Fields = new List<PDFFields>();

                // Load rebuilds every property from the configuration nodes, so the report shows
                // stored values, and edits not yet passed to Save are replaced.
                this.Load();

                // Each entry pairs a resource label with the formatted value plus its unit, for
                // example a value of 60 gives the text "60 Hz" if that is how
                // ParameterValueFormatted renders it.
                lstFields.Add(Resources.Nominal_Frequency, string.Format("{0} {1}", this.NominalFrequency.ParameterValueFormatted, "Hz"));
                lstFields.Add(Resources.Nominal_Primary_Current, string.Format("{0} {1}", this.NominalPrimaryCurrent.ParameterValueFormatted, "A"));
                lstFields.Add(Resources.Nominal_Primary_Voltage, string.Format("{0} {1}", this.NominalPrimaryVoltage.ParameterValueFormatted, "V"));

                pdfField.TextFields = lstFields;
                pdfSection.Fields.Add(pdfField);

                lstFields = new Dictionary<string, string>();
                pdfField = new PDFFields();

                lstFields.Add(Resources.Phase_CTs_Ratio, this.CurrentTRPhase.ParameterValueFormatted);
                // The ratio is joined to the neutral-mode label. With CurrentNeutral 0, the text
                // becomes the formatted ratio, then " - ", then the Resources.Measured label.
                lstFields.Add(Resources.Ground_Neutral_CT, string.Format("{0} - {1}", this.CurrentTRNeutral.ParameterValueFormatted, GetNeutral()[this.CurrentNeutral]));
                pdfField.TitleFields = "CT's";
                pdfField.TextFields = lstFields;

                pdfSection.Fields.Add(pdfField);

                lstFields = new Dictionary<string, string>();
                pdfField = new PDFFields();

                lstFields.Add(Resources.Phase_VT_Ratios, this.PotentialTRPhase.ParameterValueFormatted);
                lstFields.Add(Resources.Aux_Neutral_VT_Ratio, string.Format("{0} - {1}", this.PotentialTRNeutral.ParameterValueFormatted, GetNeutral()[this.PotentialNeutral]));
                pdfField.TitleFields = "VT's";
                pdfField.TextFields = lstFields;

                pdfSection.Fields.Add(pdfField);

                lstFields = new Dictionary<string, string>();
                pdfField = new PDFFields();

                // Scale factor and offset come from the sampled-value parameter built from the
                // first TCTR node.
                lstFields.Add(Resources.Scale_Factor, this.InstantaneousCurrent.ScaleFactorFormatted);
                lstFields.Add(Resources.Offset, this.InstantaneousCurrent.OffsetFormatted);
                pdfField.TitleFields = Resources.Instantaneous_Current_Value;
                pdfField.TextFields = lstFields;

                pdfSection.Fields.Add(pdfField);

                lstFields = new Dictionary<string, string>();
                pdfField = new PDFFields();

                // Same layout as the current block, taken from the first TVTR node.
                lstFields.Add(Resources.Scale_Factor, this.InstantaneousVoltage.ScaleFactorFormatted);
                lstFields.Add(Resources.Offset, this.InstantaneousVoltage.OffsetFormatted);
                pdfField.TitleFields = Resources.Instantaneous_Voltage_Value;
                pdfField.TextFields = lstFields;

                pdfSection.Fields.Add(pdfField);
            }
            catch (Exception e)
            {
                // A failure such as a missing node, a null property or an unknown neutral key is
                // logged. The fields added before the failure are still returned.
                logger.ErrorException("Error loading the power system section to the configuration report.", e);
            }

            // Spacing is requested even when loading failed.
            pdfSection.AddSpaceAfter = true;
            return pdfSection;
        }

        #region ***** Methods *****

        /// <summary>
        /// Gets the MaxVal of parameter Ratio
        /// </summary>
        /// <param name="parameter">Parameter object properties</param>
        /// <return>MaxVal of parameter Ratio</return>
        private decimal? GetRatMaxVal(SDIParameter parameter)
        {
            // The result starts from the limit SDIParameter already set and is overridden by the
            // node's maxVal.f value when present.
            decimal valueRatAFE;
            decimal? result;

            try
            {
                // If ParameterMax is null, this cast throws InvalidOperationException, and the
                // catch turns it into a null result.
                valueRatAFE = (decimal)parameter.ParameterMax;

                // The maxVal SDI is searched by exact, case-sensitive name, and only its "f" DAI
                // is used. A null SDI list throws and is caught below.
                tSDI sdi = parameter.node.SDI.FirstOrDefault(o => o.name == "maxVal");

                if (sdi != null)
                {
                    tDAI dai = sdi.DAI.FirstOrDefault(o => o.name == "f");
                    // Only the first Val entry is parsed, using invariant culture, so the text
                    // "2000.5" yields 2000.5 whatever the machine's locale. Unparsable text throws
                    // into the catch.
                    if (dai != null)
                        valueRatAFE = decimal.Parse(dai.Val[0].Value.ToString(), System.Globalization.CultureInfo.InvariantCulture);
                }

                result = valueRatAFE;
            }
            catch (Exception e)
            {
                // Any failure is logged rather than rethrown, so Load carries on with the limit it
                // already has.
                logger.Error("Unable to get the maximum value to ratio. ", e);
                // Null tells the caller to keep the parameter's existing maximum.
                result = default(decimal?);
            }
            return result;
        }

        #endregion
    }
}
