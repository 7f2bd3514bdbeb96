/*
 * Runs the external logic compiler and interprets its result, and also offers small helpers for
 * reading files, filtering input names and building operator lists. CompileLogicFile calls
 * ExecuteCommandInDos to launch the compiler. Empty console output counts as success only if
 * GetFileContent then finds a non-empty result file; otherwise the printed code is looked up in
 * Constants.CompilationErrorMessages.
 */
using Components.Base.ViewModel;
using Components.Logic.Model;
using Components.Logic.ViewModel;
using Components.LanguageResources;
using NLog;
using NLog.Targets;
using NLog.Targets.Wrappers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using Components.Logic.Objects;
using IEC61850.SCL;

namespace Components.Logic.Util {
    public static class Utility {
        static Logger logger = LogManager.GetLogger("Components.Logic.Util.Utility");

        /// <summary>
        /// Returns false instead of throwing: any exception, such as a result file that was never
        /// written, is logged and turned into false.
        /// </summary>
        public static bool CompileLogicFile(string file, string tempPath = "", string utilsPath = "") {
            try {
                if (tempPath == string.Empty) {
                    tempPath = Constants.TEMP_PATH;
                }

                if (utilsPath == string.Empty) {
                    utilsPath = Constants.UTILS_PATH;
                }

                string resultFileName = Path.Combine(tempPath, Constants.DEFAULT_OUT_DAT);
                string compileResult = ExecuteCommandInDos(Path.Combine(utilsPath, Constants.COMPILE_EXE),
                                                           string.Format("\"{0}\" \"{1}\"", file, resultFileName));

                if (compileResult == string.Empty) {
                    if (Utility.GetFileContent(resultFileName) == string.Empty) {
                        logger.Error("Error in the execution of compile program.");
                        return false;
                    }

                    return true;
                } else {
                    logger.Error("Error in the compile process."); 
                    // Output such as "Error:-8" splits into "Error" and "-8"; the code before the
                    // first line break is parsed and logged as "Error. Symbol not found.". Output
                    // with no ':' or with more than one ':' logs only the generic error.
                    string[] splitArr = compileResult.Split(':');
                    if (splitArr.Length == 2) {
                        string firstMessage = string.Format("{0}.", splitArr[0]);
                        string secondMessage = string.Empty;
                        int compileCode = 0;
                        if (int.TryParse(splitArr[1].Split('\n')[0], out compileCode)) {
                            if (Constants.CompilationErrorMessages.ContainsKey(compileCode)) {
                                secondMessage = Constants.CompilationErrorMessages[compileCode];
                            }
                        }

                        logger.Error(string.Format("{0} {1}", firstMessage, secondMessage));
                    }

                    return false;
                }
            } catch (Exception ex) {
                logger.Error("Error in the compile process.", ex);
                return false;
            }
        }

        /// <summary>
        /// Starts the program with no window and with its output redirected, waits up to one
        /// second, then returns everything it wrote to standard output. ReadToEnd blocks until the
        /// program closes that stream, so the call can take longer than the one-second wait.
        /// </summary>
        public static string ExecuteCommandInDos(string executable, string arguments) {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.CreateNoWindow = true;
            startInfo.UseShellExecute = false;
            startInfo.FileName = executable;
            startInfo.RedirectStandardError = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.Arguments = arguments;

            Process process = new Process();
            process.StartInfo = startInfo;
            process.Start();
            process.WaitForExit(1000);

            return process.StandardOutput.ReadToEnd();
        }

        /// <summary>
        /// Reads the whole file as text; a missing or unreadable file throws from the StreamReader
        /// constructor.
        /// </summary>
        public static string GetFileContent(string fileName) {
            var file = new StreamReader(fileName);
            string contenido = file.ReadToEnd();

            if (file != null) {
                file.Close();
            }

            return contenido;
        }

        /// <summary>
        /// Keeps keys whose logical node type, upper-cased, equals lnType, so lnType must be passed
        /// in upper case to match. A non-empty filter further keeps only keys that contain it,
        /// ignoring case.
        /// </summary>
        private static ObservableCollection<string> LoadInputs(Dictionary<string, tLN> associations, string lnType, string filter = null) {
            if (string.IsNullOrEmpty(filter)) {
                return new ObservableCollection<string>(associations.Where(o => (o.Value.lnType.ToUpper() == lnType)).Select(o => o.Key).ToList());
            } else {
                return new ObservableCollection<string>(associations.Where(o => (o.Value.lnType.ToUpper() == lnType)
                                                                             && (o.Key.ToUpper().Contains(filter.ToUpper()))).Select(o => o.Key).ToList());
            }
        }

        /// <summary>
        /// An empty filter returns the given sequence itself. Otherwise the filter is escaped and
        /// matched as literal text, ignoring case, so "a.b" matches only that text. The result is
        /// evaluated lazily.
        /// </summary>
        public static IEnumerable<string> LoadInputs(IEnumerable<string> operands, string filter) {
            if (string.IsNullOrEmpty(filter)) {
                return operands;
            }

            string pattern = Regex.Escape(filter);
            return operands.Where(text => Regex.IsMatch(text, pattern, RegexOptions.IgnoreCase));
        }

        /// <summary>
        /// Builds one operator per gap between elements, e.g. three elements and AND give AND, AND;
        /// zero or one element gives an empty list.
        /// </summary>
        public static List<LogicOperator> GetOperators(List<LogicElement> elements,
                                    LogicOperator selectedOperator) {
            int size = (elements.Count > 0) ? (elements.Count - 1) : 0;
            return Enumerable.Repeat(selectedOperator, size).ToList();
        }
    }
}
