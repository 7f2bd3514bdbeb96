/*
 * Constructs the driver and loads its default ICD from a resource embedded in this assembly.
 */
namespace MU320Driver_6_2 {
	public class MU320Driver_6_2: MU320DriverBase_6_X.DriverBase_6_X {
		public MU320Driver_6_2(): base("MU320Driver_6_2") => Load();
		public override bool Load() {
			// GetManifestResourceStream yields null when no embedded resource matches the
			// formatted name.
			DefaultICDStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(string.Format("{0}.{1}", DriverName, DefaultFileName));
			return base.Load();
		}
	}
}
