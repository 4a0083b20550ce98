/*
 * COM contract exposing three operations; TaxCancelCom implements it, each returning a status
 * string.
 */
using System.Runtime.InteropServices;

namespace TaxCancelCom
{
    [GuidAttribute("FF496AC0-9CDA-49FC-B4D3-5339C87C5D67")]
    [ComVisible(true)]
    public interface IMyClass
    {
        string TaxCancel(string[] paras);

        string StartAutoImport(string fplx);

        string ExitAutoImport();
    }
}
