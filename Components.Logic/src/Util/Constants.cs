/*
 * Holds shared constants for the logic tools: file names for the external compiler and its output,
 * keywords for writing logic program text, timer type and option names, two folder paths and the
 * table of compiler error codes. The paths are computed once, when the class is first used, from
 * the folder of the executing assembly.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Components.Logic.Util {
    public static class Constants {
        public const string DEFAULT_OUT_DAT = "out.dat";
        public const string COMPILE_EXE = "softcore-compiler.exe";
        public const string PRIVATE_LOGIC = "REASON_LOGIC";
        public const int LOGIC_INDEX_OFFSET = 1;
        /// <summary>
        /// Statement splits each line on the characters of this token.
        /// </summary>
        public const string LOGIC_ASSIGNMENT = ":=";
        public const string LOGIC_NEW_LINE = "\n";
        public const string LOGIC_TABULAR = "\t";
        public const string LOGIC_PROGRAM = "PROGRAM";
        public const string LOGIC_END_PROGRAM = "END_PROGRAM";
        public const string LOGIC_VAR = "VAR";
        public const string LOGIC_END_VAR = "END_VAR";
        public const string LOGIC_FALSE = "0";
        public const string LOGIC_FALSE_STRING = "FALSE";
        public const string TIMER_PICKUP = "TPICKUP";
        public const string TIMER_DROPOFF = "TDROPOFF";
        public const string TIMER_PICKUP_DROPOFF = "TPICKUPDROPOFF";
        public const string TIMER_OPTION_PICKUP = "PICKUP";
        public const string TIMER_OPTION_DROPOFF = "DROPOFF";
        public const string TIMER_OPTION_PICKUP_DROPOFF = "PICKUP/DROPOFF";
        public const int MAX_TIMER_VALUE = 3000000;
        /// <summary>
        /// Both folders sit beside the running assembly; Utility.CompileLogicFile falls back to
        /// them when it is given empty paths.
        /// </summary>
        public static readonly string TEMP_PATH = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "temp");
        public static readonly string UTILS_PATH = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Utils");
        /// <summary>
        /// Maps the numeric code that the compiler prints after a ':' to a message.
        /// Utility.CompileLogicFile logs the matching text, and logs no text for a code missing
        /// from this table.
        /// </summary>
        public static Dictionary<int, string> CompilationErrorMessages = new Dictionary<int, string>() {
                                                                            {-1, "Unable to open the logic file."},
                                                                            {-2, "Invalid parameter."},
                                                                            {-3, "General error."},
                                                                            {-4, "Error at equation output (left part)."},
                                                                            {-5, "Error at equation input (right part)."},
                                                                            {-6, "Error in declaration of variable's name."},
                                                                            {-7, "Error in declaration of variable's type."},
                                                                            {-8, "Symbol not found."},
                                                                            {-9, "Operator LATCH in invalid position."},
                                                                            {-10, "Operator TIMER in invalid position."},
                                                                            {-11, "Operator not expected."}
                                                                         };
    }
}
