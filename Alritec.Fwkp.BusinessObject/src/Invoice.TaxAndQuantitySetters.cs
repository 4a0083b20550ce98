/*
 * Provides setters that check a string input against the invoice type, operation type, line nature
 * and the AppendBlankRate sign rule, then write it to the invoice or to one of its Items. Each
 * returns false with a message resource in Code, and for line-level faults a 1-based line number
 * in Params, or true after storing the value. pendingTaxCode and CachedMessage are shared derived
 * state: SetJshj fills them from a total, while a successful SetSe or SetSL clears them to null.
 * SetSe and SetSL save the item's old fields and write them back when a recalculated amount breaks
 * the configured string-length limits.
 */
namespace Alritec.Fwkp.BusinessObject
{
	public partial class Invoice
	{
		public bool SetJshj(string value)
		{
			decimal parsed;
			// Only JDCFP and ESC invoices take this total, and a tax rate must already be in
			// taxRateText because the split below divides by it.
			if (invoiceType != InvoiceType2.JDCFP && invoiceType != InvoiceType2.ESC)
			{
				Code = ResourceStrings.StringLookup.GetString(10898);
				return false;
			}
			if (taxRateText.Length == 0)
			{
				Code = ResourceStrings.StringLookup.GetString(10910);
				return false;
			}
			// An empty total is accepted and resets both derived fields to BaseResourcePath
			// instead of leaving stale values.
			if (value.Length == 0)
			{
				pendingTaxCode = AppConfiguration.ConfigConstants.BaseResourcePath;
				CachedMessage = AppConfiguration.ConfigConstants.BaseResourcePath;
				Code = ResourceStrings.StringLookup.GetString(2406);
				return true;
			}
			if (!decimal.TryParse(value, out parsed))
			{
				Code = ResourceStrings.StringLookup.GetString(10922);
				return false;
			}
			// The sign rule is skipped for DJ operations: with AppendBlankRate set, values above
			// BaseResourcePath are refused, otherwise values below it are.
			if (AppendBlankRate && FieldFormatter.Text2.IsGreater(value, AppConfiguration.ConfigConstants.BaseResourcePath, false) && operationType != OpType.DJ)
			{
				Code = ResourceStrings.StringLookup.GetString(10934);
				return false;
			}
			if (!AppendBlankRate && FieldFormatter.Text2.IsGreater(AppConfiguration.ConfigConstants.BaseResourcePath, value, false) && operationType != OpType.DJ)
			{
				Code = ResourceStrings.StringLookup.GetString(10946);
				return false;
			}
			// The leading character matching resource 5748 is stripped before the magnitude check
			// against FieldLabel, so a prefixed value is compared without it.
			if ((invoiceType == InvoiceType2.JDCFP || invoiceType == InvoiceType2.ESC) && FieldFormatter.Text2.IsGreater(value.StartsWith(ResourceStrings.StringLookup.GetString(5748)) ? value.Substring(1) : value, FieldLabel.ToString(), false))
			{
				Code = ResourceStrings.StringLookup.GetString(9688);
				Params = new string[2]
				{
					FieldLabel,
					FieldFormatter.Text2.RoundAmount(value, AppConfiguration.ConfigConstants.RoundingMode)
				};
				return false;
			}
			// The rounded total is split into a base (total divided by taxRateText plus the
			// resource 7478 constant) and a remainder (total minus that base), stored in
			// pendingTaxCode and CachedMessage.
			value = FieldFormatter.Text2.RoundAmount(value, AppConfiguration.ConfigConstants.RoundingMode);
			pendingTaxCode = FieldFormatter.Text2.Divide(value, FieldFormatter.Text2.Add(taxRateText, ResourceStrings.StringLookup.GetString(7478)), AppConfiguration.ConfigConstants.RoundingMode);
			CachedMessage = FieldFormatter.Text2.Subtract(value, pendingTaxCode, 0);
			Code = ResourceStrings.StringLookup.GetString(2406);
			return true;
		}

		public bool SetKce(int index, string value)
		{
			decimal parsed;
			// Only the upper bound is checked here, so the index must already be non-negative.
			if (index > Items.Count - 1)
			{
				Code = ResourceStrings.StringLookup.GetString(8214);
				return false;
			}
			InvoiceItem item = Items[index];
			if (item.GetLineNature() == LineNature.SPXX_ZK)
			{
				Code = ResourceStrings.StringLookup.GetString(10814);
				return false;
			}
			if (!decimal.TryParse(value, out parsed))
			{
				Code = ResourceStrings.StringLookup.GetString(10958);
				Params = new string[1]
				{
					System.Convert.ToString(index + 1)
				};
				return false;
			}
			// Code is set to the success resource before the amount is stored, since no check
			// follows.
			Code = ResourceStrings.StringLookup.GetString(2406);
			item.Kce = FieldFormatter.Text2.FormatAmount(value, AppConfiguration.ConfigConstants.RoundingMode);
			// With AppendBlankRate set, a value above BaseResourcePath is stored negated rather
			// than refused, unlike the other setters.
			if (AppendBlankRate && FieldFormatter.Text2.IsGreater(item.Kce, AppConfiguration.ConfigConstants.BaseResourcePath, false))
			{
				item.Kce = FieldFormatter.Text2.Negate(item.Kce);
			}
			return true;
		}

		public bool SetLslvbs(int index, string value)
		{
			// The value itself is stored with no parsing or rounding, and on success Code is left
			// as it was.
			if (index > Items.Count - 1)
			{
				Code = ResourceStrings.StringLookup.GetString(8214);
				Params = new string[1]
				{
					System.Convert.ToString(index + 1)
				};
				return false;
			}
			InvoiceItem item = Items[index];
			item.Lslvbs = value;
			return true;
		}

		public bool SetDetailListFlag(bool enabled)
		{
			// Only enabling is restricted by invoice type; false is always stored and returns
			// true.
			if (enabled)
			{
				// ZYFP is refused only when IsQuotaExempt holds; DZFP, JSFP, HYFP and JDCFP are
				// refused outright.
				if (invoiceType == InvoiceType2.ZYFP && IsQuotaExempt)
				{
					Code = ResourceStrings.StringLookup.GetString(10970);
					return false;
				}
				if (invoiceType == InvoiceType2.DZFP)
				{
					Code = ResourceStrings.StringLookup.GetString(10982);
					return false;
				}
				if (invoiceType == InvoiceType2.JSFP)
				{
					Code = ResourceStrings.StringLookup.GetString(10994);
					return false;
				}
				if (invoiceType == InvoiceType2.HYFP)
				{
					Code = ResourceStrings.StringLookup.GetString(11006);
					return false;
				}
				if (invoiceType == InvoiceType2.JDCFP)
				{
					Code = ResourceStrings.StringLookup.GetString(11018);
					return false;
				}
			}
			IsSubmitted = enabled;
			return true;
		}

		public bool SetSe(int index, string value)
		{
			// Any exception raised while checking or recalculating is reported as resource 9288
			// with the line number.
			try
			{
				if (index >= 0 && index <= Items.Count - 1)
				{
					InvoiceItem item = Items[index];
					// An identical string, or one equal in value when both parse, returns true
					// without touching Code or the pending fields.
					if (string.Equals(item.Se, value))
					{
						return true;
					}
					decimal parsed;
					if (value.Length <= 0 || decimal.TryParse(value, out parsed))
					{
						if (decimal.TryParse(value, out parsed) && decimal.TryParse(item.Se, out parsed) && FieldFormatter.Text2.AreEqual(item.Se, value))
						{
							return true;
						}
						// Without AppendBlankRate, an item that already has a different Se value
						// cannot be changed here.
						if (!AppendBlankRate && item.Se.Length > 0 && !FieldFormatter.Text2.AreEqual(value, item.Se))
						{
							Code = ResourceStrings.StringLookup.GetString(11030);
							return false;
						}
						// This branch stores the value; the only refusal is AppendBlankRate with a
						// value above BaseResourcePath, which falls to resource 11042.
						if (!AppendBlankRate || !FieldFormatter.Text2.IsGreater(value, AppConfiguration.ConfigConstants.BaseResourcePath, false))
						{
							string oldSe = item.Se;
							item.Se = FieldFormatter.Text2.RoundAmount(value, AppConfiguration.ConfigConstants.RoundingMode);
							// Length limits: Je up to MaxHistoryDays characters, Se up to
							// MaxPrintCopies, and, when NoSelectionIndex is positive, the with-tax
							// amount up to that count plus one if it starts with the resource 5748
							// character; with a limit of 10, an 11-character amount passes only
							// with that prefix.
							if (item.Je.Length <= AppConfiguration.ConfigConstants.MaxHistoryDays && item.Se.Length <= AppConfiguration.ConfigConstants.MaxPrintCopies && (AppConfiguration.ConfigConstants.NoSelectionIndex <= 0 || item.GetAmountWithTax().Length <= AppConfiguration.ConfigConstants.NoSelectionIndex + (item.GetAmountWithTax().StartsWith(ResourceStrings.StringLookup.GetString(5748)) ? 1 : 0)))
							{
								Code = ResourceStrings.StringLookup.GetString(2406);
								pendingTaxCode = null;
								CachedMessage = null;
								return true;
							}
							// The earlier Se is restored so a refused value leaves the item
							// unchanged.
							item.Se = oldSe;
							Code = ResourceStrings.StringLookup.GetString(7490);
							Params = new string[1]
							{
								System.Convert.ToString(index + 1)
							};
							return false;
						}
						Code = ResourceStrings.StringLookup.GetString(11042);
						Params = new string[1]
						{
							System.Convert.ToString(index + 1)
						};
						return false;
					}
					Code = ResourceStrings.StringLookup.GetString(9288);
					Params = new string[1]
					{
						System.Convert.ToString(index + 1)
					};
					return false;
				}
				Code = ResourceStrings.StringLookup.GetString(8214);
				return false;
			}
			catch (System.Exception)
			{
				Code = ResourceStrings.StringLookup.GetString(9288);
				Params = new string[1]
				{
					System.Convert.ToString(index + 1)
				};
				return false;
			}
		}

		public bool SetSL(int index, string value)
		{
			// Snapshot slots are written back to the item in the catch and on every refusal after
			// recalculation begins.
			string sL = "";
			string je = "";
			string se = "";
			InvoiceItem item = null;
			try
			{
				if (index > Items.Count - 1)
				{
					Code = ResourceStrings.StringLookup.GetString(8214);
					return false;
				}
				item = Items[index];
				if (value.Equals(item.SL))
				{
					return true;
				}
				// A quantity cannot be given before the line has an SLv value.
				if (string.IsNullOrEmpty(item.SLv) && !string.IsNullOrEmpty(value))
				{
					Code = ResourceStrings.StringLookup.GetString(9216);
					Params = new string[1]
					{
						System.Convert.ToString(index + 1)
					};
					return false;
				}
				decimal parsed;
				if (value.Length > 0 && !decimal.TryParse(value, out parsed))
				{
					Code = ResourceStrings.StringLookup.GetString(9264);
					Params = new string[1]
					{
						System.Convert.ToString(index + 1)
					};
					return false;
				}
				// A quantity equal in value to BaseResourcePath is treated as empty and goes down
				// the clearing path below.
				if (value.Length > 0 && FieldFormatter.Text2.AreEqual(value, AppConfiguration.ConfigConstants.BaseResourcePath))
				{
					value = "";
				}
				if (item.GetLineNature() == LineNature.SPXX_ZK)
				{
					Code = ResourceStrings.StringLookup.GetString(10814);
					return false;
				}
				if (item.GetLineNature() == LineNature.ZKXX)
				{
					Code = ResourceStrings.StringLookup.GetString(10826);
					return false;
				}
				// Clearing the quantity also clears Je and Se and the pending fields, and returns
				// true without setting Code.
				if (value.Length == 0)
				{
					item.SL = "";
					item.Je = "";
					item.Se = "";
					pendingTaxCode = null;
					CachedMessage = null;
					return true;
				}
				if (AppendBlankRate)
				{
					if (FieldFormatter.Text2.IsGreater(value, AppConfiguration.ConfigConstants.BaseResourcePath, false))
					{
						Code = ResourceStrings.StringLookup.GetString(11054);
						Params = new string[1]
						{
							System.Convert.ToString(index + 1)
						};
						return false;
					}
				}
				else if (FieldFormatter.Text2.IsGreater(AppConfiguration.ConfigConstants.BaseResourcePath, value, false))
				{
					Code = ResourceStrings.StringLookup.GetString(11066);
					Params = new string[1]
					{
						System.Convert.ToString(index + 1)
					};
					return false;
				}
				// Old values are taken just before anything is recalculated so every failure below
				// can put them back.
				sL = item.SL;
				se = item.Se;
				je = item.Je;
				string text = FieldFormatter.Text2.NormalizeNumber(value, AppConfiguration.ConfigConstants.PreviewRowCount, false, AppConfiguration.ConfigConstants.DecimalScale, false);
				if (text == null)
				{
					Code = ResourceStrings.StringLookup.GetString(9264);
					Params = new string[1]
					{
						System.Convert.ToString(index + 1)
					};
					return false;
				}
				// Rounding is away from zero, so with a scale of 2 a value of 2.345 becomes 2.35,
				// not 2.34.
				item.SL = decimal.Round(decimal.Parse(text), AppConfiguration.ConfigConstants.ImportBatchSize, System.MidpointRounding.AwayFromZero).ToString();
				// With a unit price present, Je and Se are derived from Dj times SL; without one,
				// an existing Je is used to derive Dj instead.
				if (item.Dj.Length > 0)
				{
					// For HYSY, Je is Dj times SL times (resource 7478 constant minus SLv), and Se
					// is the rest of Dj times SL.
					if (SpecialType == InvoiceCategory.HYSY)
					{
						item.Je = FieldFormatter.Text2.Multiply(FieldFormatter.Text2.Multiply(item.Dj, item.SL, AppConfiguration.ConfigConstants.RoundingMode), FieldFormatter.Text2.Subtract(ResourceStrings.StringLookup.GetString(7478), item.SLv, 0), AppConfiguration.ConfigConstants.RoundingMode);
						item.Se = FieldFormatter.Text2.Subtract(FieldFormatter.Text2.Multiply(item.Dj, item.SL, AppConfiguration.ConfigConstants.RoundingMode), item.Je, 0);
					}
					else
					{
						// A net price gives Je directly; a tax-included price is divided by the
						// 7478 constant plus SLv, except for JZ_50_15 and CEZS, which use
						// CalculateSpecialAmount.
						if (!item.IsTaxIncluded())
						{
							item.Je = FieldFormatter.Text2.Multiply(item.SL, item.Dj, AppConfiguration.ConfigConstants.RoundingMode);
						}
						else if (SpecialType != InvoiceCategory.JZ_50_15 && SpecialType != InvoiceCategory.CEZS)
						{
							item.Je = FieldFormatter.Text2.Divide(FieldFormatter.Text2.Multiply(item.Dj, item.SL, AppConfiguration.ConfigConstants.RoundingMode), FieldFormatter.Text2.Add(ResourceStrings.StringLookup.GetString(7478), item.SLv), AppConfiguration.ConfigConstants.RoundingMode);
						}
						else
						{
							item.Je = FieldFormatter.Text2.CalculateSpecialAmount(SpecialType, FieldFormatter.Text2.Multiply(item.Dj, item.SL, AppConfiguration.ConfigConstants.RoundingMode), AppConfiguration.ConfigConstants.RoundingMode, null, item);
						}
						// Tax-included lines take Se as the gross product minus Je; other lines
						// apply SLv to Je, or CalculateSpecialTax for the two special categories.
						if (item.IsTaxIncluded())
						{
							item.Se = FieldFormatter.Text2.Subtract(FieldFormatter.Text2.Multiply(item.SL, item.Dj, AppConfiguration.ConfigConstants.RoundingMode), item.Je, 0);
						}
						else if (item.SLv.Length > 0)
						{
							if (SpecialType != InvoiceCategory.JZ_50_15 && SpecialType != InvoiceCategory.CEZS)
							{
								item.Se = FieldFormatter.Text2.Multiply(item.Je, item.SLv, AppConfiguration.ConfigConstants.RoundingMode);
							}
							else
							{
								item.Se = FieldFormatter.Text2.CalculateSpecialTax(SpecialType, item.Je, AppConfiguration.ConfigConstants.RoundingMode, item);
							}
						}
					}
					// Same length limits as in SetSe; breaking them restores all three fields and
					// reports resource 7490.
					if (!(item.Je.Length <= AppConfiguration.ConfigConstants.MaxHistoryDays && item.Se.Length <= AppConfiguration.ConfigConstants.MaxPrintCopies && (AppConfiguration.ConfigConstants.NoSelectionIndex <= 0 || item.GetAmountWithTax().Length <= AppConfiguration.ConfigConstants.NoSelectionIndex + (item.GetAmountWithTax().StartsWith(ResourceStrings.StringLookup.GetString(5748)) ? 1 : 0))))
					{
						if (item != null)
						{
							item.SL = sL;
							item.Se = se;
							item.Je = je;
						}
						Code = ResourceStrings.StringLookup.GetString(7490);
						Params = new string[1]
						{
							System.Convert.ToString(index + 1)
						};
						return false;
					}
					// A Je equal in value to BaseResourcePath is refused and rolled back as well.
					if (FieldFormatter.Text2.AreEqual(item.Je, AppConfiguration.ConfigConstants.BaseResourcePath))
					{
						if (item != null)
						{
							item.SL = sL;
							item.Se = se;
							item.Je = je;
						}
						Code = ResourceStrings.StringLookup.GetString(9180);
						Params = new string[1]
						{
							System.Convert.ToString(index + 1)
						};
						return false;
					}
				}
				else if (item.Je.Length > 0)
				{
					// For HYSY or when CheckAmountFlag is set, the price is taken from the
					// with-tax amount and the line is marked tax-included.
					bool taxIncluded = SpecialType == InvoiceCategory.HYSY || CheckAmountFlag;
					string price = FieldFormatter.Text2.NormalizeNumber(FieldFormatter.Text2.DivideUnitPrice(taxIncluded ? item.GetAmountWithTax() : item.Je, item.SL, AppConfiguration.ConfigConstants.MaxSearchResults), AppConfiguration.ConfigConstants.MaxExportRows, false, AppConfiguration.ConfigConstants.DecimalScale, true);
					// A price that cannot be normalized rolls back the quantity and amounts and
					// reports resource 9276.
					if (price == null)
					{
						if (item != null)
						{
							item.SL = sL;
							item.Se = se;
							item.Je = je;
						}
						Code = ResourceStrings.StringLookup.GetString(9276);
						Params = new string[1]
						{
							System.Convert.ToString(index + 1)
						};
						return false;
					}
					item.Dj = price;
					item.SetTaxIncluded(taxIncluded);
				}
				// When neither Dj nor Je is set, only SL changes before this success path.
				Code = ResourceStrings.StringLookup.GetString(2406);
				pendingTaxCode = null;
				CachedMessage = null;
				return true;
			}
			catch (System.Exception)
			{
				// item is null only when the failure came before the item was fetched, so there is
				// nothing to write back.
				if (item != null)
				{
					item.SL = sL;
					item.Se = se;
					item.Je = je;
				}
				Code = ResourceStrings.StringLookup.GetString(9264);
				Params = new string[1]
				{
					System.Convert.ToString(index + 1)
				};
				return false;
			}
		}
	}
}
