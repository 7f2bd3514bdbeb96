/*
 * Downloads the equipment's event log files over an IMU320Connection, parses each line into
 * LogObject entries, and can write a list of entries to a text report. ReadLogRecords drives the
 * flow: ReceiveFile copies the current log and its .old predecessor into the temp folder,
 * ReceivedFileInfo.ToLogObjectList reads and parses each downloaded copy, and the results are
 * merged newest first with event IDs renumbered across both files. Entries whose line failed to
 * parse are logged and then dropped, and the return code tells the caller whether that happened.
 * SaveLogFile only formats the list it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using NLog;
using MU320Configurator.MU320Connections;
using System.IO;
using MU320Configurator.Util;
using MU320Configurator.Objects;

namespace MU320Configurator.Model
{
    public class Log
    {
        private static Logger logger = LogManager.GetLogger("MU320Configurator.Model.Log");

        /// <summary>
        /// Outcome of one download attempt: where the file lives on the device and locally, whether
        /// it existed there, and the transfer result.
        /// </summary>
        private class ReceivedFileInfo
        {
            public bool fileExists = false;
            public string remoteFilepath = string.Empty;
            public string localFilepath = string.Empty;
            /// <summary>
            /// Starts as a failure so that a file that was never transferred counts as not
            /// downloaded.
            /// </summary>
            public MUResult result = MUResult.MuCommunicationError;

            public string LogMessage
            {
                get
                {
                    string message = "Unable to download log file: {0} - Error code: {1}";
                    return string.Format(message, remoteFilepath, result.ToString());
                }
            }

            /// <summary>
            /// Reads the local copy and turns every line into a LogObject. Lines that fail to parse
            /// are logged but still added; ReadLogRecords filters them out later.
            /// </summary>
            public List<LogObject> ToLogObjectList()
            {
                List <LogObject> ret = new List<LogObject>();
                var lines = File.ReadAllLines(localFilepath);
                // Line numbers are 1-based, so the first line of the file gets LineNumber 1 and a
                // provisional EventID of 1.
                for (uint i = 0; i < lines.Count(); i++)
                {
                    var logObj = ToLogObject(lines[i], i + 1);
                    if (!logObj.ParseSuccess)
                    {
                        string message = logObj.InvalidLogFormatMessage(remoteFilepath);
                        logger.ErrorException(message, logObj.Exception);
                    }
                    ret.Add(logObj);
                }

                return ret;
            }

            /// <summary>
            /// Parses one ';'-separated line. Exceptions are stored on the entry instead of thrown,
            /// so a malformed line still yields an object carrying its text and line number.
            /// </summary>
            private static LogObject ToLogObject(string line, uint lineNumber)
            {
                LogObject ret = new LogObject();
                ret.LineNumber = lineNumber;
                // ReadLogRecords shifts this ID for entries of the current log once the .old file
                // has been read.
                ret.EventID = lineNumber; // will be modified later
                ret.LineText = line;

                try
                {
                    /*
                     * The log file line is composed by
                     *   - Event date and time
                     *   - Event code
                     *   - Event parameters
                     * 
                     * Let's store this information in their own log entries.
                     */
                    string[] lineInfo = line.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    // Field 0 is not used. Because empty entries are removed by the split,
                    // consecutive ';' do not create empty fields, and a line with fewer than three
                    // fields throws here or on the next line.
                    ret.TimeStamp = DateTime.ParseExact(lineInfo[1], "dd/MM/yyyy,HH:mm:ss fff",
                        System.Globalization.CultureInfo.InvariantCulture);
                    // Pads the event code to three characters, e.g. "5" becomes "005". The padded
                    // code is the resource key for the description format.
                    ret.Code = lineInfo[2].PadLeft(3, '0');
                    string format = Util.Properties.Resources.ResourceManager.GetString(ret.Code);

                    if (lineInfo.Length > 3)
                    {
                        /*
                     * This branch is for log entries that contain parameters.
                     * 
                     * Method:
                     * 1 - Getting the parameters from the line; 
                     * 2 - For each parameter in the parameters array, check if it must be translated. 
                     * 3 - Finally, create the description in the specified language using the event code and the translated parameters.
                     */
                        ret.Parameters = new string[lineInfo.Length - 3];
                        // Fields from index 3 onward are parameters; a line with 5 fields yields 2
                        // parameters.
                        Array.Copy(lineInfo, 3, ret.Parameters, 0, lineInfo.Length - 3);

                        // A parameter that matches a resource name is replaced by its localized
                        // text; otherwise it is kept as is.
                        ret.Parameters = ret.Parameters.Select(parameter =>
                        {
                            string translatedParameter = Util.Properties.Resources.ResourceManager.GetString(parameter);
                            return string.IsNullOrEmpty(translatedParameter) ? parameter : translatedParameter;
                        }).ToArray();

                        // With parameters but no format for the code, Description stays unset. A
                        // format expecting more placeholders than there are parameters throws and
                        // is caught below.
                        if (!string.IsNullOrEmpty(format))
                            ret.Description = string.Format(format, ret.Parameters);
                    }
                    else
                    {
                        /*
                         * This branch is for log entries that contain no parameters, only the event code.
                         */
                        ret.Description = format;
                    }
                }
                catch (Exception e)
                {
                    // Captures split, date, index and format errors alike.
                    ret.Exception = e;
                }

                return ret;
            }
        }
        /// <summary>
        /// The local copy goes into the temp folder under the remote file's name. The download is
        /// only attempted when the file exists on the device; otherwise fileExists is false and
        /// result stays MuCommunicationError, which lets the caller tell "missing" from "failed".
        /// </summary>
        private static ReceivedFileInfo ReceiveFile(IMU320Connection connection, string remoteFilepath)
        {
            ReceivedFileInfo ret = new ReceivedFileInfo();

            ret.remoteFilepath = remoteFilepath;
            ret.localFilepath = Path.Combine(Constants.TEMP_PATH, Path.GetFileName(remoteFilepath));
            ret.fileExists = connection.FileExists(remoteFilepath);
            ret.result = ret.fileExists
                ? connection.ReceiveFile(remoteFilepath, ret.localFilepath) 
                : MUResult.MuCommunicationError;

            return ret;
        }

        /// <summary>
        /// Fills retList with parsed entries, newest first, and returns a status. retList is
        /// cleared up front and replaced by a filtered list near the end, which is why it is passed
        /// by ref.
        /// </summary>
        public static MUResult ReadLogRecords(IMU320Connection connection, ref List<LogObject> retList)
        {
            retList.Clear();
            try
            {
                if (connection == null || !connection.IsConnected)
                {
                    return MUResult.NoEquipmentDetected;
                }

                // Get log files
                List<ReceivedFileInfo> infoList = new List<ReceivedFileInfo>()
                {
                    ReceiveFile(connection, "/data/log/general_log"), // Should be downloaded always
                    ReceiveFile(connection, "/data/log/general_log.old") // May not exist
                };

                // Check errors
                ReceivedFileInfo mainLogInfo = infoList[0];
                // A failed main log is an error, but the method still goes on in case the .old
                // file was downloaded.
                if (mainLogInfo.result != MUResult.Success)
                {
                    logger.Error(mainLogInfo.LogMessage);
                }

                ReceivedFileInfo oldLogInfo = infoList[1];
                // The .old file may legitimately be absent, so it is only reported when it existed
                // and the download still failed.
                bool logOldIssue = oldLogInfo.fileExists && oldLogInfo.result != MUResult.Success;
                if (logOldIssue)
                {
                    logger.Info(oldLogInfo.LogMessage);
                }

                // Log files downloaded: parse log entries
                List<ReceivedFileInfo> successOnDownload = infoList.Where(info => info.result == MUResult.Success).ToList();
                // With nothing downloaded, the main log's result is returned as the overall
                // status.
                if (successOnDownload.Count == 0) // No log file available
                {
                    return mainLogInfo.result;
                }

                foreach (ReceivedFileInfo info in successOnDownload)
                {
                    List<LogObject> newItems = info.ToLogObjectList();
                    // Reversing puts the last line of each file first, so within each file the
                    // newest entry comes first. The main log is processed before the .old file, so
                    // its entries come first in retList.
                    newItems.Reverse();

                    if (info.remoteFilepath == "/data/log/general_log.old" && newItems.Count > 0)
                    {
                        // Recalculate the Event ID of the log entries in the MainLog
                        foreach (LogObject logObj in retList)
                        {
                            logObj.EventID += newItems[0].LineNumber;
                        }
                    }
                    retList.AddRange(newItems);
                    // Only files that were downloaded successfully reach this loop, so only those
                    // local copies are deleted here.
                    File.Delete(info.localFilepath); // Just log files downloaded are deleted
                }

                int initialRetListCount = retList.Count();
                // Show the log entries successfully parsed
                retList = retList.Where(obj => obj.ParseSuccess).ToList();
                // Any entry dropped by the filter makes the result WrongLogFormat, even though
                // retList still holds the good entries.
                return initialRetListCount == retList.Count ? MUResult.Success : MUResult.WrongLogFormat;
            }
            catch (Exception e)
            {
                logger.ErrorException("Unable to download log files", e);
                // A dropped connection is reported as no equipment; otherwise the failure counts
                // as a communication error.
                return connection.IsConnected ? MUResult.MuCommunicationError : MUResult.NoEquipmentDetected;
            }
        }

        /// <summary>
        /// Writes a plain-text report: an IED name line, the current date and time, a column
        /// header, then one row per entry. Rows are separated by CRLF with no trailing newline.
        /// Returns false after logging if building or writing the text throws.
        /// </summary>
        public static bool SaveLogFile(string fileName, List<LogObject> ListItems)
        {
            string text = "";
            try
            {
                text += !string.IsNullOrEmpty(EquipmentInfo.IedName) ? EquipmentInfo.IedName : string.Empty;
                text += "\r\nDate: " + DateTime.Now.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern);
                text += "\r\nTime: " + DateTime.Now.ToString("HH:mm:ss") + "\r\n\r\n";
                // The padding widths (15, 15, 20, 10) match the row padding below, so columns line
                // up whenever a value is shorter than its width.
                text += "Event ID".PadRight(15, ' ') + "Date".PadRight(15, ' ') + "Time".PadRight(20, ' ') + "Code".PadRight(10, ' ') + "Description\r\n";

                text += string.Join("\r\n",
                    (from t in ListItems select t.EventID.ToString().PadRight(15, ' ') +
                    t.TimeStamp.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern).PadRight(15, ' ') +
                    t.TimeStamp.ToString("HH:mm:ss.fff").PadRight(20, ' ') +
                    t.Code.PadRight(10, ' ') + t.Description).ToArray());

                File.WriteAllText(fileName, text);
            }
            catch (Exception e)
            {
                logger.ErrorException(MU320Configurator.Util.Properties.Resources.Error_saving_log_file, e);
                return false;
            }
            return true;
        }
    }
}
