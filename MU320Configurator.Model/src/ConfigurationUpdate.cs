using Components.Binary.Model;
using Components.GOOSE.Model;
using IEC61850.SCL;
using MU320Configurator.Util;
using NLog;
using System;

namespace MU320Configurator.Model
{
    /// <summary>
    /// Brings the content of a version 6.0 configuration up to a newer version before the driver's
    /// SaveNewConfiguration moves it onto the newer template. Version 6.0 keeps one debounce
    /// setting for all binary inputs in REASON_PARAMETERS; later versions keep per-input settings
    /// in REASON_BINARY_INPUTS and the GOOSE input default states in REASON_GOOSE_INPUTS.
    /// </summary>
    public static class ConfigurationUpdate
    {
        private static Logger logger = LogManager.GetLogger("Model.ConfigurationUpdate");

        private const string BINARY_INPUTS_SECTION = "REASON_BINARY_INPUTS";
        private const string GOOSE_INPUTS_SECTION = "REASON_GOOSE_INPUTS";

        /// <summary>
        /// Copies the private sections the old configuration lacks from the new template, fills
        /// them for the part number, and carries the old debounce setting to every binary input.
        /// </summary>
        public static void Update(Configuration oldConfiguration, Configuration newConfiguration, string cortec)
        {
            foreach (string name in new[] { BINARY_INPUTS_SECTION, GOOSE_INPUTS_SECTION })
            {
                if (oldConfiguration.GetPrivateSection(name) == null && newConfiguration.GetPrivateSection(name) != null)
                    oldConfiguration.AddPrivateSection(newConfiguration.GetPrivateSection(name));
            }

            AddPrivateSections(oldConfiguration, cortec);

            // Only a debounce setting written in the old file is carried over; the others keep the
            // per-input defaults.
            digitalConfiguration_t digital = oldConfiguration.PrivateParameters.DigitalConfiguration;
            if (digital != null && digital.debouncingEnableSpecified && digital.debouncingTimeMsSpecified)
            {
                BinaryInputSetting binaryInputSetting = new BinaryInputSetting(oldConfiguration.GetPrivateSection(BINARY_INPUTS_SECTION), Utility.GetAllInputs(cortec));
                if (binaryInputSetting.BinaryInputSettings != null)
                {
                    binaryInputSetting.UpdateDebounceSettings(digital.debouncingEnable, digital.debouncingTimeMs);
                    binaryInputSetting.Save();
                }
            }
        }

        /// <summary>
        /// Writes the binary input settings of the part number's inputs and the default state of
        /// the 32 GOOSE inputs into their private sections, keeping what they already hold. A
        /// section the configuration lacks is left out.
        /// </summary>
        public static void AddPrivateSections(Configuration configuration, string cortec)
        {
            try
            {
                tPrivate binaryInputs = configuration.GetPrivateSection(BINARY_INPUTS_SECTION);
                if (binaryInputs != null)
                    new BinaryInputSetting(binaryInputs, Utility.GetAllInputs(cortec)).Save();

                tPrivate gooseInputs = configuration.GetPrivateSection(GOOSE_INPUTS_SECTION);
                if (gooseInputs != null)
                    new GooseInputDefaultState(gooseInputs, 32, "OFF").Save();
            }
            catch (Exception ex)
            {
                logger.ErrorException("Unable to add the private sections to the configuration.", ex);
            }
        }
    }
}
