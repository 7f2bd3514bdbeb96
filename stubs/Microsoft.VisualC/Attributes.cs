// Stand-in for the Microsoft.VisualC attributes that the C++/CLI compiler puts on native types
// (the assembly ships with Visual C++ only, no registry serves it). They carry no behaviour: they
// only mark the types of the Kermit wrapper (CLibKermit) as they were marked.
using System;

namespace Microsoft.VisualC
{
    /// <summary>
    /// Compiler bits of a native type.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class MiscellaneousBitsAttribute : Attribute
    {
        public MiscellaneousBitsAttribute(int miscellaneousBits)
        {
            MiscellaneousBits = miscellaneousBits;
        }

        public int MiscellaneousBits { get; private set; }
    }

    /// <summary>
    /// The debug information of the type is in the PDB.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class DebugInfoInPDBAttribute : Attribute
    {
    }
}
