using System;
using Components.Base.Util;
using IEC61850.SCL;
using NLog;

namespace Components.GOOSE.Model
{
    /// <summary>
    /// The text of a private section of the SCL, kept compressed as the logic's section is. A
    /// section without text, or whose text starts with "empty", holds nothing yet.
    /// </summary>
    internal static class PrivateSection
    {
        private static Logger logger = LogManager.GetLogger("Components.GOOSE.Model.PrivateSection");

        /// <summary>
        /// The text of the section, or null when it holds nothing or cannot be read.
        /// </summary>
        public static string Read(tPrivate data, string name)
        {
            string msg = string.Format("Unable to load data from the {0} private section", name);
            try
            {
                if (data == null || data.Any == null || data.Any.Length == 0 || data.Any[0].Value == null)
                {
                    logger.Info(string.Format("{0}: [section not found].", msg));
                    return null;
                }

                if (data.Any[0].Value.Trim().StartsWith("empty"))
                    return null;

                return CompressManager.Decompress(data.Any[0].Value);
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("{0}: [{1}]", msg, ex.Message));
                return null;
            }
        }

        /// <summary>
        /// Writes the text into the section; a section without text is left as it is.
        /// </summary>
        public static bool Write(tPrivate data, string name, string text)
        {
            string msg = string.Format("Unable to save data in the {0} private section", name);
            try
            {
                if (data == null || data.Any == null || data.Any.Length == 0)
                {
                    logger.Info(string.Format("{0}: [section not found].", msg));
                    return false;
                }

                data.Any[0].Value = CompressManager.Compress(text);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("{0}: [{1}]", msg, ex.Message));
                return false;
            }
        }
    }
}
