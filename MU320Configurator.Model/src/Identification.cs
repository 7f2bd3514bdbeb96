/*
 * Holds a device's identification fields as editable strings, filling them from the active driver
 * when constructed and writing them back through it on Save. Load copies each field out of the
 * driver's IdentificationObject, and GetUpdatedIdentificationObject builds a new one from the
 * current properties for Save, which stores the driver's result in Parameters.MustSave. Validate
 * throws on the first bad field and names it in the exception's Data under "ParameterName"; Save
 * does not call Validate itself. LoadPDFSection turns the fields into one labelled text block for
 * the configuration report. Errors in loading, saving and building the report are logged, not
 * rethrown.
 */
using MU320Configurator.Objects;
using MU320Configurator.Util;
using NLog;
using System;
using System.Collections.Generic;

namespace MU320Configurator.Model
{
    public class Identification
    {
        private static Logger logger = LogManager.GetLogger("Business.Identification");

        public string Model { get; set; }

        public string Identifier { get; set; }

        public string Location { get; set; }

        public string Owner { get; set; }

        public string Vendor { get; set; }

        public string HardwareVersion { get; set; }

        public string FirmwareVersion { get; set; }

        public string SerialNumber { get; set; }

        public string ElectricPowerSystem { get; set; }

        public string PrimaryOperator { get; set; }

        public string SecondaryOperator { get; set; }

        public string Latitude { get; set; }

        public string Longitude { get; set; }

        public string Altitude { get; set; }

        public string MasterResourceId { get; set; }


        /// <summary>
        /// Reads from Parameters.ActiveDriver straight away, so the driver must already be set when
        /// an instance is created.
        /// </summary>
        public Identification()
        {
            Load();
        }

        private void Load()
        {
            try
            {
                // If this call throws or returns null, the exception is caught below and every
                // property stays null.
                IdentificationObject identification = Parameters.ActiveDriver.GetIdentificationParameters();
                Vendor = identification.Vendor;
                HardwareVersion = identification.HardwareVersion;
                FirmwareVersion = identification.FirmwareVersion;
                SerialNumber = identification.SerialNumber;
                Model = identification.Model;
                Location = identification.Location;
                Identifier = identification.Identifier;
                Owner = identification.Owner;
                ElectricPowerSystem = identification.ElectricPowerSystem;
                PrimaryOperator = identification.PrimaryOperator;
                SecondaryOperator = identification.SecondaryOperator;
                Latitude = identification.Latitude;
                Longitude = identification.Longitude;
                Altitude = identification.Altitude;
                MasterResourceId = identification.MasterResourceId;
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error loading identification parameter", ex);
            }

        }

        /// <summary>
        /// Builds a new object each time and copies all fifteen properties, so the driver receives
        /// the full set of values, including those the user did not change.
        /// </summary>
        private IdentificationObject GetUpdatedIdentificationObject()
        {
            IdentificationObject identification = new IdentificationObject();

            identification.Vendor = Vendor;
            identification.HardwareVersion = HardwareVersion;
            identification.FirmwareVersion = FirmwareVersion;
            identification.SerialNumber = SerialNumber;
            identification.Model = Model;
            identification.Location = Location;
            identification.Identifier = Identifier;
            identification.Owner = Owner;
            identification.ElectricPowerSystem = ElectricPowerSystem;
            identification.PrimaryOperator = PrimaryOperator;
            identification.SecondaryOperator = SecondaryOperator;
            identification.Latitude = Latitude;
            identification.Longitude = Longitude;
            identification.Altitude = Altitude;
            identification.MasterResourceId = MasterResourceId;
            return identification;
        }

        public void Save()
        {
            try
            {
                // The driver's return value replaces any earlier MustSave value; if the call
                // throws, MustSave is left unchanged.
                Parameters.MustSave = Parameters.ActiveDriver.SaveIdentificationParameters(GetUpdatedIdentificationObject());
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error saving identification parameter", ex);
            }
        }

        /// <summary>
        /// Checks only six of the fields, in a fixed order, and stops at the first failure; the
        /// other fields are never checked.
        /// </summary>
        public void Validate()
        {
            // The same variable receives each of the three numeric parses below; only the range
            // test right after each parse reads it.
            decimal result = 0;
            // IsNullOrEmpty rejects only null and "", so a value made only of spaces passes.
            if (string.IsNullOrEmpty(Identifier))
            {
                Exception ex = new Exception(MU320Configurator.Util.Properties.Resources.Invalid_Parameter);
                ex.Data.Add("ParameterName", "Identifier");
                throw ex;
            }
            if (string.IsNullOrEmpty(Location))
            {
                Exception ex = new Exception(MU320Configurator.Util.Properties.Resources.Invalid_Parameter);
                ex.Data.Add("ParameterName", "Location");
                throw ex;
            }
            if (string.IsNullOrEmpty(Owner))
            {
                Exception ex = new Exception(MU320Configurator.Util.Properties.Resources.Invalid_Parameter);
                ex.Data.Add("ParameterName", "Owner");
                throw ex;
            }
            // decimal.TryParse uses the current culture's number format, so the decimal separator
            // follows it; the bounds are inclusive, so "90" and "-90" pass while "90.1" or "abc"
            // fail.
            if (!(decimal.TryParse(Latitude, out result)) || result < -90 || result > 90)
            {
                Exception ex = new Exception(MU320Configurator.Util.Properties.Resources.Invalid_Parameter);
                ex.Data.Add("ParameterName", "Latitude");
                throw ex;
            }
            // Same rule with a range of ±180, for example "-180" passes and "181" fails.
            if (!(decimal.TryParse(Longitude, out result)) || result < -180 || result > 180)
            {
                Exception ex = new Exception(MU320Configurator.Util.Properties.Resources.Invalid_Parameter);
                ex.Data.Add("ParameterName", "Longitude");
                throw ex;
            }
            // Altitude must lie between 0 and 10000 inclusive, so "-5" fails even though it
            // parses.
            if (!(decimal.TryParse(Altitude, out result)) || result < 0 || result > 10000)
            {
                Exception ex = new Exception(MU320Configurator.Util.Properties.Resources.Invalid_Parameter);
                ex.Data.Add("ParameterName", "Altitude");
                throw ex;
            }
        }

        /// <summary>
        /// Produces one section holding a single PDFFields entry, which maps each translated label
        /// to its value; null values become "".
        /// </summary>
        public PDFSection LoadPDFSection()
        {
            PDFSection section = new PDFSection();
            // Dictionary.Add throws if two resource labels have the same text; the catch then
            // returns a section with its subtitle set and an empty Fields list, because the fields
            // are only added to the section after the last entry.
            Dictionary<string, string> text = new Dictionary<string, string>();
            PDFFields fields = new PDFFields();
            try
            {
                section.Subtitle = MU320Configurator.Util.Properties.Resources.Identification;
                section.Fields = new List<PDFFields>();
                text.Add(MU320Configurator.Util.Properties.Resources.Model, (Model != null ? Model : ""));
                text.Add(MU320Configurator.Util.Properties.Resources.Vendor, (Vendor != null ? Vendor : ""));
                text.Add(MU320Configurator.Util.Properties.Resources.Hardware_Version, (HardwareVersion != null ? HardwareVersion : ""));
                text.Add(MU320Configurator.Util.Properties.Resources.Firmware_Version, (FirmwareVersion != null ? FirmwareVersion : ""));
                text.Add(MU320Configurator.Util.Properties.Resources.Serial_Number, (SerialNumber != null ? SerialNumber : ""));
                text.Add(MU320Configurator.Util.Properties.Resources.IED_Name, (Identifier != null ? Identifier : ""));
                text.Add(MU320Configurator.Util.Properties.Resources.Location, (Location != null ? Location : ""));
                text.Add(MU320Configurator.Util.Properties.Resources.Owner, (Owner != null ? Owner : ""));
                text.Add(MU320Configurator.Util.Properties.Resources.Electric_Power_System, (ElectricPowerSystem != null ? ElectricPowerSystem : ""));
                text.Add(MU320Configurator.Util.Properties.Resources.Primary_Operator, (PrimaryOperator != null ? PrimaryOperator : ""));
                text.Add(MU320Configurator.Util.Properties.Resources.Secondary_Operator, (SecondaryOperator != null ? SecondaryOperator : ""));
                text.Add(MU320Configurator.Util.Properties.Resources.Master_Resource_Id, (MasterResourceId != null ? MasterResourceId : ""));
                // The unit is added only when the value is not null, so "12.5" becomes "12.5°" but
                // an empty string becomes just "°".
                text.Add(MU320Configurator.Util.Properties.Resources.Latitude, (Latitude != null ? Latitude + "°" : ""));
                text.Add(MU320Configurator.Util.Properties.Resources.Longitude, (Longitude != null ? Longitude + "°" : ""));
                // Altitude gets a metre suffix instead of a degree sign, for example "350" becomes
                // "350m".
                text.Add(MU320Configurator.Util.Properties.Resources.Altitude, (Altitude != null ? Altitude + "m" : ""));
                fields.TextFields = text;
                section.Fields.Add(fields);
                return section;
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error loading the identification's section to the configuration report.", ex);
            }
            // Reached only after an exception, and returns whatever part of the section was built
            // before it.
            return section;
        }
    }
}
