// The COM caller's part: inside the running client (which has loaded its framework), a caller
// creates the object of ProgId "TaxCancelCom" and calls TaxCancel(kind, code, number, reason).
// Here the class is created directly; the invoice to void is the one given on the command line,
// or 1100241130/1001 from the program's invoice store.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        // The client process has the framework loaded; TaxCancel looks it up among the loaded assemblies.
        Console.WriteLine(typeof(Alritec.Framework.Plugin.Core.Service.ServiceFactory).Assembly.GetName().Name);
        string fpdm = args.Length > 0 ? args[0] : "1100241130";
        string fphm = args.Length > 1 ? args[1] : "1001";
        TaxCancelCom.IMyClass com = new TaxCancelCom.TaxCancelCom();
        string result = com.TaxCancel(new string[] { "0", fpdm, fphm, "example" });
        Console.WriteLine("TaxCancel {0} {1}: {2}", fpdm, fphm, result);
        return result == "true" ? 0 : 1;
    }
}
