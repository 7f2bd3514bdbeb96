using System.Linq;
using Components.Logic.Model;
using Components.Logic.Util;
using Xunit;

namespace MU320Configurator.Tests.LogicPrograms
{
    /// <summary>
    /// The signals the input selection of an output offers for each group of its filter box.
    /// </summary>
    public class LogicFilterTests
    {
        [Fact]
        public void AllOffersEverySignalAndAGroupOnlyItsNodes()
        {
            BoardLogic logic = new BoardLogic("missing.st");

            Assert.Equal(4, LogicFilter.SelectEquations(logic.LnList, LogicPreFilters.ALL).Count);
            Assert.Equal(new[] { logic.Input(0), logic.Input(1) }, LogicFilter.SelectEquations(logic.LnList, LogicPreFilters.BINARY_IN));
            Assert.Empty(LogicFilter.SelectEquations(logic.LnList, LogicPreFilters.CONTROL));
        }
    }
}
