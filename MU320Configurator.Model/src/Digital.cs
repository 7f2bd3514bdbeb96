/*
 * Holds the binary input settings (debouncing on/off, debouncing time, and voltage levels for
 * slots C to H) and moves them between these properties and the digital section of the active
 * configuration. Load copies values out of that section, or fills fixed defaults when the section
 * is absent. Save builds a new section from the properties, replaces the old one and flags the
 * parameters for saving. Validate checks the debouncing time range. LoadPDFSection calls Load
 * first and then turns the values into report rows.
 */
using MU320Configurator.Util;
using Properties = MU320Configurator.Util.Properties;
using System;
using NLog;
using System.Collections.Generic;

namespace MU320Configurator.Model
{
    public class Digital
    {
        #region Members

        /// <summary>
        /// Written to only by the catch block in LoadPDFSection.
        /// </summary>
        private static Logger logger = LogManager.GetLogger("Model.Digital");

        #endregion Members

        #region Properties

        public bool IsDebouncingEnabled { get; set; }

        public int DebouncingTime { get; set; }

        /// <summary>
        /// Validate uses this as an inclusive upper bound: 1000 passes and 1001 fails.
        /// </summary>
        public int MaxDebouncingTime { get { return 1000; } }

        /// <summary>
        /// Validate uses this as an inclusive lower bound: 1 passes and 0 fails.
        /// </summary>
        public int MinDebouncingTime { get { return 1; } }

        public int VoltageLevelC { get; set; }

        public int VoltageLevelD { get; set; }

        public int VoltageLevelE { get; set; }

        public int VoltageLevelF { get; set; }

        public int VoltageLevelG { get; set; }

        public int VoltageLevelH { get; set; }

        #endregion Properties

        #region Methods
       
        public void Load()
        {

            // A null section means the configuration has no digital settings, and the else branch
            // then applies defaults.
            digitalConfiguration_t digitalConfiguration = Model.Parameters.ActiveConfiguration.PrivateParameters.DigitalConfiguration;

            if (digitalConfiguration != null) {

                // For any other version the two debouncing properties are not touched here and
                // keep whatever values they already held.
                if (Parameters.ConfigVersion == 6)
                {
                    // Any nonzero stored value counts as enabled.
                    this.IsDebouncingEnabled = digitalConfiguration.debouncingEnable != 0;
                    this.DebouncingTime = digitalConfiguration.debouncingTimeMs;
                }
                this.VoltageLevelC = digitalConfiguration.voltageLevelC;
                this.VoltageLevelD = digitalConfiguration.voltageLevelD;
                this.VoltageLevelE = digitalConfiguration.voltageLevelE;
                this.VoltageLevelF = digitalConfiguration.voltageLevelF;
                this.VoltageLevelG = digitalConfiguration.voltageLevelG;
                this.VoltageLevelH = digitalConfiguration.voltageLevelH;
                
            } else {

                // Defaults used when there is no section: debouncing off, 11 ms, and 125 for every
                // slot's voltage level.
                this.IsDebouncingEnabled = false;
                this.DebouncingTime = 11;
                this.VoltageLevelC = 125;
                this.VoltageLevelD = 125;
                this.VoltageLevelE = 125;
                this.VoltageLevelF = 125;
                this.VoltageLevelG = 125;
                this.VoltageLevelH = 125;

            }

        }

        public void Save()
        {
            // Each call creates a fresh object, so any field not set in this method keeps its type
            // default in the saved section.
            digitalConfiguration_t configToSave = new digitalConfiguration_t
            {
                voltageLevelC = this.VoltageLevelC,
                voltageLevelD = this.VoltageLevelD,
                voltageLevelE = this.VoltageLevelE,
                voltageLevelF = this.VoltageLevelF,
                voltageLevelG = this.VoltageLevelG,
                voltageLevelH = this.VoltageLevelH,

            };


            // Debouncing is written only for version 6, so for other versions the saved section
            // keeps the object initialiser defaults for those fields. An edited setting counts as
            // written, as a saved one does, so a configuration update carries it over.
            if (Model.Parameters.ActiveConfiguration.ConfigVersion == 6)
            {
                // The bool is stored as 1 or 0, which matches the nonzero test in Load.
                configToSave.debouncingTimeMs = this.DebouncingTime;
                configToSave.debouncingEnable = this.IsDebouncingEnabled ? 1 : 0;
                configToSave.debouncingTimeMsSpecified = true;
                configToSave.debouncingEnableSpecified = true;
            }

            // Replaces the whole digital section rather than editing it in place.
            Parameters.ActiveConfiguration.PrivateParameters.DigitalConfiguration = configToSave;
            // Marks the parameters as changed so that they get persisted.
            Model.Parameters.MustSave = true;
        }

        /// <summary>
        /// Throws a plain Exception with the localized invalid-parameter message. With debouncing
        /// disabled, any time passes, even 0. With it enabled, 0 or 1001 throws.
        /// </summary>
        public void Validate()
        {
            if (this.IsDebouncingEnabled)
            {
                if (this.DebouncingTime > this.MaxDebouncingTime || this.DebouncingTime < this.MinDebouncingTime)
                {
                    throw new Exception(Properties.Resources.Invalid_Parameter);
                }

            }



        }

        /// <summary>
        /// Load a section about debouncing info into the PDF file.
        /// </summary>
        public PDFSection LoadPDFSection()
        {
            // These objects are created before the try block, so a section is returned even when
            // filling it fails. In that case it may lack some or all fields.
            PDFSection section = new PDFSection();
            Dictionary<string, string> content = new Dictionary<string, string>();
            PDFFields field = new PDFFields();

            try
            {
                section.Subtitle = Components.LanguageResources.Properties.Resources.Binary_Inputs;
                section.Fields = new List<PDFFields>();

                // Reloads from the active configuration, so property edits that have not been
                // saved are overwritten before the report is built.
                this.Load();

                // The second argument is the offset of the slot's two-character code in the
                // selected part number.
                content = GetVoltageInfo(content, Constants.Slots["C"], Properties.Resources.Voltage_LevelC, VoltageLevelC);
                content = GetVoltageInfo(content, Constants.Slots["D"], Properties.Resources.Voltage_LevelD, VoltageLevelD);
                content = GetVoltageInfo(content, Constants.Slots["E"], Properties.Resources.Voltage_LevelE, VoltageLevelE);
                content = GetVoltageInfo(content, Constants.Slots["F"], Properties.Resources.Voltage_LevelF, VoltageLevelF);
                content = GetVoltageInfo(content, Constants.Slots["G"], Properties.Resources.Voltage_LevelG, VoltageLevelG);
                content = GetVoltageInfo(content, Constants.Slots["H"], Properties.Resources.Voltage_LevelH, VoltageLevelH);
                // Dictionary.Add throws on a duplicate key. The catch below logs that, and the
                // field is then never added to the section.
                content.Add(Properties.Resources.Debouncing_configuration, this.IsDebouncingEnabled ? Properties.Resources.Enabled : Properties.Resources.Disabled);
                // For example, a time of 11 gives "11ms".
                content.Add(Properties.Resources.Debouncing_time, this.DebouncingTime.ToString() + "ms");

                field.TextFields = content;
                section.Fields.Add(field);
            }
            catch (Exception e)
            {
                // Errors are logged but not rethrown. The caller still gets a section, possibly
                // incomplete.
                logger.ErrorException("Error loading the digital's section to the configuration report.", e);
            }

            return section;
        }

        /// <summary>
        /// Adds a row for the slot only when its two-character part-number code has binary inputs,
        /// and returns the same dictionary it was given. For example, level 125 becomes "125V". A
        /// part number too short for the offset makes Substring throw, and LoadPDFSection catches
        /// that.
        /// </summary>
        private Dictionary<string, string> GetVoltageInfo(Dictionary<string, string> content, 
                                                       int slotPosition,
                                                       string voltage,
                                                       int voltageLevel)
        {
            string slotPartNumber = Parameters.SelectedPartNumber.Substring(slotPosition, 2);

            if (Util.Utility.HasBI(slotPartNumber))
            {
                content.Add(voltage, voltageLevel.ToString() + "V");
            }

            return content;

        }

        #endregion Methods
    }
}
