using System;
using Alritec.Framework.Plugin.Core.Util;

namespace Alritec.Framework.Plugin.Core
{
    /// <summary>
    /// Where the framework's parts hand an error they catch: it is written to the log.
    /// </summary>
    public class ExceptionHandler
    {
        public static void HandleError(Exception ex)
        {
            LogUtil.GetLogger<ExceptionHandler>().Error(ex.Message, ex);
        }
    }
}
