using Alritec.FTaxBase;
using System;
using System.IO;

namespace App.Maintenance
{
    /// <summary>
    /// 日志管理类
    /// </summary>
    class LogFileRotator
    {
        /// <summary>
        /// 清理日志
        /// </summary>
        public void RotateLogIfLarge()
        {
            try
            {
                Alritec.FTaxBase.TaxCard TaxCard = Alritec.FTaxBase.TaxCard.CreateInstance(Alritec.FTaxBase.CTaxCardType.TaxDisk);
                if (TaxCard != default && "1.0" == TaxCard.SoftVersion)
                {
                    return;
                }

                // The log FileLogger writes.
                string path = App.Logging.FileLogger.LogFilePath;
                if (File.Exists(path))
                {
                    FileInfo info = new FileInfo(path);
                    // Rotation threshold: 20 * 1024 * 1024 = 20,971,520 bytes.
                    if (info.Length > 20 * 1024 * 1024)// 20MB
                    {
                        // Renamed with a timestamp suffix, e.g. Alritec.exe_PbLog.txt_20240131093000; a second
                        // rotation in the same second makes MoveTo throw and is swallowed.
                        info.MoveTo(path+"_"+DateTime.Now.ToString("yyyyMMddHHmmss"));
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }
                        File.Create(path).Close();
                    }
                }
            }
            catch (System.Exception exp)
            {
            }
        }
    }
}
