/*
 * Reads the unit's live status and keeps it in static properties that the rest of the program
 * shares. UpdateEquipmentStatus runs a command on the unit through ExecuteCommandAndGetFile,
 * downloads the output file to the temp path, parses its key=value lines into a dictionary and
 * copies each reading into its property. ClearValues puts every property into a fixed "no reading"
 * state, and it runs whenever the connection is missing or any parse step throws.
 * GetTranslatedDate reformats the unit's raw date text for display in the UI culture. Because the
 * state is static, only one set of readings exists at a time, and a successful update can still
 * leave some properties holding values from an earlier call when their keys are absent.
 */
using System;
using System.IO;
using System.Globalization;
using NLog;
using MU320Configurator.MU320Connections;
using MU320Configurator.Util;
using MU320Configurator.Util.Properties;
using System.Collections.Generic;

namespace MU320Configurator.Model
{
    /// <summary>
    /// Live readings from the unit (voltages, temperature, links, time sync), refreshed by
    /// UpdateEquipmentStatus and reset by ClearValues.
    /// </summary>
    public class EquipmentStatus
    {
        #region Structures

        /// <summary>
        /// The numbers match the raw monitor/synch byte, which the update casts straight to this
        /// type: 0 is not_synch, 1 is local and 2 is global.
        /// </summary>
        public enum ESynch : byte
        {
            not_synch = 0,
            local = 1,
            global = 2
        }

        /// <summary>
        /// Values start at 1, so a health value of 0 from the unit casts to an unnamed member.
        /// </summary>
        public enum EPhyHealth : byte
        {
            /// <summary>
            /// WARN and ALARM take 2 and 3 by implicit increment, so a phyhealth value of "3" from
            /// the unit becomes ALARM.
            /// </summary>
            OK = 1,
            WARN,
            ALARM
        }

        #endregion Structures

        #region Members

        /// <summary>
        /// Shared by UpdateEquipmentStatus for parse and read failures and by GetTranslatedDate for
        /// dates it cannot reformat.
        /// </summary>
        private static Logger logger = LogManager.GetLogger("Model.EquipmentStatus ");

        #endregion

        #region Properties

        #region static
        /// <summary>
        /// Set from monitor/vbat by UpdateEquipmentStatus and reset to 0 by ClearValues, like the
        /// voltage properties below.
        /// </summary>
        public static decimal VBATValue { get; set; }
        public static decimal Voltage_12_0 { get; set; }
        public static decimal Voltage_1_2 { get; set; }
        public static decimal Voltage_1_3 { get; set; }
        public static decimal Voltage_2_5 { get; set; }
        public static decimal Voltage_3_3 { get; set; }
        public static decimal Voltage_5_0 { get; set; }
        /// <summary>
        /// Set from monitor/temp, parsed with the same invariant-culture decimal rules as the
        /// voltages.
        /// </summary>
        public static decimal InternalTemperature { get; set; }
        public static ESynch Synch { get; set; }
        public static bool Eth0 { get; set; }
        public static bool Eth1 { get; set; }
        public static bool Alarm_Relay { get; set; }
        /// <summary>
        /// Holds the raw monitor/datetime text as the unit sends it. GetTranslatedDate can turn it
        /// into the UI culture's long form.
        /// </summary>
        public static string Date { get; set; }
        public static EPhyHealth PhyHealth { get; set; }
        /// <summary>
        /// Becomes -1 after ClearValues. The update reads the PTP record only when this holds 1.
        /// </summary>
        public static int TimeSource { get; set; }
        public static bool TimeTraceable { get; set; }
        public static decimal UTCOffset { get; set; }
        public static bool UTCOffsetIsValid { get; set; }
        /// <summary>
        /// Comes from field 4 of the ptpd_eth0.status record.
        /// </summary>
        public static uint GMTimeAccuracy { get; set; }
        public static string GMClockIdentity { get; set; }
        /// <summary>
        /// Seconds and nanoseconds come from the two halves of the "sec;ns" field of the PTP
        /// record, so the full offset is the sum of both.
        /// </summary>
        public static decimal OffsetFromMasterInSec { get; set; }
        public static decimal OffsetFromMasterInNanoSec { get; set; }
        /// <summary>
        /// Port states come from the "p1;p2" field of the PTP record. The value 3 is what
        /// ClearValues sets.
        /// </summary>
        public static int Port1State { get; set; }
        public static int Port2State { get; set; }
        #endregion

        #endregion Properties

        #region Methods

        /// <summary>
        /// Update real time values from the device.
        /// </summary>
        /// <returns>Operation result</returns>
        public static MUResult UpdateEquipmentStatus(IMU320Connection connection)
        {
            // Path.GetFileName of a bare name returns it unchanged, so the local copy is always
            // TEMP_PATH plus "monitor". ExecuteCommandAndGetFile replaces that file on every
            // update.
            string localFile = Path.Combine(Constants.TEMP_PATH, Path.GetFileName("monitor"));
            // Reused as the out target by every decimal parse below. Each property is assigned
            // only after its own parse succeeds.
            decimal decimalValue = 0;
            MUResult result = MUResult.GENERIC_ERROR;

            try
            {
                // A null connection is handled like a dropped one: the result is CONNECTION_LOST
                // and all values are cleared.
                if (connection != null && connection.IsConnected)
                {
                    string output = string.Empty;
                    // The shell redirect writes muget's output into a remote file named monitor,
                    // and the last argument downloads that same name.
                    result = ExecuteCommandAndGetFile(localFile, connection, "sudo muget monitor > monitor", output, "monitor");
                    if (result == MUResult.OK)
                    {
                        Dictionary<string, string> monitor = new Dictionary<string, string>();

                        // Unlike ReadInfo, lines that are not exactly key=value and repeated keys
                        // are skipped. The first occurrence wins.
                        foreach (var line in File.ReadAllLines(localFile))
                        {
                            // Split breaks the line at every '='. A value that itself holds '='
                            // yields more than two parts, for example "a=b=c" gives three, and the
                            // length check drops that line.
                            string[] keyValue = line.Split('=');

                            if (keyValue.Length == 2 && !monitor.ContainsKey(keyValue[0]))
                            {
                                monitor.Add(keyValue[0], keyValue[1]);
                            }
                        }

                        string timeStamp = string.Empty;
                        // Used as the out target for the sync parse. byte.TryParse rejects text
                        // outside 0..255, and that rejection throws.
                        byte synch;

                        if (monitor.ContainsKey("monitor/vbat"))
                        {
                            // Decimal values are parsed with the invariant culture, so a '.'
                            // separator works whatever the PC locale. A value that is present but
                            // unparsable fails the whole update.
                            if (decimal.TryParse(monitor["monitor/vbat"], 
                                NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, 
                                CultureInfo.InvariantCulture, out decimalValue))
                                EquipmentStatus.VBATValue = decimalValue;
                            else
                                throw new Exception();
                        }
                        if (monitor.ContainsKey("monitor/v12_0"))
                        {
                            if (decimal.TryParse(monitor["monitor/v12_0"], 
                                NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, 
                                CultureInfo.InvariantCulture, out decimalValue))
                                EquipmentStatus.Voltage_12_0 = decimalValue;
                            else
                                throw new Exception();
                        }
                        if (monitor.ContainsKey("monitor/v1_2"))
                        {
                            if (decimal.TryParse(monitor["monitor/v1_2"],
                                NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                                CultureInfo.InvariantCulture, out decimalValue))
                                EquipmentStatus.Voltage_1_2 = decimalValue;
                            else
                                throw new Exception();
                        }
                        if (monitor.ContainsKey("monitor/v1_3"))
                        {
                            if (decimal.TryParse(monitor["monitor/v1_3"],
                                NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                                CultureInfo.InvariantCulture, out decimalValue))
                                EquipmentStatus.Voltage_1_3 = decimalValue;
                            else
                                throw new Exception();
                        }
                        if (monitor.ContainsKey("monitor/v2_5"))
                        {
                            if (decimal.TryParse(monitor["monitor/v2_5"],
                                NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                                CultureInfo.InvariantCulture, out decimalValue))
                                EquipmentStatus.Voltage_2_5 = decimalValue;
                            else
                                throw new Exception();
                        }
                        if (monitor.ContainsKey("monitor/v3_3"))
                        {
                            if (decimal.TryParse(monitor["monitor/v3_3"], 
                                NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, 
                                CultureInfo.InvariantCulture, out decimalValue))
                                EquipmentStatus.Voltage_3_3 = decimalValue;
                            else
                                throw new Exception();
                        }
                        if (monitor.ContainsKey("monitor/v5_0"))
                        {
                            if (decimal.TryParse(monitor["monitor/v5_0"], 
                                NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, 
                                CultureInfo.InvariantCulture, out decimalValue))
                                EquipmentStatus.Voltage_5_0 = decimalValue;
                            else
                                throw new Exception();
                        }
                        if (monitor.ContainsKey("monitor/temp"))
                        {
                            if (decimal.TryParse(monitor["monitor/temp"], 
                                NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, 
                                CultureInfo.InvariantCulture, out decimalValue))
                                EquipmentStatus.InternalTemperature = decimalValue;
                            else
                                throw new Exception();
                        }
                        if (monitor.ContainsKey("monitor/synch"))
                        {
                            // The byte is cast without a range check, so values above 2 become
                            // unnamed ESynch values.
                            if (byte.TryParse(monitor["monitor/synch"], out synch))
                                EquipmentStatus.Synch = (ESynch)synch;
                            else
                                throw new Exception();
                        }
                        else
                        {
                            // A missing sync key counts as not synchronised. A missing voltage
                            // key, by contrast, keeps the previous value.
                            EquipmentStatus.Synch = ESynch.not_synch;
                        }
                        // These four keys are required. The indexer throws if one is absent, and
                        // the update reports READING_ERROR.
                        EquipmentStatus.Eth0 = monitor["monitor/eth0_link"] == "1";
                        EquipmentStatus.Eth1 = monitor["monitor/eth1_link"] == "1";
                        EquipmentStatus.Alarm_Relay = monitor["monitor/alarm_relay"] == "1";
                        // byte.Parse throws on non-numeric text or values above 255, and the catch
                        // turns that into READING_ERROR. A parsed 1, 2 or 3 maps to OK, WARN or
                        // ALARM.
                        EquipmentStatus.PhyHealth = (EPhyHealth)byte.Parse(monitor["monitor/phyhealth"]);

                        // The date is required. The thrown message reaches the log through
                        // e.Message in the catch below.
                        if (monitor.ContainsKey("monitor/datetime"))
                            EquipmentStatus.Date = monitor["monitor/datetime"];
                        else
                            throw new Exception("Unable to read equipment date and time.");

                        int timeSource;
                        // The key is optional. When it is absent, TimeSource keeps its earlier
                        // value, and that value still decides whether the PTP block below runs.
                        if (monitor.ContainsKey("monitor/synch_source"))
                        {
                            // With AllowDecimalPoint, int.TryParse accepts a zero fraction, so
                            // "1.0" gives 1, while "1.5" fails and aborts the update.
                            if (int.TryParse(monitor["monitor/synch_source"],
                                NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                                CultureInfo.InvariantCulture, out timeSource))
                                EquipmentStatus.TimeSource = timeSource;
                            else
                                throw new Exception();
                        }

                        // PTP details are read only when the time source is 1. Otherwise the PTP
                        // properties keep their earlier values.
                        if (monitor.ContainsKey("monitor/ptpd_eth0.status") && TimeSource == 1)
                        {
                            // This is a space-separated record. The fields used are: 0 traceable,
                            // 1 state, 2 port states "p1;p2", 3 offset "sec;ns", 4 accuracy, 6
                            // clock identity, 7 UTC-valid flag and 8 UTC offset. Missing fields
                            // throw.
                            string[] data = monitor["monitor/ptpd_eth0.status"].Split(' ');
                            // The state field is used only to decide whether port 2's reported
                            // value is replaced.
                            int state = int.Parse(data[1]);
                            // For example, a field of "9;7" gives port 1 the value 9 and port 2
                            // the value 7, unless the state is 1. A field with no ';' makes
                            // measures[1] throw.
                            string[] measures = data[2].Split(';');

                            EquipmentStatus.Port1State = int.Parse(measures[0]);
                            // When the state is 1, port 2 is forced to 3, the same value
                            // ClearValues uses.
                            EquipmentStatus.Port2State = state == 1 ? 3 : int.Parse(measures[1]);

                            // Any text other than "0" counts as traceable, including non-numeric
                            // text.
                            EquipmentStatus.TimeTraceable = data[0] != "0";

                            // Field 8 is parsed like the voltages, so "37" gives a UTC offset of
                            // 37 and "-1" is also accepted.
                            if (decimal.TryParse(data[8], 
                                NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, 
                                CultureInfo.InvariantCulture, out decimalValue))
                                EquipmentStatus.UTCOffset = decimalValue;
                            else
                                throw new Exception();

                            EquipmentStatus.UTCOffsetIsValid = data[7] != "0";

                            uint accuracy;
                            // NumberStyles.Any is broader than the styles used elsewhere, allowing
                            // surrounding whitespace and group separators. A negative value does
                            // not fit a uint, so TryParse fails and the update throws.
                            if (uint.TryParse(data[4],
                                NumberStyles.Any,
                                CultureInfo.InvariantCulture, out accuracy))
                                EquipmentStatus.GMTimeAccuracy = accuracy;
                            else
                                throw new Exception();

                            // The clock identity is stored as the raw text of field 6, with no
                            // format check.
                            EquipmentStatus.GMClockIdentity = data[6];

                            // For example, "0;-1500" gives 0 seconds and -1500 nanoseconds. A
                            // field with no ';' makes offset[1] throw, which ends as
                            // READING_ERROR.
                            string[] offset = data[3].Split(';');
                                if (decimal.TryParse(offset[0], 
                                    NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, 
                                    CultureInfo.InvariantCulture, out decimalValue))
                                    EquipmentStatus.OffsetFromMasterInSec = decimalValue;
                                else
                                    throw new Exception();

                                if (decimal.TryParse(offset[1], 
                                    NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, 
                                    CultureInfo.InvariantCulture, out decimalValue))
                                    EquipmentStatus.OffsetFromMasterInNanoSec = decimalValue;
                                else
                                    throw new Exception();
                        }

                        // Reached only after every required key and every present optional key has
                        // parsed.
                        result = MUResult.OK;
                    }
                    else
                    {
                        // A failed command while still connected returns that command's failure
                        // code without clearing, so the earlier readings stay visible.
                        if (!connection.IsConnected)
                        {
                            result = MUResult.CONNECTION_LOST;
                            ClearValues();
                        }
                    }
                }
                else
                {
                    result = MUResult.CONNECTION_LOST;
                    ClearValues();
                }
            }
            catch (Exception e)
            {
                // Any parse failure lands here. Every value is then reset, so the display never
                // mixes old and new readings.
                logger.ErrorException(string.Format("{0}: [{1}]", Resources.Error_reading_status_values, e.Message), e);
                // READING_ERROR marks a failure while parsing or reading, as distinct from
                // GENERIC_ERROR, which is only the starting value.
                result = MUResult.READING_ERROR;
                ClearValues();
            }

            return result;
        }


        /// <summary>
        /// Public, and called from every failure branch of UpdateEquipmentStatus. It resets every
        /// property the update can set.
        /// </summary>
        public static void ClearValues()
        {
            EquipmentStatus.VBATValue = 0;
            EquipmentStatus.Voltage_12_0 = 0;
            EquipmentStatus.Voltage_1_2 = 0;
            EquipmentStatus.Voltage_1_3 = 0;
            EquipmentStatus.Voltage_2_5 = 0;
            EquipmentStatus.Voltage_3_3 = 0;
            EquipmentStatus.Voltage_5_0 = 0;
            EquipmentStatus.InternalTemperature = 0;
            EquipmentStatus.Synch = ESynch.not_synch;
            EquipmentStatus.Eth0 = false;
            EquipmentStatus.Eth1 = false;
            EquipmentStatus.Alarm_Relay = false;
            // The cleared state shows ALARM health, "---" as the date and -1 as the time source,
            // rather than values that look like readings.
            EquipmentStatus.PhyHealth = EPhyHealth.ALARM;
            EquipmentStatus.Date = "---";
            EquipmentStatus.TimeSource = -1;
            EquipmentStatus.TimeTraceable = false;
            EquipmentStatus.UTCOffset = 0;
            EquipmentStatus.UTCOffsetIsValid = false;
            EquipmentStatus.GMTimeAccuracy = 0;
            EquipmentStatus.GMClockIdentity = string.Empty;
            EquipmentStatus.OffsetFromMasterInSec = 0;
            EquipmentStatus.OffsetFromMasterInNanoSec = 0;
            // Both ports get 3, the same value the update forces on port 2 when the PTP state is
            // 1.
            EquipmentStatus.Port1State = 3;
            EquipmentStatus.Port2State = 3;

        }

        /// <summary>
        /// Expects six space-separated fields with the zone in the fifth, for example "Mon Jan 01
        /// 12:00:00 UTC 2024". The zone is dropped before parsing and appended after the localized
        /// date. Any other input is returned unchanged.
        /// </summary>
        public static string GetTranslatedDate(string dateTime)
        {
            // A null input is returned as null.
            if (dateTime != null)
            {
                // Splitting on single spaces means a double space, as in "Mon Jan  1 ...", creates
                // an empty entry and seven parts. The length check then fails and the text is
                // returned unchanged.
                var datePayload = dateTime.Split(' ');
                string format = "ddd MMM dd HH:mm:ss yyyy";
                if (datePayload != null && datePayload.Length == 6)
                {
                    DateTime dt;
                    // Rebuilds the date without the zone. From the example in the summary this
                    // gives "Mon Jan 01 12:00:00 2024".
                    string rawDate = string.Format("{0} {1} {2} {3} {4}", datePayload[0], datePayload[1], datePayload[2], datePayload[3], datePayload[5]);
                    try
                    {
                        // The invariant culture needs English day and month abbreviations, and the
                        // day name must agree with the date. Otherwise ParseExact throws
                        // FormatException.
                        dt = DateTime.ParseExact(rawDate, format, CultureInfo.InvariantCulture);
                        // "F" is the UI culture's full date and time pattern. Under en-US the
                        // example becomes "Monday, January 01, 2024 12:00:00 PM UTC".
                        dateTime = string.Format("{0} {1}", dt.ToString("F", CultureInfo.CurrentUICulture), datePayload[4]);
                    }
                    catch (FormatException)
                    {
                        // Only FormatException is caught here. The input is logged and returned as
                        // it was.
                        logger.Info("{0} is no in the expected format.", dateTime);
                    }
                }
            }
            return dateTime;
        }

        /// <summary>
        /// The output parameter is passed by value, so command output written into it never reaches
        /// the caller.
        /// </summary>
        public static MUResult ExecuteCommandAndGetFile(string localFile, IMU320Connection connection, 
                                                        string command, string output, string remotePath)
        {
            // Deletes any stale local copy first, so that a failed transfer cannot leave an
            // earlier file to be parsed.
            if (File.Exists(localFile))
                File.Delete(localFile);

            MUResult result = connection.RunCommand(command, ref output);

            // The file is fetched only after the command succeeds. The first failing step's result
            // is returned.
            if (result == MUResult.OK)
                result = connection.ReceiveFile(remotePath, localFile);

            return result;
        }
        #endregion Methods
    }
}
