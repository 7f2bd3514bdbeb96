namespace MU320Driver_6_0
{
    // The driver class...
    public class MU320Driver_6_0 : MU320DriverBase_6_X.DriverBase_6_X
    {
        // constructor
        public MU320Driver_6_0()
            : base("MU320Driver_6_0")
        {
            // Load runs here so the ICD stream is assigned and parsed as soon as the driver is
            // built; base construction has already set DriverName.
            Load();
        }

        /// <summary>
        /// Override Load base method to pass in embedded resource stream
        /// </summary>
        public override bool Load()
        {
            // Assign the manifest resource stream to the default ICD stream member.
            this.DefaultICDStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream($"{this.DriverName}.{DefaultFileName}");
            // The stream must be assigned before base.Load, which reads DefaultICDStream; if the
            // resource name does not match, GetManifestResourceStream returns null.
            return base.Load();
        }
    }
}
