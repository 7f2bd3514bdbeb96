namespace MU320Configurator.Objects
{
    /// <summary>
    /// Stores information about an SCL file.
    /// </summary>
    public class SCLFileObject
    {
        public string FilePath { get; set; }
        /// <summary>
        /// Stored flag set by callers; it is not rechecked against FilePath.
        /// </summary>
        public bool FileExists { get; set; }
    }
}
