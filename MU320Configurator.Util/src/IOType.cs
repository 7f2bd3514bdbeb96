using MU320Configurator.Util.Language;

namespace MU320Configurator.Util
{
    
    /// <summary>
    /// Enumeration of possible binary I/O types
    /// </summary>
    public enum IOType
    {
        /// <summary>
        /// Input if type
        /// </summary>
        Input,

        /// <summary>
        /// Output if type
        /// </summary>
        Output,

        /// <summary>
        /// GOOSE type
        /// </summary>
        Goose,

        // The names the callers use.
        BI = Input, BinaryInput = Input,
        BO = Output, BinaryOutput = Output,
        GOOSE = Goose, Gooseinput = Goose, TYPE_GOOSE_INPUT = Goose
    }
}
