using System.Text.RegularExpressions;

namespace Components.IEC61850.Util
{
    public static class Utility
    {
        /// <summary>
        /// Number of an indication DO: "Ind12" gives 12. A name without digits after "Ind" gives 0.
        /// </summary>
        public static int GetIndIndex(string name)
        {
            Match match = Regex.Match(name ?? string.Empty, @"Ind([0-9]+)");
            int index;

            return match.Success && int.TryParse(match.Groups[1].Value, out index) ? index : 0;
        }
    }
}
