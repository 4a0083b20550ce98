using System;
using System.Globalization;

namespace Alritec.Fwkp.Fpkj.Common
{
    /// <summary>Value conversions for grid cells: a value that does not convert gives the type's default.</summary>
    public static class Tool
    {
        public static int ObjectToInt(object value)
        {
            int result;
            // Integer style with invariant culture: "1,000" and "1.5" both give 0, as does null.
            return value != null && int.TryParse(value.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        public static double ObjectToDouble(object value)
        {
            double result;
            // Float style allows no thousands separator, so "1,5" gives 0.
            return value != null && double.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0d;
        }

        public static decimal ObjectToDecimal(object value)
        {
            decimal result;
            return value != null && decimal.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0m;
        }

        public static DateTime ObjectToDateTime(object value)
        {
            DateTime result;
            // A date that does not parse gives DateTime.MinValue.
            return value != null && DateTime.TryParse(value.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out result) ? result : DateTime.MinValue;
        }
    }

    /// <summary>An invoice number as shown: eight digits, zero-padded.</summary>
    public static class InvoiceNumberFormatter
    {
        public static string Format(string fphm)
        {
            // Longer input is kept whole. "123" becomes "00000123", and null becomes "00000000".
            return (fphm ?? "").Trim().PadLeft(8, '0');
        }
    }
}
