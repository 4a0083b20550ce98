using System;

namespace Alritec.Framework.Plugin.Core
{
    /// <summary>
    /// A database call failed; the provider's error is the inner exception.
    /// </summary>
    public class DateBaseException : BaseException
    {
        public DateBaseException(string code, string message, string detail, Exception innerException)
            : base(code, message, detail, innerException)
        {
        }
    }
}
