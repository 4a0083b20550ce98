using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Alritec.Fwkp.BusinessObject;

namespace FieldFormatter
{
    /// <summary>
    /// The invoice's decimal-string helper: amounts, prices, quantities and rates are kept as
    /// text and worked on here with decimal arithmetic. The files call it under many names
    /// (and once as StringHelper.StringOps); each name below points at one of the few
    /// operations it performs. An empty or non-numeric text counts as zero. Trailing
    /// parameters the callers pass as a rounding scale (int) or "or equal"/"trim" flag (bool)
    /// are read by type.
    /// </summary>
    public static class Text2
    {
        /// <summary>
        /// Parsing and printing use the invariant culture, so "." is always the decimal point
        /// whatever the machine's culture is.
        /// </summary>
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        #region core
        /// <summary>
        /// Null, blank, unparsable or out-of-range text gives 0. NumberStyles.Float accepts a sign,
        /// a point and an exponent but no thousands separator, so "1,000" reads as 0 and "1e3"
        /// reads as 1000.
        /// </summary>
        private static decimal D(object v)
        {
            decimal d;
            string s = v == null ? "" : v.ToString().Trim();
            return decimal.TryParse(s, NumberStyles.Float, Inv, out d) ? d : 0m;
        }

        /// <summary>
        /// Only a boxed int counts. A long, a string such as "2" or null falls back to the default.
        /// </summary>
        private static int Digits(object p, int dflt)
        {
            return p is int ? (int)p : dflt;
        }

        /// <summary>
        /// Only a boxed true sets the flag. Null, the string "true" or any other object reads as
        /// false.
        /// </summary>
        private static bool Flag(object p)
        {
            return p is bool && (bool)p;
        }

        /// <summary>The plain text of a number: no exponent, no trailing zeros after the point.</summary>
        private static string S(decimal d)
        {
            // The optional digits drop trailing zeros and never switch to an exponent: 12.500
            // gives "12.5" and 100.00 gives "100".
            string s = d.ToString("0.############################", Inv);
            // A negative value rounded to zero can print as "-0", which is reported as "0".
            return s == "-0" ? "0" : s;
        }

        private static string R(decimal d, object digits)
        {
            // With no scale, or a scale outside 0 to 28 (the range Math.Round accepts for
            // decimal), the value is left unrounded.
            int n = Digits(digits, -1);
            if (n >= 0 && n <= 28)
            {
                // Midpoints round away from zero: 2.345 at two places gives 2.35 and -2.345 gives
                // -2.35, where banker's rounding would give 2.34.
                d = Math.Round(d, n, MidpointRounding.AwayFromZero);
            }
            return S(d);
        }

        /// <summary>
        /// An empty or non-numeric operand counts as zero, so Sum("", "5", 2) gives "5". A result
        /// outside decimal's range throws OverflowException.
        /// </summary>
        private static string Sum(object a, object b, object digits) { return R(D(a) + D(b), digits); }
        private static string Diff(object a, object b, object digits) { return R(D(a) - D(b), digits); }
        private static string Prod(object a, object b, object digits) { return R(D(a) * D(b), digits); }

        private static string Quot(object a, object b, object digits)
        {
            // A zero, empty or non-numeric divisor yields "" instead of throwing, and a caller
            // that parses that back gets 0.
            decimal q = D(b);
            return q == 0m ? "" : R(D(a) / q, digits);
        }

        /// <summary>
        /// This is a strict "greater than" unless orEqual is a boxed true.
        /// </summary>
        private static bool Cmp(object a, object b, object orEqual)
        {
            return Flag(orEqual) ? D(a) >= D(b) : D(a) > D(b);
        }

        /// <summary>
        /// The values are compared as numbers, so "1.0" equals "1" and "" equals "0".
        /// </summary>
        private static bool Eq(object a, object b) { return D(a) == D(b); }

        /// <summary>Byte length as the device counts it: two bytes for a non-ASCII character.</summary>
        private static int ByteLen(string s)
        {
            int n = 0;
            foreach (char c in s ?? "")
            {
                // Counting is per UTF-16 unit: "a中" is 3 bytes. A character outside the basic
                // plane counts 4, since both of its surrogates are above 0x7F.
                n += c > 0x7F ? 2 : 1;
            }
            return n;
        }

        /// <summary>Cuts a text to at most maxBytes device bytes (trimmed when asked).</summary>
        private static string Cut(object value, object maxBytes, object trim)
        {
            string s = value == null ? "" : value.ToString();
            if (Flag(trim))
            {
                s = s.Trim();
            }
            // When maxBytes is not a boxed int, or is negative, there is no limit. A limit of 0
            // gives "".
            int max = Digits(maxBytes, -1);
            if (max < 0)
            {
                return s;
            }
            StringBuilder sb = new StringBuilder();
            int n = 0;
            foreach (char c in s)
            {
                n += c > 0x7F ? 2 : 1;
                // The loop stops before the first character that would pass the limit, so a
                // two-byte character is never split: "ab中" with 3 bytes gives "ab".
                if (n > max)
                {
                    break;
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>Pads a text with spaces to width device bytes, on the left or right.</summary>
        private static string Pad(object value, int width, bool left)
        {
            string s = value == null ? "" : value.ToString();
            // Text longer than width is cut first. A two-byte character that no longer fits leaves
            // one space, so "ab中" at width 3 gives "ab " (or " ab" on the left). A negative width
            // leaves the text uncut and unpadded.
            s = Cut(s, width, false);
            string pad = new string(' ', Math.Max(0, width - ByteLen(s)));
            return left ? pad + s : s + pad;
        }

        /// <summary>A number rounded to a scale and then shortened to a maximum text length.</summary>
        private static string Fit(object value, object maxLen, object decimals)
        {
            string s = value == null ? "" : value.ToString().Trim();
            // Blank input stays "" instead of becoming "0".
            if (s.Length == 0)
            {
                return s;
            }
            int scale = Digits(decimals, -1);
            string r = R(D(s), scale);
            int max = Digits(maxLen, -1);
            // Each pass rounds away one decimal place until the text fits, so "12.345" with max 5
            // becomes "12.35". The integer part is never shortened, so the result can still exceed
            // max. A max of zero or less, or one that is not an int, turns shortening off.
            while (max > 0 && r.Length > max && r.Contains("."))
            {
                int dot = r.IndexOf('.');
                int keep = Math.Max(0, r.Length - dot - 2);
                r = S(Math.Round(D(r), keep, MidpointRounding.AwayFromZero));
                if (keep == 0)
                {
                    break;
                }
            }
            return r;
        }

        private static decimal Rate(InvoiceItem item)
        {
            // A null item has rate 0.
            return item == null ? 0m : D(item.SLv);
        }

        /// <summary>Tax of an amount at the line's rate; a deduction line (CEZS) taxes only what is above its deduction.</summary>
        private static string Tax(object category, object je, object digits, InvoiceItem item)
        {
            decimal amount = D(je);
            decimal rate = Rate(item);
            if (category is InvoiceCategory && (InvoiceCategory)category == InvoiceCategory.CEZS && item != null)
            {
                // For CEZS the deduction is taken out at its net value before taxing: amount 100,
                // Kce 11.3 and rate 0.13 give (100 − 10) × 0.13 = 11.7.
                amount -= D(item.Kce) / (1m + rate);
            }
            return R(amount * rate, digits);
        }

        /// <summary>The net amount of a value: a tax-inclusive value is brought back to its net part.</summary>
        private static string Net(object category, object value, object digits, InvoiceItem item)
        {
            decimal v = D(value);
            // Only a tax-inclusive line is reduced. Otherwise, or with a null item, the value is
            // just rounded.
            if (item != null && item.GetTaxIncluded())
            {
                decimal rate = Rate(item);
                if (category is InvoiceCategory && (InvoiceCategory)category == InvoiceCategory.CEZS)
                {
                    decimal kce = D(item.Kce);
                    // Only the part above Kce carries tax: 113 with Kce 13 at rate 0.13 gives 113
                    // − 100 × 0.13 / 1.13 = 101.50 at two places.
                    return R(v - (v - kce) * rate / (1m + rate), digits);
                }
                // For example, 113 at rate 0.13 gives 100.
                return R(v / (1m + rate), digits);
            }
            return R(v, digits);
        }
        #endregion

        #region arithmetic
        /// <summary>
        /// Every public name in these regions is an alias. The scale argument rounds only when it
        /// is passed as a boxed int.
        /// </summary>
        public static string Add(object a, object b, object digits = null) { return Sum(a, b, digits); }
        public static string AddAmount(object a, object b, object digits = null) { return Sum(a, b, digits); }
        public static string AddAmounts(object a, object b, object digits = null) { return Sum(a, b, digits); }
        public static string Add_curAmount(object a, object b, object digits = null) { return Sum(a, b, digits); }
        public static string DecimalAdd(object a, object b, object digits = null) { return Sum(a, b, digits); }
        public static string Subtract(object a, object b, object digits = null) { return Diff(a, b, digits); }
        public static string SubAmount(object a, object b, object digits = null) { return Diff(a, b, digits); }
        public static string Multiply(object a, object b, object digits = null) { return Prod(a, b, digits); }
        public static string MultiplyAmount(object a, object b, object digits = null) { return Prod(a, b, digits); }
        public static string MultiplyRound(object a, object b, object digits = null) { return Prod(a, b, digits); }
        public static string MultiplyRounded(object a, object b, object digits = null) { return Prod(a, b, digits); }
        public static string MultiplyExact(object a, object b, object digits = null) { return Prod(a, b, digits); }
        public static string Divide(object a, object b, object digits = null) { return Quot(a, b, digits); }
        public static string DivideAmount(object a, object b, object digits = null) { return Quot(a, b, digits); }
        public static string DividePrice(object a, object b, object digits = null) { return Quot(a, b, digits); }
        public static string DivideQuantity(object a, object b, object digits = null) { return Quot(a, b, digits); }
        public static string DivideRounded(object a, object b, object digits = null) { return Quot(a, b, digits); }
        public static string DivideUnitPrice(object a, object b, object digits = null) { return Quot(a, b, digits); }
        public static string CalculateFast_Back(object a, object b, object digits = null) { return Quot(a, b, digits); }
        public static string CalculatePrice(object a, object b, object digits = null) { return Quot(a, b, digits); }
        /// <summary>
        /// No rounding is applied, and an empty value gives "0".
        /// </summary>
        public static string Negate(object a) { return S(-D(a)); }
        /// <summary>
        /// The rate is used as a plain multiplier, not as 1 + rate: 100 at 0.13 gives 13.
        /// </summary>
        public static string ComputeTax(object je, object rate, object digits = null) { return Prod(je, rate, digits); }
        public static string getDisSe(object je, object rate, object digits = null) { return Prod(je, rate, digits); }

        /// <summary>
        /// The rate comes from item.SLv, not from an argument, so a null item gives "0".
        /// </summary>
        public static string CalculateTax(object category, object je, object digits, InvoiceItem item) { return Tax(category, je, digits, item); }
        public static string CalculateSpecialTax(object category, object je, object digits, InvoiceItem item) { return Tax(category, je, digits, item); }
        public static string ComputeSpecialTax(object category, object je, object digits, InvoiceItem item) { return Tax(category, je, digits, item); }
        public static string ComputeDeductionTax(object category, object je, object digits, InvoiceItem item) { return Tax(category, je, digits, item); }
        public static string getSE(object category, object je, object digits, InvoiceItem item) { return Tax(category, je, digits, item); }

        /// <summary>
        /// The fourth argument is ignored.
        /// </summary>
        public static string ComputeAmount(object category, object value, object digits, object unused, InvoiceItem item) { return Net(category, value, digits, item); }
        public static string CalculateSpecialAmount(object category, object value, object digits, object unused, InvoiceItem item) { return Net(category, value, digits, item); }
        public static string ComputeSpecialAmount(object category, object value, object digits, object unused, InvoiceItem item) { return Net(category, value, digits, item); }
        public static string ComputeDeductionAmount(object category, object value, object digits, object unused, InvoiceItem item) { return Net(category, value, digits, item); }
        public static string getOriJe(object category, object value, object digits, object unused, InvoiceItem item) { return Net(category, value, digits, item); }

        /// <summary>The net unit price of a line row: its price brought back from the row's rate when the row is tax-inclusive.</summary>
        public static string CalculateFast(object category, object dj, object digits, System.Collections.Generic.Dictionary<InvoiceItemField, string> row, object unused)
        {
            decimal rate = 0m;
            string r;
            // A row without SLV uses rate 0, so the price is only rounded. A rate of 11.3 divided
            // out at 0.13 gives 10. A rate of -1 makes the divisor zero and throws
            // DivideByZeroException.
            if (row != null && row.TryGetValue(InvoiceItemField.SLV, out r))
            {
                rate = D(r);
            }
            return R(D(dj) / (1m + rate), digits);
        }
        #endregion

        #region comparisons
        /// <summary>
        /// The third argument is ignored.
        /// </summary>
        public static bool AreEqual(object a, object b, object unused = null) { return Eq(a, b); }
        public static bool IsEqual(object a, object b, object unused = null) { return Eq(a, b); }
        public static bool AmountEquals(object a, object b, object unused = null) { return Eq(a, b); }
        public static bool ValueEquals(object a, object b, object unused = null) { return Eq(a, b); }
        public static bool RateEquals(object a, object b, object unused = null) { return Eq(a, b); }
        public static bool CompareText(object a, object b, object unused = null) { return Eq(a, b); }
        public static bool ValidateAmount(object a, object b, object unused = null) { return Eq(a, b); }
        public static bool ValidateBigDecimal(object a, object b, object unused = null) { return Eq(a, b); }
        /// <summary>
        /// This is strict unless the third argument is a boxed true.
        /// </summary>
        public static bool IsGreater(object a, object b, object orEqual = null) { return Cmp(a, b, orEqual); }
        public static bool Exceeds(object a, object b, object orEqual = null) { return Cmp(a, b, orEqual); }
        /// <summary>With the flag: a is not less than b; without: a is less than b (a red line's sign).</summary>
        public static bool CompareAmount(object a, object b, object notLess = null) { return Flag(notLess) ? D(a) >= D(b) : D(a) < D(b); }
        public static bool CheckAmount(object a, object b, object orEqual = null) { return Cmp(a, b, orEqual); }

        /// <summary>
        /// This is always "not less"; there is no strict form.
        /// </summary>
        public static bool IsNotLess(object a, object b, object unused = null) { return D(a) >= D(b); }


        /// <summary>Whether two amounts, rounded, differ by no more than a tolerance (none when empty).</summary>
        public static bool AreClose(object a, object b, object digits = null, object tolerance = null)
        {
            // Both sides are rounded before comparing, so 1.004 and 1.001 at two places are equal
            // even with no tolerance. A negative tolerance counts as zero.
            return Math.Abs(D(R(D(a), digits)) - D(R(D(b), digits))) <= Math.Max(0m, D(tolerance));
        }

        /// <summary>Whether an amount times a ratio, rounded, gives the expected value.</summary>
        public static bool NameMatchesRate(object amount, object ratio, object expected, object digits = null, object unused = null)
        {
            // Only the product is rounded; expected is compared numerically as given.
            return D(R(D(amount) * D(ratio), digits)) == D(expected);
        }

        /// <summary>Whether a part over a whole, rounded, gives the ratio (rounded alike).</summary>
        public static bool NameMatchesRatio(object part, object whole, object ratio, object digits = null, object unused = null)
        {
            // A zero or blank whole gives false instead of dividing.
            return D(whole) != 0m && D(R(D(part) / D(whole), digits)) == D(R(D(ratio), digits));
        }

        /// <summary>Whether an amount at a rate gives the tax, within a tolerance (none when empty).</summary>
        public static bool TaxMatchesRate(object amount, object rate, object tax, object digits = null, object tolerance = null)
        {
            // Only the product is rounded, not the tax it is compared with.
            return Math.Abs(D(R(D(amount) * D(rate), digits)) - D(tax)) <= Math.Max(0m, D(tolerance));
        }

        public static bool Contains(object text, object part, object unused = null)
        {
            string t = text == null ? "" : text.ToString();
            string p = part == null ? "" : part.ToString();
            // An empty part gives false, although string.Contains would report true. The match is
            // ordinal and case-sensitive.
            return p.Length > 0 && t.Contains(p);
        }

        public static bool ContainsText(object text, object part, object unused = null) { return Contains(text, part); }

        /// <summary>
        /// Only upper-case letters are allowed, so lower-case input fails. An empty or null text
        /// passes.
        /// </summary>
        public static bool IsAlNum(string s) { return Regex.IsMatch(s ?? "", "^[0-9A-Z]*$"); }

        /// <summary>A tax number: 15, 17, 18 or 20 letters and digits.</summary>
        public static bool CheckShuiHao(string s)
        {
            // Lower-case letters fail through IsAlNum, and lengths 16 and 19 are rejected.
            return IsAlNum(s) && (s.Length == 15 || s.Length == 17 || s.Length == 18 || s.Length == 20);
        }

        /// <summary>An invoice code and number written together: digits only.</summary>
        public static bool ValidateFpdmhm(string s) { return Regex.IsMatch(s ?? "", "^[0-9]+$"); }

        /// <summary>
        /// The check uses local time. Out-of-range parts throw ArgumentOutOfRangeException.
        /// </summary>
        public static bool IsDateReached(int y, int m, int d, int h, int mi, int s) { return DateTime.Now >= new DateTime(y, m, d, h, mi, s); }
        #endregion

        #region text
        /// <summary>
        /// maxBytes counts device bytes and takes effect only as a boxed int. The third argument is
        /// ignored.
        /// </summary>
        public static string CheckString(object value, object maxBytes = null, object unused = null, object trim = null) { return Cut(value, maxBytes, trim); }
        public static string ExSubstringEnc(object value, object maxBytes = null, object unused = null, object trim = null) { return Cut(value, maxBytes, trim); }
        public static string Format(object value, object maxBytes = null, object unused = null, object trim = null) { return Cut(value, maxBytes, trim); }
        /// <summary>
        /// QZ pads on the right, while QZLeft and PadNumber pad on the left and ignore their scale
        /// argument.
        /// </summary>
        public static string QZ(object value, int width, object unused = null, object unused2 = null) { return Pad(value, width, false); }
        public static string QZLeft(object value, int width, object unused = null, object scale = null, object unused2 = null) { return Pad(value, width, true); }
        public static string PadNumber(object value, int width, object unused = null, object scale = null, object unused2 = null) { return Pad(value, width, true); }

        /// <summary>A value padded to a width, or (with a separator first) the value and separator padded to a width.</summary>
        public static string PadText(object value, object second, object third = null, object fourth = null)
        {
            // An int second argument is the width. Otherwise it is a separator appended to the
            // value and the third argument is the width, so without an int width the result is "".
            if (second is int)
            {
                return Pad(value, (int)second, false);
            }
            return Pad((value == null ? "" : value.ToString()) + (second ?? ""), Digits(third, 0), false);
        }

        public static string Left(object text, int length)
        {
            string s = text == null ? "" : text.ToString();
            // This counts characters, not device bytes as Cut does. A negative length throws
            // ArgumentOutOfRangeException.
            return s.Length <= length ? s : s.Substring(0, length);
        }

        public static string TrimText(object text) { return text == null ? "" : text.ToString().Trim(); }
        /// <summary>
        /// For convertNum and the Fit aliases below, maxLen and decimals act only as boxed ints.
        /// </summary>
        public static string convertNum(object value, object maxLen = null, object unused = null, object decimals = null, object unused2 = null) { return Fit(value, maxLen, decimals); }
        public static string CleanText(object value, object digits = null) { return Round(value, digits); }
        public static string FormatAmount(object value, object digits = null) { return Round(value, digits); }
        public static string DoConvertToTwoDecimalPlace(object value, object digits = null) { return Round(value, digits); }
        public static string RoundAmount(object value, object digits = null) { return Round(value, digits); }
        public static string RoundNumber(object value, object digits = null) { return Round(value, digits); }
        public static string RoundText(object value, object digits = null) { return Round(value, digits); }
        public static string TaxRateRound(object value, object digits = null) { return Round(value, digits); }
        public static string Strip(object value, object digits = null) { return Round(value, digits); }
        public static string Normalize(object value, object digits = null) { return Round(value, digits); }
        public static string Get_Rate(object value, object digits = null) { return Round(value, digits); }
        public static string FormatTaxRate(object value, object digits = null) { return Round(value, digits); }

        private static string Round(object value, object digits)
        {
            string s = value == null ? "" : value.ToString().Trim();
            // Blank stays "", unlike the arithmetic helpers, which turn blank into "0".
            return s.Length == 0 ? s : R(D(s), digits);
        }

        public static string NormalizeNumber(object value, object maxLen = null, object unused = null, object decimals = null, object unused2 = null) { return Fit(value, maxLen, decimals); }
        public static string FormatNumber(object value, object maxLen = null, object unused = null, object decimals = null, object unused2 = null) { return Fit(value, maxLen, decimals); }
        public static string FormatDecimal(object value, object maxLen = null, object unused = null, object decimals = null, object unused2 = null) { return Fit(value, maxLen, decimals); }
        public static string RmbFormat(object value, object maxLen = null, object unused = null, object decimals = null, object unused2 = null) { return Fit(value, maxLen, decimals); }
        public static string ToMaxAmountValue(object value, object maxLen = null, object unused = null, object decimals = null, object unused2 = null) { return Fit(value, maxLen, decimals); }

        /// <summary>Two texts joined by a separator (the amount and rate parts of a summary text).</summary>
        public static string JoinAmount(object a, object b, object unused = null) { return (a ?? "") + " " + (b ?? ""); }
        /// <summary>
        /// A null side becomes "", but the space is always kept, so two nulls give " ".
        /// </summary>
        public static string JoinRate(object a, object b, object unused = null) { return (a ?? "") + " " + (b ?? ""); }

        /// <summary>The deduction amount written in a remark after its label ("扣除额"), or "".</summary>
        public static string GetDeductionFromRemark(string remark)
        {
            // A half-width colon, a full-width colon or none is accepted, then an optional minus
            // and a number with an optional fraction. The first match is returned as written:
            // "扣除额：100.50" gives "100.50".
            Match m = Regex.Match(remark ?? "", "扣除额[:：]?\\s*(-?[0-9]+(\\.[0-9]+)?)");
            return m.Success ? m.Groups[1].Value : "";
        }

        /// <summary>Text decrypted with a key by the framework's AES helper.</summary>
        public static string DecryptText(string text, string key)
        {
            byte[] k = new byte[32];
            byte[] iv = new byte[16];
            byte[] kb = Encoding.UTF8.GetBytes(key ?? "");
            // The UTF-8 key fills the 32-byte key, and its first 16 bytes also fill the IV. A
            // longer key is cut, and a shorter one leaves the remaining bytes zero.
            Array.Copy(kb, k, Math.Min(32, kb.Length));
            Array.Copy(kb, iv, Math.Min(16, kb.Length));
            // Text that is not valid Base64 throws FormatException. A null result is returned as
            // "".
            byte[] plain = Alritec.Framework.Plugin.Core.Crypto.AES_Crypt.Decrypt(Convert.FromBase64String(text ?? ""), k, iv, null);
            return plain == null ? "" : Encoding.UTF8.GetString(plain);
        }
        #endregion
    }
}
