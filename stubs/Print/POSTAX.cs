// Stands in for POSTAX (outside code): the edition the program was built for. The edition whose
// tag is ZZSNSR_VERSIONTAG shows no print preview; this stand-in runs the other edition.
namespace POSTAX
{
    public static class BaseDataConfig
    {
        public static POSInvoicePublic2.XTVERSIONTAG MakeInvoiceVersion = POSInvoicePublic2.XTVERSIONTAG.NONE;
    }

    public class POSInvoicePublic2
    {
        public enum XTVERSIONTAG
        {
            NONE,
            ZZSNSR_VERSIONTAG,
        }
    }
}
