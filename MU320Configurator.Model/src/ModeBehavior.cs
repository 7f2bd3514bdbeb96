using System;
using System.Collections.Generic;
using System.Linq;
using MU320Configurator.Objects;
using MU320Configurator.MU320Connections;
using MU320Configurator.Util;
using MU320Configurator.Util.StaticClasses;
using IEC61850.SCL;

namespace MU320Configurator.Model
{
    /// <summary>
    /// Holds all Mode and Behaviour parameters.
    /// </summary>
    public class ModeBehavior
    {
        /// <summary>
        /// Load, save and report errors are only logged here, never rethrown, so callers see no
        /// failure and may hold partly loaded state.
        /// </summary>
        private static NLog.Logger logger = NLog.LogManager.GetLogger("Business.ModeBehavior");

        /// <summary>
        /// List of modes devices enabled in the project.
        /// </summary>
        public List<int> EnabledModes { get; private set; }

        /// <summary>
        /// List of modes devices enabled in the project with descriptions.
        /// </summary>
        public List<String> EnabledModesName { get { return Constants.ModBehValues.Where(item => EnabledModes.Contains(item.Value)).Select(item => item.Key).ToList(); } }

        // Enumerations and dictionaries

        // Holds the equivalenties between model ID and user names.
        private Dictionary<int, String> allModesRev;
        public List<object> LDMode;
        private Dictionary<String, int> allModes = new Dictionary<string, int>();
        private Dictionary<int, string> ModBehRev;

        private List<IEC61850.SCL.tLN> nodes;
        private List<string> lDevices;

        /// <summary>
        /// Modes start at 1 so the behaviour properties and ModeMath have valid input before
        /// LoadModBeh runs.
        /// </summary>
        private int mu01Mode = 1;
        private int mu02Mode = 1;
        private int ctrlMode = 1;
        private int baseMode = 1;

        // Enumerators of internal parameters.

        private enum BaseModeControl { Remote, Binary };

        /// <summary>
        /// Each device behaviour combines its own mode with the BASE mode through ModeMath; BASE
        /// has no parent, so its behaviour is its mode.
        /// </summary>
        private int MU01IntBehavior { get { return ModeMath(mu01Mode, BASEIntBehavior); } }
        private int MU02IntBehavior { get { return ModeMath(mu02Mode, BASEIntBehavior); } }
        private int CTRLIntBehavior { get { return ModeMath(ctrlMode, BASEIntBehavior); } }
        private int BASEIntBehavior { get { return baseMode; } }
        private BaseModeControl baseModeControl;

        // String properties for view display
        public String BASEMode { get { return ModBehRev[baseMode]; } set { baseMode = Constants.ModBehValues[value]; } }
        public String MU01Mode { get { return ModBehRev[mu01Mode]; } set { mu01Mode = Constants.ModBehValues[value]; } }
        public String MU02Mode { get { return ModBehRev[mu02Mode]; } set { mu02Mode = Constants.ModBehValues[value]; } }
        public String CTRLMode { get { return ModBehRev[ctrlMode]; } set { ctrlMode = Constants.ModBehValues[value]; } }

        private int getBaseMode02A0X()
        {
            // This algorithm is taken from IEC 61850 07-3, 6.3.2.3 Table 7.
            List<int> coincidence = new List<int>();
            if (IsMU01Enabled) coincidence.Add(mu01Mode);
            if (IsMU02Enabled) coincidence.Add(mu02Mode);
            if (IsCTRLEnabled) coincidence.Add(ctrlMode);

            // All enabled devices must share one mode for it to be returned; mixed modes, or no
            // enabled device at all (empty list, Distinct count 0), give 1.
            return (coincidence.Distinct().Count() == 1) ? coincidence.First() : 1;
        }

        // Not model related:

        /// <summary>
        /// Informs if the BASE LD is enabled.
        /// </summary>
        public bool IsBASEEnabled { get { return baseModeControl == BaseModeControl.Remote; } }

        /// <summary>
        /// Informs if the MU01 LD is enabled.
        /// </summary>
        public bool IsMU01Enabled { get; private set; }

        /// <summary>
        /// Informs if the MU02 LD is enabled.
        /// </summary>
        public bool IsMU02Enabled { get; private set; }

        /// <summary>
        /// Informs if the CTRL LD is enabled.
        /// </summary>
        public bool IsCTRLEnabled { get; private set; }

        // String calculated properties for view display

        /// <summary>
        /// Returns the string representation of the Behavior for the BASE LD.
        /// </summary>
        public String BASEBehavior { get { return BASEMode; } }
        /// <summary>
        /// Returns the string representation of the Behavior for the MU01 LD.
        /// </summary>
        public String MU01Behavior { get { return ModBehRev[ModeMath(mu01Mode, baseMode)]; } }
        /// <summary>
        /// Returns the string representation of the Behavior for the MU02 LD.
        /// </summary>
        public String MU02Behavior { get { return ModBehRev[ModeMath(mu02Mode, baseMode)]; } }
        /// <summary>
        /// Returns the string representation of the Behavior for the CTRL LD.
        /// </summary>
        public String CTRLBehavior { get { return ModBehRev[ModeMath(ctrlMode, baseMode)]; } }

        // Radio button properties.

        /// <summary>
        /// Informs if the binary inputs option is checked.
        /// </summary>
        public Boolean IsBinaryControlChecked { get { return baseModeControl == BaseModeControl.Binary; } set { baseModeControl = value ? BaseModeControl.Binary : BaseModeControl.Remote; baseMode = 1; } }
        /// <summary>
        /// Informs if the remote settings option is checked.
        /// </summary>
        public Boolean IsRemoteControlChecked { get { return baseModeControl == BaseModeControl.Remote; } set { baseModeControl = value ? BaseModeControl.Remote : BaseModeControl.Binary; } }

        /// <summary>
        /// Gets the number of the binary input for the Block valuation.
        /// </summary>
        public String BlockedInput { get; set; }
        /// <summary>
        /// Gets the number of the binary input for the Test valuation.
        /// </summary>
        public string TestInput { get; set; }

        private String input2InRef(String input)
        {
            // "---" means no input is configured and maps to an empty reference; otherwise input
            // "3" becomes "@CTRL/BININGGIO1.Ind3".
            return (input == "---") ? String.Empty : String.Format("{0}CTRL/BININGGIO1.Ind{1}", "@", input);
        }

        private String inRef2input_orDefault(String inRef, String defaultInput)
        {
            // An empty reference gives "---", the inverse of input2InRef, so an unconfigured input
            // survives a load and save round trip.
            if ((inRef == null) || (inRef == String.Empty)) return "---"; // The input is not configured. Not "0".

            var inp = inRef.Split('.');
            // "@CTRL/BININGGIO1.Ind05" splits into two parts and yields "05"; a reference with any
            // other number of dots falls back to defaultInput.
            if (inp.Length == 2)
                return inp[1].Substring("Ind".Length); // The binary input must be in the form @CTRL/BININGGIO1.IndXX where XX is the input number.
            else
                return defaultInput;
        }
        // Nexts are data variables and methods related with ModBeh analysis windows.

        /// <summary>
        /// Represents a list of Digital Input pins and its labels.
        /// </summary>
        public Dictionary<String, String> DigitalInputs { get; private set; }

        /// <summary>
        /// Inits a new instance of the <see cref="ModeBehavior"/> mode.
        /// </summary>
        public ModeBehavior()
        {
            // Inverts value to name for display; two names sharing one value in
            // Constants.ModBehValues would make ToDictionary throw.
            ModBehRev = Constants.ModBehValues.ToDictionary(pair => pair.Value, pair => pair.Key);
            // Order is the sampled-value devices, then CTRL, then BASE; load and save both walk
            // this list.
            lDevices = Constants.SampledValuesLDevices.ToList();
            lDevices.Add("CTRL");
            lDevices.Add("BASE");
        }

        /// <summary>
        /// Loads the Model module
        /// </summary>
        public void LoadModBeh()
        {
            try
            {
                if (Parameters.ActiveConfiguration != null)
                {
                    // Flags are cleared first so devices absent from this configuration stay
                    // disabled after a reload.
                    IsMU01Enabled = false;
                    IsMU02Enabled = false;
                    IsCTRLEnabled = false;

                    // Only the first IED and its first access point are read; the first LDevice's
                    // LN0 type decides the Beh enumeration for all devices.
                    var ldAny = Parameters.ActiveConfiguration.SCLObject.Devices[0].AccessPoint[0].Server.LDevice.FirstOrDefault();

                    // Discover the Beh stVal enumeration dependent on the configuration. It must exists.
                    var ln0lntype = Parameters.ActiveConfiguration.SCLObject.Configuration.DataTypeTemplates.LNodeType.First(ln => ln.id == ldAny.LN0.lnType);
                    var behDo = ln0lntype.DO.First(do_ => do_.name == "Beh");
                    var behDoType = Parameters.ActiveConfiguration.SCLObject.Configuration.DataTypeTemplates.DOType.First(do_ => do_.id == behDo.type);
                    var behStValDa = behDoType.DA.First(da => da.name == "stVal");
                    var enumDefinition = Parameters.ActiveConfiguration.SCLObject.Configuration.DataTypeTemplates.EnumType.First(enum_ => enum_.id == behStValDa.type);

                    // First load DigitalInputs from CTRL/BININGGIO1 nodes to use it in the Load binary inputs method and load it in the view.
                    LoadDigitalInputs();

                    // Load enabled setting names and corresponding values.
                    EnabledModes = new List<int>();
                    // Cleared so a reload does not hit duplicate keys; two enum entries with the
                    // same name would still make Add throw.
                    allModes.Clear();
                    foreach (var enumValue in enumDefinition.EnumVal)
                    {
                        // A non-numeric ord throws and aborts the load through the catch below.
                        int ord = Int32.Parse(enumValue.ord);
                        allModes.Add(enumValue.Value, ord);

                        // Every ord stays in allModes for lookup, but only those the driver allows
                        // are offered as choices.
                        if (Parameters.ActiveDriver.IsModeAllowed(ord))
                        {
                            EnabledModes.Add(ord);
                        }
                    }
                    // Used by SaveModBeh to turn mode numbers back into enumeration names; it is
                    // null until a load succeeds.
                    allModesRev = allModes.ToDictionary(pair => pair.Value, pair => pair.Key);

                    foreach (var l in lDevices)
                    {
                        var o = Parameters.ActiveConfiguration.GetLDevice(l);
                        if (o != null)
                        {
                            var doi = o.LN0.DOI.FirstOrDefault(o1 => o1.name == "Mod");
                            // A device without a Mod DOI or stVal throws here and stops loading
                            // the remaining devices.
                            var val = doi.DAI.FirstOrDefault(o1 => o1.name == "stVal").Val[0];
                            var modVal = val.Value;
                            switch (l)
                            {
                                case "BASE":
                                    // Get settings from LPHD ref.
                                    var doiSimSettingPhys = ((IEC61850.SCL.tAnyLN)o.LN.FirstOrDefault(o1 => o1.lnClass == "LPHD")).DOI.Where(o1 => o1.name == "Sim").FirstOrDefault();
                                    // A stVal name missing from the enumeration throws
                                    // KeyNotFoundException.
                                    baseMode = allModes[modVal];

                                    var baseMod = ReadDOINode(o.LN0, "Mod", "ctlModel");

                                    // A status-only Mod cannot be controlled remotely, which is
                                    // what marks binary-input control.
                                    if (baseMod == "status-only")
                                    {
                                        baseModeControl = BaseModeControl.Binary;
                                        TestInput = inRef2input_orDefault(ReadDOINode(o.LN0, "InRef1", "setSrcRef"), "1");
                                        BlockedInput = inRef2input_orDefault(ReadDOINode(o.LN0, "InRef2", "setSrcRef"), "2");
                                    }
                                    else
                                    {
                                        // With more than one input listed the first two input
                                        // numbers are used, otherwise the defaults "1" and "2".
                                        TestInput = DigitalInputs.Count > 1 ? DigitalInputs.Keys.ElementAt(0) : "1";
                                        BlockedInput = DigitalInputs.Count > 1 ? DigitalInputs.Keys.ElementAt(1) : "2";
                                        baseModeControl = BaseModeControl.Remote;
                                    }
                                    break;
                                case "MU01":
                                    mu01Mode = allModes[modVal];
                                    IsMU01Enabled = true;
                                    break;
                                case "MU02":
                                    mu02Mode = allModes[modVal];
                                    IsMU02Enabled = true;
                                    break;
                                case "CTRL":
                                    ctrlMode = allModes[modVal];
                                    IsCTRLEnabled = true;
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.ErrorException("Error loading Mode Behavior parameters.", e);
            }
        }

        /// <summary>
        /// Saves the Model Module
        /// </summary>
        public void SaveModBeh()
        {
            try
            {
                if (Parameters.ActiveConfiguration != null)
                {
                    foreach (var l in lDevices)
                    {
                        var o = Parameters.ActiveConfiguration.GetLDevice(l);
                        if (o != null)
                        {
                            switch (l)
                            {
                                case "BASE":
                                    // BASE has no parent, so its Beh is written equal to its Mod.
                                    SaveDAINode(o.LN0, "Mod", "stVal", allModesRev[baseMode]);
                                    SaveDAINode(o.LN0, "Beh", "stVal", allModesRev[baseMode]);

                                    // BASE behaviour is always written from the current mode; only
                                    // the control model and input references depend on the control
                                    // type.
                                    if (baseModeControl == BaseModeControl.Binary)
                                    {
                                        SaveDAINode(o.LN0, "Mod", "ctlModel", "status-only");
                                        // The InRef DOIs are copied from the default configuration
                                        // first because SaveDAINode writes nothing when the DOI is
                                        // missing.
                                        CopyDOINode(o.LN0, Parameters.DefaultConfiguration.GetLDevice(l).LN0, "InRef1");
                                        CopyDOINode(o.LN0, Parameters.DefaultConfiguration.GetLDevice(l).LN0, "InRef2");
                                        SaveDAINode(o.LN0, "InRef1", "setSrcRef", input2InRef(TestInput));
                                        SaveDAINode(o.LN0, "InRef2", "setSrcRef", input2InRef(BlockedInput));
                                    }
                                    else
                                    {
                                        SaveDAINode(o.LN0, "Mod", "ctlModel", "direct-with-normal-security");
                                        // Only the setSrcRef value is removed; the InRef DOIs
                                        // themselves remain.
                                        ClearDOINode(o.LN0, "InRef1");
                                        ClearDOINode(o.LN0, "InRef2");
                                    }
                                    break;
                                case "MU01":
                                    SaveDAINode(o.LN0, "Mod", "stVal", allModesRev[mu01Mode]);
                                    // Beh stores the combined device and BASE behaviour, not the
                                    // device mode; the same value goes to every TCTR and TVTR
                                    // node.
                                    SaveDAINode(o.LN0, "Beh", "stVal", allModesRev[MU01IntBehavior]);
                                    SaveNodes(o, "TCTR", allModesRev[MU01IntBehavior]);
                                    SaveNodes(o, "TVTR", allModesRev[MU01IntBehavior]);
    
                                    break;
                                case "MU02":
                                    SaveDAINode(o.LN0, "Mod", "stVal", allModesRev[mu02Mode]);
                                    SaveDAINode(o.LN0, "Beh", "stVal", allModesRev[MU02IntBehavior]);
                                    SaveNodes(o, "TCTR", allModesRev[MU02IntBehavior]);
                                    SaveNodes(o, "TVTR", allModesRev[MU02IntBehavior]);
                                    break;
                                case "CTRL":
                                    SaveDAINode(o.LN0, "Mod", "stVal", allModesRev[ctrlMode]);
                                    SaveDAINode(o.LN0, "Beh", "stVal", allModesRev[CTRLIntBehavior]);
                                    SaveNodes(o, "GGIO", allModesRev[CTRLIntBehavior]);
                                    break;
                            }
                            // Set once per device found, so nothing is marked dirty when no listed
                            // device exists.
                            Parameters.MustSave = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.ErrorException("Error saving Mode Behavior parameters.", e);
            }
        }

        private void LoadDigitalInputs()
        {
            var CTRL = Parameters.ActiveConfiguration.GetLDevice("CTRL");

            Dictionary<string, string> allValues = Parameters.ActiveDriver.GetDigitalInputsDescription(CTRL);
            DigitalInputs = Utility.LoadDigitalInputs(allValues);
        }

        /// <summary>
        /// Only setSrcRef is cleared, whatever DOI is named.
        /// </summary>
        private void ClearDOINode(tAnyLN lNnode, String nameDOI)
        {
            var doi = lNnode.DOI.FirstOrDefault((o) => o.name == nameDOI);
            if (doi != null)
            {
                var dai = doi.DAI.FirstOrDefault((o) => (o.name == "setSrcRef"));
                if (dai != null)
                {
                    dai.Val = null;
                }
            }
        }

        private void CopyDOINode(tAnyLN lNnode, tAnyLN lNnodeTemplate, String nameDOI)
        {
            if (!lNnode.DOI.Any(item => item.name == nameDOI))
            {
                // Added only when absent; Union then takes the template DOI with that name as it
                // stands.
                lNnode.DOI = lNnode.DOI.Union(lNnodeTemplate.DOI.Where(o => (o.name == nameDOI))).ToArray();
            }
        }

        private String ReadDOINodeFromTemplate(tAnyLN lNnode, String nameDOI, String nameDAI)
        {
            var tpl = Parameters.ActiveConfiguration.SCLObject.Configuration;
            var clnode = tpl.DataTypeTemplates.LNodeType.FirstOrDefault(o => o.id == lNnode.lnType);
            // Returns null at the first missing level instead of throwing.
            if (clnode == null) return null; // The template should contain the referenced node.
            var doItem = clnode.DO.FirstOrDefault((o) => (o.name == nameDOI));
            if (doItem == null) return null; // The template should contain the 'Mod' node and Beh node inside.
            var doTypeItem = tpl.DataTypeTemplates.DOType.FirstOrDefault((o) => o.id == doItem.type);
            if (doTypeItem == null) return null; // The template should contain the 'Mod' node and Beh node inside.
            var daDToBeRead = doTypeItem.DA.FirstOrDefault((o) => (o.name == nameDAI));
            if (daDToBeRead == null || daDToBeRead.Val == null) return null; // The template should contain the 'Mod' node and Beh node inside.
            return daDToBeRead.Val[0].Value;
        }

        private String ReadDOINode(tAnyLN lNnode, String nameDOI, String nameDAI)
        {
            var doi = lNnode.DOI.FirstOrDefault((o) => o.name == nameDOI);
            if (doi != null)
            {
                var dai = doi.DAI.FirstOrDefault((o) => (o.name == nameDAI));
                // A DAI without a value falls back to the default declared in the data type
                // template.
                if (dai != null) if (dai.Val != null) return dai.Val[0].Value;
            }
            return ReadDOINodeFromTemplate(lNnode, nameDOI, nameDAI);
        }

        private void SaveDAINode(tAnyLN lNnode, String nameDOI, String nameDAI, String value)
        {
            var doi = lNnode.DOI.FirstOrDefault((o) => o.name == nameDOI);
            if (doi != null)
            {
                var dai = doi.DAI.FirstOrDefault((o) => (o.name == nameDAI));
                if (dai != null)
                {
                    if (dai.Val != null)
                    {
                        dai.Val[0].Value = value;
                    }
                    else
                    {
                        // Only setSrcRef gets a new value list created; any other DAI without a
                        // value is left unchanged, as is a missing DOI or DAI.
                        if (nameDAI == "setSrcRef")
                        {
                            // reconstruct Value of setSrcRef
                            var newVal = new tVal();
                            newVal.Value = value;
                            dai.Val = new tVal[] { newVal };
                        }
                    }
                }
            }
        }

        private void SaveNodes(tLDevice device, string lnClass, string value)
        {
            if (device.LN == null) return;
            // lnClass is compared ignoring case.
            nodes = device.LN.Where(o => o.lnClass.ToUpper() == lnClass.ToUpper()).ToList();

            if (nodes != null && nodes.Count > 0)
            {
                foreach (var node in nodes)
                {
                    SaveDAINode(node, "Beh", "stVal", value);
                }
            }
        }


        /// <summary>
        /// Loads the Mode Beh section to the PDF configuration report.
        /// </summary>
        /// <returns>Returns the section data.</returns>
        public PDFSection LoadPDFSection()
        {
            PDFSection pdfSection = new PDFSection();
            Dictionary<string, string> physical = new Dictionary<string, string>();
            PDFFields f = new PDFFields();

            try
            {
                pdfSection.Fields = new List<PDFFields>();
                pdfSection.Subtitle = MU320Configurator.Util.Properties.Resources.Mod_Beh;

                // load
                LoadModBeh();

                //Load the first table
                physical.Add(MU320Configurator.Util.Properties.Resources.Logical_Device, String.Format("{0};{1}", MU320Configurator.Util.Properties.Resources.Mode, MU320Configurator.Util.Properties.Resources.Behavior));
                // Under binary control an asterisk marks values that binary inputs can change at
                // run time.
                if (IsBinaryControlChecked)
                {
                    physical.Add("BASE", String.Format("{0}*;{1}*", BASEMode, BASEBehavior));
                    if (IsMU01Enabled) physical.Add("MU01", String.Format("{0};{1}*", MU01Mode, MU01Behavior));
                    if (IsMU02Enabled) physical.Add("MU02", String.Format("{0};{1}*", MU02Mode, MU02Behavior));
                    if (IsCTRLEnabled) physical.Add("CTRL", String.Format("{0};{1}*", CTRLMode, CTRLBehavior));
                }
                else
                {
                    // In this branch IsBASEEnabled is always true, so BASE is always listed.
                    if (IsBASEEnabled) physical.Add("BASE", String.Format("{0};{1}", BASEMode, BASEBehavior));
                    if (IsMU01Enabled) physical.Add("MU01", String.Format("{0};{1}", MU01Mode, MU01Behavior));
                    if (IsMU02Enabled) physical.Add("MU02", String.Format("{0};{1}", MU02Mode, MU02Behavior));
                    if (IsCTRLEnabled) physical.Add("CTRL", String.Format("{0};{1}", CTRLMode, CTRLBehavior));
                }

                f.TextFields = physical;
                f.IsTable = true;

                pdfSection.Fields.Add(f);

                // Add if in need
                if (IsBinaryControlChecked)
                {
                    PDFFields fAdd = new PDFFields();
                    fAdd.TitleFields = MU320Configurator.Util.Properties.Resources.Binary_Inputs_Controling_LD_Base_Mod;
                    fAdd.TextFields = new Dictionary<string, string>();
                    // The report shows the full input reference; an unconfigured input ("---")
                    // appears empty.
                    fAdd.TextFields.Add(MU320Configurator.Util.Properties.Resources.Test, input2InRef(TestInput));
                    fAdd.TextFields.Add(MU320Configurator.Util.Properties.Resources.Blocked, input2InRef(BlockedInput));

                    pdfSection.Fields.Add(fAdd);
                }

            }
            catch (Exception e)
            {
                logger.ErrorException("Error loading the Mode Behavior section to the configuration report.", e);
            }
            return pdfSection;
        }

        private int ModeMath(int mode, int parentBeh)
        {
            // Worked examples: mode 1 with base 4 gives (0|3)+1 = 4; mode 2 with base 2 gives
            // (1|1)+1 = 2; mode 2 with base 3 gives (1|2)+1 = 4. A zero on either side always
            // yields 0, and the result never exceeds 5.
            return ((mode == 0 | parentBeh == 0))? 0 : Math.Min(((mode-1) | (parentBeh-1))+1,5);
            // 0 represents disabled LD mode/behavior.
            // 1-5 represents operative with increasing limitation.
            // The LD behavior or Settings group L-DevSGxBeh is calculated as a mathematical operation. The greater value of the L-DevSGxMod and L-BaseSGxMod parameters is assigned to the L-DevSGxBeh parameter as listed in Table 7.
            // | operator represents a max function between two modes,
            // Mode <= ParentMode according to IEC 61850-7-3
            // precondition: we use the mode val -1 (equivalent to the enumeration of IEC 61850)
            // Mode 0: disabled temporaly inhibited (Behavior 0) 
            // Mode 1: also normal behavior
            // Mode 2: also test behavior
            // Mode 3: also test/blocked behavior
            // Mode 4: also blocked behavior
            // Mode 5: also inhibited behavior
            // Mode Off-set: (0 to 5) + 1
        }
    }

}
