using System;
using System.Collections.Generic;
using System.IO;
using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.Util;
using Stubs.TaxServer;
using TaxDeviceConfig;

namespace Tests.Services
{
    /// <summary>
    /// A tax-server stand-in on 127.0.0.1 (its data file registering the device's taxpayer or
    /// not), a fresh database file and empty job queues, as fpUpDownInit.init() leaves them.
    /// </summary>
    public abstract class BackEndFixture : IDisposable
    {
        /// <summary>
        /// This per-test directory holds the database and the server data file, and Dispose deletes
        /// it.
        /// </summary>
        protected readonly string Dir = Path.Combine(Path.GetTempPath(), "services-" + Guid.NewGuid().ToString("N"));
        protected TaxServer Server;

        /// <summary>
        /// These are read before the constructor changes them, so Dispose can restore both global
        /// settings.
        /// </summary>
        private readonly string dbFile = PropertyUtil.GetValue("DB_FILE", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Alritec.db"));
        private readonly string serverUrl = PropertyUtil.GetValue("TaxServerUrl", "http://127.0.0.1:8088/");

        protected BackEndFixture()
        {
            Directory.CreateDirectory(Dir);
            // DB_FILE must be repointed before EnsureColumns, so the columns are set up in the
            // fresh file.
            PropertyUtil.SetValue("DB_FILE", Path.Combine(Dir, "Alritec.db"));
            new TaxInvoiceSync.InvoiceManager().EnsureColumns();
            // The table and queues are static, so leftovers from earlier tests are cleared.
            InvoiceStatusStore.DataStore.InvoiceTable.Rows.Clear();
            RuntimeSettings.ProcessedRecords = new List<Dictionary<string, object>>();
            RuntimeSettings.PendingRecords = new List<Dictionary<string, object>>();
        }

        protected void StartServer(bool taxpayerRegistered)
        {
            StartServer(taxpayerRegistered, "2");
        }

        /// <param name="productType">The product type code (cplxDm) of the server's options.</param>
        protected void StartServer(bool taxpayerRegistered, string productType)
        {
            // When the taxpayer is registered, the data file carries this card's tax code.
            // Otherwise it carries a code the card does not have.
            string taxCode = TaxCardFactory.CreateTaxCard().TaxCode;
            string data = Path.Combine(Dir, "TaxServerData.xml");
            // The path is relative to the test output folder. The Replace calls only work while
            // the template still contains exactly these elements.
            File.WriteAllText(data, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../stubs/TaxServer/TaxServerData.xml"))
                .Replace("<Taxpayer>110101200012345678</Taxpayer>", "<Taxpayer>" + (taxpayerRegistered ? taxCode : "000000000000000") + "</Taxpayer>")
                .Replace("<cplxDm>2</cplxDm>", "<cplxDm>" + productType + "</cplxDm>"));
            Server = new TaxServer(data);
            Server.Start();
            PropertyUtil.SetValue("TaxServerUrl", Server.Url + "/");
        }

        public void Dispose()
        {
            if (Server != null)
            {
                Server.Dispose();
            }
            // The SQLite connection is released before the directory holding its file is deleted.
            Alritec.Framework.Dao.BaseDAOFactory.GetBaseDAOSQLite().ClearResource();
            PropertyUtil.SetValue("DB_FILE", dbFile);
            PropertyUtil.SetValue("TaxServerUrl", serverUrl);
            Directory.Delete(Dir, true);
        }
    }
}
