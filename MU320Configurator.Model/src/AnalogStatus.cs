/*
 * Reads analog measurements from the device into the shared slot table Analog.Slots, which the
 * rest of the program reads between calls. ReadAnalogStatus runs a device command that writes a
 * key=value file and copies it to the local temp folder. It then marks each slot's board model and
 * data presence for the given cortec. LoadAnalogValues parses the file into per-channel records
 * and copies them onto the eight fixed channels of each slot, and ReferencePhaseCompensation
 * shifts phases relative to one chosen channel. Disconnects, exceptions and a change of cortec
 * clear only the board data, leaving the channel objects and their last values in place.
 */
using MU320Configurator.MU320Connections;
using MU320Configurator.Util;
using MU320Configurator.Util.Properties;
using NLog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace MU320Configurator.Model
{
    public class AnalogStatus
    {
        public class ChannelStatus
        {
            public int Id { get; set; }
            public string Phasor { get; set; }
            public double PrimaryValue { get; set; }
            public double Phase { get; set; }
            public string Quality { get; set; }
            public double Ratio { get; set; }
            public double NominalSecondary { get; set; }
            public double SecondaryValue { get; set; }
            public AnalogType Type { get; set; }
            public ChannelStatus(string phasor)
            {
                Phasor = phasor;
            }
            public ChannelStatus(int id)
            {
                Id = id;
            }
        }
        public class SlotStatus
        {
            public string SlotId { get; set; }
            public string BoardModel { get; set; }
            public bool HasData { get; set; }
            /// <summary>
            /// Each slot holds exactly eight channels in this fixed order, currents then voltages.
            /// LoadAnalogValues fills them by position from the records in its id range, in the
            /// order those records were collected.
            /// </summary>
            public ChannelStatus[] Channels = new ChannelStatus[] {
                new ChannelStatus("I1"),
                new ChannelStatus("I2"),
                new ChannelStatus("I3"),
                new ChannelStatus("IN"),
                new ChannelStatus("V1"),
                new ChannelStatus("V2"),
                new ChannelStatus("V3"),
                new ChannelStatus("VN") };
            public SlotStatus(string SlotId) { this.SlotId = SlotId; }
        }
        public static class Analog
        {
            /// <summary>
            /// There are two analog slots, G and H, shared by every caller. The objects are created
            /// once and updated in place on each read.
            /// </summary>
            public static SlotStatus[] Slots = new SlotStatus[] {
                new SlotStatus("G"),
                new SlotStatus("H"),
            };
        }

        private static NLog.Logger logger = NLog.LogManager.GetLogger("Model.AnalogStatus");

        /// <summary>
        /// A change of cortec, a disconnect or an error clears the board data; the slot ids stay,
        /// so the next read finds the slots again.
        /// </summary>
        private static string cortecSaved;
        private const string rat = "rat";
        /// <summary>
        /// The command is expected to leave its output at filePath on the device, and the copy is
        /// read from TEMP_PATH under the same file name. Success is returned only after parsing and
        /// phase compensation. A failed transfer, an empty or blank file, or any exception gives
        /// mumetexisError.
        /// </summary>
        public static MUResult ReadAnalogStatus(string cortec, IMU320Connection connection, string filePath, string command, string referenceSlotId, string referenceChannel)
        {
            MUResult retValue = MUResult.mumetexisError;
            string responseExpected = string.Empty;
            string path = Path.Combine(Constants.TEMP_PATH, Path.GetFileName(filePath));

            // The first call only records the cortec. A later call with a different cortec clears
            // the board data before anything is read, so slots of the previous cortec do not stay
            // marked present if this read fails.
            if (!string.IsNullOrEmpty(cortecSaved) && cortecSaved != cortec)
            {
                ResetValues(false);
            }

            cortecSaved = cortec;

            try
            {
                if (connection != null && connection.IsConnected)
                {
                    retValue = EquipmentStatus.ExecuteCommandAndGetFile(path, connection, command, responseExpected, filePath);
                    // ReadAllText runs only after a successful transfer. If the local copy is
                    // missing it throws, which lands in the catch and clears the slots.
                    if (retValue != MUResult.Success || string.IsNullOrWhiteSpace(File.ReadAllText(path)))
                        return MUResult.mumetexisError;

                    // HasData and BoardModel must be set before LoadAnalogValues, because it fills
                    // only slots whose HasData is true.
                    foreach (var slot in Analog.Slots)
                    {
                        slot.HasData = Utility.HasAnalog(slot.SlotId, cortec);
                        slot.BoardModel = Utility.GetBoardModel(Constants.Slots[slot.SlotId], cortec);
                    }

                    LoadAnalogValues(path, cortec);
                    // This runs after loading so that the freshly copied phases are the ones
                    // shifted.
                    ReferencePhaseCompensation(referenceSlotId, referenceChannel);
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
                logger.ErrorException($"{Resources.Unable_to_read_analog_status_from_device}: [{ex.Message}]", ex);
                retValue = MUResult.mumetexisError;
                ResetValues();
            }
            return retValue;
        }

        /// <summary>
        /// Clears the board data of every slot; resetAll has no effect, the slot ids always stay.
        /// </summary>
        private static void ResetValues(bool resetAll = true)
        {
            foreach (var slot in Analog.Slots)
            {
                slot.BoardModel = null;
                slot.HasData = false;
            }
        }

        /// <summary>
        /// Parses key=value lines and skips any line that does not split into exactly two parts. A
        /// repeated key makes Add throw, which ReadAnalogStatus reports as an error. A key with
        /// three dot-separated parts, such as Ind5.cur.stVal, gives the channel id after the Ind
        /// prefix (5), the type (cur means current, anything else voltage) and the field to set.
        /// </summary>
        private static void LoadAnalogValues(string filePath, string cortec)
        {
            Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();

            foreach (var line in File.ReadAllLines(filePath))
            {
                var keyValue = line.Split('=');
                if (keyValue.Length == 2)
                    keyValuePairs.Add(keyValue[0], keyValue[1]);
            }

            List<ChannelStatus> chanelStatusList = new List<ChannelStatus>();
            string NaN = "nan";
            foreach (var keyValuePair in keyValuePairs)
            {
                var keys = keyValuePair.Key.Split(new[] { '.' });
                if (keys.Length == 3)
                {
                    // The id is whatever follows the first three characters. A non-numeric rest
                    // makes Convert throw and fails the whole read.
                    var id = Convert.ToInt32(keys[0].Substring("Ind".Length));
                    if (!chanelStatusList.Exists(o => o.Id == id))
                        chanelStatusList.Add(new ChannelStatus(id));

                    var channel = chanelStatusList.Find(o => o.Id == id);
                    channel.Type = keys[1] == "cur" ? AnalogType.Cur : AnalogType.Volt;
                    switch (keys[2])
                    {
                        case "stVal":
                            // The literal nan marks a missing value and becomes double.NaN. Other
                            // values are parsed with the invariant culture, so a dot is the only
                            // decimal separator.
                            channel.PrimaryValue = keyValuePair.Value == NaN ? double.NaN 
                                : double.Parse(keyValuePair.Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
                            break;
                        case "phase":
                            channel.Phase = keyValuePair.Value == NaN ? double.NaN
                                : double.Parse(keyValuePair.Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
                            break;
                        case "q":
                            // Quality keeps the string returned by Utility.HexToBinary for the raw
                            // text of the q key.
                            var binaryValue = Utility.HexToBinary(keyValuePair.Value);
                            channel.Quality = binaryValue;
                            break;
                        case rat:
                            channel.Ratio = Double.Parse(keyValuePair.Value, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
                            break;
                    }
                }
            }

            for (int i = 0; i < Analog.Slots.Length; i++)
            {
                var slot = Analog.Slots[i];
                if (slot.HasData)
                {
                    // Slot G takes ids 1 to 8 and slot H ids 9 to 16. The lower bound is exclusive
                    // and the upper inclusive, so for H, with minId 8 and maxId 16, ids 9 through
                    // 16 are kept.
                    int minId = (slot.SlotId == "G") ? 0 : 8;
                    int maxId = (slot.SlotId == "G") ? 8 : 16;
                    var channelList = chanelStatusList
                        .Where(o => o.Id <= maxId && o.Id > minId).ToList();
                    var actualSlotId = Constants.Slots[slot.SlotId];
                    var boardModel = Utility.GetBoardModel(actualSlotId, cortec);
                    // A slot marked as having data but with no records in its range is switched
                    // back to HasData false. Otherwise each of its channels receives a record by
                    // position, plus the nominal secondary for the board model, chosen as current
                    // or voltage by the channel's type.
                    if (channelList.Count > 0)
                    {
                        for (int j = 0; j < slot.Channels.Length; j++)
                        {
                            slot.Channels[j] = CopyChannel(slot.Channels[j], channelList[j]);
                            slot.Channels[j].NominalSecondary = slot.Channels[j].Type == AnalogType.Cur ?
                                Constants.NominalSecondaryCurrent[boardModel] :
                                Constants.NominalSecondaryVoltage[boardModel];
                        }
                    }
                    else
                    {
                        slot.HasData = false;
                    }
                }
            }
        }

        /// <summary>
        /// Only the channels of the reference slot are shifted, each by the reference channel's
        /// phase, so the reference becomes 0. A result above 180 has 360 subtracted and one below
        /// -180 has 360 added. For example, with a reference at 30 degrees, a channel at -170
        /// becomes -200 and then 160. Nothing changes when the slot or phasor name is not found.
        /// </summary>
        private static void ReferencePhaseCompensation(string referenceSlotId, string referenceChannel)
        {
            var referenceValue = Analog.Slots.SingleOrDefault(slot => slot.SlotId == referenceSlotId)?.Channels?.SingleOrDefault(channel => channel.Phasor == referenceChannel)?.Phase;
            if (referenceValue != null)
            {
                Analog.Slots
                    .SingleOrDefault(slot => slot.SlotId == referenceSlotId)
                    .Channels
                    .ToList()
                    .ForEach(channel =>
                    {
                        channel.Phase -= referenceValue.Value;
                        if (channel.Phase > 180d)
                            channel.Phase -= 360d;
                        else if (channel.Phase < -180d)
                            channel.Phase = 360d + channel.Phase;
                    });
            }
        }

        /// <summary>
        /// Copies one parsed record onto an existing slot channel and returns that same object. The
        /// secondary value is the primary divided by the ratio: 1000 with ratio 200 gives 5, and a
        /// NaN primary stays NaN. The target's Phasor and NominalSecondary are not touched.
        /// </summary>
        private static ChannelStatus CopyChannel(ChannelStatus target, ChannelStatus source)
        {
            target.PrimaryValue = source.PrimaryValue;
            target.Phase = source.Phase;
            target.Ratio = source.Ratio;
            target.Quality = source.Quality;
            target.Type = source.Type;
            target.SecondaryValue = double.IsNaN(target.PrimaryValue) ? double.NaN : target.PrimaryValue / target.Ratio;
            target.Id = source.Id;
            return target;
        }
    }
}
