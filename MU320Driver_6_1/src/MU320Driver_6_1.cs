/*
 * Loads the driver's default ICD stream from a resource embedded in this assembly, then hands
 * loading over to the base driver.
 */
using System.Reflection;
using System.Reflection.Emit;
using MU320DriverBase_6_X;

namespace MU320Driver_6_1
{
	public class MU320Driver_6_1 : DriverBase_6_X
	{
		public MU320Driver_6_1() : base("MU320Driver_6_1")
		{
			Load();
		}

		public override bool Load()
		{
		    // The resource name is DriverName and DefaultFileName joined by a dot;
		    // GetManifestResourceStream returns null when no such resource is embedded.
		    DefaultICDStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(string.Format("{0}.{1}", DriverName, DefaultFileName));

			return base.Load();
		}
	}
}
