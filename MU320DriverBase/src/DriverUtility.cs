/*
 * Finds merging-unit drivers by loading every DLL in a folder and creating the first exported type
 * in each that implements IMU320DriverBase. It caches that driver list so later
 * configuration-version lookups reuse one scan. It also copies the device identification
 * attributes between an IdentificationObject and the PhyNam data object type of an SCL
 * configuration. When saving, it writes the firmware version into the swRev attribute of the
 * NamPlt and NamPlt_LSR types as well, and it copies the vendor into NamPlt.
 */
using MU320Configurator.Util;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace MU320DriverBase
{
    /// <summary>
    /// Static helpers only; the driver cache below is shared by every caller in the process.
    /// </summary>
    public class DriverUtility
    {
        /// <summary>
        /// Stays null until the first LoadDriver call fills it. After that the list is reused as
        /// is, even when it is empty, so DLLs added later are not seen.
        /// </summary>
        private static List<IMU320DriverBase> AvailableDrivers;
        private static Logger logger = LogManager.GetLogger("MU320DriverBase.DriverUtility");

        /// <summary>
        /// Returns an empty list when the folder does not exist. A DLL that fails to load, or a
        /// driver that fails to construct, is logged and skipped, so one bad file does not stop the
        /// others.
        /// </summary>
        public static List<IMU320DriverBase> ListMUDrivers(string path)
        {
            List<IMU320DriverBase> drivers = new List<IMU320DriverBase>();

            if (Directory.Exists(path))
            {
                // Subfolders are not searched.
                string[] files = Directory.GetFiles(path, "*.dll", SearchOption.TopDirectoryOnly);
                Type objType = null;
                Assembly asm = null;

                foreach (string file in files)
                {
                    try
                    {
                        asm = Assembly.LoadFrom(file);
                        // Matches on the interface's simple name, not its full type identity. Only
                        // the first matching exported type per assembly is used, so a second
                        // driver class in the same DLL is ignored.
                        objType = asm.GetExportedTypes().FirstOrDefault(x => x.GetInterface(typeof(IMU320DriverBase).Name) != null);
                    }
                    catch (Exception ex)
                    {
                        logger.ErrorException("Error loading assembly " + file, ex);
                        // Skips to the next file, so a type found in an earlier DLL is not
                        // instantiated again for this one.
                        continue;
                    }

                    if (asm != null && objType != null)
                    {
                        try
                        {
                            // Creates the instance by full type name through its public
                            // parameterless constructor. A failure here, or a cast to the
                            // interface that fails, is caught below.
                            IMU320DriverBase instance = (IMU320DriverBase)asm.CreateInstance(objType.FullName);
                            drivers.Add(instance);
                        }
                        catch (Exception ex)
                        {
                            logger.ErrorException("Error loading driver " + objType.FullName, ex);
                        }
                    }
                }
            }

            return drivers;
        }

        /// <summary>
        /// Returns null when no loaded driver matches. A null configVersion never compares equal to
        /// a decimal, so it also yields null.
        /// </summary>
        public static IMU320DriverBase LoadDriver(decimal? configVersion)
        {
            if (AvailableDrivers == null)
            {
                AvailableDrivers = ListMUDrivers(Constants.DRIVERS_PATH);
            }

            // When several drivers report the same ConfigVersion, the one from the earliest DLL in
            // the file listing wins.
            return AvailableDrivers.FirstOrDefault(t => t.ConfigVersion == configVersion);
        }

        public static string RemoveCaracters(string value)
        {
            // Tabs and line feeds anywhere in the string are removed, then the ends are trimmed,
            // so " a\nb\t " becomes "ab".
            return value.Replace("\n", string.Empty).Replace("\t", string.Empty).Trim();
        }

        public static MU320Configurator.Objects.IdentificationObject LoadIdentification(OpenSCL.Object config, decimal? configVersion)
        {
            MU320Configurator.Objects.IdentificationObject identification = new MU320Configurator.Objects.IdentificationObject();
            // Indexing [0] throws when no PhyNam type or named attribute exists. Nothing here
            // catches it, so a malformed configuration fails the whole load.
            IEC61850.SCL.tDOType idenDO = config.Configuration.DataTypeTemplates.DOType.Where(o => o.id == "PhyNam").ToList()[0];
            // Each attribute reads only the first entry of its Val list.
            identification.Vendor = idenDO.DA.Where(o => o.name == "vendor").ToList()[0].Val[0].Value;
            identification.FirmwareVersion = idenDO.DA.Where(o => o.name == "swRev").ToList()[0].Val[0].Value;
            identification.HardwareVersion = idenDO.DA.Where(o => o.name == "hwRev").ToList()[0].Val[0].Value;
            identification.SerialNumber = idenDO.DA.Where(o => o.name == "serNum").ToList()[0].Val[0].Value;
            identification.Model = idenDO.DA.Where(o => o.name == "model").ToList()[0].Val[0].Value;
            identification.Location = idenDO.DA.Where(o => o.name == "location").ToList()[0].Val[0].Value;
            identification.Identifier = idenDO.DA.Where(o => o.name == "name").ToList()[0].Val[0].Value;
            identification.Owner = idenDO.DA.Where(o => o.name == "owner").ToList()[0].Val[0].Value;
            identification.ElectricPowerSystem = idenDO.DA.Where(o => o.name == "ePSName").ToList()[0].Val[0].Value;
            identification.PrimaryOperator = idenDO.DA.Where(o => o.name == "primeOper").ToList()[0].Val[0].Value;
            identification.SecondaryOperator = idenDO.DA.Where(o => o.name == "secondOper").ToList()[0].Val[0].Value;
            identification.Latitude = idenDO.DA.Where(o => o.name == "latitude").ToList()[0].Val[0].Value;
            identification.Longitude = idenDO.DA.Where(o => o.name == "longitude").ToList()[0].Val[0].Value;
            identification.Altitude = idenDO.DA.Where(o => o.name == "altitude").ToList()[0].Val[0].Value;
            identification.MasterResourceId = idenDO.DA.Where(o => o.name == "mRID").ToList()[0].Val[0].Value;
            return identification;
        }

        /// <summary>
        /// The optional cortec, hwVer and fwVer arguments, when non-empty, replace the
        /// identification's model, hardware revision and firmware version. Any failure is logged
        /// rather than thrown, and attributes already written before the failing step keep their
        /// new values.
        /// </summary>
        public static void SaveIdentification(OpenSCL.Object config, decimal? configVersion, MU320Configurator.Objects.IdentificationObject identification,string cortec=null, string hwVer=null, string fwVer = null)
        {
            try
            {
                // Computed once so that PhyNam, NamPlt and NamPlt_LSR all receive the same
                // firmware string.
                var fwVersion = string.IsNullOrEmpty(fwVer)? identification.FirmwareVersion : fwVer;

                IEC61850.SCL.tDOType idenDO = config.Configuration.DataTypeTemplates.DOType.Where(o => o.id == "PhyNam").ToList()[0];
                idenDO.DA.Where(o => o.name == "vendor").ToList()[0].Val[0].Value = identification.Vendor;
                idenDO.DA.Where(o => o.name == "hwRev").ToList()[0].Val[0].Value = string.IsNullOrEmpty(hwVer) ? identification.HardwareVersion : hwVer;
                idenDO.DA.Where(o => o.name == "swRev").ToList()[0].Val[0].Value = fwVersion;
                idenDO.DA.Where(o => o.name == "serNum").ToList()[0].Val[0].Value = identification.SerialNumber;
                idenDO.DA.Where(o => o.name == "model").ToList()[0].Val[0].Value = string.IsNullOrEmpty(cortec)?  identification.Model: cortec;
                idenDO.DA.Where(o => o.name == "location").ToList()[0].Val[0].Value = identification.Location;
                idenDO.DA.Where(o => o.name == "name").ToList()[0].Val[0].Value = identification.Identifier;
                idenDO.DA.Where(o => o.name == "owner").ToList()[0].Val[0].Value = identification.Owner;
                idenDO.DA.Where(o => o.name == "ePSName").ToList()[0].Val[0].Value = identification.ElectricPowerSystem;
                idenDO.DA.Where(o => o.name == "primeOper").ToList()[0].Val[0].Value = identification.PrimaryOperator;
                idenDO.DA.Where(o => o.name == "secondOper").ToList()[0].Val[0].Value = identification.SecondaryOperator;
                idenDO.DA.Where(o => o.name == "latitude").ToList()[0].Val[0].Value = identification.Latitude;
                idenDO.DA.Where(o => o.name == "longitude").ToList()[0].Val[0].Value = identification.Longitude;
                idenDO.DA.Where(o => o.name == "altitude").ToList()[0].Val[0].Value = identification.Altitude;
                idenDO.DA.Where(o => o.name == "mRID").ToList()[0].Val[0].Value = identification.MasterResourceId;
                
                // Throws into the catch below when the configuration has no NamPlt type, which
                // leaves the PhyNam changes in place.
                IEC61850.SCL.tDOType namePltDO = config.Configuration.DataTypeTemplates.DOType.Where(o => o.id == "NamPlt").ToList()[0];

                // The returned bool is not checked. A missing swRev attribute just leaves NamPlt
                // unchanged, and execution goes on to the vendor step.
                UpdateSwRev(namePltDO, fwVersion);

                namePltDO.DA.Where(o => o.name == "vendor").ToList()[0].Val[0].Value = identification.Vendor;

                // NamPlt_LSR receives only the firmware version, not the vendor.
                IEC61850.SCL.tDOType namePltLSRDO = config.Configuration.DataTypeTemplates.DOType.Where(o => o.id == "NamPlt_LSR").ToList()[0];
             
                UpdateSwRev(namePltLSRDO, fwVersion);
            }
            catch (Exception ex)
            {
                logger.ErrorException(string.Format("Error saving identification parameters in new configuration: [{0}]", ex.Message), ex);
            }
        }

        /// <summary>
        /// Returns false without changes when the type, its attribute list, the swRev attribute or
        /// its Val list is missing. Returns true after the write.
        /// </summary>
        public static bool UpdateSwRev(IEC61850.SCL.tDOType doType, string fwVersion)
        {
            if (doType == null || doType.DA == null)
            {
                return false;
            }

            var swRevDA = doType.DA.FirstOrDefault(it => it.name == "swRev");

            if (swRevDA == null || swRevDA.Val == null)
            {
                return false;
            }

            var tVal = new IEC61850.SCL.tVal
            {
                Value = fwVersion
            };

            // Puts a new tVal that holds only Value in place of the first entry, instead of
            // editing the existing one. An empty Val is not guarded, so indexing it throws to the
            // caller.
            swRevDA.Val[0] = tVal;

            return true;
        }
    }
}
