/*
 * Operator kinds for combining logic elements; UNKNOWN is listed last.
 */
namespace Components.Logic.Util
{
    public enum LogicOperator
    {
        AND,

        OR,

        NOT,

        UNKNOWN
    }
}
