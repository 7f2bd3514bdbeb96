/*
 * Reads binary input, binary output and GOOSE input states from the device into shared static
 * tables. BI.Slots and BO.Slots cover slots C to H, and GooseInputs.indList holds the GOOSE
 * inputs. ReadIOStatus runs a device command that produces a key=value file, copies it to the temp
 * folder and passes it to SetIOValues or SetGooseValues by IO type. Slot lists are created the
 * first time an index maps to the slot and are updated in place on later reads. A change of
 * cortec, a disconnect or any exception resets all three tables together.
 */
using MU320Configurator.MU320Connections;
using MU320Configurator.Util;
using MU320Configurator.Util.Properties;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MU320Configurator.Model
{
    public class BinaryStatus
    {
        public class IndStatus
        {
            public string Name { get; set; }
            public string UserLabel { get; set; }
            public int Id { get; set; }
            public bool IsOn { get; set; }
            public IndStatus(int Id)
            {
                this.Id = Id;
            }
        }

        /// <summary>
        /// Adds GOOSE subscription data to an input: the subscribed state and quality, plus the
        /// source and control block texts. Those texts hold the localized Not_used value when the
        /// file gives none.
        /// </summary>
        public class IndGooseStatus : IndStatus
        {
            public string Quality;
            public string SubscriptionQuality { get; set; }
            public bool SubscriptionIsOn { get; set; }
            public bool SubscriptionQAvailable { get; set; }
            public bool SubscriptionStatusAvailable { get; set; }
            public string Src { get; set; }
            public string SrcCB { get; set; }
            public IndGooseStatus(int Id) : base(Id) { }
        }

        public class SlotStatus
        {
            public string SlotId { get; set; }
            public string BoardModel { get; set; }
            public bool HasIO { get; set; }
            /// <summary>
            /// Stays null until SetIOValues first assigns an index to the slot, and ResetSlot sets
            /// it back to null.
            /// </summary>
            public List<IndStatus> indList { get; set; }
            public SlotStatus(string SlotId)
            {
                this.SlotId = SlotId;
            }
        }

        public static class BI
        {
            public static SlotStatus[] Slots = new SlotStatus[]
            {
                new SlotStatus("C"),
                new SlotStatus("D"),
                new SlotStatus("E"),
                new SlotStatus("F"),
                new SlotStatus("G"),
                new SlotStatus("H"),
            };
        }

        public static class BO
        {
            public static SlotStatus[] Slots = new SlotStatus[]
            {
                new SlotStatus("C"),
                new SlotStatus("D"),
                new SlotStatus("E"),
                new SlotStatus("F"),
                new SlotStatus("G"),
                new SlotStatus("H"),
            };
        }

        public static class GooseInputs
        {
            /// <summary>
            /// Stays null until the first GOOSE read or reset. Each GOOSE read empties and refills
            /// it.
            /// </summary>
            public static List<IndGooseStatus> indList { get; set; }
        }

        private static NLog.Logger logger = NLog.LogManager.GetLogger("Model.BinaryStatus");

        private static string cortecSaved;
        /// <summary>
        /// The same file name is used on the device and, under TEMP_PATH, locally. A failed
        /// transfer returns mubioexisError without touching the tables; disconnects and exceptions
        /// reset them.
        /// </summary>
        public static MUResult ReadIOStatus(IOType type, string cortec, IMU320Connection connection, string filePath, string command)
        {
            MUResult retValue = MUResult.mubioexisError;
            string responseExpected = string.Empty;
            string path = Path.Combine(Constants.TEMP_PATH, Path.GetFileName(filePath));

            // Slot contents and IO counts come from Utility calls that take the cortec, so
            // switching cortec resets the BI, BO and GOOSE tables before reading.
            if (!string.IsNullOrEmpty(cortecSaved) && cortecSaved != cortec)
            {
                ResetValues();
            }

            cortecSaved = cortec;

            try
            {
                if (connection != null && connection.IsConnected)
                {
                    retValue = EquipmentStatus.ExecuteCommandAndGetFile(path, connection, command, responseExpected, filePath);
                    if(retValue != MUResult.Success)
                    {
                        return MUResult.mubioexisError;
                    }

                    // An IOType not listed here still returns Success without reading the file.
                    switch (type)
                    {
                        case IOType.BI:
                            SetIOValues(path, BI.Slots, cortec, true);
                            break;
                        case IOType.BO:
                            SetIOValues(path, BO.Slots, cortec, false);
                            break;
                        case IOType.GOOSE:
                            SetGooseValues(path);
                            break;
                    }
                    retValue = MUResult.Success;
                }
                else
                {
                    retValue = MUResult.DeviceDisconnected;
                    ResetValues();
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException($"{Resources.Error_reading_IO_status}: [{ex.Message}]", ex);
                retValue = MUResult.mubioexisError;
                ResetValues();
            }
            return retValue;
        }

        private static void ResetValues()
        {
            foreach (var slot in BinaryStatus.BI.Slots)
            {
                ResetSlot(slot);
            }
            foreach (var slot in BinaryStatus.BO.Slots)
            {
                ResetSlot(slot);
            }
            GooseInputs.indList = new List<IndGooseStatus>();
        }

        /// <summary>
        /// Builds three maps: slot id to the IO indexes Utility assigns it for this cortec, index
        /// to state, and index to description. The last two come from keys such as Ind3.stVal and
        /// Ind3.desc. Only keys with exactly two dot-separated parts are used, and the first stVal
        /// or desc seen for an index wins.
        /// </summary>
        private static void SetIOValues(string filePath, SlotStatus[] slots, string cortec, bool isInput = true)
        {
            Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();

            foreach (var line in File.ReadAllLines(filePath))
            {
                var keyValue = line.Split('=');
                // Each line needs an '=' and each key must be unique. Otherwise indexing or Add
                // throws and the caller resets all tables.
                keyValuePairs.Add(keyValue[0], keyValue[1]);
            }

            Dictionary<string, List<int>> slotPairs = new Dictionary<string, List<int>>();
            foreach (var slot in slots)
            {
                int[] arrayIOs = isInput ? Utility.GetInputs(slot.SlotId, cortec) : Utility.GetOutputs(slot.SlotId, cortec);
                // A slot with no IOs for this cortec gets no entry, so indexes can never be
                // matched to it below.
                if (arrayIOs != null && arrayIOs.Length > 0) slotPairs.Add(slot.SlotId, arrayIOs.ToList());
            }

            Dictionary<int, bool> statusValues = new Dictionary<int, bool>();
            Dictionary<int, string> descriptionValues = new Dictionary<int, string>();
            foreach (var keyValuePair in keyValuePairs)
            {
                var keys = keyValuePair.Key.Split(new[] { '.' });
                int index = 0;
                if (keys.Length == 2)
                {
                    index = Convert.ToInt32(keys[0].Substring("Ind".Length));
                    if (keys[1].Contains("stVal") && !statusValues.ContainsKey(index))
                        statusValues.Add(index, keyValuePair.Value == "1");
                    else if(keys[1].Contains("desc") && !descriptionValues.ContainsKey(index))
                        descriptionValues.Add(index, keyValuePair.Value ?? string.Empty);
                }
            }

            // If the file holds different numbers of states and descriptions, the whole update is
            // dropped and the slots keep their previous lists.
            if (statusValues.Count != descriptionValues.Count)
                return;

            foreach (var status in statusValues)
            {
                // If no slot owns this index, slotId is null and the match below fails. That
                // index is then skipped and the remaining indexes are still processed.
                string slotId = slotPairs.FirstOrDefault(o => o.Value.Contains(status.Key)).Key;
                var slot = slots.FirstOrDefault(o=>o.SlotId == slotId);
                if (slot == null) continue;
                // The first index found for a slot marks it present, records its board model and
                // starts an empty list.
                if (slot.indList == null)
                {
                    slot.BoardModel = Utility.GetBoardModel(Constants.Slots[slot.SlotId], cortec);
                    slot.HasIO = true;
                    slot.indList = new List<IndStatus>();
                }

                int ioCount = isInput ? Utility.GetInputs(slotId, cortec).Count() : Utility.GetOutputs(slotId, cortec).Count();
                var totalId = slot.indList.Count;

                // When the cortec now gives the slot fewer IOs than it has entries, the surplus at
                // the end is removed. For example, 16 entries with 8 IOs removes entries 8 through
                // 15.
                if (ioCount < totalId)
                {
                    slot.indList.RemoveRange(ioCount, totalId - ioCount);
                    slot.BoardModel = Utility.GetBoardModel(Constants.Slots[slot.SlotId], cortec);
                }

                // An entry that already exists for this index is updated in place, so anyone
                // holding it sees the new state. A new index is appended with the name Ind
                // followed by the index.
                var ind = slot.indList.FirstOrDefault(o => o.Id == status.Key);
                if (ind != null)
                {
                    ind.IsOn =  status.Value;
                    ind.UserLabel = descriptionValues[status.Key];
                    continue;
                }
                slot.indList.Add(new IndStatus(status.Key) { Name = $"Ind{status.Key}", UserLabel = descriptionValues[status.Key], IsOn = status.Value });
            }
        }

        /// <summary>
        /// Unlike SetIOValues, this rebuilds GooseInputs.indList from scratch on each call. Keys
        /// have the form IndN.field, where the field is desc, stVal, q, stValSub, qSub, assoc or
        /// gocb. The first value per index is kept and other fields are ignored.
        /// </summary>
        private static void SetGooseValues(string filePath)
        {
            Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();

            foreach (var line in File.ReadAllLines(filePath))
            {
                var keyValue = line.Split('=');
                keyValuePairs.Add(keyValue[0], keyValue[1]);
            }

            // The list is emptied before the count check below, so a file that fails that check
            // leaves it empty rather than holding the previous inputs.
            if (GooseInputs.indList == null)
                GooseInputs.indList = new List<IndGooseStatus>();
            else
                GooseInputs.indList.Clear();

            Dictionary<int, string> descValues = new Dictionary<int, string>();
            Dictionary<int, bool> stValues = new Dictionary<int, bool>();
            Dictionary<int, string> qValues = new Dictionary<int, string>();
            Dictionary<int, string> stValSubValues = new Dictionary<int, string>();
            Dictionary<int, string> qSubValues = new Dictionary<int, string>();
            Dictionary<int, string> assocValues = new Dictionary<int, string>();
            Dictionary<int, string> gocbValues = new Dictionary<int, string>();

            foreach (var keyValuePair in keyValuePairs)
            {
                var keys = keyValuePair.Key.Split(new[] { '.' });
                int index = 0;
                if (keys.Length == 2)
                {
                    index = Convert.ToInt32(keys[0].Substring("Ind".Length));
                    switch (keys[1])
                    {
                        case "desc":
                            if (!descValues.ContainsKey(index))
                                descValues.Add(index, keyValuePair.Value ?? string.Empty);
                            break;
                        case "stVal":
                            if (!stValues.ContainsKey(index))
                                stValues.Add(index, keyValuePair.Value == "1");
                            break;
                        case "q":
                            if (!qValues.ContainsKey(index))
                                qValues.Add(index, keyValuePair.Value);
                            break;
                        case "stValSub":
                            if (!stValSubValues.ContainsKey(index))
                                stValSubValues.Add(index, keyValuePair.Value);
                            break;
                        case "qSub":
                            if (!qSubValues.ContainsKey(index))
                                qSubValues.Add(index, keyValuePair.Value);
                            break;
                        case "assoc":
                            if (!assocValues.ContainsKey(index))
                                assocValues.Add(index, string.IsNullOrEmpty(keyValuePair.Value) ? Resources.Not_used : keyValuePair.Value);
                            break;
                        case "gocb":
                            if (!gocbValues.ContainsKey(index))
                                gocbValues.Add(index, string.IsNullOrEmpty(keyValuePair.Value) ? Resources.Not_used : keyValuePair.Value);
                            break;
                    }
                }
            }

            // desc, stVal, q, stValSub and qSub must all hold the same number of indexes, or no
            // input is added; assoc and gocb are optional. If an index present in stValues is
            // missing from another of these maps, the lookup throws and the caller resets all
            // tables.
            int[] counters = { descValues.Count(), stValues.Count(), qValues.Count(), stValSubValues.Count(), qSubValues.Count() };
            if (counters.Any(item => item != counters[0])) return;

            foreach (var stVal in stValues)
            {
                string src = assocValues.ContainsKey(stVal.Key) ? assocValues[stVal.Key] : Resources.Not_used;
                string srcCB = gocbValues.ContainsKey(stVal.Key) ? gocbValues[stVal.Key] : Resources.Not_used;
                // A subscription value counts as available when its text is not blank, and
                // SubscriptionIsOn is true only for the exact value 1.
                GooseInputs.indList.Add(new IndGooseStatus(stVal.Key)
                {
                    Name = $"Ind{stVal.Key}",
                    UserLabel = descValues[stVal.Key],
                    IsOn = stVal.Value,
                    Quality = Utility.HexToBinary(qValues[stVal.Key]),
                    SubscriptionQuality = Utility.HexToBinary(qSubValues[stVal.Key]),
                    SubscriptionIsOn = stValSubValues[stVal.Key] == "1",
                    SubscriptionQAvailable = !string.IsNullOrWhiteSpace(qSubValues[stVal.Key]),
                    SubscriptionStatusAvailable = !string.IsNullOrWhiteSpace(stValSubValues[stVal.Key]),
                    Src = src,
                    SrcCB = srcCB,
                });
            }
        }

        /// <summary>
        /// Returns a slot to its unread state, with no IO, an empty board model and a null list, so
        /// the next SetIOValues starts it afresh.
        /// </summary>
        private static void ResetSlot(SlotStatus slot)
        {
            slot.HasIO = false;
            slot.BoardModel = string.Empty;
            slot.indList = null;
        }
    }
}
