/*
 * Contract for producing statement, variable-definition and output-statement text lines.
 */
namespace Components.Logic.Model
{
    using System.Collections.Generic;

    public interface ILogicSerializer
    {
        List<string> Statements();

        List<string> VariablesDefinition();

        List<string> OutputStatements();
    }
}
