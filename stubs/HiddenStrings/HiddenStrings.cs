// Stand-in for the program's hidden-string tables (see README, "Stand-ins").
// Every table class in this folder answers through this one implementation: a string is a
// placeholder made from its id alone, and a flag is read from the one table of set ids below.
// Nothing is decoded.
using System.Collections.Generic;

namespace Stubs
{
    public static class HiddenStrings
    {
        static HiddenStrings()
        {
            PlaceholderEncodingProvider.Register();
        }

        /// <summary>The placeholder text of a hidden string: "S" and the decimal id.</summary>
        public static string Text(int id)
        {
            return "S" + id;
        }

        /// <summary>
        /// Ids that are set, per table. An id is set where the job's own work lies behind
        /// <c>if (flag)</c>, clear where it lies behind <c>if (!flag)</c> or <c>if (flag) return</c>.
        /// </summary>
        private static readonly HashSet<string> SetIds = new HashSet<string>
        {
            "StringTable:156",   // InvManagNavForm: buttons enabled from the permitted functions
            "StringTable:144",   // MainMenuForm: buttons enabled from the menu titles
            "StringTable:148",   // MainMenuForm.Designer: InitializeComponent body
            "StringTable:632",   // InvoiceUploader: upload document built
            "StringTable:776",   // SyncTasks: if (!flag) return
            "StringTable:780",   // SyncTasks: if (!flag) return
            "StringTable:788",   // SyncTasks: processed records reported
            "StringTable:716",   // InvoiceXmlService (0x2CC): document read
            "StringTable:700",   // InvoiceTaskProcessor: task processed
            "StringTable:768",   // TaxCardRepository: invoices exported
            "LocalizedStrings:680", // FaPiaoChaXun_FPFZ: grid columns built
            "ResourceStrings:536",  // TaxCard.IntegrityAndClose.cs VerifyAssemblyIntegrity: hashes checked
            "MessageTable:292",  // Invoice.HeaderProperties: buyer tax code checked
            "MessageTable:280",  // Invoice.HeaderProperties: seller tax code checked
            "MessageTable:204",  // Invoice.TaxRates: standard rates loaded
            "MessageTable:208",  // Invoice.TaxRates: other rates loaded
            "MessageTable:216",  // Invoice.TaxRates: rate limits applied
            "StringLookup:352",  // InvoiceHandler.UploadThreads: upload run
            "StringLookup:356",  // InvoiceHandler.UploadThreads: second upload run
            // Clear (work behind !flag or after "if (flag) return"): StringTable 160, 636, 640,
            // 772, 784, 712, 720; LocalizedStrings 692; ResourceStrings 292; MessageTable 184,
            // 248, 252, 256, 260, 284, 288, 200, 212; StringLookup 220, 224, 228, 276.
        };

        public static bool Flag(string table, int id)
        {
            return SetIds.Contains(table + ":" + id);
        }
    }
}
