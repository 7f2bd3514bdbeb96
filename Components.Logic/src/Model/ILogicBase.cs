/*
 * Contract for equatable logic objects that convert themselves into logic-base, input-selection
 * and equation lists.
 */
namespace Components.Logic.Model
{
    using System;
    using System.Collections.Generic;

    public interface ILogicBase : IEquatable<ILogicBase>
    {
        List<LogicBase> ToLogicBase();

        List<LogicBase> ToLogicInputSelection();

        List<LogicEquation> LogicEquations();
    }
}
