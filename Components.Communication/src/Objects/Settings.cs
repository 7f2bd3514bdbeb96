using System;
using System.IO;
using System.Xml.Linq;
using Components.Communication.Util;
using NLog;

namespace Components.Communication.Objects
{
    /// <summary>
    /// Communication settings of the program: protocol, device IP address and serial line. They
    /// are kept between runs in <see cref="FileName"/> beside the program, one element per
    /// setting. Each read takes the value from the file and each change writes it back; a missing
    /// file or element gives the default (no IP address).
    /// </summary>
    public static class Settings
    {
        private static Logger logger = LogManager.GetLogger("Components.Communication.Objects.Settings");
        private static readonly object fileLock = new object();

        public static readonly string FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CommunicationSettings.xml");

        #region Settings

        public static CommunicationProtocol Protocol
        {
            get
            {
                CommunicationProtocol protocol;
                return Enum.TryParse(Read("Protocol", string.Empty), out protocol) ? protocol : CommunicationProtocol.SSH;
            }
            set { Write("Protocol", value.ToString()); }
        }

        public static string IpAddress
        {
            get { return Read("IpAddress", string.Empty); }
            set { Write("IpAddress", value); }
        }

        /// <summary>
        /// Number of the COM port.
        /// </summary>
        public static string Port
        {
            get { return Read("Port", "1"); }
            set { Write("Port", value); }
        }

        public static string Speed
        {
            get { return Read("Speed", "115200"); }
            set { Write("Speed", value); }
        }

        public static string DataBits
        {
            get { return Read("DataBits", "8"); }
            set { Write("DataBits", value); }
        }

        /// <summary>
        /// N, O, E, M or S (see <see cref="Constants.Parity"/>).
        /// </summary>
        public static string Parity
        {
            get { return Read("Parity", "N"); }
            set { Write("Parity", value); }
        }

        public static string StopBits
        {
            get { return Read("StopBits", "1"); }
            set { Write("StopBits", value); }
        }

        #endregion

        #region Private methods

        private static string Read(string name, string defaultValue)
        {
            lock (fileLock)
            {
                try
                {
                    if (!File.Exists(FileName))
                        return defaultValue;

                    XElement element = XDocument.Load(FileName).Root.Element(name);
                    return element != null ? element.Value : defaultValue;
                }
                catch (Exception ex)
                {
                    logger.Error(string.Format("Unable to read the setting {0} from {1}: [{2}]", name, FileName, ex.Message));
                    return defaultValue;
                }
            }
        }

        private static void Write(string name, string value)
        {
            lock (fileLock)
            {
                try
                {
                    XDocument document = File.Exists(FileName) ? XDocument.Load(FileName) : new XDocument(new XElement("Settings"));
                    document.Root.SetElementValue(name, value ?? string.Empty);
                    document.Save(FileName);
                }
                catch (Exception ex)
                {
                    logger.Error(string.Format("Unable to save the setting {0} in {1}: [{2}]", name, FileName, ex.Message));
                }
            }
        }

        #endregion
    }
}
