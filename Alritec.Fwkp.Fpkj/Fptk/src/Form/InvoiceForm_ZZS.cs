using System.Windows.Forms;
using Alritec.Fwkp.BusinessObject;

namespace Alritec.Fwkp.Fptk.Form
{
    /// <summary>The VAT invoice-filling window: holds the invoice being filled for a kind, code and number.</summary>
    public class InvoiceForm_ZZS : System.Windows.Forms.Form
    {
        private Invoice _fpxx;

        internal InvoiceForm_ZZS(string fplx, string fpdm, string fphm)
        {
            this._fpxx = new Invoice(false, false, false, (InvoiceType2)System.Enum.Parse(typeof(InvoiceType2), fplx, true), null, "");
            this._fpxx.InvoiceCode = fpdm;
            this._fpxx.InvoiceNumber = fphm;
            this.Text = fpdm + " " + fphm;
        }
    }
}
