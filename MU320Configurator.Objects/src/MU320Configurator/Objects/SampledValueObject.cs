/*
 * Plain settings record for one sampled value stream: its identity, dataset, rates, addressing and
 * a set of on/off option flags, with no logic.
 */
namespace MU320Configurator.Objects
{
    public class SampledValueObject
    {
        public string MessageName { get; set; }
        public string Description { get; set; }
        public string SMVID { get; set; }
        public string Dataset { get; set; }
        public bool Multicast { get; set; }
        public uint SmpRate { get; set; }
        public uint NofASDU { get; set; }
        public string AppID { get; set; }
        public string MACAddress { get; set; }
        public int VLANPriority { get; set; }
        public string VLANID { get; set; }
        /// <summary>
        /// DataRef through Security are on/off flags; SampleRate here is a flag, separate from the
        /// numeric SmpRate value.
        /// </summary>
        public bool DataRef { get; set; }
        public bool RefreshTime { get; set; }
        public bool SampleSynchronized { get; set; }
        public bool SampleRate { get; set; }
        public bool Security { get; set; }
        public bool Enabled { get; set; }
    }
}
