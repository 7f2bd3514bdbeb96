using System;
using System.IO;
using System.Linq;
using Components.IEC61850.Base;
using Components.IEC61850.Base.Types;
using Components.Logic.Model;
using MU320Configurator.Util;
using Xunit;

namespace MU320Configurator.Tests.ComponentModels
{
    /// <summary>
    /// A logical node of the logic (LNBase) tied to its node in the loaded SCL: the names the logic
    /// writes, the description (user label) and the short address of each data object.
    /// </summary>
    public class LNBaseTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "lnbase-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The binary inputs node as the model declares such nodes: one field per data object.
        /// </summary>
        private class BinaryInputs : LNBase
        {
            public SpsDOI Ind1 = new SpsDOI("Ind1");
            public SpsDOI Ind2 = new SpsDOI("Ind2");

            public BinaryInputs(string lnInst) : base("GGIO", "BININ", lnInst, "BININ", "CTRL") { }
        }

        /// <summary>
        /// A breaker node with the two data objects whose states the logic derives internally.
        /// </summary>
        private class Breaker : LNBase
        {
            public EnsDOI<HealthEnum> EEHealth = new EnsDOI<HealthEnum>("EEHealth");
            public DpcDOI Pos = new DpcDOI("Pos");

            public Breaker() : base("XCBR", null, "1", "XCBR_TYPE", "CB01") { }
        }

        public LNBaseTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void DataObjectsAreNamedAndReadFromTheirNode()
        {
            OpenSCL.Object scl = ComponentsCid.Load(folder);
            BinaryInputs ln = new BinaryInputs("1");

            Assert.Equal(new[] { "Ind1", "Ind2" }, ln.GetDOList().Select(o => o.name));
            Assert.Equal("CTRL/BININGGIO1.Ind1.stVal", ln.Ind1.stVal.fullName);
            Assert.Equal("CTRL/GGIO1.Ind1.stVal", ln.Ind1.stVal.fullNameNoPrefix);

            Assert.True(ln.Load(scl));
            Assert.True(ln.LoadShortAddress(scl));
            Assert.Equal("Breaker closed", ln.Ind1.description);
            Assert.Equal("0|0|0|0|7", ln.Ind1.stVal.sAddr);
            Assert.Equal(string.Empty, ln.Ind2.stVal.sAddr);

            // A user label changed in the SCL reaches the data attribute the logic shows.
            ComponentsCid.Ctrl(scl).LN.First(o => o.prefix == "BININ").DOI[0].desc = "Breaker open";
            ln.Ind1.SetDescription();
            Assert.Equal("Breaker open", ln.Ind1.stVal.parentDoiDescription);

            Assert.False(new BinaryInputs("2").LoadShortAddress(scl));
        }

        [Fact]
        public void HealthAndPositionStatesOfABreakerFindTheirInternalEvents()
        {
            Breaker breaker = new Breaker();

            HealthLogic health = new HealthLogic(breaker.EEHealth.stVal, LogicEventTables.InternalLogicIec61850NameToIndex);
            DbposLogic position = new DbposLogic(breaker.Pos.stVal, LogicEventTables.InternalLogicIec61850NameToIndex);

            // CB01/XCBR1.EEHealth.stVal[Ok|Warning|Alarm] and Pos.stVal[intermediate_state|off|on|bad_state].
            Assert.Equal(new[] { "EQ2049", "EQ2050", "EQ2051" }, health.internalEquations.Select(o => o.LogicVariable));
            Assert.Equal(new[] { "EQ2052", "EQ2054", "EQ2053", "EQ2055" }, position.internalEquations.Select(o => o.LogicVariable));
        }
    }
}
