/*
 * Defines the contract that each merging-unit driver DLL implements. DriverUtility discovers those
 * DLLs, and it selects a driver by ConfigVersion. The contract covers device limits, SCL template
 * generation and validation, identification and parameter editing on the ActiveConfiguration,
 * migration into a new configuration, and PDF export.
 */
using System.Collections.Generic;
using MU320Configurator.Objects;
using MU320Configurator.Util;
using Components.Communication.Util;

namespace MU320DriverBase
{
    public interface IMU320DriverBase
    {
        string Model { get; }
        int NormalGooseMinimumTimeLimit { get; }
        int NormalGooseMaximumTimeLimit { get; }
        int FastGooseMinimumTimeLimit { get; }
        int FastGooseMaximumTimeLimit { get; }
        /// <summary>
        /// DriverUtility.LoadDriver compares this value against the requested version. The first
        /// loaded driver with an equal value is returned.
        /// </summary>
        decimal ConfigVersion { get; }
        int AllowedDatasetMaxNumber { get; }
        int AllowedGseControlMaxNumber { get; }

        bool GenerateTemplate(string fileName, string partNumber);
        bool ValidateFile(string fileName, string partNumber);
        IdentificationObject GetIdentificationParameters();
        bool SaveIdentificationParameters(IdentificationObject identification);
        /// <summary>
        /// Mirrors the optional overrides of DriverUtility.SaveIdentification: cortec, hwRev and
        /// fwVersion.
        /// </summary>
        MUResult SaveNewConfiguration(OpenSCL.Object oldConfig, OpenSCL.Object newConfig, string cortec, string hwRev, string fwVersion = null);
        ParameterObject GetSDIParameter(IEC61850.SCL.tDOI node);
        bool SaveSDIParameter(IEC61850.SCL.tDOI node, string value);
        int GetNeutral(IEC61850.SCL.tLN node);
        void SaveNeutral(IEC61850.SCL.tLN node, int value);
        OpenSCL.Object ActiveConfiguration { get; set; }
        string LnTypeInput { get; }
        string LnTypeOutput { get; }
        string DataSetName { get; }
        string GSEControlName { get; }
        bool ExportConfigurationAsPDF(string fileName);
        int AllowedDatasetMaxAttributes { get; }
        bool IsModeAllowed(int ord);
        bool HasAnalogic(string partNumber);
        bool UpdateModStatus(string filename, string base_mod, string mu01_mod, string mu02_mod, string ctrl_mod);
        bool SaveLCCHSettings(OpenSCL.Object config, OpenSCL.Object defaultConfig, NetworkRedundancyType networkRedundancy);
        Dictionary<string, string> GetDigitalInputsDescription(IEC61850.SCL.tLDevice lDeviceControl);
    }
}
