// Stand-in for System.Configuration.Install (a .NET Framework assembly that .NET 10 does not have):
// the members ShortcutsInstaller uses, as a setup's custom action host calls them on Windows.
using System.Collections.Specialized;

namespace System.Configuration.Install
{
    /// <summary>
    /// The parameters of a custom action, keyed without regard to case.
    /// </summary>
    public class InstallContext
    {
        public StringDictionary Parameters { get; private set; }

        public InstallContext()
        {
            Parameters = new StringDictionary();
        }

        /// <summary>
        /// Takes the parameters from the host's command line: "/NAME=value" (or "-NAME=value")
        /// gives NAME the value, a bare "/NAME" gives it "true".
        /// </summary>
        public InstallContext(string logFilePath, string[] commandLine) : this()
        {
            foreach (string argument in commandLine ?? new string[0])
            {
                string parameter = argument.TrimStart('/', '-');
                int equals = parameter.IndexOf('=');
                if (equals < 0)
                    Parameters[parameter] = "true";
                else
                    Parameters[parameter.Substring(0, equals)] = parameter.Substring(equals + 1);
            }
        }
    }
}
