using System.Collections.Generic;

namespace ProgramAssemblies
{
    /// <summary>Checks of the program's data.</summary>
    internal static class ValidateAssemblies
    {
        /// <summary>The two-digit province codes of the administrative division code (GB/T 2260).</summary>
        private static readonly HashSet<string> Regions = new HashSet<string>
        {
            "11", "12", "13", "14", "15", "21", "22", "23", "31", "32", "33", "34", "35", "36", "37",
            "41", "42", "43", "44", "45", "46", "50", "51", "52", "53", "54", "61", "62", "63", "64",
            "65", "71", "81", "82"
        };

        /// <summary>True when the first two digits of a region code name a province.</summary>
        internal static bool ValidateRegion(string prefix)
        {
            return prefix != null && Regions.Contains(prefix);
        }
    }
}
