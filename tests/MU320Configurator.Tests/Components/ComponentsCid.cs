using System;
using System.IO;
using System.Linq;
using IEC61850.SCL;

namespace MU320Configurator.Tests.ComponentModels
{
    /// <summary>
    /// What the tests of the components on the tests' small CID share: the CID (SCL/small.cid,
    /// copied beside the test assembly under SclFiles/), a folder of the test's own, deleted
    /// afterwards. The CID holds a CTRL device with two datasets (DigInput, whose Ind9 member has
    /// no data, and Spare, whose only member has none), each sent by a GOOSE control block, the
    /// binary inputs node, the GOOSE inputs node, the private sections of a configuration and what
    /// the model has no member for (a substation, a log control block, vendor content, other
    /// services).
    /// </summary>
    public abstract class ComponentsCid : IDisposable
    {
        protected static readonly string Source = Path.Combine(AppContext.BaseDirectory, "SclFiles", "small.cid");

        protected readonly string folder = Path.Combine(Path.GetTempPath(), "cid-" + Guid.NewGuid().ToString("N"));

        protected ComponentsCid()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// A copy of the CID in the test's folder, loaded.
        /// </summary>
        protected OpenSCL.Object Load()
        {
            string fileName = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".cid");
            File.Copy(Source, fileName);
            return new OpenSCL.Object(fileName, "Ed2");
        }

        protected static tLDevice Ctrl(OpenSCL.Object scl)
        {
            return scl.Devices[0].AccessPoint[0].Server.LDevice.First(o => o.inst == "CTRL");
        }

        protected static tPrivate Section(OpenSCL.Object scl, string type)
        {
            return scl.Devices[0].Private.First(o => o.type == type);
        }
    }
}
