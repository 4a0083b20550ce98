/*
 * Exposes the invoice header as properties over backing fields. Most setters pass input through
 * FieldFormatter.Text2.ExSubstringEnc with a limit read from the static ConfigConstants at the
 * moment of the set. BuyerName is held encrypted: its setter and getter derive an AES key and IV
 * from a hash of a message-table prefix plus OriginalFpdm and OriginalFphm, so the invoice code
 * and number must hold their final values before BuyerName is written. The Esc setters ignore
 * writes unless invoiceType is ESC. Jdc_ver_new, IsInvoiceQuery and IsSellerGoodsService rewrite
 * static ConfigConstants limits, which changes the limits later setters apply on every Invoice
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Alritec.Framework.Plugin.Core.Crypto;
using AppConfiguration;

namespace Alritec.Fwkp.BusinessObject
{
	public partial class Invoice
	{
		/// <summary>
		/// Reads and writes OriginalFpdm, one of the two values mixed into the BuyerName key.
		/// Changing it after BuyerName is stored means the getter derives a different key and falls
		/// back to returning the stored Base64 text.
		/// </summary>
		public string InvoiceCode
		{
			get
			{
				return this.OriginalFpdm;
			}
			set
			{
				this.OriginalFpdm = value;
			}
		}

		/// <summary>
		/// Aliases OriginalFphm, the second key input for BuyerName, so the same ordering rule as
		/// InvoiceCode applies.
		/// </summary>
		public string InvoiceNumber
		{
			get
			{
				return this.OriginalFphm;
			}
			set
			{
				this.OriginalFphm = value;
			}
		}

		public InvoiceType2 InvoiceType
		{
			get
			{
				return this.invoiceType;
			}
		}

		public string CustomsCertNo
		{
			get
			{
				return this.customsCertNo;
			}
			set
			{
				// The limit argument is read from ConfigConstants on each set, so a later change
				// to that static value affects only later writes, not text already stored.
				this.customsCertNo = FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.MaxDescriptionLength, false, true);
			}
		}

		public string EngineNumber
		{
			get
			{
				return this.engineNumber;
			}
			set
			{
				this.engineNumber = FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.MaxQuantityDigits, false, true);
			}
		}

		public string MachineCertNo
		{
			get
			{
				return this.machineCertNo;
			}
			set
			{
				this.machineCertNo = FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.TokenLength, false, true);
			}
		}

		public string MachineNumber
		{
			get
			{
				return this.machineNumber;
			}
			set
			{
				this.machineNumber = FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.DecimalPlaces, false, true);
			}
		}

		public string BankName
		{
			get
			{
				return this.bankName;
			}
			set
			{
				this.bankName = FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.MaxContactLength, false, true);
			}
		}

		/// <summary>
		/// Stored exactly as given, with no formatting or length limit, unlike most neighbouring
		/// setters.
		/// </summary>
		public string IssueDate
		{
			get
			{
				return this.issueDate;
			}
			set
			{
				this.issueDate = value;
			}
		}

		public string EnterpriseCode
		{
			get
			{
				return this.enterpriseCode;
			}
			set
			{
				this.enterpriseCode = FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.SessionTimeoutMinutes, false, true);
			}
		}

		public string BuyerAddressPhone
		{
			get
			{
				return this.buyerAddressPhone;
			}
			set
			{
				// Values that start with message-table string 12614 are kept verbatim and skip the
				// length limit. Any other value, including null, goes through ExSubstringEnc.
				if (value != null && value.StartsWith(StringResources.MessageTable.GetString(12614)))
				{
					this.buyerAddressPhone = value;
				}
				else
				{
					this.buyerAddressPhone = FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.RetryDelaySeconds, false, true);
				}
			}
		}

		public string BuyerBankAccount
		{
			get
			{
				return this.buyerBankAccount;
			}
			set
			{
				if (value != null && value.StartsWith(StringResources.MessageTable.GetString(12614)))
				{
					this.buyerBankAccount = value;
				}
				else
				{
					this.buyerBankAccount = FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.TimeoutSeconds, false, true);
				}
			}
		}

		public string BuyerName
		{
			get
			{
				// With message flag 284 set, the stored text is returned as is, which for an
				// encrypted value is the Base64 ciphertext.
				if (StringResources.MessageTable.IsFlagSet(284))
				{
					return this.buyerName;
				}
				// An empty stored value short-circuits to "" so no decryption or Base64 parsing is
				// attempted.
				if (this.buyerName == string.Empty)
				{
					return "";
				}
				// The key and IV come from the UTF-16 bytes of the hash string: bytes 0–31 become
				// the key and bytes 32–47 the IV. The string must therefore be at least 24
				// characters. For a 32-character hash string (64 bytes), the key is characters
				// 0–15 and the IV is characters 16–23.
				string text = StringResources.MessageTable.GetString(7556) + this.OriginalFpdm + this.OriginalFphm;
				byte[] array = Encoding.Unicode.GetBytes(MD5_Crypt.GetHashStr(text));
				byte[] array2 = new byte[32];
				Array.Copy(array, 0, array2, 0, 32);
				byte[] array3 = new byte[16];
				Array.Copy(array, 32, array3, 0, 16);
				byte[] array4 = null;
				byte[] array5 = AES_Crypt.Decrypt(Convert.FromBase64String(this.buyerName), array2, array3, array4);
				// A null result from Decrypt means the stored text could not be decrypted with
				// this key. It is then returned unchanged, treated as plain text.
				if (array5 == null)
				{
					return this.buyerName;
				}
				string @string = Encoding.Unicode.GetString(array5);
				// Decoding and re-encoding must give back the same byte count, or the ciphertext
				// is returned instead. For example, a 7-byte plaintext decodes to 3 characters
				// plus a replacement character, which re-encodes to 8 bytes, so the check fails.
				int byteCount = Encoding.Unicode.GetByteCount(@string);
				if (byteCount == array5.Length)
				{
					return @string;
				}
				return this.buyerName;
			}
			set
			{
				// When message flag 288 is set, the whole setter does nothing and the previous
				// stored value stays.
				if (!StringResources.MessageTable.IsFlagSet(288))
				{
					if (value != null && value.StartsWith(StringResources.MessageTable.GetString(12614)))
					{
						this.buyerName = value;
					}
					else
					{
						// MaxRetryAttempts is switched between 72 and 108 by Jdc_ver_new, so that
						// property must be set first for this limit to apply.
						this.buyerName = FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.MaxRetryAttempts, false, true);
					}
					// The setter repeats the getter's key derivation, so both must stay identical.
					// The verbatim-prefix branch above is encrypted too, and the field ends up
					// holding Base64 ciphertext in either case.
					string text = StringResources.MessageTable.GetString(7556) + this.OriginalFpdm + this.OriginalFphm;
					byte[] array = Encoding.Unicode.GetBytes(MD5_Crypt.GetHashStr(text));
					byte[] array2 = new byte[32];
					Array.Copy(array, 0, array2, 0, 32);
					byte[] array3 = new byte[16];
					Array.Copy(array, 32, array3, 0, 16);
					byte[] array5 = AES_Crypt.Encrypt(Encoding.Unicode.GetBytes(this.buyerName), array2, array3);
					this.buyerName = Convert.ToBase64String(array5);
				}
			}
		}

		public string BuyerTaxId
		{
			get
			{
				return this.ExtraInfo;
			}
			set
			{
				// Writes are ignored entirely unless message flag 292 is set.
				if (StringResources.MessageTable.IsFlagSet(292))
				{
					value = value ?? "";
					// An all-zero ID of length 15, 17, 18 or 20 clears the field; for example,
					// fifteen '0' characters store "". Sixteen zeros do not match these lengths,
					// so they fall through to the alphanumeric check and are kept.
					if (value.Length == 15 || value.Length == 17 || value.Length == 18 || value.Length == 20)
					{
						if (new StringBuilder().Append('0', value.Length).ToString().Equals(value))
						{
							this.ExtraInfo = "";
							return;
						}
					}
					// A non-empty value that fails IsAlNum after upper-casing is dropped silently,
					// leaving the previous value. Accepted values are stored upper-cased.
					if (value.Length == 0 || true == FieldFormatter.Text2.IsAlNum(value.ToUpper()))
					{
						this.ExtraInfo = FieldFormatter.Text2.ExSubstringEnc(value.ToUpper(), ConfigConstants.DefaultBatchSize, false, true);
					}
				}
			}
		}

		public string TotalAmount
		{
			get
			{
				return this.pendingTaxCode;
			}
			set
			{
				// A null or empty value is ignored and the previous amount is kept. Otherwise the
				// text is reformatted by FormatAmount using ConfigConstants.RoundingMode.
				if (!string.IsNullOrEmpty(value))
				{
					this.pendingTaxCode = FieldFormatter.Text2.FormatAmount(value, ConfigConstants.RoundingMode);
				}
			}
		}

		public string Hjse
		{
			get
			{
				return this.CachedMessage;
			}
			set
			{
				if (!string.IsNullOrEmpty(value))
				{
					this.CachedMessage = FieldFormatter.Text2.FormatAmount(value, ConfigConstants.RoundingMode);
				}
			}
		}

		public string Reviewer
		{
			get
			{
				return this.reviewer;
			}
			set
			{
				this.reviewer = FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.MaxSheetNameLength, false, true);
			}
		}

		public string Drawer
		{
			get
			{
				return this.drawer;
			}
			set
			{
				this.drawer = FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.MaxRowsPerSheet, false, true);
			}
		}

		public string ReviewerName
		{
			get
			{
				return this.Cashier;
			}
			set
			{
				this.Cashier = FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.MaxPasswordLength, false, true);
			}
		}

		public string ReviewerTaxId
		{
			get
			{
				return this.PayeeName;
			}
			set
			{
				// Follows the same zero-clearing, alphanumeric and upper-casing rules as
				// BuyerTaxId. The differences are that it is gated by message flag 280 and writes
				// PayeeName.
				if (StringResources.MessageTable.IsFlagSet(280))
				{
					value = (value ?? "");
					if (value.Length == 15 || value.Length == 17 || value.Length == 18 || value.Length == 20)
					{
						if (new StringBuilder().Append('0', value.Length).ToString().Equals(value))
						{
							this.PayeeName = "";
							return;
						}
					}
					if (value.Length == 0 || true == FieldFormatter.Text2.IsAlNum(value.ToUpper()))
					{
						this.PayeeName = FieldFormatter.Text2.ExSubstringEnc(value.ToUpper(), ConfigConstants.DefaultBatchSize, false, true);
					}
				}
			}
		}

		public string EscTransactionTaxId
		{
			get
			{
				return this.transactionTaxId;
			}
			set
			{
				// For any invoice type other than ESC the assignment is discarded. A null value is
				// stored as "" instead of being passed to ExSubstringEnc. The remaining Esc
				// setters follow this same pattern, each with its own ConfigConstants limit.
				if (this.invoiceType == InvoiceType2.ESC)
				{
					this.transactionTaxId = ((value == null) ? "" : FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.UnitCodeLength, false, true));
				}
			}
		}

		public string EscTransactionName
		{
			get
			{
				return this.transactionName;
			}
			set
			{
				if (this.invoiceType == InvoiceType2.ESC)
				{
					this.transactionName = ((value == null) ? "" : FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.MaxSpecLength, false, true));
				}
			}
		}

		public string EscTransactionBankAccount
		{
			get
			{
				return this.AgentTaxNumber;
			}
			set
			{
				if (this.invoiceType == InvoiceType2.ESC)
				{
					this.AgentTaxNumber = ((value == null) ? "" : FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.MaxTaxItemLength, false, true));
				}
			}
		}

		public string EscTransactionPhone
		{
			get
			{
				return this.AgentAddress;
			}
			set
			{
				if (this.invoiceType == InvoiceType2.ESC)
				{
					this.AgentAddress = ((value == null) ? "" : FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.RateCodeLength, false, true));
				}
			}
		}

		public string EscTransactionAddress
		{
			get
			{
				return this.AgentName;
			}
			set
			{
				if (this.invoiceType == InvoiceType2.ESC)
				{
					this.AgentName = ((value == null) ? "" : FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.MaxUnitNameLength, false, true));
				}
			}
		}

		public string EscProductionPhone
		{
			get
			{
				return this.OriginalInvoiceNumber;
			}
			set
			{
				if (this.invoiceType == InvoiceType2.ESC)
				{
					this.OriginalInvoiceNumber = ((value == null) ? "" : FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.StoreCodeLength, false, true));
				}
			}
		}

		public string EscProductionAddress
		{
			get
			{
				return this.OriginalInvoiceCode;
			}
			set
			{
				if (this.invoiceType == InvoiceType2.ESC)
				{
					this.OriginalInvoiceCode = ((value == null) ? "" : FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.MaxStoreNameLength, false, true));
				}
			}
		}

		public string EscProductionBankAccount
		{
			get
			{
				return this.OriginalInvoiceDate;
			}
			set
			{
				if (this.invoiceType == InvoiceType2.ESC)
				{
					this.OriginalInvoiceDate = ((value == null) ? "" : FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.MaxOperatorNameLength, false, true));
				}
			}
		}

		public string EscProductionTaxId
		{
			get
			{
				return this.productionTaxId;
			}
			set
			{
				if (this.invoiceType == InvoiceType2.ESC)
				{
					this.productionTaxId = ((value == null) ? "" : FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.TerminalCodeLength, false, true));
				}
			}
		}

		public string EscProductionName
		{
			get
			{
				return this.productionName;
			}
			set
			{
				if (this.invoiceType == InvoiceType2.ESC)
				{
					this.productionName = ((value == null) ? "" : FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.MaxCategoryLength, false, true));
				}
			}
		}

		public string EscRegistrationNo
		{
			get
			{
				return this.BuyerBankName;
			}
			set
			{
				if (this.invoiceType == InvoiceType2.ESC)
				{
					this.BuyerBankName = ((value == null) ? "" : FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.MaxReasonLength, false, true));
				}
			}
		}

		public string EscBuyerCode
		{
			get
			{
				return this.SellerName3;
			}
			set
			{
				if (this.invoiceType == InvoiceType2.ESC)
				{
					this.SellerName3 = ((value == null) ? "" : FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.MaxCompanyNameLength, false, true));
				}
			}
		}

		public string EscBuyerAddress
		{
			get
			{
				return this.SellerTaxNumber;
			}
			set
			{
				if (this.invoiceType == InvoiceType2.ESC)
				{
					this.SellerTaxNumber = ((value == null) ? "" : FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.BuyerAddressLength, false, true));
				}
			}
		}

		public string EscBuyerPhone
		{
			get
			{
				return this.SellerAddress;
			}
			set
			{
				if (this.invoiceType == InvoiceType2.ESC)
				{
					this.SellerAddress = ((value == null) ? "" : FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.BuyerPhoneLength, false, true));
				}
			}
		}

		public string EscSellerCode
		{
			get
			{
				return this.BuyerAddress;
			}
			set
			{
				if (this.invoiceType == InvoiceType2.ESC)
				{
					this.BuyerAddress = ((value == null) ? "" : FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.CheckDigitLength, false, true));
				}
			}
		}

		public string EscSellerName
		{
			get
			{
				return this.SellerBankAccount3;
			}
			set
			{
				if (this.invoiceType == InvoiceType2.ESC)
				{
					this.SellerBankAccount3 = ((value == null) ? "" : FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.MaxEntryLength, false, true));
				}
			}
		}

		public string EscSellerAddress
		{
			get
			{
				return this.SellerBankName;
			}
			set
			{
				if (this.invoiceType == InvoiceType2.ESC)
				{
					this.SellerBankName = ((value == null) ? "" : FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.MaxAttachmentNameLength, false, true));
				}
			}
		}

		public string EscSellerPhone
		{
			get
			{
				return this.SellerPhone;
			}
			set
			{
				if (this.invoiceType == InvoiceType2.ESC)
				{
					this.SellerPhone = ((value == null) ? "" : FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.SellerPhoneLength, false, true));
				}
			}
		}

		public string EscBankDisplayName
		{
			get
			{
				return this.bankDisplayName;
			}
			set
			{
				if (this.invoiceType == InvoiceType2.ESC)
				{
					this.bankDisplayName = ((value == null) ? "" : FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.MaxEmptyLines, false, true));
				}
			}
		}

		public string EscChassisNo
		{
			get
			{
				return this.BuyerPhone;
			}
			set
			{
				// This setter has no ESC type check, so it applies to every invoice type.
				value = ((value == null) ? "" : value);
				// The regular expression comes from message-table string 12582 and is matched
				// against the upper-cased value. A non-matching non-empty value is dropped, and an
				// empty value clears the field.
				if (value.Length == 0 || new Regex(StringResources.MessageTable.GetString(12582)).IsMatch(value.ToUpper()))
				{
					// Truncation runs on the original casing, and the result is then upper-cased
					// before storing.
					this.BuyerPhone = FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.CustomerCodeLength, false, true).ToUpper();
				}
			}
		}

		public string EscVehicleType
		{
			get
			{
				return this.BuyerBankAccount2;
			}
			set
			{
				if (this.invoiceType == InvoiceType2.ESC)
				{
					this.BuyerBankAccount2 = ((value == null) ? "" : FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.MaxNoteLength, false, true));
				}
			}
		}

		public string EscVehiclePlate
		{
			get
			{
				return this.BuyerTaxNumber;
			}
			set
			{
				if (this.invoiceType == InvoiceType2.ESC)
				{
					this.BuyerTaxNumber = ((value == null) ? "" : FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.CountryCodeLength, false, true));
				}
			}
		}

		public string EscVehicleModel
		{
			get
			{
				return this.Payee2;
			}
			set
			{
				if (this.invoiceType == InvoiceType2.ESC)
				{
					this.Payee2 = ((value == null) ? "" : FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.MaxSupplierNameLength, false, true));
				}
			}
		}

		public string EscRetailFlag
		{
			get
			{
				return this.retailFlag;
			}
			set
			{
				if (this.invoiceType == InvoiceType2.ESC)
				{
					this.retailFlag = ((value == null) ? "" : FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.MajorVersion, false, true));
				}
			}
		}

		public string EscDrawer
		{
			get
			{
				return this.escDrawer;
			}
			set
			{
				if (this.invoiceType == InvoiceType2.ESC)
				{
					this.escDrawer = ((value == null) ? "" : FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.LogIndexLength, false, true));
				}
			}
		}

		public string EscClassificationCode
		{
			get
			{
				return this.classificationCode;
			}
			set
			{
				if (this.invoiceType == InvoiceType2.ESC)
				{
					this.classificationCode = ((value == null) ? "" : FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.ErrorCodeLength, false, true));
				}
			}
		}

		public string EscShortName
		{
			get
			{
				return this.shortName;
			}
			set
			{
				if (this.invoiceType == InvoiceType2.ESC)
				{
					this.shortName = ((value == null) ? "" : FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.ShortNameLength, false, true));
				}
			}
		}

		public string EscSellerBank
		{
			get
			{
				return this.sellerBank;
			}
			set
			{
				if (this.invoiceType == InvoiceType2.ESC)
				{
					this.sellerBank = ((value == null) ? "" : FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.MinorVersion, false, true));
				}
			}
		}

		public string EscEnterpriseType
		{
			get
			{
				return this.InvoiceTypeCode;
			}
			set
			{
				if (this.invoiceType == InvoiceType2.ESC)
				{
					// Stored without any length limit, unlike the other ESC-gated setters.
					this.InvoiceTypeCode = value;
				}
			}
		}

		public string EscItemCode
		{
			get
			{
				return this.itemCode;
			}
			set
			{
				if (this.invoiceType == InvoiceType2.ESC)
				{
					this.itemCode = ((value == null) ? "" : FieldFormatter.Text2.ExSubstringEnc(value, ConfigConstants.ReservedFieldLength, false, true));
				}
			}
		}

		public string InvoiceRequestSerial
		{
			get
			{
				return this.invoiceRequestSerial;
			}
			set
			{
				this.invoiceRequestSerial = value;
			}
		}

		public bool IsDbts
		{
			get
			{
				return this.dbtsFlag;
			}
			set
			{
				this.dbtsFlag = value;
			}
		}

		/// <summary>
		/// Read-only here; IsSellerGoodsService is what writes IsSubmitted.
		/// </summary>
		public bool ListFlag
		{
			get
			{
				return this.IsSubmitted;
			}
		}

		/// <summary>
		/// Mirrors IsQuotaExempt, which IsSellerGoodsService sets together with its own flag.
		/// </summary>
		public bool GoodsServiceFlag
		{
			get
			{
				return this.IsQuotaExempt;
			}
		}

		public bool IsTaxIncluded
		{
			get
			{
				return this.CheckAmountFlag;
			}
			set
			{
				// CheckAmountFlag changes only when the special type is not HYSY and the invoice
				// type is not JDCFP. Code is set on every path to a different message: 2406 on
				// success, 12632 for JDCFP and 12620 for HYSY. Callers can read Code to tell which
				// case applied.
				if (this.SpecialType != InvoiceCategory.HYSY)
				{
					if (this.invoiceType != InvoiceType2.JDCFP)
					{
						this.CheckAmountFlag = value;
						this.Code = StringResources.MessageTable.GetString(2406);
						return;
					}
					this.Code = StringResources.MessageTable.GetString(12632);
					return;
				}
				else
				{
					this.Code = StringResources.MessageTable.GetString(12620);
				}
			}
		}

		public bool Jdc_ver_new
		{
			get
			{
				return this.motorVersionNewFlag;
			}
			set
			{
				// These ConfigConstants fields are static, so switching the flag changes limits
				// for every Invoice. For example, true caps BuyerName input at 72 and false at
				// 108.
				this.motorVersionNewFlag = value;
				if (this.motorVersionNewFlag)
				{
					ConfigConstants.MaxRetryAttempts = 72;
					ConfigConstants.MinDigits = 8;
					ConfigConstants.CodeLength = 22;
					ConfigConstants.MaxAddressLength = 60;
					return;
				}
				ConfigConstants.MaxRetryAttempts = 108;
				ConfigConstants.MinDigits = 12;
				ConfigConstants.CodeLength = 20;
				ConfigConstants.MaxAddressLength = 44;
			}
		}

		public static bool IsGfSqdFp_Static
		{
			set
			{
				// This write-only static switch decides whether IsSellerGoodsService setters take
				// effect on any instance.
				Invoice.SkipSetup = value;
			}
		}

		public bool IsInvoiceQuery
		{
			get
			{
				return Invoice.fpCxFlag;
			}
			set
			{
				// fpCxFlag is static, so this instance property reads and writes one value shared
				// by all Invoice objects. It also switches PreviewRowCount between 21 and 20 and
				// DecimalScale between -1 and 11.
				Invoice.fpCxFlag = value;
				if (Invoice.fpCxFlag)
				{
					ConfigConstants.PreviewRowCount = 21;
					ConfigConstants.DecimalScale = -1;
					return;
				}
				ConfigConstants.PreviewRowCount = 20;
				ConfigConstants.DecimalScale = 11;
			}
		}

		public bool IsSellerGoodsService
		{
			get
			{
				return this.sellerGoodsServiceFlag;
			}
			set
			{
				// Unless SkipSetup is true, the setter does nothing and sellerGoodsServiceFlag
				// keeps its old value.
				if (Invoice.SkipSetup)
				{
					this.sellerGoodsServiceFlag = value;
					this.IsQuotaExempt = value;
					// Only a ZYFP invoice that becomes exempt clears IsSubmitted and drops
					// PreviewRowCount to 18. An exempt invoice of another type leaves
					// PreviewRowCount as it was.
					if (this.IsQuotaExempt)
					{
						if (this.invoiceType == InvoiceType2.ZYFP)
						{
							this.IsSubmitted = false;
							ConfigConstants.PreviewRowCount = 18;
						}
					}
					// Clearing the flag resets PreviewRowCount to 20, which overwrites the 21 that
					// IsInvoiceQuery may have set.
					if (!this.IsQuotaExempt)
					{
						ConfigConstants.PreviewRowCount = 20;
					}
				}
			}
		}

		public bool IsRed
		{
			get
			{
				return this.AppendBlankRate;
			}
			set
			{
				this.AppendBlankRate = value;
			}
		}

		public Dictionary<string, object> OtherFields
		{
			get
			{
				// Returns the dictionary itself rather than a copy, so entries a caller adds or
				// removes change this invoice's stored fields.
				return this.SavedFields;
			}
		}
	}
}
