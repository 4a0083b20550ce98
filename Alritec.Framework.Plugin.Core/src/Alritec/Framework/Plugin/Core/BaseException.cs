using System;

namespace Alritec.Framework.Plugin.Core
{
    /// <summary>
    /// The framework's own errors: an error code and a detail beside the message.
    /// </summary>
    public class BaseException : Exception
    {
        public string Code { get; private set; }

        public string Detail { get; private set; }

        public BaseException(string code, string message, string detail, Exception innerException)
            : base(message, innerException)
        {
            Code = code;
            Detail = detail;
        }
    }
}
