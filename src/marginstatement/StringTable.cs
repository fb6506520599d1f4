using System.Collections.Generic;

namespace marginstatement
{
    public static class StringTable
    {
        private static readonly Dictionary<int, string> maStrings = new Dictionary<int, string>
        {
        };

        public static string Get(int tnId)
        {
            return maStrings[tnId];
        }
    }
}
