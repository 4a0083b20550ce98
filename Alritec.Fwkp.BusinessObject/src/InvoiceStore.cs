using System;
using System.Collections.Generic;
using System.IO;

namespace Alritec.Fwkp.BusinessObject
{
    /// <summary>
    /// The program's store of issued invoices, one serialised record per file
    /// (&lt;code&gt;_&lt;number&gt;.fp) in a folder beside the program (setting "InvoiceStorePath" overrides it).
    /// InvoiceHandler.SubmitInvoice writes it; the query and void screens read it.
    /// </summary>
    public static class InvoiceStore
    {
        private static string folder;

        public static string Folder
        {
            get
            {
                // The folder is resolved once and cached. Assigning null or "" through the setter
                // makes the next read look the setting up again.
                if (string.IsNullOrEmpty(folder))
                {
                    string setting = null;
                    // Any failure reading the setting falls back to the Invoices folder beside the
                    // program.
                    try
                    {
                        setting = Alritec.Framework.Plugin.Core.Util.PropertyUtil.GetValue("InvoiceStorePath");
                    }
                    catch (Exception)
                    {
                    }
                    folder = string.IsNullOrEmpty(setting) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Invoices") : setting;
                }
                return folder;
            }
            set
            {
                folder = value;
            }
        }

        private static string PathOf(string fpdm, string fphm)
        {
            // A null code or number becomes "". A second record with the same code and number
            // overwrites the first file.
            return Path.Combine(Folder, (fpdm ?? "") + "_" + (fphm ?? "") + ".fp");
        }

        public static void Save(InvoiceRecord fpxx)
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllBytes(PathOf(fpxx.fpdm, fpxx.fphm), fpxx.Seriealize());
        }

        public static InvoiceRecord Find(string fpdm, string fphm)
        {
            string path = PathOf(fpdm, fphm);
            return File.Exists(path) ? InvoiceRecord.DeSeriealize(File.ReadAllBytes(path)) : null;
        }

        /// <summary>All stored invoices, oldest file first.</summary>
        public static List<InvoiceRecord> All()
        {
            List<InvoiceRecord> list = new List<InvoiceRecord>();
            if (!Directory.Exists(Folder))
            {
                return list;
            }
            List<FileInfo> files = new List<FileInfo>(new DirectoryInfo(Folder).GetFiles("*.fp"));
            // Files are ordered by last write time, so saving a record again moves it to the end.
            files.Sort((a, b) => a.LastWriteTimeUtc.CompareTo(b.LastWriteTimeUtc));
            foreach (FileInfo file in files)
            {
                InvoiceRecord fpxx = InvoiceRecord.DeSeriealize(File.ReadAllBytes(file.FullName));
                // Records for which DeSeriealize returns null are left out of the list.
                if (fpxx != null)
                {
                    list.Add(fpxx);
                }
            }
            return list;
        }
    }
}
