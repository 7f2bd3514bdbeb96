/*
 * Takes a snapshot of the communication settings so that two snapshots can be compared by value.
 * GetParametersFromSettings copies the seven values from Settings, which reads each one from its
 * file or gives its default. The equality members then compare all seven values.
 */
using Components.Communication.Util;

namespace Components.Communication.Objects
{
    /// <summary>
    /// A copy of the communication settings, to tell whether they changed.
    /// </summary>
    public class CommunicationParameters
    {
        public CommunicationProtocol Protocol { get; set; }
        public string IpAddress { get; set; }
        public string Port { get; set; }
        public string Speed { get; set; }
        public string DataBits { get; set; }
        public string Parity { get; set; }
        public string StopBits { get; set; }

        public void GetParametersFromSettings()
        {
            Protocol = Settings.Protocol;
            IpAddress = Settings.IpAddress;
            Port = Settings.Port;
            Speed = Settings.Speed;
            DataBits = Settings.DataBits;
            Parity = Settings.Parity;
            StopBits = Settings.StopBits;
        }

        #region Equality

        public static bool operator ==(CommunicationParameters x, CommunicationParameters y)
        {
            // Two nulls, or the same instance, are equal. Otherwise a null left side is unequal,
            // and a null right side fails the null check in Equals.
            if (ReferenceEquals(x, y))
                return true;

            return !ReferenceEquals(null, x) && x.Equals(y);
        }

        public static bool operator !=(CommunicationParameters x, CommunicationParameters y)
        {
            return !(x == y);
        }

        public override bool Equals(object obj)
        {
            CommunicationParameters other = obj as CommunicationParameters;

            // String properties compare by exact text, so " 1" and "1" differ.
            return !ReferenceEquals(null, other) &&
                Protocol == other.Protocol &&
                IpAddress == other.IpAddress &&
                Port == other.Port &&
                Speed == other.Speed &&
                DataBits == other.DataBits &&
                Parity == other.Parity &&
                StopBits == other.StopBits;
        }

        public override int GetHashCode()
        {
            // Only IpAddress and Protocol are hashed. They are a subset of the values Equals
            // compares, so equal objects still get the same hash. A null IpAddress hashes like an
            // empty one.
            return (IpAddress ?? string.Empty).GetHashCode() ^ Protocol.GetHashCode();
        }

        #endregion
    }
}
