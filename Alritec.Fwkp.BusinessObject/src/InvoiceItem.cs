using System;
using FieldFormatter;

namespace Alritec.Fwkp.BusinessObject
{
    /// <summary>
    /// One goods line of an invoice while it is edited: texts of name, amounts, price, quantity
    /// and rate, plus its nature (plain, discounted, discount ...), special category and whether
    /// its price and amount include tax. The files call several of its methods under more than
    /// one name; each name points at the one implementation.
    /// </summary>
    [Serializable]
    public class InvoiceItem
    {
        public string Spmc = "";
        public string Spsm = "";
        public string Ggxh = "";
        public string JLdw = "";
        public string SL = "";
        public string Dj = "";
        public string Je = "";
        public string Se = "";
        public string SLv = "";
        public string Kce = "";
        public string Flbm = "";
        public string Spbh = "";
        public string Xsyh = "";
        public string Yhsm = "";
        public string Lslvbs = "";
        public string Bmjc = "";
        public string XTHash = "";

        private LineNature nature = LineNature.SPXX;
        private InvoiceCategory category = InvoiceCategory.ZYFP;
        private bool taxIncluded;
        private bool isRed;
        private bool generateQD;
        private int zeroTaxFlag;
        private string errorCode = "";

        /// <summary>Parameters of the last failed Check.</summary>
        public string[] ErrorParams = new string[0];

        public InvoiceItem()
        {
        }

        /// <summary>A discount or blank line: name, description and rate.</summary>
        public InvoiceItem(string spmc, string spsm, string slv)
        {
            Spmc = spmc ?? "";
            Spsm = spsm ?? "";
            SLv = slv ?? "";
        }

        /// <summary>A goods line: name, amount, deduction, rate, price, quantity, tax-included flag and category.</summary>
        public InvoiceItem(string spmc, string je, string kce, string slv, string dj, string sl, bool taxIncluded, InvoiceCategory category)
        {
            Spmc = spmc ?? "";
            Je = je ?? "";
            Kce = kce ?? "";
            SLv = slv ?? "";
            Dj = dj ?? "";
            SL = sl ?? "";
            this.taxIncluded = taxIncluded;
            this.category = category;
        }

        public LineNature GetLineNature() { return nature; }
        public LineNature GetNature() { return nature; }
        public void SetLineNature(LineNature value) { nature = value; }

        public InvoiceCategory GetCategory() { return category; }
        public InvoiceCategory GetSpecialType() { return category; }
        public InvoiceCategory GetZyfplx() { return category; }
        public void SetCategory(InvoiceCategory value) { category = value; }
        public void SetSpecialType(InvoiceCategory value) { category = value; }

        public bool GetTaxIncluded() { return taxIncluded; }
        public bool GetIncludesTax() { return taxIncluded; }
        public bool IsTaxIncluded() { return taxIncluded; }
        public bool IsTaxInclusive() { return taxIncluded; }
        public bool IsBlankFPHXZ() { return taxIncluded; }
        public void SetTaxIncluded(bool value) { taxIncluded = value; }
        public void SetIncludesTax(bool value) { taxIncluded = value; }
        public void SetTaxInclusive(bool value) { taxIncluded = value; }
        public void SetAmountMode(bool value) { taxIncluded = value; }

        public void SetIsRed(bool value) { isRed = value; }
        public void SetGenerateQD(bool value) { generateQD = value; }
        public void SetZeroTaxFlag(int value) { zeroTaxFlag = value; }
        public void SetQuantity(int value) { SL = value.ToString(); }

        /// <summary>Amount with tax: amount plus tax.</summary>
        public string GetAmountWithTax() { return Text2.Add(Je, Se); }
        public string GetTotalAmount() { return GetAmountWithTax(); }
        public string GetTaxInclusiveAmount() { return GetAmountWithTax(); }
        public string GetPriceFields() { return GetAmountWithTax(); }
        public string GetAmountText() { return taxIncluded ? GetAmountWithTax() : Je; }

        /// <summary>The integer part of the amount (for the digit-count check).</summary>
        public string GetIntegerPart()
        {
            string je = (Je ?? "").TrimStart('-');
            int dot = je.IndexOf('.');
            return dot < 0 ? je : je.Substring(0, dot);
        }

        /// <summary>Unit price with tax: the price when it includes tax, else amount with tax over quantity.</summary>
        public string GetTaxInclusivePrice()
        {
            if (taxIncluded || SL.Length == 0)
            {
                return Dj;
            }
            return Text2.Divide(GetAmountWithTax(), SL, 15);
        }

        public string GetDj() { return GetTaxInclusivePrice(); }

        /// <summary>Unit price without tax: the price when it excludes tax, else amount over quantity.</summary>
        public string GetTaxExclusivePrice()
        {
            if (!taxIncluded || SL.Length == 0)
            {
                return Dj;
            }
            return Text2.Divide(Je, SL, 15);
        }

        public string GetUnitPrice() { return Dj; }
        public string GetCalculatedPrice() { return GetTaxExclusivePrice(); }

        /// <summary>
        /// Checks the line on its own: a goods line needs a name and a numeric amount; price and
        /// quantity, when given, must be numbers; a rate must lie between 0 and 1. The failure is
        /// told by GetErrorCode and ErrorParams.
        /// </summary>
        public bool Check(bool taxIncludedMode)
        {
            decimal d;
            ErrorParams = new string[0];
            errorCode = "";
            if (nature != LineNature.ZKXX && Spmc.Trim().Length == 0)
            {
                errorCode = "SPMC";
                return false;
            }
            string[] names = { "JE", "DJ", "SL", "SLV", "SE", "KCE" };
            string[] values = { Je, Dj, SL, SLv, Se, Kce };
            for (int i = 0; i < values.Length; i++)
            {
                if (!string.IsNullOrEmpty(values[i]) && !decimal.TryParse(values[i], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d))
                {
                    errorCode = names[i];
                    ErrorParams = new string[] { values[i] };
                    return false;
                }
            }
            if (Je.Length == 0)
            {
                errorCode = "JE";
                return false;
            }
            if (SLv.Length > 0 && decimal.TryParse(SLv, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d) && (d < 0m || d >= 1m))
            {
                errorCode = "SLV";
                ErrorParams = new string[] { SLv };
                return false;
            }
            return true;
        }

        public string GetErrorCode() { return errorCode; }

        public InvoiceItem Clone() { return (InvoiceItem)MemberwiseClone(); }
    }
}
