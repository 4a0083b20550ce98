/*
 * Partial Invoice members that write one field of an invoice line (unit price, tax-included flag,
 * Flbm, Ggxh) or the invoice-wide SLv rate. Each one checks the request first and reports failure
 * by setting Code from ResourceStrings.StringLookup and returning false. SetDj is the main path:
 * it stores a rounded price, then derives Je and Se from SL, or back-fills SL from an existing Je.
 * If a later check fails or an exception is thrown after the price is written, it restores the
 * line's previous values. SetFpSLv either updates only invoice-level state or, with IsFixedBatch
 * raised, pushes the rate to every line through SetSLv.
 */
using System;

namespace Alritec.Fwkp.BusinessObject
{
	public partial class Invoice
	{
		/// <summary>
		/// Index is zero-based, but on error Params holds the one-based line number as text, so
		/// index 4 reports "5".
		/// </summary>
		public bool SetDj(int index, string value)
		{
			// Defaults used by the restore blocks until the snapshot step fills them.
			string oldPrice = "";
			string oldTax = "";
			string oldAmount = "";
			bool oldTaxIncluded = false;
			InvoiceItem item = null;
			try
			{
				// Only the upper bound is checked here.
				if (index > Items.Count - 1)
				{
					Code = ResourceStrings.StringLookup.GetText(8214);
					Invoice invoice = this;
					string[] array = new string[1];
					int lineNumber = index + 1;
					array[0] = Convert.ToString(lineNumber);
					invoice.Params = array;
					return false;
				}
				// A null price is handled as an empty one, which later clears the line's Dj, Je
				// and Se.
				value = ((value != null) ? value : "");
				item = Items[index];
				// No-op when both the stored price and the line's tax-included state already
				// match; Code is left unchanged.
				if (IsTaxIncluded == item.GetTaxIncluded() && value.Equals(item.Dj))
				{
					return true;
				}
				// A price can only be set once the line has an SLv rate, but clearing the price is
				// still allowed without one.
				if (string.IsNullOrEmpty(item.SLv) && !string.IsNullOrEmpty(value))
				{
					Code = ResourceStrings.StringLookup.GetText(9204);
					Invoice invoice = this;
					string[] array = new string[1];
					int lineNumber = index + 1;
					array[0] = Convert.ToString(lineNumber);
					invoice.Params = array;
					return false;
				}
				decimal num;
				// The decimal parse only gates the format; the stored value comes from
				// FieldFormatter below.
				if (value.Length > 0 && !decimal.TryParse(value, out num))
				{
					Code = ResourceStrings.StringLookup.GetText(9276);
					Invoice invoice = this;
					string[] array = new string[1];
					int lineNumber = index + 1;
					array[0] = Convert.ToString(lineNumber);
					invoice.Params = array;
					return false;
				}
				if (value.Length > 0 && !FieldFormatter.Text2.IsNotLess(value, AppConfiguration.ConfigConstants.BaseResourcePath, true))
				{
					Code = ResourceStrings.StringLookup.GetText(10802);
					Invoice invoice = this;
					string[] array = new string[1];
					int lineNumber = index + 1;
					array[0] = Convert.ToString(lineNumber);
					invoice.Params = array;
					return false;
				}
				// SPXX_ZK and ZKXX lines reject price edits with their own texts; SetSpecification
				// applies the same two checks.
				if (item.GetLineNature() == LineNature.SPXX_ZK)
				{
					Code = ResourceStrings.StringLookup.GetText(10814);
					Invoice invoice = this;
					string[] array = new string[1];
					int lineNumber = index + 1;
					array[0] = Convert.ToString(lineNumber);
					invoice.Params = array;
					return false;
				}
				if (item.GetLineNature() == LineNature.ZKXX)
				{
					Code = ResourceStrings.StringLookup.GetText(10826);
					Invoice invoice = this;
					string[] array = new string[1];
					int lineNumber = index + 1;
					array[0] = Convert.ToString(lineNumber);
					invoice.Params = array;
					return false;
				}
				// A value equal to BaseResourcePath counts as empty, so it clears the line instead
				// of being stored.
				if (value.Length > 0 && FieldFormatter.Text2.AreEqual(value, AppConfiguration.ConfigConstants.BaseResourcePath))
				{
					value = "";
				}
				// Clearing returns true without setting Code to the success text 2406.
				if (value.Length == 0)
				{
					item.Dj = "";
					item.Je = "";
					item.Se = "";
					pendingTaxCode = null;
					CachedMessage = null;
					return true;
				}
				// The snapshot is taken only after the validation that leaves the line untouched;
				// the rollback branches below restore these four values.
				oldPrice = item.Dj;
				oldTax = item.Se;
				oldAmount = item.Je;
				oldTaxIncluded = item.GetTaxIncluded();
				// A null from FormatNumber counts as a parse failure (9276), raised before
				// anything on the line changes.
				string text = FieldFormatter.Text2.FormatNumber(FieldFormatter.Text2.Add(value, AppConfiguration.ConfigConstants.BaseResourcePath), AppConfiguration.ConfigConstants.MaxExportRows, false, AppConfiguration.ConfigConstants.DecimalScale, true);
				if (text == null)
				{
					Code = ResourceStrings.StringLookup.GetText(9276);
					Invoice invoice = this;
					string[] array = new string[1];
					int lineNumber = index + 1;
					array[0] = Convert.ToString(lineNumber);
					invoice.Params = array;
					return false;
				}
				// Rounds half away from zero at scale MaxSearchResults, so with a scale of 2,
				// 2.345 becomes 2.35.
				item.Dj = decimal.Round(decimal.Parse(text), AppConfiguration.ConfigConstants.MaxSearchResults, MidpointRounding.AwayFromZero).ToString();
				// HYSY lines are always marked tax-included; other lines take CheckAmountFlag,
				// overwriting any flag set by SetUnitPriceTaxIncluded.
				if (item.GetSpecialType() != InvoiceCategory.HYSY)
				{
					item.SetTaxIncluded(CheckAmountFlag);
				}
				else
				{
					item.SetTaxIncluded(true);
				}
				// With a quantity, Je and Se are derived from it; without one, an existing Je is
				// used to derive SL instead.
				if (item.SL.Length > 0)
				{
					if (item.GetSpecialType() == InvoiceCategory.HYSY)
					{
						// HYSY: Je is Dj×SL scaled by (text 7478 minus SLv), and Se is Dj×SL minus
						// that Je via Subtract.
						item.Je = FieldFormatter.Text2.Multiply(FieldFormatter.Text2.Multiply(item.Dj, item.SL, AppConfiguration.ConfigConstants.RoundingMode), FieldFormatter.Text2.Subtract(ResourceStrings.StringLookup.GetText(7478), item.SLv, 0), AppConfiguration.ConfigConstants.RoundingMode);
						item.Se = FieldFormatter.Text2.Subtract(FieldFormatter.Text2.Multiply(item.Dj, item.SL, AppConfiguration.ConfigConstants.RoundingMode), item.Je, 0);
					}
					else
					{
						// Net price: Je is simply SL×Dj.
						if (!item.GetTaxIncluded())
						{
							item.Je = FieldFormatter.Text2.Multiply(item.SL, item.Dj, AppConfiguration.ConfigConstants.RoundingMode);
						}
						else if (SpecialType != InvoiceCategory.JZ_50_15 && SpecialType != InvoiceCategory.CEZS)
						{
							// Gross price: Dj×SL is divided by (text 7478 plus SLv) to split out
							// Je; JZ_50_15 and CEZS invoices use ComputeSpecialAmount instead,
							// which also receives the item.
							item.Je = FieldFormatter.Text2.Divide(FieldFormatter.Text2.Multiply(item.Dj, item.SL, AppConfiguration.ConfigConstants.RoundingMode), FieldFormatter.Text2.Add(ResourceStrings.StringLookup.GetText(7478), item.SLv), AppConfiguration.ConfigConstants.RoundingMode);
						}
						else
						{
							item.Je = FieldFormatter.Text2.ComputeSpecialAmount(SpecialType, FieldFormatter.Text2.Multiply(item.Dj, item.SL, AppConfiguration.ConfigConstants.RoundingMode), AppConfiguration.ConfigConstants.RoundingMode, null, item);
						}
						// Gross: Se is what remains of SL×Dj after Je. Net: Se is Je×SLv, or
						// ComputeSpecialTax for the two special types, and XJDYZSFPQD lines keep
						// their previous Se.
						if (item.GetTaxIncluded())
						{
							item.Se = FieldFormatter.Text2.Subtract(FieldFormatter.Text2.Multiply(item.SL, item.Dj, AppConfiguration.ConfigConstants.RoundingMode), item.Je, 0);
						}
						else if (item.GetLineNature() != LineNature.XJDYZSFPQD)
						{
							if (SpecialType != InvoiceCategory.JZ_50_15 && SpecialType != InvoiceCategory.CEZS)
							{
								item.Se = FieldFormatter.Text2.Multiply(item.Je, item.SLv, AppConfiguration.ConfigConstants.RoundingMode);
							}
							else
							{
								item.Se = FieldFormatter.Text2.ComputeSpecialTax(SpecialType, item.Je, AppConfiguration.ConfigConstants.RoundingMode, item);
							}
						}
					}
					// Length limits: Je within MaxHistoryDays characters, Se within
					// MaxPrintCopies, and when NoSelectionIndex is positive, the amount text
					// within that count plus one if it starts with text 5748. Any breach rolls
					// back the line.
					if (!(item.Je.Length <= AppConfiguration.ConfigConstants.MaxHistoryDays && item.Se.Length <= AppConfiguration.ConfigConstants.MaxPrintCopies && (AppConfiguration.ConfigConstants.NoSelectionIndex <= 0 || item.GetAmountText().Length <= AppConfiguration.ConfigConstants.NoSelectionIndex + (item.GetAmountText().StartsWith(ResourceStrings.StringLookup.GetText(5748)) ? 1 : 0))))
					{
						if (item != null)
						{
							item.Dj = oldPrice;
							item.Se = oldTax;
							item.Je = oldAmount;
							item.SetTaxIncluded(oldTaxIncluded);
						}
						Code = ResourceStrings.StringLookup.GetText(7490);
						Invoice invoice = this;
						string[] array = new string[1];
						int lineNumber = index + 1;
						array[0] = Convert.ToString(lineNumber);
						invoice.Params = array;
						return false;
					}
					// A derived Je equal to BaseResourcePath is also rejected and rolled back.
					if (FieldFormatter.Text2.AreEqual(item.Je, AppConfiguration.ConfigConstants.BaseResourcePath))
					{
						if (item != null)
						{
							item.Dj = oldPrice;
							item.Se = oldTax;
							item.Je = oldAmount;
							item.SetTaxIncluded(oldTaxIncluded);
						}
						Code = ResourceStrings.StringLookup.GetText(9180);
						Invoice invoice = this;
						string[] array = new string[1];
						int lineNumber = index + 1;
						array[0] = Convert.ToString(lineNumber);
						invoice.Params = array;
						return false;
					}
				}
				else if (item.Je.Length > 0)
				{
					// Back-fills the quantity: the amount (Add(Je, Se) when tax-included,
					// otherwise Je) goes through DivideQuantity by the new price, then
					// FormatNumber with PreviewRowCount. A null result rolls back with 9264.
					string quantityText = FieldFormatter.Text2.FormatNumber(FieldFormatter.Text2.DivideQuantity(item.GetTaxIncluded() ? FieldFormatter.Text2.Add(item.Je, item.Se) : item.Je, item.Dj, AppConfiguration.ConfigConstants.ImportBatchSize), AppConfiguration.ConfigConstants.PreviewRowCount, false, AppConfiguration.ConfigConstants.DecimalScale, true);
					if (quantityText == null)
					{
						if (item != null)
						{
							item.Dj = oldPrice;
							item.Se = oldTax;
							item.Je = oldAmount;
							item.SetTaxIncluded(oldTaxIncluded);
						}
						Code = ResourceStrings.StringLookup.GetText(9264);
						Invoice invoice = this;
						string[] array = new string[1];
						int lineNumber = index + 1;
						array[0] = Convert.ToString(lineNumber);
						invoice.Params = array;
						return false;
					}
					item.SL = quantityText;
				}
				// On success, pendingTaxCode and CachedMessage are cleared; this is the same pair
				// that SetFpSLv re-splits for JDCFP invoices.
				Code = ResourceStrings.StringLookup.GetText(2406);
				pendingTaxCode = null;
				CachedMessage = null;
				return true;
			}
			catch (Exception)
			{
				// Any exception, including one from the FieldFormatter helpers, restores the
				// snapshot and reports 9276.
				if (item != null)
				{
					item.Dj = oldPrice;
					item.Se = oldTax;
					item.Je = oldAmount;
					item.SetTaxIncluded(oldTaxIncluded);
				}
				Code = ResourceStrings.StringLookup.GetText(9276);
				Invoice invoice = this;
				string[] array = new string[1];
				int lineNumber = index + 1;
				array[0] = Convert.ToString(lineNumber);
				invoice.Params = array;
				return false;
			}
		}

		/// <summary>
		/// Changes only the flag; Dj, Je and Se are not recomputed here.
		/// </summary>
		public bool SetUnitPriceTaxIncluded(int index, bool taxIncluded)
		{
			InvoiceItem item = null;
			bool valid = false;
			// When flag 220 is set, valid stays false and the call fails with the 10814 text even
			// for a valid index; Params is never set by this method.
			if (!ResourceStrings.StringLookup.IsFlagSet(220))
			{
				if (index > Items.Count - 1)
				{
					Code = ResourceStrings.StringLookup.GetText(8214);
					return false;
				}
				item = Items[index];
				valid = item.GetLineNature() != LineNature.SPXX_ZK;
			}
			if (!valid)
			{
				Code = ResourceStrings.StringLookup.GetText(10814);
				return false;
			}
			item.SetTaxIncluded(taxIncluded);
			return true;
		}

		/// <summary>
		/// Stores the value as given, with no format or line-nature check.
		/// </summary>
		public bool SetFlbm(int index, string value)
		{
			InvoiceItem item;
			bool result;
			if (index > Items.Count - 1)
			{
				Code = ResourceStrings.StringLookup.GetText(8214);
				Invoice invoice = this;
				string[] array = new string[1];
				int lineNumber = index + 1;
				array[0] = Convert.ToString(lineNumber);
				invoice.Params = array;
				result = false;
			}
			else
			{
				item = Items[index];
				item.Flbm = value;
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Returns true when the rate is accepted; depending on invoiceType it updates only
		/// invoice-level fields or applies the rate to every line.
		/// </summary>
		public bool SetFpSLv(string value)
		{
			bool allowed;
			// With flag 224 set, the value is neither parsed nor rounded, and SkipDiscountLines
			// alone decides whether it is applied.
			if (ResourceStrings.StringLookup.IsFlagSet(224))
			{
				allowed = SkipDiscountLines;
			}
			else
			{
				decimal num;
				if (!decimal.TryParse(value, out num))
				{
					Code = ResourceStrings.StringLookup.GetText(10838);
					return false;
				}
				// Rounded at scale DefaultPrintCopies before the membership checks, so the lists
				// are compared against the rounded text.
				value = FieldFormatter.Text2.RoundText(value, AppConfiguration.ConfigConstants.DefaultPrintCopies);
				if (invoiceType == InvoiceType2.JDCFP)
				{
					// JDCFP: the rate must be in WarningMessages unless SkipSetup or
					// SkipDiscountLines is set; no line is touched.
					if (!SkipSetup && !AppConfiguration.ConfigConstants.WarningMessages.Contains(value) && !SkipDiscountLines)
					{
						Code = ResourceStrings.StringLookup.GetText(9898);
						return false;
					}
					taxRateText = value;
					// The pendingTaxCode plus CachedMessage total is re-split: pendingTaxCode
					// becomes total / (rate + text 7478) and CachedMessage the rest, so the two
					// still sum to the total.
					string text = FieldFormatter.Text2.Add(pendingTaxCode, CachedMessage);
					pendingTaxCode = FieldFormatter.Text2.Divide(text, FieldFormatter.Text2.Add(taxRateText, ResourceStrings.StringLookup.GetText(7478)), AppConfiguration.ConfigConstants.RoundingMode);
					CachedMessage = FieldFormatter.Text2.Subtract(text, pendingTaxCode, 0);
					Code = ResourceStrings.StringLookup.GetText(2406);
					return true;
				}
				if (invoiceType != InvoiceType2.HYFP)
				{
					// ESC stores the rate only and leaves Code unchanged; every type other than
					// JDCFP, HYFP and ESC fails with 10850.
					if (invoiceType == InvoiceType2.ESC)
					{
						taxRateText = value;
						return true;
					}
					Code = ResourceStrings.StringLookup.GetText(10850);
					return false;
				}
				// HYFP: the rate must be in ExcludedItems unless SkipSetup or SkipDiscountLines is
				// set.
				allowed = SkipSetup || AppConfiguration.ConfigConstants.ExcludedItems.Contains(value) || SkipDiscountLines;
			}
			if (!allowed)
			{
				Code = ResourceStrings.StringLookup.GetText(9886);
				return false;
			}
			// IsFixedBatch stays raised for the whole loop. SetSLv results are ignored, so a
			// failing line neither stops the others nor changes the true result.
			IsFixedBatch = true;
			for (int i = 0; i < Items.Count; i++)
			{
				SetSLv(i, value);
			}
			taxRateText = value;
			IsFixedBatch = false;
			Code = ResourceStrings.StringLookup.GetText(2406);
			pendingTaxCode = null;
			CachedMessage = null;
			return true;
		}

		public bool SetSpecification(int index, string value)
		{
			// With flag 228 set, the call fails without setting Code.
			if (ResourceStrings.StringLookup.IsFlagSet(228))
			{
				return false;
			}
			if (index > Items.Count - 1)
			{
				Code = ResourceStrings.StringLookup.GetText(8214);
				return false;
			}
			InvoiceItem item = Items[index];
			if (item.GetLineNature() == LineNature.SPXX_ZK)
			{
				Code = ResourceStrings.StringLookup.GetText(10814);
				return false;
			}
			if (item.GetLineNature() == LineNature.ZKXX)
			{
				Code = ResourceStrings.StringLookup.GetText(10826);
				return false;
			}
			// Ggxh is stored without any format check.
			item.Ggxh = value;
			return true;
		}
	}
}
