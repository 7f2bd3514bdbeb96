/*
 * Caches device information read from a connected unit in static members shared by all callers.
 * ReadInfo has the device produce an info file, fetches it through
 * EquipmentStatus.ExecuteCommandAndGetFile, and parses its key=value lines. It then copies the
 * expected keys into the static properties and fills the Slots array. When the connection is lost
 * or anything throws, ClearValues blanks part of that state and marks every slot empty. The
 * read-only slot properties and HwRev format this cached state, so they show the result of the
 * last ReadInfo call.
 */
using MU320Configurator.MU320Connections;
using MU320Configurator.Util;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using CommUtil = Components.Communication.Util;

namespace MU320Configurator.Model
{
    public class EquipmentInfo
    {

        #region Properties

        #region static

        public static string Serial { get; set; }
        public static string FwRev { get; set; }
        public static string CfgVer { get; set; }
        public static string Cortec { get; set; }
        public static string IedName { get; set; }
        public static string Eth0_MacAddress { get; set; }
        public static string Eth0_Gateway { get; set; }
        public static string Eth0_IP { get; set; }
        public static string Eth0_Mask { get; set; }
        public static string Eth1_MacAddress { get; set; }
        public static string Eth1_Gateway { get; set; }
        public static string Eth1_IP { get; set; }
        public static string Eth1_Mask { get; set; }
        public static string Redundancy_Mode { get; set; }


        public static string Base_Mod { get; set; }
        public static string MU01_Mod { get; set; }
        public static string MU02_Mod { get; set; }
        public static string Ctrl_Mod { get; set; }

        #endregion

        #endregion

        #region static Methods

        #region static

        /// <summary>
        /// Used only when ReadInfo catches an exception.
        /// </summary>
        private static Logger logger = LogManager.GetLogger("Model.EquipmentInfo ");

        /// <summary>
        /// The order is fixed: index 0 is the backplane and indices 1 to 8 are slots a to h,
        /// matching the Backplane to SlotH getters. Each SlotId also forms the
        /// "slots/&lt;id&gt;/..." keys that ReadInfo looks up.
        /// </summary>
        public static SlotInfo[] Slots = { 
            new SlotInfo("bp"),
            new SlotInfo("a"),
            new SlotInfo("b"),
            new SlotInfo("c"),
            new SlotInfo("d"),
            new SlotInfo("e"),
            new SlotInfo("f"),
            new SlotInfo("g"),
            new SlotInfo("h"),
        };

        /// <summary>
        /// Represents information about a slot of the equipment.
        /// </summary>
        public class SlotInfo
        {
            public string Name { get; set; }
            public string Serial { get; set; }
            public string Version { get; set; }
            public string SlotId { get; set; }
            /// <summary>
            /// Starts true from the constructor. Name, Serial and Version stay null until a read
            /// fills them.
            /// </summary>
            public bool IsEmpty { get; set; }

            public SlotInfo(string SlotId)
            {
                this.IsEmpty = true;
                this.SlotId = SlotId;
            }
        }

        /// <summary>
        /// Read device information and update the properties above.
        /// </summary>
        /// <returns>Operation result</returns>
        public static MUResult ReadInfo(IMU320Connection connection)
        {
            // Path.GetFileName("info") returns "info", so the local copy is a file named info
            // under TEMP_PATH.
            string localFile = Path.Combine(Constants.TEMP_PATH, Path.GetFileName("info"));
            // Stays the result unless a branch below sets another one.
            MUResult result = MUResult.GENERIC_ERROR;

            try
            {
                if (connection != null && connection.IsConnected)
                {
                    string output = string.Empty;
                    result = Model.EquipmentStatus.ExecuteCommandAndGetFile(localFile, connection, "sudo muget info > info", output, "info");

                    // The file is parsed only when the fetch reports OK.
                    if (result == MUResult.OK)
                    {
                        string val = String.Empty;

                        Dictionary<string, string> fileContent = new Dictionary<string, string>();

                        foreach (var line in File.ReadAllLines(localFile))
                        {
                            // Only the text between the first and second '=' is kept as the value.
                            // A line with no '=', such as an empty line, makes keyValue[1] throw,
                            // and a repeated key makes Add throw. Both cases end in the catch
                            // block and give GENERIC_ERROR.
                            string[] keyValue = line.Split('=');
                            fileContent.Add(keyValue[0], keyValue[1]);
                        }

                        // The indexer throws KeyNotFoundException when any of these keys is
                        // missing, which also leads to the catch block.
                        EquipmentInfo.Serial = fileContent["serial"];
                        EquipmentInfo.IedName = fileContent["iedname"];
                        EquipmentInfo.CfgVer = fileContent["cfgver"];
                        EquipmentInfo.FwRev = fileContent["fwver"];
                        EquipmentInfo.Cortec = fileContent["cortec"];
                        EquipmentInfo.Eth0_MacAddress = fileContent["eth0_addr"];
                        EquipmentInfo.Eth0_Gateway = fileContent["eth0_gw"];
                        EquipmentInfo.Eth0_IP = fileContent["eth0_ip"];
                        EquipmentInfo.Eth0_Mask = fileContent["eth0_mask"];
                        EquipmentInfo.Eth1_MacAddress = fileContent["eth1_addr"];
                        EquipmentInfo.Eth1_Gateway = fileContent["eth1_gw"];
                        EquipmentInfo.Eth1_IP = fileContent["eth1_ip"];
                        EquipmentInfo.Eth1_Mask = fileContent["eth1_mask"];
                        EquipmentInfo.Redundancy_Mode = fileContent["redundancy_mode"];
                        EquipmentInfo.Base_Mod = fileContent["base_mod"];
                        EquipmentInfo.MU01_Mod = fileContent["mu0_mod"];
                        EquipmentInfo.MU02_Mod = fileContent["mu1_mod"];
                        EquipmentInfo.Ctrl_Mod = fileContent["ctrl_mod"];


                        // Used only as out targets for the three lookups of each slot.
                        String[] values = { String.Empty, String.Empty, String.Empty };

                        foreach (var slot in EquipmentInfo.Slots)
                        {
                            // A slot is filled only when all three keys exist. A slot that is not
                            // listed is reset to empty here.
                            if (fileContent.TryGetValue("slots/" + slot.SlotId + "/name", out values[0]) &&
                                fileContent.TryGetValue("slots/" + slot.SlotId + "/serial", out values[1]) &&
                                fileContent.TryGetValue("slots/" + slot.SlotId + "/version", out values[2]))
                            {
                                slot.Name = values[0];
                                slot.Serial = values[1];
                                slot.Version = values[2];
                                slot.IsEmpty = false;
                            }
                            else
                            {
                                slot.IsEmpty = true;
                            }
                        }

                        result = MUResult.OK;
                    }
                    else
                    {
                        // If the fetch failed but the connection is still up, the failed result is
                        // returned and the cached values are left as they were.
                        if (!connection.IsConnected)
                        {
                            result = MUResult.CONNECTION_LOST;
                            ClearValues();
                        }
                    }
                }
                else
                {
                    // Reached when connection is null or not connected.
                    result = MUResult.CONNECTION_LOST;
                    ClearValues();
                }
            }
            catch (Exception e)
            {
                logger.ErrorException(Util.Properties.Resources.Error_reading_device_info, e);
                // Any exception from fetching, reading or parsing ends here, and the partly
                // updated values are cleared.
                result = MUResult.GENERIC_ERROR;
                ClearValues();
            }

            return result;
        }

        /// <summary>
        /// Blanks only the properties assigned here. Others, such as the masks, Eth1 IP and
        /// gateway, redundancy mode and module fields, keep their last read values. Every slot is
        /// marked empty.
        /// </summary>
        private static void ClearValues()
        {
            String empty = String.Empty;
            
            EquipmentInfo.Eth0_IP = empty;
            EquipmentInfo.Eth0_Gateway = empty;
            EquipmentInfo.Eth1_MacAddress = empty;
            EquipmentInfo.Eth0_MacAddress = empty;
            EquipmentInfo.IedName = empty;
            EquipmentInfo.Cortec = empty;
            EquipmentInfo.FwRev = empty;
            EquipmentInfo.CfgVer = empty;
            EquipmentInfo.Serial = empty;

            foreach (var slot in EquipmentInfo.Slots)
            {
                slot.IsEmpty = true;
            }

        }
        #endregion

        #region Properties
        /// <summary>
        /// An empty slot gives "X". Otherwise Name "N", Serial "S" and Version "V" give "N - S -
        /// V".
        /// </summary>
        private static string GetTextFromSlot(SlotInfo Slot)
        {
            return Slot.IsEmpty ? "X" : Slot.Name + " - " + Slot.Serial + " - " + Slot.Version;
        }

        /// <summary>
        /// The indices follow the fixed order of the Slots array.
        /// </summary>
        public static string Backplane { get { return GetTextFromSlot(EquipmentInfo.Slots[0]); } }
        public static string SlotA { get { return GetTextFromSlot(EquipmentInfo.Slots[1]); } }
        public static string SlotB { get { return GetTextFromSlot(EquipmentInfo.Slots[2]); } }
        public static string SlotC { get { return GetTextFromSlot(EquipmentInfo.Slots[3]); } }
        public static string SlotD { get { return GetTextFromSlot(EquipmentInfo.Slots[4]); } }
        public static string SlotE { get { return GetTextFromSlot(EquipmentInfo.Slots[5]); } }
        public static string SlotF { get { return GetTextFromSlot(EquipmentInfo.Slots[6]); } }
        public static string SlotG { get { return GetTextFromSlot(EquipmentInfo.Slots[7]); } }
        public static string SlotH { get { return GetTextFromSlot(EquipmentInfo.Slots[8]); } }


        /// <summary>
        /// Returns the last character of Cortec, for example "1" for "AB1". It throws when Cortec
        /// is empty, as after ClearValues, or null before any read.
        /// </summary>
        public static string HwRev { get { return Cortec.Substring(Cortec.Length - 1, 1); } }
        #endregion

        #endregion
    }
}
