/*
 * Plain settings record for one GOOSE transmit message: its identity, dataset, enable flag,
 * network addressing and timing, with no logic.
 */
namespace MU320Configurator.Objects
{
	/// <summary>
	/// GOOSE Transmit Objects
	/// </summary>
	public class GOOSETransmitObject
	{
		public string MessageName { get; set; }
		public string Description { get; set; }
		public string GooseID { get; set; }
		public string Dataset { get; set; }
		public bool Enabled { get; set; }
		/// <summary>
		/// AppID and VLANID are strings while VLANPriority is an int, so their format is not
		/// checked here.
		/// </summary>
		public string AppID { get; set; }
		public string MACAddress { get; set; }
		public int VLANPriority { get; set; }
		public string VLANID { get; set; }
		public decimal MinimumTime { get; set; }
		public decimal MaximumTime { get; set; }
		public bool Encoding { get; set; }
	}
}
