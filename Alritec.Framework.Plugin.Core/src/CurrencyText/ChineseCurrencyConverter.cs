/*
 * Turns numeric amounts into currency words built from characters fetched through FeatureGate.
 * Each public overload ends in the decimal overload, which checks the range, rounds to two places
 * and splits the invariant-culture text at the point. The whole digits go to ConvertIntegerPart
 * and the fraction digits go to ConvertFractionPart. The two results are joined behind an optional
 * sign prefix. Digits and Units are loaded once by the static constructor.
 */
using Exceptions;
using Features;
using System;

namespace CurrencyText
{
	internal static class ChineseCurrencyConverter
	{
		private static char[] DecimalSeparators;

		/// <summary>
		/// GetDigit reads this at the digit's value, so it needs ten characters.
		/// </summary>
		private static string Digits;

		/// <summary>
		/// GetUnit reads this at a digit's place counted from the right, and the largest allowed
		/// amount reads index 24.
		/// </summary>
		private static string Units;

		static ChineseCurrencyConverter()
		{
			ChineseCurrencyConverter.Digits = FeatureGate.GetString(76258);
			ChineseCurrencyConverter.Units = FeatureGate.GetString(76282);
			ChineseCurrencyConverter.DecimalSeparators = new char[]
			{
				'.'
			};
		}

		public static string ToChineseCurrency(decimal amount)
		{
			string result;
			ChineseCurrencyConverter.ValidateAmount(amount);
			// Halves round to even, and a shorter scale is kept: 2.345 becomes 2.34, 2.355 becomes
			// 2.36, and 12.5 stays "12.5" with one fraction digit.
			decimal d = Math.Round(amount, 2);
			bool flag = d == 0m;
			if (flag)
			{
				result = FeatureGate.GetString(76336);
			}
			else
			{
				bool flag2 = d < 0m;
				bool flag3;
				if (flag2)
				{
					flag3 = true;
					d = Math.Abs(d);
				}
				else
				{
					flag3 = false;
				}
				string str = "";
				// Invariant culture guarantees '.' as the separator that DecimalSeparators splits
				// on.
				string text = d.ToString(System.Globalization.CultureInfo.InvariantCulture);
				string[] array = text.Split(ChineseCurrencyConverter.DecimalSeparators, 2);
				// Below 1 the whole part is skipped, so 0.35 yields fraction words only.
				flag2 = (d >= 1m);
				if (flag2)
				{
					str = ChineseCurrencyConverter.ConvertIntegerPart(array[0]);
				}
				flag2 = (array.Length > 1);
				string str2;
				if (flag2)
				{
					str2 = ChineseCurrencyConverter.ConvertFractionPart(array[1]);
					// The prefix needs a whole part and a fraction that is not the zero-fraction
					// string. Fraction text without the unit that follows a first digit (written
					// only when both fraction digits are nonzero) gets the same zero string that
					// ConvertIntegerPart uses.
					flag2 = !(string.Equals(str2, FeatureGate.GetString(76346)) || !(d >= 1m));
					if (flag2)
					{
						str2 = ((str2.IndexOf(FeatureGate.GetString(76352)) < 0) ? FeatureGate.GetString(11412) : "") + str2;
					}
				}
				else
				{
					// Whole numbers get the same string that ConvertFractionPart returns for a
					// zero fraction.
					str2 = FeatureGate.GetString(76346);
				}
				string result2;
				if (flag3)
				{
					result2 = FeatureGate.GetString(76358) + str + str2;
				}
				else
				{
					result2 = str + str2;
				}
				result = result2;
			}
			return result;
		}

		/// <summary>
		/// NaN, infinity or out-of-range values fail conversion and are rethrown with the value
		/// appended.
		/// </summary>
		public static string ToChineseCurrency(double amount)
		{
			decimal num = default;
			try
			{
				num = Convert.ToDecimal(amount);
			}
			catch
			{
				throw new CurrencyConversionException(FeatureGate.GetString(76370) + amount.ToString());
			}
			string result = ChineseCurrencyConverter.ToChineseCurrency(num);
			return result;
		}

		private static string GetUnit(int index)
		{
			string result = ChineseCurrencyConverter.Units[index].ToString();
			return result;
		}

		private static string GetDigit(char digit)
		{
			string result = ChineseCurrencyConverter.Digits[digit - '0'].ToString();
			return result;
		}

		private static void ValidateAmount(decimal amount)
		{
			// The bounds match GetMinimumAmount and GetMaximumAmount and are checked before
			// rounding.
			bool flag = amount < -9999999999999999999999999.99m || amount > 9999999999999999999999999.99m;
			if (flag)
			{
				throw new CurrencyConversionException(FeatureGate.GetString(76408));
			}
		}

		/// <summary>
		/// Only the first of the three patterns found is replaced, and later patterns stay even if
		/// present.
		/// </summary>
		private static string NormalizeUnits(string text)
		{
			string result;
			bool flag = text.Contains(FeatureGate.GetString(76428));
			string text2;
			if (flag)
			{
				text2 = text.Replace(FeatureGate.GetString(76428), FeatureGate.GetString(76438));
			}
			else
			{
				flag = text.Contains(FeatureGate.GetString(76444));
				if (flag)
				{
					text2 = text.Replace(FeatureGate.GetString(76444), FeatureGate.GetString(76452));
				}
				else
				{
					flag = text.Contains(FeatureGate.GetString(76458));
					if (flag)
					{
						text2 = text.Replace(FeatureGate.GetString(76458), FeatureGate.GetString(76438));
					}
					else
					{
						text2 = text;
					}
				}
			}
			result = text2;
			return result;
		}

		public static string ToChineseCurrency(float amount)
		{
			decimal num;
			try
			{
				num = Convert.ToDecimal(amount);
			}
			catch
			{
				throw new CurrencyConversionException(FeatureGate.GetString(76370) + amount.ToString());
			}
			string result = ChineseCurrencyConverter.ToChineseCurrency(num);
			return result;
		}

		public static string ToChineseCurrency(int amount)
		{
			decimal d = Convert.ToDecimal(amount);
			string result = ChineseCurrencyConverter.ToChineseCurrency(d);
			return result;
		}

		public static string ToChineseCurrency(long amount)
		{
			decimal d = Convert.ToDecimal(amount);
			string result = ChineseCurrencyConverter.ToChineseCurrency(d);
			return result;
		}

		/// <summary>
		/// Parsing follows the current culture, and failures are rethrown with the input appended.
		/// </summary>
		public static string ToChineseCurrency(string amount)
		{
			decimal num;
			try
			{
				num = Convert.ToDecimal(amount);
			}
			catch
			{
				throw new CurrencyConversionException(FeatureGate.GetString(76370) + amount);
			}
			string result = ChineseCurrencyConverter.ToChineseCurrency(num);
			return result;
		}

		public static decimal GetMinimumAmount()
		{
			return -9999999999999999999999999.99m;
		}

		public static decimal GetMaximumAmount()
		{
			return 9999999999999999999999999.99m;
		}

		/// <summary>
		/// num2 - 1 is each digit's place counted from the right. A zero at place 4, 8, 12... keeps
		/// only its unit, and other zeros emit the zero string only before a nonzero digit. For
		/// "1005": '1' gives digit and unit, the first '0' gives nothing, the second '0' gives the
		/// zero string, then '5' and the suffix follow.
		/// </summary>
		private static string ConvertIntegerPart(string digits)
		{
			string result;
			string text = "";
			int length = digits.Length;
			int num2 = length;
			for (int i = 0; i < length - 1; i++)
			{
				string digit;
				string unit;
				if (digits[i] != '0')
				{
					digit = ChineseCurrencyConverter.GetDigit(digits[i]);
					unit = ChineseCurrencyConverter.GetUnit(num2 - 1);
				}
				else
				{
					bool flag = (num2 - 1) % 4 == 0;
					if (flag)
					{
						digit = "";
						unit = ChineseCurrencyConverter.GetUnit(num2 - 1);
					}
					else
					{
						unit = "";
						bool flag2 = digits[i + 1] != '0';
						if (flag2)
						{
							digit = FeatureGate.GetString(11412);
						}
						else
						{
							digit = "";
						}
					}
				}
				text = text + digit + unit;
				num2--;
			}
			bool flag3 = digits[length - 1] != '0';
			if (flag3)
			{
				text += ChineseCurrencyConverter.GetDigit(digits[length - 1]);
			}
			text += FeatureGate.GetString(76466);
			result = ChineseCurrencyConverter.NormalizeUnits(text);
			return result;
		}

		/// <summary>
		/// Two specific inputs give the zero-fraction string. Otherwise each nonzero digit carries
		/// its place's unit, and a zero beside a nonzero digit is dropped. A single digit counts as
		/// the first place.
		/// </summary>
		private static string ConvertFractionPart(string digits)
		{
			string result;
			string text = "";
			bool flag = digits == FeatureGate.GetString(2572) || digits == FeatureGate.GetString(3696);
			if (flag)
			{
				result = FeatureGate.GetString(76346);
			}
			else
			{
				flag = (digits.Length > 1);
				if (flag)
				{
					bool flag2 = digits[0] == '0';
					if (flag2)
					{
						text = ChineseCurrencyConverter.GetDigit(digits[1]) + FeatureGate.GetString(76472);
					}
					else
					{
						bool flag3 = digits[1] == '0';
						if (flag3)
						{
							text = ChineseCurrencyConverter.GetDigit(digits[0]) + FeatureGate.GetString(76478);
						}
						else
						{
							text = ChineseCurrencyConverter.GetDigit(digits[0]) + FeatureGate.GetString(76352);
							text = text + ChineseCurrencyConverter.GetDigit(digits[1]) + FeatureGate.GetString(76472);
						}
					}
				}
				else
				{
					text = text + ChineseCurrencyConverter.GetDigit(digits[0]) + FeatureGate.GetString(76478);
				}
				result = text;
			}
			return result;
		}
	}
}
