/*
 * Named filter categories. ALL is first, so it is the enum's default value.
 */
namespace Components.Logic.Util
{
    public enum LogicPreFilters
    {
        ALL,

        BINARY_IN,

        GOOSE,

        XCBR,

        XSWI,

        SIMG,

        SIML,

        CONTROL
    }
}
