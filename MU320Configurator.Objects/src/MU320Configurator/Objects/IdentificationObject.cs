/*
 * Plain record of a device's identification and location details, all held as strings with no
 * validation or logic.
 */
namespace MU320Configurator.Objects
{
    public class IdentificationObject
    {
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
        /// <summary>
        /// Latitude, longitude and altitude are strings, so any numeric format or range is left to
        /// the code that fills or reads them.
        /// </summary>
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string Altitude { get; set; }
        public string MasterResourceId { get; set; }
    }
}
