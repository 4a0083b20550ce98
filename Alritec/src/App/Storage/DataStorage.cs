/*
 * Holds two folders beside the application's base folder and writes XmlDocument objects into them.
 * The static constructor resolves SaveDirectory and DataDirectory and creates them unless the tax
 * disk TaxCard reports SoftVersion "1.0". SaveXml writes to SaveDirectory only after IsSaveAllowed
 * is switched on from its false default. SaveXmlToData writes to DataDirectory whenever it gets a
 * document, at the same path ResolvePath returns for that name. Failed saves are reported through
 * FileLogger.LogSafe and not thrown.
 */
using System;
using System.Xml;
using System.IO;
using App.Logging;

namespace App.Storage
{
    static class DataStorage
    {
        /// <summary>
        /// 输出报文内容：
        /// *非必要不打开报文内容输出开关
        /// </summary>
        internal static string SaveDirectory;

        /// <summary>
        /// 反馈内容保存路径
        /// </summary>
        internal static string DataDirectory;

        /// <summary>
        /// 是否输出报文,默认false
        /// </summary>
        internal static bool IsSaveAllowed;
        static DataStorage()
        {
            // CreateDirectory returns a DirectoryInfo for the existing base folder, and its Parent
            // is used, e.g. a base of C:\App\bin\ gives C:\App\xmlTest and C:\App\InTest.
            SaveDirectory = System.IO.Directory.CreateDirectory(System.AppDomain.CurrentDomain.BaseDirectory).Parent.FullName + "\\xmlTest";
            DataDirectory = System.IO.Directory.CreateDirectory(System.AppDomain.CurrentDomain.BaseDirectory).Parent.FullName + "\\InTest";
            IsSaveAllowed = false;
            Alritec.FTaxBase.TaxCard TaxCard = Alritec.FTaxBase.TaxCard.CreateInstance(Alritec.FTaxBase.CTaxCardType.TaxDisk);
            if (TaxCard == default || !"1.0".Equals(TaxCard.SoftVersion))
            {
                if (!Directory.Exists(SaveDirectory))
                {
                    Directory.CreateDirectory(SaveDirectory);
                }
                if (!Directory.Exists(DataDirectory))
                {
                    Directory.CreateDirectory(DataDirectory);
                }
            }
        }
        /// <summary>
        /// (*报文输出配置专用接口)
        /// 保存xml文件
        /// </summary>
        internal static void SaveXml(XmlDocument xmlDoc, string fileName)
        {
            Alritec.FTaxBase.TaxCard TaxCard = Alritec.FTaxBase.TaxCard.CreateInstance(Alritec.FTaxBase.CTaxCardType.TaxDisk);
            if (TaxCard != default && "1.0" == TaxCard.SoftVersion)
            {
                return;
            }

            //决定报文是否需要输出
            if (null == xmlDoc || !IsSaveAllowed)
            {
                return;
            }
            String file_path = string.Empty;
            // The name is kept unchanged when ".xml" appears anywhere in it, not only at the end:
            // "a.xml.bak" stays as it is while "report" becomes "report.xml". A null fileName
            // throws here, outside the try.
            if (fileName.LastIndexOf(".xml") > -1)
            {
                file_path = SaveDirectory + "\\" + fileName;
            }
            else
            {
                file_path = SaveDirectory + "\\" + fileName + ".xml";
            }

            if (string.IsNullOrEmpty(file_path))
            {
                return;
            }
            try
            {
                xmlDoc.Save(file_path);
            }
            catch (System.Exception exp)
            {
                FileLogger.LogSafe("文件" + file_path + "未保存:" + exp.ToString());
            }
        }

        /// <summary>
        /// (*报文输出配置专用接口)
        /// 获取文件路径
        /// </summary>
        internal static string ResolvePath(string fileName)
        {
            string strpath = string.Empty;
            // Also accepts ".txt" and only computes the path, creating nothing; the rule matches
            // SaveXmlToData, so both give the same path for a name.
            if (fileName.LastIndexOf(".xml") > -1 || fileName.LastIndexOf(".txt") > -1)
            {
                strpath = DataDirectory + "\\" + fileName;
            }
            else
            {
                strpath = DataDirectory + "\\" + fileName + ".xml";
            }
            if (string.IsNullOrEmpty(strpath))
            {
                return "";
            }
            return strpath;
        }

        /// <summary>
        /// (*报文输出配置专用接口)
        /// 保存文件
        /// </summary>
        internal static void SaveXmlToData(XmlDocument xmlDoc, string fileName)
        {
            // Unlike SaveXml, neither IsSaveAllowed nor the tax card version is checked, so any
            // non-null document is written.
            if (null == xmlDoc)
            {
                return;
            }
            string strpath = string.Empty;
            if (fileName.LastIndexOf(".xml") > -1 || fileName.LastIndexOf(".txt") > -1)
            {
                strpath = DataDirectory + "\\" + fileName;
            }
            else
            {
                strpath = DataDirectory + "\\" + fileName + ".xml";
            }
            if (string.IsNullOrEmpty(strpath))
            {
                return;
            }
            try
            {
                xmlDoc.Save(strpath);
            }
            catch (System.Exception exp)
            {
                FileLogger.LogSafe("文件" + strpath + "未保存:" + exp.ToString());
            }
        }
    }
}
