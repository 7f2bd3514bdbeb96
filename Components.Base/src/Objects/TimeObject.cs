namespace Components.Base.Objects
{
    /// <summary>
    /// A time setting of a binary input (debounce, pickup or dropoff), in milliseconds, with its
    /// enable switch and its allowed range.
    /// </summary>
    public class TimeObject
    {
        public int Value { get; set; }

        public bool Enabled { get; set; }

        /// <summary>
        /// Whether the box for the value is empty (the view sets it).
        /// </summary>
        public bool IsTimeNull { get; set; }

        public int MinValue { get; private set; }

        public int MaxValue { get; private set; }

        public string TimeToolTip
        {
            get { return string.Format("{0} - {1} ms", MinValue, MaxValue); }
        }

        public TimeObject(int enable, int value, int minValue, int maxValue)
        {
            Enabled = enable != 0;
            Value = value;
            MinValue = minValue;
            MaxValue = maxValue;
        }
    }
}
