/*
 * Command that, when run, starts a download through InvoiceDownloader, and is valid only for a tax
 * card in Fwq mode whose QYLX.ISTDQY is false.
 */
using System.Windows.Forms;
using Alritec.Framework.Plugin.Core.Command;
using Alritec.Framework.Plugin.Core;
namespace Alritec.Fwkp.Fpkj.DKFPPLXZ
{
    public class Entry : AbstractCommand
    {
        protected override void RunCommand()
        {
            InvoiceDownloader plxzModule = new InvoiceDownloader();
            plxzModule.BeginDownload();
        }

        protected override bool SetValid()
        {
            bool tdqyFlag = false;
            var tmpTaxCard = TaxCardFactory.CreateTaxCard();
            // Both checks must hold, so any other mode gives false.
            tdqyFlag = (tmpTaxCard.TaxMode == FTaxBase.CTaxCardMode.Fwq)
                && (!tmpTaxCard.QYLX.ISTDQY);
            return tdqyFlag;
        }
    }
}
