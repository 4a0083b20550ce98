using System;
using System.Threading.Tasks;
using Alritec.Framework.Plugin.Core;
using Alritec.FTaxBase;
using Alritec.Fwkp.BusinessObject;
using log4net;

namespace Alritec.Fwkp.Fpkj.DKFPPLXZ
{
    /// <summary>
    /// Batch download: reads the invoices the tax card holds for the current month into the
    /// program's invoice store. Invoices already stored are kept; one the card reports void is
    /// marked void in the store.
    /// </summary>
    public class InvoiceDownloader
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(InvoiceDownloader));

        /// <summary>The last download started (its result is the number of invoices added or changed).</summary>
        public static Task<int> Current { get; private set; }

        public void BeginDownload()
        {
            Current = Task.Run(() => Download());
        }

        public int Download()
        {
            int changed = 0;
            try
            {
                TaxCard card = TaxCardFactory.CreateTaxCard();
                DateTime clock = card.TaxClock;
                long count = card.GetInvCount(clock.Year, clock.Month);
                for (long i = 0; i < count; i++)
                {
                    InvDetail detail = card.GetInvDetail(i);
                    if (detail == null)
                    {
                        continue;
                    }
                    InvoiceRecord fpxx = new InvoiceRecord();
                    fpxx.RepairInv(detail, -1);
                    InvoiceRecord stored = InvoiceStore.Find(fpxx.fpdm, fpxx.fphm);
                    if (stored == null)
                    {
                        InvoiceStore.Save(fpxx);
                        changed++;
                    }
                    else if (fpxx.zfbz && !stored.zfbz)
                    {
                        stored.zfbz = true;
                        InvoiceStore.Save(stored);
                        changed++;
                    }
                }
                Logger.InfoFormat("downloaded {0} of {1} invoices", changed, count);
            }
            catch (Exception ex)
            {
                Logger.Error("batch download", ex);
            }
            return changed;
        }
    }
}
