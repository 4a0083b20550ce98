using System;
using Alritec.Fwkp.BusinessObject;

namespace Alritec.Fwkp.Fptk.Form
{
    /// <summary>
    /// Automatic import into the invoice-filling window for one kind, rate and special category,
    /// starting at the current code and number. Start and exit switch it on and off.
    /// </summary>
    public class AutoImport : System.Windows.Forms.Form
    {
        private readonly InvoiceType2 fplx;
        private readonly string slv;
        private readonly InvoiceCategory zyfplx;

        public AutoImport(InvoiceType2 fplx, string slv, InvoiceCategory zyfplx)
        {
            this.fplx = fplx;
            this.slv = slv;
            this.zyfplx = zyfplx;
        }

        public string CurFpdm { get; set; }

        public string CurFphm { get; set; }

        public object FPTKForm { get; set; }

        public bool Running { get; private set; }

        private void btnStart_Click(object sender, EventArgs e)
        {
            this.Running = true;
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            this.Running = false;
        }
    }
}
