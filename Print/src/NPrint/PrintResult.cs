using System.Collections.Generic;

namespace NPrint
{
    public class PrintResult
    {
        public bool Result = false;

        public string ResultMsg = string.Empty;

        /// <summary>
        /// Not initialized here, so stays null until a list is assigned.
        /// </summary>
        public List<string> ErrList;
    }
}
