/*
 * Declares two exception types carrying only a message; FunctionLoadException is thrown while
 * reading plugin configuration.
 */
using System;

namespace LoadErrors
{
    internal class FunctionLoadException : Exception
    {
        public FunctionLoadException(string message) : base(message)
        {
        }
    }
}

namespace ErrorTypes
{
    internal class PlugInException : Exception
    {
        public PlugInException(string message) : base(message)
        {
        }
    }
}
