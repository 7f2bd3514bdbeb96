namespace Components.GOOSE.Objects
{
    /// <summary>
    /// A GOOSE input of the device with the data it receives: ExtRef for the value and
    /// ExtRefQuality for its quality; null when not subscribed.
    /// </summary>
    public class GooseSubscriberObject
    {
        /// <summary>
        /// Zero-based number of the input: Ind1 is 0.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Name of the input, e.g. "Ind1".
        /// </summary>
        public string Input { get; set; }

        public ExtRefObject ExtRef { get; set; }
        public ExtRefObject ExtRefQuality { get; set; }
    }
}
