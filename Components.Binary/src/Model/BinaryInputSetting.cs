/*
 * Keeps per-input timing settings (debounce, pickup and dropoff enable flags and times) for a set
 * of binary input indexes. They are read from, and written back to, the eVN:BinaryInputs element
 * of an SCL private section. The constructor reads the section and fills defaults only if nothing
 * was read and indexes exist. UpdateDebounceSettings changes only the objects in memory, and Save
 * writes them back by replacing the existing element. Each entry is reached by property name,
 * BinaryInput followed by the index, through Utility.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Components.Base.Util;
using IEC61850.SCL;
using NLog;

namespace Components.Binary.Model
{
    public class BinaryInputSetting
    {
        /// <summary>
        /// Private section whose Any node array is read by the constructor and updated in place by
        /// Save.
        /// </summary>
        private tPrivate data;
        public tBinaryInputs BinaryInputSettings { get; private set; }
        /// <summary>
        /// Indexes walked by LoadDefault and UpdateDebounceSettings; entries read from the section
        /// are not limited to these.
        /// </summary>
        public List<int> binaryIndexes { get; private set; }

        private static Logger logger = LogManager.GetLogger(typeof(BinaryInputSetting).ToString());
        /// <summary>
        /// Qualified name matched against the section's top-level nodes; SavePrivateData builds the
        /// same string, so a save replaces the element a load reads.
        /// </summary>
        private string binaryInputRootElement = string.Format("{0}:{1}", "eVN", "BinaryInputs");

        public BinaryInputSetting(tPrivate data, List<int> binaryIndexes)
        {
            this.data = data;
            this.binaryIndexes = binaryIndexes;

            LoadPrivateData();

            // BinaryInputSettings is still null here when the section is missing, has no
            // eVN:BinaryInputs node, or that node has no children; with no indexes it stays null
            // until Save creates an empty one.
            if (BinaryInputSettings == null && binaryIndexes.Count > 0)
            {
                LoadDefault();
            }
        }

        public void Save()
        {
            // Ensures an element is still serialized, empty, when nothing was loaded or defaulted.
            if (BinaryInputSettings == null)
            {
                BinaryInputSettings = new tBinaryInputs();
            }

            SavePrivateData();
        }

        public void UpdateDebounceSettings(int debounceEnable, int debounceTime)
        {
            tBinaryInput binaryInput;
            foreach (int i in binaryIndexes)
            {
                // Looks up property BinaryInputN; a missing entry is created with pickup and
                // dropoff times of 100 and default enable flags, then gets the new debounce values
                // like an existing one.
                binaryInput = (tBinaryInput)Utility.GetPropValue(BinaryInputSettings, "BinaryInput" + i);
                if (binaryInput == null)
                {
                    binaryInput = new tBinaryInput();
                    binaryInput.dropoffTime = 100;
                    binaryInput.pickupTime = 100;
                    Utility.SetPropValue(BinaryInputSettings, "BinaryInput" + i, binaryInput);
                }
                binaryInput.debounceEnable = debounceEnable;
                binaryInput.debounceTime = debounceTime;
            }
        }

        private void LoadDefault()
        {
            // Indexes {1, 3} give BinaryInput1 and BinaryInput3, each with every flag 0, debounce
            // time 11 and pickup and dropoff times 100; other properties stay unset.
            BinaryInputSettings = new tBinaryInputs();
            tBinaryInput binaryInput;
            foreach (int i in binaryIndexes)
            {
                binaryInput = new tBinaryInput();
                binaryInput.debounceEnable = 0;
                binaryInput.debounceTime = 11;
                binaryInput.dropoffEnable = 0;
                binaryInput.dropoffTime = 100;
                binaryInput.pickupEnable = 0;
                binaryInput.pickupTime = 100;

                Utility.SetPropValue(BinaryInputSettings, "BinaryInput" + i, binaryInput);
            }
        }

        private void LoadPrivateData()
        {
            string method = "Unable to load data from the BINARY INPUTS private section";

            try
            {
                if (data == null || data.Any == null || data.Any.Length == 0)
                {
                    logger.Info(string.Format("{0}: [section not found].", method));
                    return;
                }

                // Only the first top-level node with the qualified name is read.
                XmlNode node = data.Any.FirstOrDefault(o => o.Name == binaryInputRootElement);

                if (node != null && node.HasChildNodes)
                {
                    // Created before the children are parsed, so an exception partway through
                    // keeps the entries already set and the constructor then skips the defaults.
                    BinaryInputSettings = new tBinaryInputs();

                    tBinaryInput binaryInput;
                    string index;

                    foreach (XmlNode innerNode in node.ChildNodes)
                    {
                        binaryInput = new tBinaryInput();

                        // Strips the prefix and its colon, so a child named eVN:BinaryInput2 sets
                        // property BinaryInput2.
                        index = innerNode.Name.Substring("eVN".Length + 1);

                        // All six attributes must be present and numeric; otherwise the exception
                        // reaches the catch below and is only logged.
                        binaryInput.debounceEnable = Convert.ToInt32(innerNode.Attributes["debounceEnable"].Value);
                        binaryInput.debounceTime = Convert.ToInt32(innerNode.Attributes["debounceTime"].Value);
                        binaryInput.pickupEnable = Convert.ToInt32(innerNode.Attributes["pickupEnable"].Value);
                        binaryInput.pickupTime = Convert.ToInt32(innerNode.Attributes["pickupTime"].Value);
                        binaryInput.dropoffEnable = Convert.ToInt32(innerNode.Attributes["dropoffEnable"].Value);
                        binaryInput.dropoffTime = Convert.ToInt32(innerNode.Attributes["dropoffTime"].Value);

                        Utility.SetPropValue(BinaryInputSettings, index, binaryInput);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("{0}: [{1}]", method, ex.Message));
            }
        }

        private void SavePrivateData()
        {
            string method = "Unable to save data in the BINARY INPUTS private section";

            string rootElement = string.Format("{0}:{1}", "eVN", "BinaryInputs");

            try
            {
                // With no section content nothing is written, so edits remain only in memory.
                if (data == null || data.Any == null || data.Any.Length == 0)
                {
                    logger.Info(string.Format("{0}: [section not found].", method));
                    return;
                }

                XmlSerializer serializer = new XmlSerializer(typeof(tBinaryInputs));
                XmlDocument xmlDoc = new XmlDocument();
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();

                ns.Add("eVN", "http://www.vendor.example");

                using (StringWriter stringWriter = new StringWriter())
                {
                    using (XmlWriter writer = XmlWriter.Create(stringWriter))
                    {
                        serializer.Serialize(writer, BinaryInputSettings, ns);
                        // Reloading the serialized text gives a document whose children are the
                        // XML declaration and the root element, hence the count of 2 checked
                        // below.
                        xmlDoc.LoadXml(stringWriter.ToString());
                        XmlNodeList nodeList = xmlDoc.ChildNodes;
                        int existingIndex = Array.FindIndex(data.Any, o => o != null && o.Name == rootElement);
                        // Replaces an existing element only; if the section has no
                        // eVN:BinaryInputs node, nothing is added.
                        if (nodeList.Count == 2 && nodeList[1].Name == rootElement && existingIndex >= 0)
                        {
                            // Overwrites the matching element of the section in place.
                            data.Any[existingIndex] = nodeList[1];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so the caller of Save gets no signal.
                logger.Error(string.Format("{0}: [{1}]", method, ex.Message));
            }
        }
    }
}
