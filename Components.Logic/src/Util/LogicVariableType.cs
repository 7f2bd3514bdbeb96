/*
 * Data types for logic variables. Only BOOL is defined, so it is also the default.
 */
namespace Components.Logic.Util
{
    public enum LogicVariableType
    {
        BOOL
    }
}
