/*
 * Keeps the user interface culture as plain text in AppCulture.config beside the program. It
 * returns en-US whenever the file is missing, blank or unreadable, and it logs read and write
 * errors rather than throwing them.
 */
using System;
using System.IO;
using NLog;

namespace MU320Configurator.Util
{
    /// <summary>
    /// Settings kept between runs, in a small file beside the program.
    /// </summary>
    public static class AppConfiguration
    {
        private static Logger logger = LogManager.GetLogger("MU320Configurator.Util.AppConfiguration");

        private static readonly string CultureFile = Path.Combine(Constants.AppPath, "AppCulture.config");
        private const string DefaultCulture = "en-US";

        /// <summary>
        /// The user interface culture, e.g. "pt-BR"; "en-US" until one is saved.
        /// </summary>
        public static string AppCulture
        {
            get
            {
                try
                {
                    if (File.Exists(CultureFile))
                    {
                        // Trimming sends a file that holds only whitespace to the default, and
                        // turns "pt-BR" followed by a newline into "pt-BR".
                        string culture = File.ReadAllText(CultureFile).Trim();
                        if (culture.Length > 0)
                            return culture;
                    }
                }
                catch (Exception ex)
                {
                    logger.ErrorException("Error reading the application culture", ex);
                }

                return DefaultCulture;
            }
            set
            {
                try
                {
                    // The value is stored untrimmed and unchecked; a failed write is only logged,
                    // so the caller gets no signal.
                    File.WriteAllText(CultureFile, value);
                }
                catch (Exception ex)
                {
                    logger.ErrorException("Error saving the application culture", ex);
                }
            }
        }
    }
}
