using System.Linq;
using Components.IEC61850.Base;
using Components.Logic.Model;
using MU320Configurator.Model;
using MU320Configurator.Util;
using Xunit;

namespace MU320Configurator.Tests.ComponentModels
{
    /// <summary>
    /// A logical node of the logic (the model's LNBase nodes) tied to its node in the loaded SCL:
    /// the names the logic writes, the description (user label) and the short address of each
    /// data object.
    /// </summary>
    public class LNBaseTests : ComponentsCid
    {
        [Fact]
        public void DataObjectsAreNamedAndReadFromTheirNode()
        {
            OpenSCL.Object scl = Load();
            Bininggio ln = new Bininggio("CTRL", "1");
            SpsDOI ind1 = (SpsDOI)ln.GetDOList()[0];
            SpsDOI ind3 = (SpsDOI)ln.GetDOList()[2];

            Assert.Equal("Ind1", ind1.name);
            Assert.Equal("CTRL/BININGGIO1.Ind1.stVal", ind1.stVal.fullName);
            Assert.Equal("CTRL/GGIO1.Ind1.stVal", ind1.stVal.fullNameNoPrefix);

            Assert.True(ln.Load(scl));
            Assert.True(ln.LoadShortAddress(scl));
            Assert.Equal("Input 1", ind1.description);
            Assert.Equal("BI1", ind1.stVal.sAddr);
            // Ind3 has no node in the SCL.
            Assert.Equal(string.Empty, ind3.stVal.sAddr);

            // A user label changed in the SCL reaches the data attribute the logic shows.
            Ctrl(scl).LN.First(o => o.prefix == "BININ").DOI[0].desc = "Breaker open";
            ind1.SetDescription();
            Assert.Equal("Breaker open", ind1.stVal.parentDoiDescription);

            Assert.False(new Bininggio("CTRL", "2").LoadShortAddress(scl));
        }

        [Fact]
        public void HealthAndPositionStatesOfABreakerFindTheirInternalEvents()
        {
            Xcbr breaker = new Xcbr("CB01", "1");

            HealthLogic health = new HealthLogic(breaker.EEHealth.stVal, LogicEventTables.InternalLogicIec61850NameToIndex);
            DbposLogic position = new DbposLogic(breaker.Pos.stVal, LogicEventTables.InternalLogicIec61850NameToIndex);

            // CB01/XCBR1.EEHealth.stVal[Ok|Warning|Alarm] and Pos.stVal[intermediate_state|off|on|bad_state].
            Assert.Equal(new[] { "EQ2049", "EQ2050", "EQ2051" }, health.internalEquations.Select(o => o.LogicVariable));
            Assert.Equal(new[] { "EQ2052", "EQ2054", "EQ2053", "EQ2055" }, position.internalEquations.Select(o => o.LogicVariable));
        }
    }
}
