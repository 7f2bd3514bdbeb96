using System.Collections.Generic;

namespace Components.Communication.Util
{
    public static class Constants
    {
        /// <summary>
        /// Parity setting (N, O, E, M, S) to the parity number of the Kermit serial settings.
        /// </summary>
        public static readonly Dictionary<string, int> Parity = new Dictionary<string, int>()
        {
            { "N", 0 },
            { "O", 1 },
            { "E", 2 },
            { "M", 3 },
            { "S", 4 }
        };
    }
}
