/*
 * Holds assembly-wide settings as static fields of one internal struct: numeric limits, version
 * numbers, label strings, per-category heading lines for invoice item tables, and a set of string
 * lists. No field is const or readonly, so any code in the assembly reads and may reassign the
 * same single copy. The lists gather entries shared by all callers until something removes them.
 * Nothing beyond the field initializers sets up or checks these values, and those initializers run
 * before the type's static fields are first used.
 */
using System.Collections.Generic;
using Alritec.Fwkp.BusinessObject;

namespace AppConfiguration
{
    /// <summary>
    /// Declared as a struct but with no instance fields, so an instance carries no data and every
    /// member is reached through the type name.
    /// </summary>
    internal struct ConfigConstants
    {
        #region Constant
        /// <summary>
        /// The zero amount that sums start from and amounts are compared with.
        /// </summary>
        internal static string BaseResourcePath = "0";
        internal static int DefaultBatchSize = 20;

        /// <summary>
        /// Five limits share the value 100, but each is its own field, so reassigning one leaves
        /// the other four unchanged.
        /// </summary>
        internal static int MaxItemsPerPage = 100;
        internal static int MaxRetryAttempts = 100;
        internal static int RetryDelaySeconds = 100;
        internal static int TimeoutSeconds = 100;
        internal static int MaxConcurrentJobs = 100;

        internal static int HeaderFieldCount = 8;
        /// <summary>
        /// Holds 246, the sum 226 + 20.
        /// </summary>
        internal static int ChecksumLength = 226 + 20;
        /// <summary>
        /// Holds 145, the sum 81 + 64.
        /// </summary>
        internal static int BufferSizeKb = 81 + 64;
        internal static int DefaultPortNumber = 9999;
        internal static int AlternatePortNumber = 10009;
        internal static int MaxUploadSizeKb = 2000;
        internal static int TaxRateDigits = 18;

        internal static int DecimalPlaces = 12;
        /// <summary>
        /// Minimum and maximum are both 80, so a check using the pair as a range accepts only a
        /// length of exactly 80.
        /// </summary>
        internal static int MinPasswordLength = 80;
        internal static int MaxPasswordLength = 80;
        internal static int SessionTimeoutMinutes = 90;
        internal static int MaxLineItems = 200;
        internal static int MaxNameLength = 30;
        internal static int SerialPrefixLength = 8;
        internal static int CodeLength = 20;
        internal static int MaxRemarkLength = 40;
        internal static int MaxAddressLength = 60;
        internal static int HashLength = 32;
        internal static int MaxDescriptionLength = 50;
        internal static int TokenLength = 36;
        internal static int SaltLength = 32;
        internal static int MaxQuantityDigits = 50;
        internal static int DateFieldLength = 23;
        internal static int MaxTaxIdLength = 80;
        internal static int BankAccountLength = 40;
        internal static int MaxBankNameLength = 80;
        internal static int MaxContactLength = 80;
        internal static int EmailMaxLength = 40;
        internal static int MinDigits = 8;

        internal static int ListShiftPoints = 12;
        internal static int ReadBufferSize = 100;
        internal static int WriteBufferSize = 100;
        internal static int MaxFileSizeKb = 230;
        internal static int MaxRowsPerSheet = 20;
        internal static int MaxColumnsPerSheet = 20;
        internal static int MaxSheetNameLength = 20;
        internal static int MaxInvoiceNoLength = 92;
        internal static int TaxCodeDigits = 12;
        internal static int PostalCodeLength = 10;
        internal static int DetailColumnSpacing = 22;
        internal static int MaxProductNameLength = 40;

        internal static string PrimaryTemplateName = "";
        internal static string SecondaryTemplateName = "";
        internal static string ReportTitle = "";
        internal static string ReportFooter = "";

        internal static int MaxSearchResults = 15;
        internal static int MaxExportRows = 20;
        internal static int ImportBatchSize = 15;
        internal static int PreviewRowCount = 20;
        internal static int DecimalScale = 11;
        internal static int RoundingMode = 2;
        internal static int MaxHistoryDays = 18;
        /// <summary>
        /// -1 lies outside every zero-based index range, so it cannot collide with a real position
        /// such as 0.
        /// </summary>
        internal static int NoSelectionIndex = -1;
        internal static int MaxPrintCopies = 18;
        internal static int PrintMarginMm = 5;
        internal static int DefaultPrintCopies = 3;
        internal static int MaxCompanyNameLength = 22;
        internal static int MaxTitleLength = 80;
        internal static int ShortFieldLength = 20;
        internal static int MaxEntryLength = 72;
        internal static int CheckDigitLength = 22;
        internal static int MaxAttachmentNameLength = 80;
        internal static int ExtraFieldLength = 20;
        internal static int CountryCodeLength = 20;
        internal static int MaxReasonLength = 20;
        internal static int MaxNoteLength = 40;
        internal static int CustomerCodeLength = 23;
        internal static int MaxSupplierNameLength = 60;
        internal static int MaxGoodsNameLength = 80;
        internal static int MaxSpecLength = 80;
        internal static int UnitCodeLength = 20;
        internal static int MaxUnitNameLength = 80;
        internal static int MaxTaxItemLength = 120;
        internal static int RateCodeLength = 20;
        internal static int MaxCategoryLength = 80;
        internal static int TerminalCodeLength = 20;
        internal static int MaxOperatorNameLength = 120;
        internal static int MaxStoreNameLength = 80;
        internal static int StoreCodeLength = 20;
        internal static int MaxLogLineLength = 230;
        internal static int LogIndexLength = 20;
        internal static int ErrorCodeLength = 19;
        internal static int MinorVersion = 4;
        internal static int ReservedFieldLength = 20;
        internal static int MaxEmptyLines = 50;
        /// <summary>
        /// Has no initializer, so it holds the int default 0 until assigned.
        /// </summary>
        internal static int ReservedOffset;
        internal static int MajorVersion = 4;
        /// <summary>
        /// These six values name, in order, the same columns as the first six headings of the SNY
        /// line in InvoiceTypeLabels: name, spec, unit, quantity, price and tax rate.
        /// </summary>
        internal static string ConfigFileName = "CommodityName";
        internal static string LicenseFileName = "Spec";
        internal static string ProtocolSuffix = "Unit";
        internal static string ServerAddressLabel = "Quantity";
        internal static string ClientIdentifier = "Price";
        internal static string DefaultUserAgent = "TaxRate";
        /// <summary>
        /// Maps four categories to space-separated heading lines. RLY has seven headings, with a
        /// business-mode column and a tax-included amount in place of the tax columns. Both _DDZG
        /// lines add a deduction tax amount. RLY_DDZG puts unit price before quantity, the reverse
        /// of the other three lines. Looking up any other category through the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public static Dictionary<InvoiceCategory, string> InvoiceTypeLabels = new Dictionary<InvoiceCategory, string> {
            { InvoiceCategory.SNY, "商品名称 规格型号 计量单位 数量 单价 金额 税率 税额" },
            { InvoiceCategory.SNY_DDZG,"商品名称 规格型号 计量单位 数量 单价 金额 税率 税额 抵扣税额"},
            { InvoiceCategory.RLY, "商品名称 规格型号 计量单位 经营方式 数量 单价 含税金额" },
            { InvoiceCategory.RLY_DDZG,"商品名称 规格型号 计量单位 单价 数量  金额 税率 税额 抵扣税额" }
        };
        #endregion

        #region Static
        // The name marker of a return-document line ("退单"); empty, it matched every line.
        internal static string InvoiceTypeSpecialLabel = "退单", EmptyValueText = "", NotAvailableText = "", BlankText = "";
        /// <summary>
        /// An array of exactly three elements: its elements can be replaced, but its length stays
        /// three.
        /// </summary>
        internal static string[] DefaultReplacements = { "", "", "" };
        /// <summary>
        /// Each of the eight lists below starts empty. Because they are static, entries one caller
        /// adds stay visible to every later caller until removed.
        /// </summary>
        internal static List<string> PendingItems = new List<string>();
        internal static List<string> SkippedItems = new List<string>();
        internal static List<string> FailedItems = new List<string>();
        internal static List<string> ExcludedItems = new List<string>();
        internal static List<string> WarningMessages = new List<string>();
        internal static List<string> ErrorMessages = new List<string>();
        internal static List<string> InfoMessages = new List<string>();
        internal static List<string> ImportedFileNames = new List<string>();
        internal static string CompletedLabel = "";
        internal static string FallbackLabel = "YOUR_32_CHAR_KEY_PLACEHOLDER_000";
        // Line and header limits the files read and no fragment declared.
        internal static string ZeroValue = "0";
        internal static int AmountFormat = 2;
        internal static int AmountIntegerDigits = 14;
        internal static int AmountMaxLength = 18;
        internal static int TaxAmountMaxLength = 18;
        internal static int QuantityMaxLength = 20;
        internal static int PriceMaxLength = 20;
        internal static int ValueDecimals = 15;
        internal static int QuantityDecimals = 8;
        internal static int PriceDecimals = 8;
        internal static string BlankItemName = "";
        internal static string DefaultUnit = "";
        /// <summary>
        /// Starts with no entries, so the indexer throws KeyNotFoundException for every category
        /// until entries are added at run time.
        /// </summary>
        internal static Dictionary<InvoiceCategory, string> CategorySuffixes = new Dictionary<InvoiceCategory, string>();
        internal static int BuyerAddressLength = 100;
        internal static int BuyerPhoneLength = 100;
        internal static int SellerPhoneLength = 100;
        internal static int ShortNameLength = 20;
        internal static int SeatCount = 20;
        #endregion
    }
}
