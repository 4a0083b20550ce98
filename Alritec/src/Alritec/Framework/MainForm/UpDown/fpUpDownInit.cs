/*
 * Sets up the invoice upload/download module: the constructor creates an invoice manager, a system
 * option object and a tax card. init() then makes sure the invoice table has its columns, replaces
 * both runtime record lists with empty ones, and refreshes the system options.
 */
using System;
using System.Collections.Generic;

using Alritec.Framework.Plugin.Core;
using Alritec.FTaxBase;
using TaxDeviceConfig;
using TaxInvoiceSync;
using InvoiceStatusStore;

namespace Alritec.Framework.MainForm.UpDown
{
    /// <summary>
    /// 初始化类
    /// </summary>
    public class fpUpDownInit
    {
        private InvoiceManager m_Init;
        private SystemOption m_SystemOption;
        private TaxCard m_taxCard;

        public fpUpDownInit()
        {
            m_Init = new InvoiceManager();
            m_SystemOption = new SystemOption();
            m_taxCard = TaxCardFactory.CreateTaxCard();
        }

        public void init()
        {
            // The columns are rebuilt when the table is missing or has fewer than ten columns.
            if (DataStore.InvoiceTable == null || DataStore.InvoiceTable.Columns.Count < 10)
            {
                m_Init.EnsureColumns();
            }

            // Every call to init discards any processed or pending records gathered before.
            RuntimeSettings.ProcessedRecords = new List<Dictionary<string, object>>();
            RuntimeSettings.PendingRecords = new List<Dictionary<string, object>>();

            m_SystemOption.UpdateSystemOption();
        }
    }
}
