using IEC61850.SCL;

namespace Components.Base.Objects
{
    /// <summary>
    /// A binary input or output as its editors show it: its name and its user label, which is
    /// the description of its DOI.
    /// </summary>
    public class BinaryObject
    {
        protected readonly tDOI doi;

        /// <summary>
        /// The text shown for the object, e.g. "1 - Ind3".
        /// </summary>
        public string Input { get; set; }

        public int Index { get; private set; }

        public string UserLabel { get; set; }

        /// <summary>
        /// Whether the last Save changed the user label.
        /// </summary>
        public bool UserLabelChanged { get; private set; }

        public BinaryObject(tDOI doi, int index)
        {
            this.doi = doi;
            Index = index;
            UserLabel = doi.desc ?? string.Empty;
        }

        /// <summary>
        /// Writes the user label into the DOI description.
        /// </summary>
        public void Save()
        {
            UserLabelChanged = UserLabel != (doi.desc ?? string.Empty);
            if (UserLabelChanged)
                doi.desc = UserLabel;
        }
    }
}
