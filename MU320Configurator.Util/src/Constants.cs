using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace MU320Configurator.Util
{
    /// <summary>
    /// Folders, device tables and enumerations shared by the configurator's parts. The folders
    /// lie beside the running program.
    /// </summary>
    public static class Constants
    {
        #region Folders

        internal static readonly string AppPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        public static readonly string TEMP_PATH = Path.Combine(AppPath, "temp");
        public static readonly string DRIVERS_PATH = Path.Combine(AppPath, "Drivers");
        public static readonly string SCL_SCHEMA_PATH = Path.Combine(AppPath, "SCL");
        public static readonly string BACKUP_PATH = Path.Combine(AppPath, "Backup");
        public static readonly string LOG_BACKUP_PATH = Path.Combine(BACKUP_PATH, "Log");

        /// <summary>
        /// The template the active driver regenerates for the selected part number.
        /// </summary>
        public static readonly string DEFAULT_ICD_FILE = Path.Combine(TEMP_PATH, "default.icd");

        /// <summary>
        /// Folder first offered when a new configuration is saved.
        /// </summary>
        public static readonly string DEFAULT_CID_PATH = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

        #endregion

        /// <summary>
        /// Margin kept between a window's maximum height and the screen's usable height.
        /// </summary>
        public const double WINDOW_HEIGHT_DIFF = 40;

        /// <summary>
        /// Device accounts, upper case.
        /// </summary>
        public static readonly List<string> Users = new List<string> { "ADM", "CFG", "MON" };

        /// <summary>
        /// Mode and behaviour names with their IEC 61850 values (Beh enumeration, 1 to 5).
        /// </summary>
        public static readonly Dictionary<string, int> ModBehValues = new Dictionary<string, int>
        {
            { "on", 1 }, { "on-blocked", 2 }, { "test", 3 }, { "test/blocked", 4 }, { "off", 5 }
        };

        /// <summary>
        /// Logical devices that publish sampled values, one per analog slot (G and H).
        /// </summary>
        public static readonly string[] SampledValuesLDevices = { "MU01", "MU02" };

        #region Slots and boards

        /// <summary>
        /// Offset of each slot's two-character board model in the order code (cortec).
        /// </summary>
        public static readonly Dictionary<string, int> Slots = new Dictionary<string, int>
        {
            { "C", 7 }, { "D", 9 }, { "E", 11 }, { "F", 13 }, { "G", 15 }, { "H", 17 }
        };

        /// <summary>
        /// First Ind number of each slot: every slot owns 16 binary positions, C from Ind1.
        /// </summary>
        public static readonly Dictionary<string, int> InitialIndexBySlot = new Dictionary<string, int>
        {
            { "C", 1 }, { "D", 17 }, { "E", 33 }, { "F", 49 }, { "G", 65 }, { "H", 81 }
        };

        /// <summary>
        /// Binary inputs per board model: B3 keeps all 16, B4 to B6 keep 6.
        /// </summary>
        public static readonly Dictionary<string, int> BinaryInputs = new Dictionary<string, int>
        {
            { "B3", 16 }, { "B4", 6 }, { "B5", 6 }, { "B6", 6 }
        };

        /// <summary>
        /// Binary outputs per board model: B5 keeps 6 of the 8, B3 has none.
        /// </summary>
        public static readonly Dictionary<string, int> BinaryOutputs = new Dictionary<string, int>
        {
            { "B4", 8 }, { "B5", 6 }, { "B6", 8 }
        };

        /// <summary>
        /// Binary inputs and outputs of the current template; the driver resets them to all six
        /// slots and subtracts what each slot's board lacks.
        /// </summary>
        public static int ACTIVE_BINARY_INPUTS = 6 * 16;
        public static int ACTIVE_BINARY_OUTPUTS = 3 * 16;

        /// <summary>
        /// Nominal secondary current (A) of each analog board model.
        /// </summary>
        public static readonly Dictionary<string, double> NominalSecondaryCurrent = new Dictionary<string, double>
        {
            { "P1", 1 }, { "P5", 5 }, { "ME", 5 }
        };

        /// <summary>
        /// Nominal secondary voltage (V) of each analog board model.
        /// </summary>
        public static readonly Dictionary<string, double> NominalSecondaryVoltage = new Dictionary<string, double>
        {
            { "P1", 115 }, { "P5", 115 }, { "ME", 115 }
        };

        /// <summary>
        /// Largest CT ratio (TCTR Rat.maxVal) of each analog board model.
        /// </summary>
        public static readonly Dictionary<string, string> CurrentRatioValues = new Dictionary<string, string>
        {
            { "P1", "50000" }, { "P5", "10000" }, { "ME", "10000" }
        };

        #endregion

        #region Time

        /// <summary>
        /// Time source ids as stored in the private section (sourceId).
        /// </summary>
        public enum TimeSourceType { IRIGB, PTP, WITHOUT_SYNCH }

        /// <summary>
        /// Week of the month (1 to 5, as in the DST settings); Day_Of_Week is the first day (Monday).
        /// </summary>
        public enum WeekDayKind { First = 1, Second, Third, Fourth, Last, Day_Of_Week = 1 }

        public enum MonthKind { January = 1, February, March, April, May, June, July, August, September, October, November, December }

        /// <summary>
        /// PTP grandmaster priority written for the device (255 is the lowest).
        /// </summary>
        public enum Grandmaster_Priorities { LOWER_PRIORITY = 255 }

        public enum PTP_Operation_Mode { FullIEEE1588Operation = 1 }

        /// <summary>
        /// Offset in hours used while the timezone is set automatically.
        /// </summary>
        public enum TimezoneDefaultValue { UTC_MINUS3 = -3 }

        /// <summary>
        /// Zone whose daylight saving rule gives the default DST dates.
        /// </summary>
        public const string DEFAULT_DST_TIMEZONE = "E. South America Standard Time";

        #endregion
    }
}
