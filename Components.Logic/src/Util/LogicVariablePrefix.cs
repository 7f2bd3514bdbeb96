namespace Components.Logic.Util
{
    /// <summary>
    /// Prefix of the generated variable name; outputs use DIGOUT, equations EQ by default.
    /// </summary>
    public enum LogicVariablePrefix
    {
        DIGIN,  // Module input
        DIGOUT, // Module output
        EQ, // Equation variable
        OUT, // Logic output display variables
        GOOSE, // GOOSE input logic bits
        UNKNOWN, // Unknown logic bits 
    }
}
