using System;
using System.IO;
using log4net;
using Alritec.FTaxBase;
using Alritec.Framework.Plugin.Core.Util;

namespace Alritec.Framework.Plugin.Core.Registry
{
    /// <summary>
    /// The registration files (setting RegFilePath, default RegFile beside the program). A file
    /// counts only when it verifies against the issuer's key; that key does not ship with this
    /// build and none is made, so no file verifies and nothing is passed.
    /// </summary>
    public static class RegisterManager
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(RegisterManager));

        /// <summary>The error of the last failed check.</summary>
        public static string errCode = string.Empty;

        private static string RegFilePath
        {
            get { return PropertyUtil.GetValue("RegFilePath", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RegFile")); }
        }

        /// <summary>The verified registration files, sorted by their stop date against the card's clock.</summary>
        public static RegFileSetupResult SetupRegFile(TaxCard taxCard)
        {
            RegFileSetupResult result = new RegFileSetupResult();
            if (!Directory.Exists(RegFilePath))
            {
                return result;
            }
            foreach (string file in Directory.GetFiles(RegFilePath))
            {
                RegFileInfo info = Verify(file);
                if (info == null)
                {
                    continue;
                }
                if (new string(info.FileContent.StopDate).CompareTo(taxCard.GetCardClock().ToString("yyyyMMdd")) < 0)
                {
                    result.OutOfDateRegFiles.Add(info);
                }
                else
                {
                    result.NormalRegFiles.Add(info);
                }
            }
            return result;
        }

        /// <summary>The verified registration file of a kind, or null.</summary>
        public static RegFileInfo GetRegFileInfo(string kind)
        {
            string file = Path.Combine(RegFilePath, kind);
            return File.Exists(file) ? Verify(file) : null;
        }

        /// <summary>
        /// The session key opened with the key of the verified registration file of a kind; null
        /// (errCode set) when there is no verified file, which is always so here (see Verify).
        /// </summary>
        public static byte[] CheckRegFile(string kind, byte[] sessionKey, byte[] reserved)
        {
            GetRegFileInfo(kind);
            errCode = "RegFileInvalid";
            return null;
        }

        /// <summary>No verification key ships, so a file is never taken as verified.</summary>
        private static RegFileInfo Verify(string file)
        {
            logger.Warn("Registration file not verified: " + file);
            return null;
        }
    }
}
