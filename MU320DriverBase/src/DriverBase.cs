/*
 * Base class for a merging-unit driver that turns an embedded default ICD into a temp file and
 * then checks and edits SCL documents in the IEC 61850 SCL namespace. Load must run first: it sets
 * DefaultICDFileName, SCLObject and Manager, and every XPath query below resolves the "scl" prefix
 * through Manager.XMLManager. The Validate methods each take a file name and return false at the
 * first broken rule. They cover the XSD schema, a diff against the default ICD, value limits and
 * enumerations, and GOOSE publisher attributes. The edit methods remove devices, inputs, outputs,
 * data-set entries and GOOSE control blocks, renumber the Ind names that remain, and set Mod
 * states.
 */
using Components.Communication.Util;
using IEC61850.SCL;
using Microsoft.XmlDiffPatch;
using MU320Configurator.Util;
using Constants = MU320Configurator.Util.Constants;
using NLog;
using OpenSCL;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace MU320DriverBase
{
    /// <summary>
    /// Holds overridable defaults (file name, schema edition, lnType ids, data set and GOOSE
    /// control names) that the XPath queries and removals below build on.
    /// </summary>
    public class DriverBase
    {
        /// <summary>
        /// One static logger shared by every driver instance.
        /// </summary>
        private static Logger logger = LogManager.GetLogger("MU320DriverBase.DriverBase");

        /// <summary>
        /// Prefixes the temp copy of the default ICD, so drivers with different names write
        /// different files.
        /// </summary>
        protected string DriverName;

        protected string DefaultFileName = "default.icd";
        /// <summary>
        /// Set only by Load, to TEMP_PATH joined with "&lt;DriverName&gt;_default.icd".
        /// </summary>
        protected string DefaultICDFileName;
        /// <summary>
        /// Passed to OpenSCL.Object in Load and used by LoadSchemaFiles to pick manifest resources
        /// whose names contain it.
        /// </summary>
        protected string DefaultSchemaEdition = "Ed2";
        /// <summary>
        /// lnType of the binary-input LN and id of its LNodeType; RemoveBIsBOs,
        /// UpdateDigitalInputsOutputsName and RemoveCTRL all match on it.
        /// </summary>
        protected string DefaultLnTypeInput = "BININ";
        protected string DefaultLnTypeOutput = "CMDOUT";
        protected string DefaultDataSetName = "DigInput";
        /// <summary>
        /// Inputs per slot. SetDigitalInputsOutputsOption uses it as the stride, so slot 2 covers
        /// Ind17 to Ind32.
        /// </summary>
        protected int DefaultQtdBinaryInputs = 16;
        /// <summary>
        /// Name of the GSEControl that ValidateGoosePublisher checks in detail and RemoveGseControl
        /// deletes together with its GSE entry.
        /// </summary>
        protected string DefaultGSEControlName = "FastGOOSE1";

        /// <summary>
        /// Must be assigned before Load, which reads it whole and closes it, so a second Load needs
        /// a fresh stream.
        /// </summary>
        protected Stream DefaultICDStream;
        /// <summary>
        /// Created in Load; methods that pass Manager.XMLManager to SelectSingleNode or SelectNodes
        /// fail with a null reference if Load has not run.
        /// </summary>
        protected SCLManager Manager;
        protected OpenSCL.Object SCLObject;

        public DriverBase(string driverName)
        {
            DriverName = driverName;
        }

        /// <summary>
        /// Copies DefaultICDStream to a freshly created temp file, replacing any earlier copy, and
        /// parses that file into SCLObject. It always returns true, and failures surface as
        /// exceptions.
        /// </summary>
        public virtual bool Load()
        {
            StreamReader reader = new StreamReader(DefaultICDStream);

            if (!Directory.Exists(Constants.TEMP_PATH))
            {
                Directory.CreateDirectory(Constants.TEMP_PATH);
            }

            // Example: DriverName "A" gives Path.Combine(TEMP_PATH, "A_default.icd").
            DefaultICDFileName = Path.Combine(Constants.TEMP_PATH, string.Format("{0}_{1}", DriverName, DefaultFileName));

            if (File.Exists(DefaultICDFileName))
            {
                File.Delete(DefaultICDFileName);
            }

            // The buffer is sized from BaseStream.Length, so the stream has to report a length,
            // that is, be seekable.
            using (FileStream outputStream = File.Create(DefaultICDFileName, (int)reader.BaseStream.Length))
            {
                byte[] buffer = new byte[reader.BaseStream.Length];

                reader.BaseStream.Read(buffer, 0, buffer.Length);

                outputStream.Write(buffer, 0, buffer.Length);

                outputStream.Close();
                reader.BaseStream.Close();
                reader.Close();
            }

            // SCLObject is built from the temp copy rather than the stream, using the configured
            // schema edition.
            SCLObject = new OpenSCL.Object(DefaultICDFileName, DefaultSchemaEdition);
            Manager = new SCLManager();

            return true;
        }

        public virtual decimal ConfigVersion
        {
            // Reads configVersion of the first IED with invariant culture and only a decimal point
            // allowed. So "2.10" gives 2.10, while "-1", " 2" or "1,5" throw FormatException, and
            // an empty Devices array throws as well.
            get { return decimal.Parse(SCLObject.Devices[0].configVersion, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture); }
        }

        public virtual int FastGooseMinimumTimeLimit
        {
            // These four limits are plain overridable constants: fast GOOSE 1 to 4, normal GOOSE
            // 20 to 20.
            get { return 1; }
        }

        public virtual int NormalGooseMinimumTimeLimit
        {
            get { return 20; }
        }

        public virtual int FastGooseMaximumTimeLimit
        {
            get { return 4; }
        }

        public virtual int NormalGooseMaximumTimeLimit
        {
            get { return 20; }
        }

        /// <summary>
        /// Loads the file and checks every Val under setMag SDIs, stVal/orCat DAIs and
        /// stVal/ctlModel DAs. A numeric Val must satisfy the min/max/step limits found for its
        /// element. A non-numeric Val under a DAI, or under a DA with bType Enum, must equal an
        /// EnumVal of its resolved type. The first failure returns false.
        /// </summary>
        protected virtual bool ValidateLimits(string fileName)
        {
            XDocument xDoc = XDocument.Load(fileName);

            // Attribute("name").Value throws on a matching element without a name attribute, so
            // this method expects every SDI, DAI and DA to carry one.
            var nodeSDIList = xDoc.Descendants(XName.Get("SDI", "http://www.iec.ch/61850/2003/SCL")).Where(nodeSDI => nodeSDI.Attribute("name").Value == "setMag").ToList();
            var nodeDAIList = xDoc.Descendants(XName.Get("DAI", "http://www.iec.ch/61850/2003/SCL")).Where(nodeDAI => nodeDAI.Attribute("name").Value == "stVal" || nodeDAI.Attribute("name").Value == "orCat").ToList();
            var nodeDAList = xDoc.Descendants(XName.Get("DA", "http://www.iec.ch/61850/2003/SCL")).Where(nodeDA => nodeDA.Attribute("name").Value == "stVal" || nodeDA.Attribute("name").Value == "ctlModel").ToList();
            
            // All three lists are merged into one and walked in this order: SDIs, then DAIs, then
            // DAs.
            nodeSDIList.AddRange(nodeDAIList);
            nodeSDIList.AddRange(nodeDAList);

            foreach (var element in nodeSDIList)
            {
                // Each element is checked against its own limits only, so an element that is not a
                // setMag has none.
                List<XElement> nodeMinValues = new List<XElement>();
                List<XElement> nodeMaxValues = new List<XElement>();
                List<XElement> nodeStepValues = new List<XElement>();

                // Only the document root lacks a parent, so in practice every collected element is
                // checked.
                if (element.Parent != null)
                {
                    // The maxVal SDI is searched anywhere under the element's parent, so a sibling
                    // or nested maxVal instance value overrides the template maximum further down.
                    var maxValSdi = element.Parent.Descendants(XName.Get("SDI", "http://www.iec.ch/61850/2003/SCL")).Where(nodeDAI => nodeDAI.Attribute("name").Value == "maxVal").FirstOrDefault();

                    // Picks template DAs whose containing element has an id equal to the name of
                    // the element's parent. Example: a setMag SDI inside a DOI named "X" collects
                    // the DAs of any element with id="X".
                    var DANodes = xDoc.Descendants(XName.Get("DA", "http://www.iec.ch/61850/2003/SCL")).Where(nodeDA => nodeDA.Parent.Attribute("id") != null && element.Parent.Attribute("name") != null && nodeDA.Parent.Attribute("id").Value == element.Parent.Attribute("name").Value).ToList();

                    // Only the SDI list can satisfy this, because the DAI entries are named stVal
                    // or orCat and DA entries are excluded by name.
                    if (element.Name != XName.Get("DA", "http://www.iec.ch/61850/2003/SCL") && element.Attribute("name").Value == "setMag")
                    {
                        var limitDA = DANodes.FirstOrDefault(t => t.Attribute("name").Value == "minVal");
                        // GetDATypeNode follows the minVal DA's type attribute to a DAType, and
                        // every Val under that DAType becomes a min limit.
                        var daType = GetDATypeNode(xDoc, limitDA);
                        // The limit lists are filled only for a setMag SDI.
                        nodeMinValues = daType != null ? daType.Descendants(XName.Get("Val", "http://www.iec.ch/61850/2003/SCL")).ToList() : new List<XElement>();

                        limitDA = DANodes.FirstOrDefault(t => t.Attribute("name").Value == "maxVal");
                        daType = GetDATypeNode(xDoc, limitDA);
                        nodeMaxValues = daType != null ? daType.Descendants(XName.Get("Val", "http://www.iec.ch/61850/2003/SCL")).ToList() : new List<XElement>();

                        limitDA = DANodes.FirstOrDefault(t => t.Attribute("name").Value == "stepSize");
                        daType = GetDATypeNode(xDoc, limitDA);
                        nodeStepValues = daType != null ? daType.Descendants(XName.Get("Val", "http://www.iec.ch/61850/2003/SCL")).ToList() : new List<XElement>();
                    }

                    foreach (var value in element.Descendants(XName.Get("Val", "http://www.iec.ch/61850/2003/SCL")).ToList())
                    {
                        // A Val counts as numeric when the text returned by
                        // DriverUtility.RemoveCaracters parses with an optional sign and a decimal
                        // point. Text that fails falls through to the enumeration check below.
                        if (decimal.TryParse(DriverUtility.RemoveCaracters(value.Value), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out decimal value1))
                        {
                            XElement nodeMinLimit;
                            XElement nodeMaxLimit;
                            XElement nodeStepLimit;

                            // Exactly one value per limit is the normal case for a setMag whose
                            // minVal, maxVal and stepSize types each hold a single Val.
                            if (nodeMinValues.Count == 1 && nodeMaxValues.Count == 1 && nodeStepValues.Count == 1)
                            {
                                nodeMinLimit = nodeMinValues[0];
                                nodeMaxLimit = nodeMaxValues[0];
                                nodeStepLimit = nodeStepValues[0];
                            }
                            else if (nodeMinValues.Count == 0 && nodeMaxValues.Count == 0 && nodeStepValues.Count == 1)
                            {
                                nodeMinLimit = value;
                                nodeMaxLimit = value;
                                nodeStepLimit = nodeStepValues[0];
                            }
                            else
                            {
                                nodeMinLimit = null;
                                nodeMaxLimit = null;
                                nodeStepLimit = null;
                            }

                            // When the parent holds a maxVal SDI, its value replaces the max
                            // limit text for this check only. The limit nodes in the loaded
                            // XDocument are left as they are. In the min/max-absent branch the node
                            // is the value itself, so the range check becomes value against value.
                            string maxLimitText = nodeMaxLimit != null ? nodeMaxLimit.Value : null;
                            if (maxValSdi != null)
                            {
                                maxLimitText = maxValSdi.Value;
                            }

                            if ((nodeMinLimit != null && decimal.TryParse(DriverUtility.RemoveCaracters(nodeMinLimit.Value), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out decimal minl1)) &&
                                (maxLimitText != null && decimal.TryParse(DriverUtility.RemoveCaracters(maxLimitText), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out decimal maxl1)) &&
                                (nodeStepLimit != null && decimal.TryParse(DriverUtility.RemoveCaracters(nodeStepLimit.Value), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out decimal stepl1)))
                            {
                                // Passes when min <= value <= max and either the step is zero or
                                // the value is a whole multiple of it. Example: min 0, max 100,
                                // step 0.5 accepts 12.5 but rejects 12.25, since 12.25 % 0.5 is
                                // 0.25; step 0 skips the multiple test.
                                if (!(value1 < minl1) && !(value1 > maxl1) && (!(stepl1 != 0M) || !(value1 % stepl1 != 0)))
                                {
                                    // Goes on to the next Val, so a numeric value that passes
                                    // never reaches the enumeration check.
                                    continue;
                                }

                                return false;
                            }

                            return false; //Lista de limites vazia
                        }

                        // Non-numeric text is checked only under a DAI, or under a DA whose bType
                        // is Enum; under other parents it is accepted.
                        if (value.Parent.Name == XName.Get("DAI", "http://www.iec.ch/61850/2003/SCL") ||
                           (value.Parent.Name == XName.Get("DA", "http://www.iec.ch/61850/2003/SCL") && value.Parent.Attribute("bType") != null && value.Parent.Attribute("bType").Value == "Enum"))
                        {
                            // GetEnumNodes resolves the Val's declared type through the
                            // DataTypeTemplates and returns its EnumVal elements, the pair
                            // "false"/"true" for BOOLEAN, or an empty list.
                            var enums = GetEnumNodes(xDoc.Descendants(XName.Get("DataTypeTemplates", "http://www.iec.ch/61850/2003/SCL")).ToList(), value);

                            // The match is exact and case-sensitive against the EnumVal text, so
                            // an empty list always fails.
                            var eNum = enums.FirstOrDefault(t => t.Value == value.Value);

                            if (eNum == null)
                            {
                                logger.Error("Invalid cid file - Enumeration not found. \n Element {0}", element.Parent.ToString());
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns null when no DA was found; otherwise returns the first DAType whose id equals
        /// the DA's type attribute, or null if none matches.
        /// </summary>
        private XElement GetDATypeNode(XDocument doc, XElement element)
        {
            if (element == null) return null;
            return doc.Descendants(XName.Get("DAType", "http://www.iec.ch/61850/2003/SCL")).FirstOrDefault(nodeDAType => nodeDAType.Attribute("id").Value != null && element.Attribute("type").Value != null && nodeDAType.Attribute("id").Value == element.Attribute("type").Value);
        }

        /// <summary>
        /// Diffs the file against DEFAULT_ICD_FILE, ignoring child order, namespaces and prefixes.
        /// It writes the diffgram and an HTML view into TEMP_PATH. It returns false when any
        /// reported change sits under an element whose old name or id contains minVal, maxVal or
        /// stepSize; changes elsewhere are allowed.
        /// </summary>
        protected virtual bool ValidateFileChanges(string fileName)
        {
            XmlWriter diffGramWriter = XmlWriter.Create(Path.Combine(Constants.TEMP_PATH, @"icddiff.xml"));
            XmlDiffOptions defaultOptions = XmlDiffOptions.IgnoreChildOrder | XmlDiffOptions.IgnoreNamespaces | XmlDiffOptions.IgnorePrefixes;
            XmlDiff diff = new XmlDiff(defaultOptions);
            // Returns true when the documents match under these options; the diffgram goes to
            // icddiff.xml either way.
            bool bIdentical = diff.Compare(Constants.DEFAULT_ICD_FILE, fileName, false, diffGramWriter);

            // The writer must be closed so the diffgram is complete on disk before it is reopened
            // below.
            diffGramWriter.Close();

            if (!bIdentical)
            {
                XmlReader tDiffGram = new XmlTextReader(Path.Combine(Constants.TEMP_PATH, @"icddiff.xml"));
                XmlReader tResult = new XmlTextReader(Constants.DEFAULT_ICD_FILE);

                var var = new XmlDiffView();

                // The view combines the default ICD with the diffgram; its Changes list feeds the
                // filter below.
                var.Load(tResult, tDiffGram);

                using (var outputFile = new StreamWriter(Path.Combine(Constants.TEMP_PATH, @"icddiff.html")))
                {
                    var.GetHtml(outputFile);
                    outputFile.Close();
                }

                tDiffGram.Close();
                tResult.Close();

                // Keeps only changes that ValidateChangesInTree rejects, that is, those inside a
                // minVal, maxVal or stepSize definition.
                List<ChangeObject> changes = var.Changes.Where(t => !ValidateChangesInTree(t)).ToList();

                if (changes.Count > 0)
                {
                    logger.Error("Invalid cid file - Invalid changes detected.");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the schema folder from embedded resources and validates the file against
        /// SCL.xsd. A schema violation and any other error are logged separately, and both give
        /// false.
        /// </summary>
        protected virtual bool ValidateSchema(string fileName)
        {
            try
            {
                LoadSchemaFiles();

                XDocument xDoc = XDocument.Load(fileName);
                XmlSchemaSet schemaSet = new XmlSchemaSet();

                // SCL.xsd is read from the folder that LoadSchemaFiles has just rebuilt, so the
                // schema files from the same resources sit beside it.
                schemaSet.Add("http://www.iec.ch/61850/2003/SCL", Path.Combine(Constants.SCL_SCHEMA_PATH, "SCL.xsd"));

                // With a null handler, the first validation error throws
                // XmlSchemaValidationException, which lands in the first catch.
                xDoc.Validate(schemaSet, null);
            }
            catch (XmlSchemaValidationException ex)
            {
                logger.ErrorException("Invalid configuration on XSD", ex);
                return false;
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error loading XSD files", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks each GSEControl under LN0 of the LDevice with inst "CTRL". Every one needs a
        /// datSet and a GSE entry with the same cbName somewhere in the document. The one named
        /// DefaultGSEControlName must also reference DefaultDataSetName, have desc "Fast GOOSE
        /// Publisher" and fixedOffs "true". A missing CTRL device passes.
        /// </summary>
        protected virtual bool ValidateGoosePublisher(string fileName)
        {
            try
            {
                var xmlDoc = Manager.Load(fileName);

                XmlNode nodeCTLR = xmlDoc.SelectSingleNode(
                string.Format("//scl:{0}[@{1}='{2}']",
                                "LDevice", "inst",
                                "CTRL"), Manager.XMLManager);

                if (nodeCTLR != null)
                {
                    XmlNodeList nodes = nodeCTLR.SelectNodes(string.Format("descendant::scl:{0}/scl:{1}", "LN0", "GSEControl"), Manager.XMLManager);

                    if (nodes != null && nodes.Count > 0)
                    {
                        foreach (XmlNode node in nodes)
                        {
                            var nodeAttributes = node.Attributes;

                            // A GSEControl without a name attribute throws here, and the catch
                            // turns that into false.
                            string name = nodeAttributes.GetNamedItem("name").Value;

                            if (nodeAttributes.GetNamedItem("datSet") == null)
                            {
                                return false;
                            }

                            if (name == DefaultGSEControlName)
                            {
                                if (nodeAttributes.GetNamedItem("datSet").Value != DefaultDataSetName)
                                {
                                    return false;
                                }

                                if (nodeAttributes.GetNamedItem("desc") == null || nodeAttributes.GetNamedItem("desc").Value != "Fast GOOSE Publisher")
                                {
                                    return false;
                                }


                                // true.ToString().ToLower() is "true". A missing fixedOffs
                                // attribute throws and so also yields false through the catch.
                                if (nodeAttributes.GetNamedItem("fixedOffs").Value != true.ToString().ToLower())
                                {
                                    return false;
                                }
                            }

                            // Searched over the whole document, not only under the IED that owns
                            // the control block.
                            if (xmlDoc.SelectSingleNode(string.Format("//scl:{0}[@{1}='{2}']", "GSE", "cbName", name), Manager.XMLManager) == null)
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error Validating Goose Publisher", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Deletes and recreates SCL_SCHEMA_PATH, then writes out every manifest resource whose
        /// name contains DefaultSchemaEdition. Each file name is the text after "&lt;edition&gt;.".
        /// Example: "Root.Ed2.SCL.xsd" split on "Ed2." gives ["Root.", "SCL.xsd"], so the file is
        /// SCL.xsd.
        /// </summary>
        protected virtual void LoadSchemaFiles()
        {
            if (Directory.Exists(Constants.SCL_SCHEMA_PATH))
            {
                Directory.Delete(Constants.SCL_SCHEMA_PATH, true);
            }

            Directory.CreateDirectory(Constants.SCL_SCHEMA_PATH);

            // GetExecutingAssembly is the assembly that holds DriverBase, so the schema resources
            // must be embedded there and not in a derived driver's assembly.
            var varList = Assembly.GetExecutingAssembly().GetManifestResourceNames().ToList().Where(o => o.Contains(DefaultSchemaEdition)).ToArray();

            foreach(string resourceName in varList)
            {
                // A resource name that contains the edition but not "<edition>." yields a single
                // piece, and index 1 throws.
                string fileName = resourceName.Split(new string[] {string.Format("{0}.", DefaultSchemaEdition)}, StringSplitOptions.RemoveEmptyEntries)[1];
                
                StreamReader reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName));

                using (FileStream outputStream = File.Create(Path.Combine(Constants.SCL_SCHEMA_PATH, fileName), (int)reader.BaseStream.Length))
                {
                    byte[] buffer = new byte[reader.BaseStream.Length];

                    reader.BaseStream.Read(buffer, 0, buffer.Length);

                    outputStream.Write(buffer, 0, buffer.Length);

                    outputStream.Close();
                    reader.BaseStream.Close();
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Removes the input and output entries that a slot's card option does not provide, and
        /// lowers the shared static counters in Constants. Those counters are global, so each call,
        /// including repeated calls for the same slot, decrements them again. Example for slot 2:
        /// inputs are Ind17 to Ind32, outputs Ind17 to Ind24.
        /// </summary>
        protected void SetDigitalInputsOutputsOption(XmlDocument xmlDoc, string ioOption, int slot)
        {
            switch (ioOption)
            {
                // "XX" and any unrecognised option remove all inputs and outputs of the slot.
                case "XX":
                default:
                    //DIs
                    Constants.ACTIVE_BINARY_INPUTS -= DefaultQtdBinaryInputs;
                    // Slot numbers start at 1; slot 1 gives lastIndex 0, so inputs Ind1 to Ind16.
                    int lastIndex = DefaultQtdBinaryInputs * (slot - 1);

                    for (var i = lastIndex + 1; i <= lastIndex + DefaultQtdBinaryInputs; i++)
                    {
                        RemoveBIsBOs(xmlDoc, DefaultLnTypeInput, i.ToString());
                        // Each input also loses its FCDA in the data set, which can in turn remove
                        // the data set and the GOOSE control once it is empty.
                        RemoveFCDA(xmlDoc, i.ToString());
                    }

                    //DOs
                    Constants.ACTIVE_BINARY_OUTPUTS -= 8;
                    // Outputs use a fixed stride of 16 per slot but only the first 8 indices of
                    // each, so slot 2 removes outputs Ind17 to Ind24.
                    lastIndex = 16 * (slot - 1);
                    for (var i = lastIndex + 1; i <= lastIndex + 8; i++)
                    {
                        RemoveBIsBOs(xmlDoc, DefaultLnTypeOutput, i.ToString());
                    }

                    break;
                // "B3" removes only the slot's outputs and keeps all its inputs.
                case "B3":
                    //DOs
                    Constants.ACTIVE_BINARY_OUTPUTS -= 8;
                    lastIndex = 16 * (slot - 1);
                    for (var i = lastIndex + 1; i <= lastIndex + 8; i++)
                    {
                        RemoveBIsBOs(xmlDoc, DefaultLnTypeOutput, i.ToString());
                    }

                    break;
                // "B4" keeps the first six inputs of the slot and removes the rest. Example for
                // slot 1: Ind1 to Ind6 stay, and Ind7 to Ind16 go along with their FCDAs.
                case "B4":
                    //DIs
                    Constants.ACTIVE_BINARY_INPUTS -= DefaultQtdBinaryInputs;
                    lastIndex = DefaultQtdBinaryInputs * (slot - 1);
                    for (var i = lastIndex + 1; i <= lastIndex + DefaultQtdBinaryInputs; i++)
                    {
                        var max = 6 + lastIndex;
                        if (i > max)
                        {
                            RemoveBIsBOs(xmlDoc, DefaultLnTypeInput, i.ToString());
                            RemoveFCDA(xmlDoc, i.ToString());
                        }
                    }

                    break;
                // "B5" removes outputs 7 and 8 of the slot (lastIndex+7 and lastIndex+8), then
                // runs the "B4" input removal as well.
                case "B5":
                    //DOs
                    Constants.ACTIVE_BINARY_OUTPUTS -= 8;
                    lastIndex = 16 * (slot - 1);
                    var i5 = 6;
                    for (var i = lastIndex + 1 + i5; i <= lastIndex + 8; i++)
                    {
                        RemoveBIsBOs(xmlDoc, DefaultLnTypeOutput, i.ToString());
                    }

                    goto case "B4";
                // "B6" behaves exactly like "B4".
                case "B6":
                    goto case "B4";
            }
        }

        /// <summary>
        /// Renumbers, in document order, the DOIs whose names start with "Ind" in the first LN with
        /// this lnType, and the matching DOs in its LNodeType. After removals the names then run
        /// Ind1, Ind2 and so on without gaps; for example, a remaining set Ind1 to Ind6 plus Ind17
        /// becomes Ind1 to Ind7.
        /// </summary>
        protected void UpdateDigitalInputsOutputsName(XDocument xDoc, string lnType)
        {
            // Only the first LN with this lnType is renumbered; any further LNs of the same type
            // keep their names.
            XElement nodeLNI = xDoc.Descendants(XName.Get("LN", "http://www.iec.ch/61850/2003/SCL")).Where(nodeLN => nodeLN.Attribute("lnType").Value == lnType).FirstOrDefault();

            XElement nodeLNT = xDoc.Descendants(XName.Get("LNodeType", "http://www.iec.ch/61850/2003/SCL")).Where(nodeType => nodeType.Attribute("id").Value == lnType).FirstOrDefault();

            if (nodeLNI != null)
            {
                var doiList = nodeLNI.Descendants(XName.Get("DOI", "http://www.iec.ch/61850/2003/SCL")).Where(nodeDOI => nodeDOI.Attribute("name").Value.StartsWith("Ind")).ToList();

                if (doiList != null && doiList.Count > 0)
                {
                    UpdateInd(doiList, "name");
                }

                // For the input type, the data set FCDAs are renumbered too, so that doName values
                // line up with the renamed DOIs.
                if (lnType == DefaultLnTypeInput)
                {
                    UpdateFCDAName(xDoc);
                }
            }

            if (nodeLNT != null)
            {
                var doList = nodeLNT.Descendants(XName.Get("DO", "http://www.iec.ch/61850/2003/SCL")).Where(nodeDO => nodeDO.Attribute("name").Value.StartsWith("Ind")).ToList();

                if (doList != null && doList.Count > 0)
                {
                    UpdateInd(doList, "name");
                }
            }
        }

        /// <summary>
        /// Removes the LDevice with the given inst, along with every SMV entry for that ldInst
        /// under the ConnectedAP of the owning IED. The LDevice, its IED and that ConnectedAP must
        /// exist, since a missing one causes a null dereference.
        /// </summary>
        protected void RemoveModule(XmlDocument xmlDoc, string inst)
        {
            var nodeToRemove = xmlDoc.SelectSingleNode(
                string.Format("//scl:{0}[@{1}='{2}']",
                "LDevice", "inst",
                inst), Manager.XMLManager);

            // The owning IED has to be found while the LDevice is still attached; that is why the
            // removal comes last.
            var nodeParent = nodeToRemove.SelectSingleNode(string.Format("ancestor::scl:{0}", "IED"), Manager.XMLManager);

            var nodeConnectAP = xmlDoc.SelectSingleNode(
                string.Format("//scl:{0}[@{1}='{2}']",
                "ConnectedAP", "iedName",
                nodeParent.Attributes["name"].Value), Manager.XMLManager);

            XmlNodeList sMVNodes = nodeConnectAP.SelectNodes(
                string.Format("descendant::scl:{0}[@{1}='{2}']",
                "SMV", "ldInst",
                inst), Manager.XMLManager);

            foreach (XmlNode node in sMVNodes)
            {
                node.ParentNode.RemoveChild(node);
            }

            nodeToRemove.ParentNode.RemoveChild(nodeToRemove);
        }

        /// <summary>
        /// Loads the file and sets the Mod stVal of the BASE, MU01, MU02 and CTRL devices from the
        /// given ord strings. The file is rewritten only if all four updates succeed. Because
        /// &amp;&amp; short-circuits, the first failure stops the rest, and nothing is saved.
        /// </summary>
        protected bool UpdateModStatus(string filename, string base_mod, string mu0_mod, string mu1_mod, string ctrl_mod)
        {
            XDocument xDoc = XDocument.Load(filename);

            if (UpdateDoNodeMod(xDoc, "BASE", base_mod) &&
                UpdateDoNodeMod(xDoc, "MU01", mu0_mod) &&
                UpdateDoNodeMod(xDoc, "MU02", mu1_mod) &&
                UpdateDoNodeMod(xDoc, "CTRL", ctrl_mod))
            {
                using (TextWriter tw = File.CreateText(filename))
                {
                    xDoc.Save(tw);
                    tw.Close();
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Keeps at most 32 FCDAs in the default data set under CTRL. Each FCDA from the 33rd on is
        /// removed by the number in its doName. Example: 35 FCDAs named Ind1 to Ind35 lose Ind33 to
        /// Ind35.
        /// </summary>
        protected XmlDocument CheckFCDAList(XmlDocument xmlDoc)
        {
            XmlNode nodeCTRL = xmlDoc.SelectSingleNode(
                string.Format("//scl:{0}[@{1}='{2}']",
                "LDevice", "inst",
                "CTRL"), Manager.XMLManager);

            if (nodeCTRL != null)
            {
                XmlNodeList nodesFCDA = nodeCTRL.SelectNodes(
                    string.Format("descendant::scl:{0}[@{1}='{2}']/scl:{3}",
                    "DataSet", "name", DefaultDataSetName, "FCDA"), Manager.XMLManager);

                if (nodesFCDA.Count > 32)
                {
                    for (int i = 32; i < nodesFCDA.Count; i++)
                    {
                        // The doName must start with "Ind"; the text after it is passed on as the
                        // inst, and RemoveFCDA looks it up again by name.
                        string inst = nodesFCDA[i].Attributes["doName"].Value.Substring("Ind".Length);
                        RemoveFCDA(xmlDoc, inst);
                    }
                }
            }

            return xmlDoc;
        }

        /// <summary>
        /// Follows LDevice inst, then LLN0, then DOI Mod, then DAI stVal, then its first Val. It
        /// replaces that Val with the text of the EnumVal whose ord attribute equals status.
        /// Missing nodes or an unknown ord leave the document unchanged and still return true; only
        /// an exception returns false.
        /// </summary>
        private bool UpdateDoNodeMod(XDocument xDoc, string deviceName, string status)
        {
            bool result = true;

            try
            {
                XElement LDevice = xDoc.Descendants(XName.Get("LDevice", "http://www.iec.ch/61850/2003/SCL")).Where(device => device.Attribute("inst").Value.Equals(deviceName)).FirstOrDefault();

                if (LDevice != null)
                {
                    XElement LN0 = LDevice.Descendants(XName.Get("LN0", "http://www.iec.ch/61850/2003/SCL")).Where(ln0 => ln0.Attribute("lnClass").Value.Equals("LLN0")).FirstOrDefault();

                    if (LN0 != null)
                    {
                        XElement nodeDOI = LN0.Descendants(XName.Get("DOI", "http://www.iec.ch/61850/2003/SCL")).Where(doi => doi.Attribute("name").Value.Equals("Mod")).FirstOrDefault();

                        if (nodeDOI != null)
                        {
                            XElement nodeDAI = nodeDOI.Descendants(XName.Get("DAI", "http://www.iec.ch/61850/2003/SCL")).Where(dai => dai.Attribute("name").Value.Equals("stVal")).FirstOrDefault();

                            if (nodeDAI != null)
                            {
                                var nodeval = nodeDAI.Descendants(XName.Get("Val", "http://www.iec.ch/61850/2003/SCL")).Select(val => val).FirstOrDefault();

                                // Example: status "1" selects the EnumVal with ord="1" and copies
                                // its text. The BOOLEAN pair from GetEnumNodes has no ord
                                // attribute, so it throws here and gives false, as does a stVal
                                // with no Val.
                                XElement result1 = GetEnumNodes(xDoc.Descendants(XName.Get("DataTypeTemplates", "http://www.iec.ch/61850/2003/SCL")).ToList(), nodeval).Find(t => t.Attribute("ord").Value == status);

                                if (result1 != null)
                                {
                                    string strVal = result1.Value;
                                    nodeval.Value = strVal;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Finds the enumeration behind a Val by climbing from it to the enclosing LN, LN0 or
        /// DOType, then walking back down through the templates by name. The path runs LNodeType by
        /// lnType, then DO, then DOType or SDO types until a DA matches, then BDAs inside DATypes
        /// until an Enum. It returns the EnumType's descendants, two synthetic values for BOOLEAN,
        /// or an empty list.
        /// </summary>
        private List<XElement> GetEnumNodes(List<XElement> dataTypeTemplates, XElement element)
        {
            List<XElement> elements = new List<XElement>();
            List<XElement> elementTree = new List<XElement>();
            XElement daNode = null;
            XElement parentElement = element.Parent;

            // elementTree lists the ancestors between the Val and that boundary, outermost first.
            // Example: LN > DOI Pos > DAI stVal > Val gives [DOI Pos, DAI stVal].
            while (parentElement != null && (parentElement.Name != XName.Get("LN", "http://www.iec.ch/61850/2003/SCL") && parentElement.Name != XName.Get("LN0", "http://www.iec.ch/61850/2003/SCL") && parentElement.Name != XName.Get("DOType", "http://www.iec.ch/61850/2003/SCL")))
            {
                elementTree.Insert(0, parentElement);
                parentElement = parentElement.Parent;
            }

            // With no LN, LN0 or DOType above the Val, the result is an empty list.
            if (parentElement != null)
            {
                // A Val placed directly under a template DA takes that DA as its candidate. Inside
                // a DOType the boundary has no lnType, so the LNodeType lookup fails, and this DA
                // is the one used.
                if (element.Parent.Name == XName.Get("DA", "http://www.iec.ch/61850/2003/SCL")) daNode = element.Parent;

                var nodeLNodeType = dataTypeTemplates.Descendants(XName.Get("LNodeType", "http://www.iec.ch/61850/2003/SCL")).Where(node => node.Attribute("id") != null && parentElement.Attribute("lnType") != null && node.Attribute("id").Value == parentElement.Attribute("lnType").Value).FirstOrDefault();

                if (nodeLNodeType != null)
                {
                    var nodeDO = nodeLNodeType.Descendants(XName.Get("DO", "http://www.iec.ch/61850/2003/SCL")).Where(node => node.Attribute("name") != null && elementTree.Count > 0 && elementTree[0].Attribute("name") != null && node.Attribute("name").Value == elementTree[0].Attribute("name").Value).FirstOrDefault();

                    if (nodeDO != null)
                    {
                        // The DO level is consumed, and daNode is cleared so that only a DA found
                        // along the type path counts.
                        elementTree.RemoveAt(0);
                        daNode = null;
                        XElement doTypeNode = null;
                        string doTypeNodeId = nodeDO.Attribute("type") != null ? nodeDO.Attribute("type").Value : string.Empty;

                        // Each round resolves the current DOType. If the next name is a DA there,
                        // the walk stops; if it is an SDO, the name is consumed and its type is
                        // followed.
                        while (daNode == null && elementTree.Count > 0 && !string.IsNullOrEmpty(doTypeNodeId))
                        {
                            doTypeNode = dataTypeTemplates.Descendants(XName.Get("DOType", "http://www.iec.ch/61850/2003/SCL")).Where(node => node.Attribute("id") != null && node.Attribute("id").Value == doTypeNodeId).FirstOrDefault();

                            if (doTypeNode == null) break;

                            daNode = doTypeNode.Descendants(XName.Get("DA", "http://www.iec.ch/61850/2003/SCL")).Where(node => node.Attribute("name") != null && elementTree.Count > 0 && elementTree[0].Attribute("name") != null && node.Attribute("name").Value == elementTree[0].Attribute("name").Value).FirstOrDefault();

                            if (daNode != null) break;

                            XElement sdoNode = doTypeNode.Descendants(XName.Get("SDO", "http://www.iec.ch/61850/2003/SCL")).Where(node => node.Attribute("name") != null && elementTree.Count > 0 && elementTree[0].Attribute("name") != null && node.Attribute("name").Value == elementTree[0].Attribute("name").Value).FirstOrDefault();

                            if (sdoNode == null) break;

                            elementTree.RemoveAt(0);
                            doTypeNodeId = sdoNode.Attribute("type") != null ? sdoNode.Attribute("type").Value : string.Empty;
                        }

                        // Drops the matched DA's own name, so only nested BDA names remain.
                        elementTree.RemoveAt(0);

                        // A struct DA is followed through its DAType's BDAs, one name per step.
                        // Example: DOI X > SDI setMag > DAI f > Val resolves DA setMag, then BDA
                        // f.
                        while (daNode != null && daNode.Attribute("bType") != null && daNode.Attribute("bType").Value != "Enum" && elementTree.Count > 0)
                        {
                            XElement daTypeNode = dataTypeTemplates.Descendants(XName.Get("DAType", "http://www.iec.ch/61850/2003/SCL")).Where(node => node.Attribute("id") != null && daNode.Attribute("type") != null && node.Attribute("id").Value == daNode.Attribute("type").Value).FirstOrDefault();

                            if (daTypeNode == null) break;

                            daNode = daTypeNode.Descendants(XName.Get("BDA", "http://www.iec.ch/61850/2003/SCL")).Where(node => node.Attribute("name") != null && elementTree.Count > 0 && elementTree[0].Attribute("name") != null && node.Attribute("name").Value == elementTree[0].Attribute("name").Value).FirstOrDefault();

                            elementTree.RemoveAt(0);
                        }
                    }
                }

                if (daNode != null)
                {
                    var enumTypeNode = dataTypeTemplates.Descendants(XName.Get("EnumType", "http://www.iec.ch/61850/2003/SCL")).Where(node => node.Attribute("id") != null && daNode != null && daNode.Attribute("type") != null && node.Attribute("id").Value == daNode.Attribute("type").Value).FirstOrDefault();

                    if (enumTypeNode != null)
                    {
                        // All descendants of the EnumType are returned; callers match them by text
                        // in ValidateLimits and by the ord attribute in UpdateDoNodeMod.
                        elements = enumTypeNode.Descendants().ToList();
                    }
                    else if (daNode.Attribute("bType").Value == "BOOLEAN")
                    {
                        // Synthetic values whose text is "false" and "true", so that boolean Vals
                        // can be checked like an enumeration.
                        elements.Add(new XElement(XName.Get("EnumVal", "http://www.iec.ch/61850/2003/SCL"), false));
                        elements.Add(new XElement(XName.Get("EnumVal", "http://www.iec.ch/61850/2003/SCL"), true));
                    }
                }
            }

            return elements;
        }

        /// <summary>
        /// Returns false for a change inside a minVal, maxVal or stepSize definition;
        /// ValidateFileChanges treats exactly those changes as invalid.
        /// </summary>
        private bool ValidateChangesInTree(ChangeObject t)
        {
            if (FindItemInTree(t, "minVal") || FindItemInTree(t, "maxVal") || FindItemInTree(t, "stepSize"))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true if this change or any parent change is an element change with a name or id
        /// whose old value contains p, ignoring case. Example: p "stepSize" matches an old name
        /// "STEPSIZE_T". The recursion ends at a change without a parent.
        /// </summary>
        private bool FindItemInTree(ChangeObject t, string p)
        {
            if (t is ChangeElementObject && ((ChangeElementObject)t).Attributes.FirstOrDefault(a => (a.AttributeName == "name" || a.AttributeName == "id") && a.OldValue.ToUpper().Contains(p.ToUpper())) != null)
            {
                return true;
            }

            bool result = false;

            if (t.Parent != null)
            {
                result = result || FindItemInTree(t.Parent, p);
            }

            return result;
        }

        /// <summary>
        /// Removes DOI Ind&lt;inst&gt; from the first LN with this lnType and DO Ind&lt;inst&gt;
        /// from the LNodeType with this id. A container is dropped too when it is left empty, or
        /// when one child remains and a Beh entry exists under some LN or LNodeType of the same
        /// type.
        /// </summary>
        private void RemoveBIsBOs(XmlDocument xmlDoc, string lnType, string inst)
        {
            XmlNode nodeLN = xmlDoc.SelectSingleNode(
                string.Format("descendant::scl:{0}[@{1}='{2}']/scl:{3}[@{4}='{5}{6}']",
                                "LN", "lnType", lnType,
                                "DOI", "name",
                                "Ind", inst), Manager.XMLManager);

            XmlNode nodeLNT = xmlDoc.SelectSingleNode(
                string.Format("descendant::scl:{0}[@{1}='{2}']/scl:{3}[@{4}='{5}{6}']",
                                "LNodeType", "id", lnType,
                                "DO", "name",
                                "Ind", inst), Manager.XMLManager);

            if (nodeLN != null && nodeLN.ParentNode != null)
            {
                XmlNode parent = nodeLN.ParentNode;

                parent.RemoveChild(nodeLN);

                if (parent.ChildNodes.Count == 0 || (parent.ChildNodes.Count == 1 && xmlDoc.SelectSingleNode(
                string.Format("descendant::scl:{0}[@{1}='{2}']/scl:{3}[@{4}='{5}']",
                                "LN", "lnType", lnType,
                                "DOI", "name",
                                "Beh"), Manager.XMLManager) != null))
                {
                    // Removes the LN itself from its LDevice, once only Beh, or nothing, is left
                    // in it.
                    parent.ParentNode.RemoveChild(parent);
                }
            }

            if (nodeLNT != null && nodeLNT.ParentNode != null)
            {
                XmlNode parent = nodeLNT.ParentNode;

                parent.RemoveChild(nodeLNT);

                if (parent.ChildNodes.Count == 0 || (parent.ChildNodes.Count == 1 && xmlDoc.SelectSingleNode(
                string.Format("descendant::scl:{0}[@{1}='{2}']/scl:{3}[@{4}='{5}']",
                                "LNodeType", "id", lnType,
                                "DO", "name",
                                "Beh"), Manager.XMLManager) != null))
                {
                    // Removes the LNodeType from DataTypeTemplates under the same rule.
                    parent.ParentNode.RemoveChild(parent);
                }
            }
        }

        /// <summary>
        /// Removes FCDA Ind&lt;inst&gt; from the default data set. When that empties the data set,
        /// the data set is removed as well, and RemoveGseControl deletes the GOOSE control block
        /// and its GSE entry.
        /// </summary>
        private void RemoveFCDA(XmlDocument xmlDoc, string inst)
        {
            XmlNode nodeFCDA = xmlDoc.SelectSingleNode(
                string.Format("descendant::scl:{0}[@{1}='{2}']/scl:{3}[@{4}='{5}{6}']",
                                "DataSet", "name", DefaultDataSetName,
                                "FCDA", "doName",
                                "Ind", inst), Manager.XMLManager);

            if (nodeFCDA != null && nodeFCDA.ParentNode != null)
            {
                XmlNode parent = nodeFCDA.ParentNode;

                parent.RemoveChild(nodeFCDA);

                if (parent.ChildNodes.Count == 0)
                {
                    parent.ParentNode.RemoveChild(parent);
                    RemoveGseControl(xmlDoc);
                }
            }
        }

        /// <summary>
        /// Locates the CTRL LDevice, its IED, and that IED's ConnectedAP, then removes the GSE and
        /// GSEControl named DefaultGSEControlName. Any of these missing causes a null dereference.
        /// </summary>
        private void RemoveGseControl(XmlDocument xmlDoc)
        {
            var nodeOrigin = xmlDoc.SelectSingleNode(
                string.Format("//scl:{0}[@{1}='{2}']",
                "LDevice", "inst",
                "CTRL"), Manager.XMLManager);

            var nodeParent = nodeOrigin.SelectSingleNode(string.Format("ancestor::scl:{0}", "IED"), Manager.XMLManager);

            var nodeCA = xmlDoc.SelectSingleNode(
                string.Format("//scl:{0}[@{1}='{2}']",
                "ConnectedAP", "iedName",
                nodeParent.Attributes["name"].Value), Manager.XMLManager);

            XmlNode nodeToRemove = nodeCA.SelectSingleNode(
                string.Format("descendant::scl:{0}[@{1}='{2}']",
                "GSE", "cbName",
                DefaultGSEControlName), Manager.XMLManager);

            // RemoveChild on the ConnectedAP requires the GSE found by the descendant search to be
            // a direct child of it.
            nodeCA.RemoveChild(nodeToRemove);

            nodeToRemove = nodeOrigin.SelectSingleNode(string.Format("descendant::scl:{0}[@{1}='{2}']", "GSEControl", "name", DefaultGSEControlName), Manager.XMLManager);

            nodeToRemove.ParentNode.RemoveChild(nodeToRemove);
        }

        /// <summary>
        /// Removes the CTRL LDevice and then both binary LNodeTypes. The types go only when both
        /// exist, and they are removed through the first one's parent, so both must sit in the same
        /// DataTypeTemplates.
        /// </summary>
        protected void RemoveCTRL(XmlDocument xmlDoc)
        {
            var nodeToRemove = xmlDoc.SelectSingleNode(
                string.Format("//scl:{0}[@{1}='{2}']",
                "LDevice", "inst",
                "CTRL"), Manager.XMLManager);

            nodeToRemove.ParentNode.RemoveChild(nodeToRemove);

            XmlNode nodeLNT1 = xmlDoc.SelectSingleNode(
                    string.Format("//scl:{0}[@{1}='{2}']",
                    "LNodeType", "id",
                    DefaultLnTypeInput), Manager.XMLManager);

            XmlNode nodeLNT2 = xmlDoc.SelectSingleNode(
                    string.Format("//scl:{0}[@{1}='{2}']",
                    "LNodeType", "id",
                    DefaultLnTypeOutput), Manager.XMLManager);

            if (nodeLNT1 != null && nodeLNT2 != null && nodeLNT1.ParentNode != null)
            {
                XmlNode parent = nodeLNT1.ParentNode;

                parent.RemoveChild(nodeLNT1);
                parent.RemoveChild(nodeLNT2);
            }
        }

        /// <summary>
        /// Renumbers the doName of every FCDA in the first data set named DefaultDataSetName, in
        /// document order.
        /// </summary>
        private void UpdateFCDAName(XDocument xDoc)
        {
            var dataSet = xDoc.Descendants(XName.Get("DataSet", "http://www.iec.ch/61850/2003/SCL")).Where(nodeDataSet => nodeDataSet.Attribute("name").Value == DefaultDataSetName).FirstOrDefault();

            if (dataSet != null)
            {
                List<XElement> list = dataSet.Descendants(XName.Get("FCDA", "http://www.iec.ch/61850/2003/SCL")).ToList();

                if (list != null && list.Count > 0)
                {
                    UpdateInd(list, "doName");
                }
            }
        }

        /// <summary>
        /// Pre-increment makes the first element Ind1, then Ind2, and so on; earlier values are
        /// ignored.
        /// </summary>
        private void UpdateInd(List<XElement> elements, string attribute)
        {
            int count = 0;
            foreach (XElement nodeDOI in elements)
            {
                nodeDOI.SetAttributeValue(attribute, string.Format("{0}{1}", "Ind", ++count));
            }
        }

        /// <summary>
        /// Returns the LDevices of the first server of the first IED in order, or null if any step
        /// of that path throws; callers must check for null as well as for an empty list.
        /// </summary>
        protected List<tLDevice> getDevices(OpenSCL.Object activeConfiguration)
        {
            var list = new List<tLDevice>();
            try
            {
                foreach (var device in activeConfiguration.Devices[0].AccessPoint[0].Server.LDevice)
                {
                    list.Add(device);
                }

                return list;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Rebuilds the LCCH LNs of the BASE device from the default configuration for the chosen
        /// redundancy. Single takes all default LCCH LNs and strips RedChLiv from LCCH instance 1
        /// and from LCCH_TYPE. PRP takes only default LCCH instance 1 and restores LCCH_TYPE's DOs
        /// from the default. Any other value changes nothing, and any exception returns false.
        /// </summary>
        protected bool SaveLCCHSettings(OpenSCL.Object config, OpenSCL.Object defaultConfig, NetworkRedundancyType networkRedundancy)
        {
            try
            {
                tLDevice baseDevice = config.GetIED(0).AccessPoint[0].Server.LDevice.FirstOrDefault(o => o.inst == "BASE");
                tLDevice defaultBaseDevice = defaultConfig.GetIED(0).AccessPoint[0].Server.LDevice.FirstOrDefault(o => o.inst == "BASE");

                tLNodeType lcchLNodeType = config.Configuration.DataTypeTemplates.LNodeType.FirstOrDefault(o => o.id == "LCCH_TYPE");
                tLNodeType defaultLcchLNodeType = defaultConfig.Configuration.DataTypeTemplates.LNodeType.FirstOrDefault(o => o.id == "LCCH_TYPE");

                if (baseDevice != null)
                {
                    if (networkRedundancy == NetworkRedundancyType.Single)
                    {
                        var list = baseDevice.LN.Where(o => o.lnClass != "LCCH").ToList();
                        // The default LCCH LNs are appended after the kept non-LCCH LNs, so they
                        // end up last in the LN array.
                        list.AddRange(defaultBaseDevice.LN.Where(o => o.lnClass == "LCCH"));

                        baseDevice.LN = list.ToArray();

                        tLN lcch1 = baseDevice.LN.FirstOrDefault(o => o.lnClass == "LCCH" && o.inst == "1");

                        if (lcch1 != null)
                        {
                            lcch1.DOI = lcch1.DOI.Where(o => o.name != "RedChLiv").ToArray();
                        }
                        if (lcchLNodeType != null)
                        {
                            lcchLNodeType.DO = lcchLNodeType.DO.Where(o => o.name != "RedChLiv").ToArray();
                        }
                    }
                    else if (networkRedundancy == NetworkRedundancyType.PRP)
                    {
                        var list = baseDevice.LN.Where(o => o.lnClass != "LCCH").ToList();
                        list.AddRange(defaultBaseDevice.LN.Where(o => o.lnClass == "LCCH" && o.inst == "1"));

                        baseDevice.LN = list.ToArray();

                        // A missing LCCH_TYPE in either configuration throws here and yields
                        // false.
                        lcchLNodeType.DO = defaultLcchLNodeType.DO;
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Mod ords 1 to 5 are accepted and anything else is refused; derived drivers can override
        /// this to narrow the set.
        /// </summary>
        public virtual bool IsModeAllowed(int ord)
        {
            switch (ord)
            {
                case 1:
                    return true;
                case 2:
                    return true;
                case 3:
                    return true;
                case 4:
                    return true;
                case 5:
                    return true;
                default:
                    return false;
            }
        }
    }
}
