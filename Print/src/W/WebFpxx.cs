/*
 * Plain data holders for a response envelope and its invoice line items, each exposing public
 * get/set properties over private backing fields, a shape that serializers binding by property
 * name can fill. WebFpxx carries status, msg and one PrintBusiness.InvoiceData, while WebFpxx_PLDY
 * carries the same status and msg with an array of them. detail holds one line item, with most
 * values kept as strings and number, price and taxFreePrice as decimals. No type validates or
 * converts anything, and every property returns exactly what was last set.
 */
using Print;
using data = PrintBusiness.InvoiceData;

namespace W
{
    /// <summary>
    /// Envelope for a single invoice: status and msg describe the outcome, and data holds the
    /// payload, which stays null until it is set.
    /// </summary>
    public class WebFpxx
    {
        private data dataField;

        private string msgField;

        private string statusField;

        /// <summary>
        /// The property is named data and typed by the data alias; in type positions only types are
        /// looked up, so the name there resolves to PrintBusiness.InvoiceData.
        /// </summary>
        public data data
        {
            get
            {
                return this.dataField;
            }
            set
            {
                this.dataField = value;
            }
        }

        public string msg
        {
            get
            {
                return this.msgField;
            }
            set
            {
                this.msgField = value;
            }
        }

        /// <summary>
        /// Kept as text, and nothing here checks it against any success value, so that check is
        /// left to whoever reads the envelope.
        /// </summary>
        public string status
        {
            get
            {
                return this.statusField;
            }
            set
            {
                this.statusField = value;
            }
        }
    }

    /// <summary>
    /// Same envelope as WebFpxx but with an array payload, which is null until it is set and may be
    /// empty.
    /// </summary>
    public class WebFpxx_PLDY
    {

        private string msgField;

        private string statusField;

        private data[] dataField;

        public string msg
        {
            get
            {
                return this.msgField;
            }
            set
            {
                this.msgField = value;
            }
        }

        public string status
        {
            get
            {
                return this.statusField;
            }
            set
            {
                this.statusField = value;
            }
        }

        /// <summary>
        /// Returns the stored array reference itself, so changes a caller makes to its elements are
        /// seen by every holder of this object.
        /// </summary>
        public data[] data
        {
            get
            {
                return this.dataField;
            }
            set
            {
                this.dataField = value;
            }
        }
    }
    /// <summary>
    /// One invoice line item; each property is stored on its own, and nothing ties the values
    /// together, so amounts, tax and rate need not agree with each other.
    /// </summary>
    public class detail
    {

        private string addedValueTaxMgrField;

        private string containTaxField;

        private string deductionsField;

        private string goodsCodeField;

        private string goodsCodeAbbField;

        private string goodsNameField;

        private string idField;

        private string incentivesFlagField;

        private string indexField;

        private string invoiceIdField;

        private string invoiceLinePropertyField;

        /// <summary>
        /// number, price and taxFreePrice are decimals, so a value that was never set reads as 0
        /// instead of null and cannot be told apart from a real zero; the string fields stay null
        /// instead.
        /// </summary>
        private decimal numberField;

        private decimal priceField;

        private string selfCodeField;

        private string specAndTypesField;

        private string taxField;

        /// <summary>
        /// The amounts here are strings, so they keep whatever formatting the source used and have
        /// to be parsed before any arithmetic.
        /// </summary>
        private string taxAmountField;

        private string taxFreeAmountField;

        private decimal taxFreePriceField;

        private string taxRateField;

        private string unitField;

        private string zeroTaxRateFlagField;

        public string addedValueTaxMgr
        {
            get
            {
                return this.addedValueTaxMgrField;
            }
            set
            {
                this.addedValueTaxMgrField = value;
            }
        }

        public string containTax
        {
            get
            {
                return this.containTaxField;
            }
            set
            {
                this.containTaxField = value;
            }
        }

        public string deductions
        {
            get
            {
                return this.deductionsField;
            }
            set
            {
                this.deductionsField = value;
            }
        }

        public string goodsCode
        {
            get
            {
                return this.goodsCodeField;
            }
            set
            {
                this.goodsCodeField = value;
            }
        }

        public string goodsCodeAbb
        {
            get
            {
                return this.goodsCodeAbbField;
            }
            set
            {
                this.goodsCodeAbbField = value;
            }
        }

        public string goodsName
        {
            get
            {
                return this.goodsNameField;
            }
            set
            {
                this.goodsNameField = value;
            }
        }

        public string id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        public string incentivesFlag
        {
            get
            {
                return this.incentivesFlagField;
            }
            set
            {
                this.incentivesFlagField = value;
            }
        }

        public string index
        {
            get
            {
                return this.indexField;
            }
            set
            {
                this.indexField = value;
            }
        }

        public string invoiceId
        {
            get
            {
                return this.invoiceIdField;
            }
            set
            {
                this.invoiceIdField = value;
            }
        }

        public string invoiceLineProperty
        {
            get
            {
                return this.invoiceLinePropertyField;
            }
            set
            {
                this.invoiceLinePropertyField = value;
            }
        }

        public decimal number
        {
            get
            {
                return this.numberField;
            }
            set
            {
                this.numberField = value;
            }
        }

        public decimal price
        {
            get
            {
                return this.priceField;
            }
            set
            {
                this.priceField = value;
            }
        }

        public string selfCode
        {
            get
            {
                return this.selfCodeField;
            }
            set
            {
                this.selfCodeField = value;
            }
        }

        public string specAndTypes
        {
            get
            {
                return this.specAndTypesField;
            }
            set
            {
                this.specAndTypesField = value;
            }
        }

        public string tax
        {
            get
            {
                return this.taxField;
            }
            set
            {
                this.taxField = value;
            }
        }

        public string taxAmount
        {
            get
            {
                return this.taxAmountField;
            }
            set
            {
                this.taxAmountField = value;
            }
        }

        public string taxFreeAmount
        {
            get
            {
                return this.taxFreeAmountField;
            }
            set
            {
                this.taxFreeAmountField = value;
            }
        }

        /// <summary>
        /// A decimal like price, while taxFreeAmount is a string, so combining the two needs a
        /// parse step.
        /// </summary>
        public decimal taxFreePrice
        {
            get
            {
                return this.taxFreePriceField;
            }
            set
            {
                this.taxFreePriceField = value;
            }
        }

        public string taxRate
        {
            get
            {
                return this.taxRateField;
            }
            set
            {
                this.taxRateField = value;
            }
        }

        public string unit
        {
            get
            {
                return this.unitField;
            }
            set
            {
                this.unitField = value;
            }
        }

        /// <summary>
        /// Flag kept as raw text with no enum to limit its values, so callers compare it as a
        /// string.
        /// </summary>
        public string zeroTaxRateFlag
        {
            get
            {
                return this.zeroTaxRateFlagField;
            }
            set
            {
                this.zeroTaxRateFlagField = value;
            }
        }
    }
}
