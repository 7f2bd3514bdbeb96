using ICSharpCode.SharpZipLib.Tar;
using MU320Configurator.Util;
using MU320DriverBase;
using NLog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace MU320Configurator.Model
{
    /// <summary>
    /// Checks a firmware file against the connected device (EquipmentInfo, read just before) and
    /// this software's drivers, and prepares the configuration template of the new firmware.
    /// </summary>
    /// <remarks>
    /// The .sfw format is the device maker's and the code does not describe it. It is read here as
    /// a tar archive holding, beside the signed image the device checks, a text file named
    /// "version" of key=value lines, like the device's info:
    /// <c>fwver</c> the firmware version it installs, <c>model</c> the equipment type it is for
    /// (the first five characters of the part number), <c>hwrev</c> the hardware revisions it
    /// accepts (comma separated) and, when the firmware brings a new configuration version,
    /// <c>cfgver</c>.
    /// </remarks>
    public class FirmwareValidator : IDisposable
    {
        private static Logger logger = LogManager.GetLogger("Model.FirmwareValidator");

        private readonly string fileName;
        private readonly string templateFileName = Path.Combine(Constants.TEMP_PATH, "firmware_template.icd");

        /// <summary>
        /// The firmware version the file installs.
        /// </summary>
        public string VersionFileData { get; private set; }

        /// <summary>
        /// The driver of the new firmware's configuration version; null when it brings none.
        /// </summary>
        public IMU320DriverBase DriverBase { get; private set; }

        /// <summary>
        /// The template of the new configuration version for the device's part number; null when
        /// the firmware brings no configuration version.
        /// </summary>
        public Configuration NewConfiguration { get; private set; }

        public FirmwareValidator(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// InvalidBackup for an unreadable file, ModelIncompatible for another equipment type or
        /// hardware revision, VersionIncompatible for a firmware older than the installed one,
        /// CurrentSoftwareVersionIncompatible when no driver reads the device's configuration
        /// version and SoftwareVersionIncompatible when none writes the new one.
        /// </summary>
        public MUResult Validate()
        {
            Dictionary<string, string> version = ReadVersionFile();
            if (version == null || !version.ContainsKey("fwver") || !version.ContainsKey("model") || !version.ContainsKey("hwrev"))
                return MUResult.InvalidBackup;

            VersionFileData = version["fwver"];

            if (Utility.GetEquipmentTypeFromCortec(EquipmentInfo.Cortec) != version["model"] ||
                !version["hwrev"].Split(',').Select(o => o.Trim()).Contains(EquipmentInfo.HwRev))
                return MUResult.ModelIncompatible;

            if (string.CompareOrdinal(VersionFileData, EquipmentInfo.FwRev) < 0)
                return MUResult.VersionIncompatible;

            if (DriverUtility.LoadDriver(ParseVersion(EquipmentInfo.CfgVer)) == null)
                return MUResult.CurrentSoftwareVersionIncompatible;

            if (version.ContainsKey("cfgver"))
            {
                try
                {
                    DriverBase = DriverUtility.LoadDriver(ParseVersion(version["cfgver"]));
                    if (DriverBase == null || !DriverBase.GenerateTemplate(templateFileName, EquipmentInfo.Cortec))
                        return MUResult.SoftwareVersionIncompatible;

                    NewConfiguration = new Configuration(templateFileName);
                }
                catch (Exception ex)
                {
                    logger.ErrorException("Unable to load the configuration template of the new firmware.", ex);
                    return MUResult.SoftwareVersionIncompatible;
                }
            }

            return MUResult.Success;
        }

        /// <summary>
        /// The key=value lines of the archive's "version" entry; null when the file is no tar
        /// archive, lacks the entry or a line is malformed.
        /// </summary>
        private Dictionary<string, string> ReadVersionFile()
        {
            try
            {
                using (TarInputStream tarInput = new TarInputStream(File.OpenRead(fileName), System.Text.Encoding.UTF8))
                {
                    TarEntry entry;
                    while ((entry = tarInput.GetNextEntry()) != null)
                    {
                        if (entry.IsDirectory || Path.GetFileName(entry.Name) != "version")
                            continue;

                        using (MemoryStream content = new MemoryStream())
                        {
                            tarInput.CopyEntryContents(content);
                            Dictionary<string, string> version = new Dictionary<string, string>();
                            foreach (string line in new StreamReader(new MemoryStream(content.ToArray())).ReadToEnd().Split('\n').Select(o => o.Trim()).Where(o => o.Length > 0))
                            {
                                string[] keyValue = line.Split(new[] { '=' }, 2);
                                version.Add(keyValue[0].Trim(), keyValue[1].Trim());
                            }
                            return version;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException(string.Format("Invalid firmware file {0}", fileName), ex);
            }

            return null;
        }

        private static decimal? ParseVersion(string value)
        {
            return decimal.TryParse(value, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out decimal version) ? version : (decimal?)null;
        }

        public void Dispose()
        {
            if (File.Exists(templateFileName))
                File.Delete(templateFileName);
        }
    }
}
