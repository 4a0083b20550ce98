/*
 * Builds a print object that matches an invoice type tag, then previews the given header and data
 * strings through it, passing the isTaoDa flag on. Nothing happens when the configured invoice
 * version equals one specific version tag. The print object is kept in a field and replaced on
 * each call that gets past that check.
 */
using Alritec.Fwkp.Print;
using POSTAX;

namespace PrintBusiness
{
    /// <summary>
    /// 发票打印
    /// </summary>
    public class PrintModel
    {
        private IPrint printDialog = null;
        /// <summary>
        /// 打印预览
        /// </summary>
        /// <param name="tag">发票种类</param>
        /// <param name="left">头</param>
        /// <param name="right">数据</param>
        public void create_IP(string tag, string left, string right,bool isTaoDa=false)
        {
            // Returning here leaves printDialog holding whatever an earlier call stored in it.
            if (BaseDataConfig.MakeInvoiceVersion == POSInvoicePublic2.XTVERSIONTAG.ZZSNSR_VERSIONTAG) return;
            switch (tag)
            {
                case "10":
                    printDialog = FPModelPrint.Create("10", "000", 593803,true);
                    break;
                case "04":
                    printDialog = FPModelPrint.Create("04", "000", 593803,true);
                    break;
                case "11":
                    printDialog = FPModelPrint.Create("11", "000", 593803,true);
                    break;
                case "15":
                    printDialog = FPModelPrint.Create("15", "003", 59380300,true);
                    break;
                case "12":
                    printDialog = FPModelPrint.Create("12", "000", 593803,true);
                    break;
                case "99":
                    printDialog = new QDModelPrint("10", "000", 593803);
                    break;
                case "94":
                    string[] p = { "pl" };
                    printDialog = new HZFPSQDModelPrint(p);
                    break;
                // An unknown tag sets printDialog to null, so the preview step below is skipped
                // without raising an error.
                default:
                    printDialog = null;
                    break;
            }
            if (printDialog!=null)
            {
                printDialog.Preview(left, right,isTaoDa);
            }
        }
    }
}
