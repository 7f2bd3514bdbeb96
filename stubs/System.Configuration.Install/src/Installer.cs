// Stand-in for System.Configuration.Install (a .NET Framework assembly that .NET 10 does not have):
// the members ShortcutsInstaller uses, as a setup's custom action host calls them on Windows.
using System.Collections;
using System.ComponentModel;

namespace System.Configuration.Install
{
    /// <summary>
    /// Base of a setup's custom action: the host sets Context with the setup's parameters, then
    /// calls Install, and Rollback if the setup fails, or Uninstall when the program is removed.
    /// It holds no nested installers, so the base methods have nothing to run.
    /// </summary>
    public class Installer : Component
    {
        /// <summary>
        /// The parameters the host passed to this custom action.
        /// </summary>
        public InstallContext Context { get; set; } = new InstallContext();

        public virtual void Install(IDictionary stateSaver)
        {
        }

        public virtual void Uninstall(IDictionary savedState)
        {
        }

        public virtual void Rollback(IDictionary savedState)
        {
        }
    }
}
