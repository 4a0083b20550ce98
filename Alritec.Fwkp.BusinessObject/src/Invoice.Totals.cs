/*
 * Computes invoice totals as strings by folding line-item amount strings through
 * FieldFormatter.Text2.AddAmounts, and exposes the item and summary row lists. Each total first
 * checks a stored field (pendingTaxCode for amounts, CachedMessage for tax) and returns it when
 * set. Otherwise it sums Items, skipping lines whose GetNature is XHQDZK or whose value string is
 * empty. The tax-inclusive totals add GetHjSe to an amount, so the tax total feeds them.
 */
using System.Collections.Generic;

namespace Alritec.Fwkp.BusinessObject
{
	public partial class Invoice
	{
		#region 合计金额
		public string GetHjJe()
		{
			string text;
			if (this.pendingTaxCode == null)
			{
				text = AppConfiguration.ConfigConstants.BaseResourcePath;
				foreach (InvoiceItem current in this.Items)
				{
					// Je must be non-empty even when the tax-inclusive amount is what gets summed.
					if (current.GetNature() != LineNature.XHQDZK && current.Je.Length > 0)
					{
						string text2 = text;
						string value;
						// With CheckAmountFlag set, per-line tax-inclusive amounts are summed,
						// except for the HYSY special type, which falls back to Je.
						if (this.CheckAmountFlag && this.SpecialType != InvoiceCategory.HYSY)
						{
							value = current.GetAmountWithTax();
						}
						else
						{
							value = current.Je;
						}
						text = FieldFormatter.Text2.AddAmounts(text2, value);
					}
				}
				// Applies only when the sum is still equal to the starting value, so an HYFP
				// invoice with no counted lines still returns a formatted amount.
				if (this.AppendBlankRate && this.invoiceType == InvoiceType2.HYFP && FieldFormatter.Text2.IsEqual(text, AppConfiguration.ConfigConstants.BaseResourcePath, false))
				{
					text = FieldFormatter.Text2.FormatAmount(text);
				}
				return text;
			}
			// Tax is added to the stored amount unless the special type is HYSY and the invoice
			// type is ZYFP together. GetHjSe may itself return CachedMessage rather than a sum.
			if (this.CheckAmountFlag && (this.SpecialType != InvoiceCategory.HYSY || this.invoiceType != InvoiceType2.ZYFP))
			{
				return FieldFormatter.Text2.AddAmounts(this.pendingTaxCode, this.GetHjSe());
			}
			return this.pendingTaxCode;
		}
		
		public string GetHjJeHs()
		{
			string text;
			if (this.pendingTaxCode != null)
			{
				text = FieldFormatter.Text2.AddAmounts(this.pendingTaxCode, this.GetHjSe());
			}
			else
			{
				text = AppConfiguration.ConfigConstants.BaseResourcePath;
				if (this.invoiceType == InvoiceType2.HYFP)
				{
					// For HYFP the gross total is the net total plus the tax total, not a sum of
					// per-line tax-inclusive amounts.
					text = FieldFormatter.Text2.AddAmounts(this.GetHjJeNotHs(), this.GetHjSe());
				}
				else
				{
					foreach (InvoiceItem current in this.Items)
					{
						if (current.GetNature() != LineNature.XHQDZK && current.Je.Length > 0)
						{
							text = FieldFormatter.Text2.AddAmounts(text, current.GetAmountWithTax());
						}
					}
				}
				if (this.AppendBlankRate && this.invoiceType == InvoiceType2.HYFP && FieldFormatter.Text2.IsEqual(text, AppConfiguration.ConfigConstants.BaseResourcePath, false))
				{
					text = FieldFormatter.Text2.FormatAmount(text);
				}
			}
			return text;
		}
		
		public string GetHjJeNotHs()
		{
			string text;
			if (this.pendingTaxCode != null)
			{
				text = this.pendingTaxCode;
			}
			else
			{
				text = AppConfiguration.ConfigConstants.BaseResourcePath;
				foreach (InvoiceItem current in this.Items)
				{
					if (current.GetNature() != LineNature.XHQDZK && current.Je.Length > 0)
					{
						text = FieldFormatter.Text2.AddAmounts(text, current.Je);
					}
				}
				if (this.AppendBlankRate && this.invoiceType == InvoiceType2.HYFP && FieldFormatter.Text2.IsEqual(text, AppConfiguration.ConfigConstants.BaseResourcePath, false))
				{
					text = FieldFormatter.Text2.FormatAmount(text);
				}
			}
			return text;
		}
		#endregion
		
		#region 合计税额
		public string GetHjSe()
		{
			string text;
			if (this.CachedMessage != null)
			{
				text = this.CachedMessage;
			}
			else
			{
				text = AppConfiguration.ConfigConstants.BaseResourcePath;
				foreach (InvoiceItem current in this.Items)
				{
					// Lines are skipped on an empty Se, independently of Je.
					if (current.GetNature() != LineNature.XHQDZK && current.Se.Length > 0)
					{
						text = FieldFormatter.Text2.AddAmounts(text, current.Se);
					}
				}
				if (this.AppendBlankRate && this.invoiceType == InvoiceType2.HYFP && FieldFormatter.Text2.IsEqual(text, AppConfiguration.ConfigConstants.BaseResourcePath, false))
				{
					text = FieldFormatter.Text2.FormatAmount(text);
				}
			}
			return text;
		}
		#endregion
		
		#region 明细信息
		public List<Dictionary<InvoiceItemField, string>> GetMxxxs()
		{
			// Returns BuildInvoiceItems(true) unchanged.
			List<Dictionary<InvoiceItemField, string>> result = this.BuildInvoiceItems(true);
			return result;
		}
		#endregion
		
		#region 清单信息
		public List<Dictionary<InvoiceItemField, string>> GetSummaryRows()
		{
			// Returns GetSavedItems(true) unchanged.
			List<Dictionary<InvoiceItemField, string>> result = this.GetSavedItems(true);
			return result;
		}
		#endregion
	}
}
