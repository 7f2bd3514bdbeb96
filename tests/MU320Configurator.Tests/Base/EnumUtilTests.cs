using System.Collections.Generic;
using Components.Logic.Model;
using Components.Logic.Util;
using Xunit;

namespace MU320Configurator.Tests.Base
{
    public class EnumUtilTests
    {
        /// <summary>
        /// LogicFilter keys its table by EnumUtil.Enumerators of LogicPreFilters, where NONE aliases
        /// ALL: each value must come once, or the filter cannot start.
        /// </summary>
        [Fact]
        public void LogicFilterStartsOnAnEnumWithAnAlias()
        {
            Assert.Empty(LogicFilter.SelectLnLogics(new List<AbstractLnLogic>(), LogicPreFilters.GOOSE));
        }
    }
}
