using IEC61850.SCL;

namespace Components.Base.Objects
{
    /// <summary>
    /// A binary input with its debounce, pickup and dropoff times.
    /// </summary>
    public class BinaryInput : BinaryObject
    {
        public TimeObject DebounceTime { get; private set; }

        public TimeObject PickupTime { get; private set; }

        public TimeObject DropoffTime { get; private set; }

        /// <summary>
        /// Whether the last save changed a time (the caller sets it).
        /// </summary>
        public bool TimeChanged { get; set; }

        public BinaryInput(tDOI doi, int index, int debounceEnable, int debounceTime, int pickupEnable, int pickupTime, int dropoffEnable, int dropoffTime)
            : base(doi, index)
        {
            DebounceTime = new TimeObject(debounceEnable, debounceTime, 1, 1000);
            PickupTime = new TimeObject(pickupEnable, pickupTime, 0, 60000);
            DropoffTime = new TimeObject(dropoffEnable, dropoffTime, 0, 60000);
        }
    }
}
