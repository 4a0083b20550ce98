/*
 * Builds the InvoiceRecord used to issue an invoice from the object's fields, or returns null with
 * an error code. For KT and KC operations it first unpacks the byte/string pair in DataArgs. It
 * rebuilds or reuses a 16-slot permutation, FieldLengths, and reads each plaintext slot into a
 * property. When ChaiFenMode is 0 it validates interface data, red-invoice notice details and
 * deduction-invoice consistency against the tax card and stored notes. Then it checks the date
 * text, fills the record, recomputes some unit prices and adds type-specific fields. Failures set
 * Code (and often Params); exceptions are logged with the step name kept in functionName.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Alritec.FTaxBase;
using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.Registry;

namespace Alritec.Fwkp.BusinessObject
{
    public partial class Invoice
    {
        #region 公共函数

        /// <summary>
        /// Every failure path returns null, and most set Code, with Params naming the field or row.
        /// Code is set to empty only just before a record is returned, so callers must test for
        /// null before using the result.
        /// </summary>
        public InvoiceRecord GetFpData()
        {
            // Updated before each stage so that the catch block can report which step was running
            // when an exception was thrown.
            string functionName = "";

            try
            {
                #region 加密开票

                // Only KT and KC operations carry the cipher/plain pair in DataArgs; every other
                // operation type goes straight to validation with DataArgs untouched.
                if (operationType == OpType.KT || operationType == OpType.KC)
                {
                    functionName = "0";

                    // DataArgs must hold a byte[] at index 0 and a string[] at index 1; any other
                    // shape throws InvalidCastException, which the catch block turns into an error
                    // code.
                    byte[] cipherText = (byte[])DataArgs[0];
                    string[] plainText = (string[])DataArgs[1];
                    // The permutation is rebuilt only when a hash buffer exists and either Counter
                    // has fallen below 1 or the cipher text is 17 bytes long; otherwise the
                    // FieldLengths left by an earlier call is reused.
                    if (HashBuffer != null && HashBuffer.Length > 0 && (Counter < 1 || cipherText.Length == 17))
                    {
                        functionName = "使用会话密钥解密";
                        //截取会话密钥
                        byte[] sessionKey = new byte[16];
                        // The first 16 bytes of cipherText form the session key; an array shorter
                        // than 16 bytes makes Array.Copy throw, which ends in the catch block.
                        Array.Copy(cipherText, 0, sessionKey, 0, 16);

                        //利用税盘中的密钥解密会话密钥
                        byte[] over_plain = RegisterManager.CheckRegFile(operationType == OpType.KT ? ResourceStrings.StringLookup.GetString(8304) : ResourceStrings.StringLookup.GetString(8296), sessionKey, null);

                        // A null result means CheckRegFile failed; its error code, read from
                        // RegisterManager.errCode, is passed on as this object's Code.
                        if (over_plain == null)
                        {
                            this.Code = RegisterManager.errCode;
                            return null;
                        }
                        functionName = "验证序列号";

                        //验证序列号
                        FieldLengths = new int[over_plain.Length];
                        savedPolicy = HashBuffer;
                        // From here sessionKey refers to the whole cipherText, so the error log
                        // inside the loop prints all of it and not just the first 16 bytes.
                        sessionKey = cipherText;

                        // The XOR of each HashBuffer byte with the matching decrypted byte is used
                        // as an index, and position i is stored there, so FieldLengths maps a
                        // field slot to the plaintext position that feeds it.
                        for (int i = 0; i < over_plain.Length; i++)
                        {
                            // XOR values of 16 or more are logged before use; with a 16-byte
                            // result such an index lies outside FieldLengths, so the next line
                            // throws and the catch block reports the step name.
                            if ((HashBuffer[i] ^ over_plain[i]) >= 16)
                            {
                                Logger.ErrorFormat("解密后差异大于或等于16:{0}", BitConverter.ToString(sessionKey));
                                Logger.ErrorFormat("政策明文:{0}", BitConverter.ToString(HashBuffer));
                                Logger.ErrorFormat("会话密钥长度:{0}", over_plain.Length);
                            }
                            // Example: if HashBuffer[2] ^ over_plain[2] is 5, then FieldLengths[5]
                            // = 2 and slot 5 is later read from plainText[2].
                            FieldLengths[HashBuffer[i] ^ over_plain[i]] = i;
                        }

                        functionName = ResourceStrings.StringLookup.GetString(6430);
                        // A 17-byte cipherText also carries a new Counter in plainText[16]; for
                        // "3" Counter becomes 3 and then 2 after the decrement at the end of this
                        // block. Unparseable text sets Counter to 0.
                        if (cipherText.Length == 17)
                        {
                            int.TryParse(plainText[16], out Counter);
                        }
                    }
                    else
                    {
                        // With no hash buffer and no earlier permutation, each of the 16 entries
                        // is drawn independently from 0 to 15, so entries can repeat and two
                        // properties can read the same slot; a warning is logged.
                        if (FieldLengths == null)
                        {
                            FieldLengths = new int[16];
                            for (int i = 0; i < 16; i++)
                            {
                                FieldLengths[i] = new Random().Next(16);
                            }
                            Logger.Warn("********************************数据解密交换值未赋值********************************");
                        }
                    }

                    // Each FieldLengths[k] picks the plaintext slot for field k; with
                    // FieldLengths[2] = 7, BuyerName is read from plainText[7]. Every read is
                    // followed by writing a value from this object back into the same slot, so
                    // plainText leaves this block rewritten.
                    OriginalFphm = plainText[FieldLengths[0]];
                    plainText[FieldLengths[0]] = OriginalFphm;
                    SalesDocumentNumber = plainText[FieldLengths[1]];
                    plainText[FieldLengths[1]] = salesDocumentNumber;
                    BuyerName = plainText[FieldLengths[2]];
                    plainText[FieldLengths[2]] = BuyerName;
                    SellerAddressPhone = plainText[FieldLengths[3]];
                    plainText[FieldLengths[3]] = sellerAddressPhone;
                    SellerBankAccount2 = plainText[FieldLengths[4]];
                    plainText[FieldLengths[4]] = sellerBankAccount;
                    OriginalFpdm = plainText[FieldLengths[5]];
                    plainText[FieldLengths[5]] = OriginalFpdm;
                    Remark = plainText[FieldLengths[6]];
                    plainText[FieldLengths[6]] = remark;
                    BuyerAddressPhone = plainText[FieldLengths[7]];
                    plainText[FieldLengths[7]] = buyerAddressPhone;
                    BuyerBankAccount = plainText[FieldLengths[8]];
                    plainText[FieldLengths[8]] = buyerBankAccount;
                    Reviewer = plainText[FieldLengths[9]];
                    plainText[FieldLengths[9]] = reviewer;
                    // Slots 10, 14 and 15 are optional: a null entry leaves the current value and
                    // the slot unchanged.
                    if (plainText[FieldLengths[10]] != null)
                    {
                        CachedMessage = plainText[FieldLengths[10]];
                        plainText[FieldLengths[10]] = CachedMessage;
                    }
                    Payee = plainText[FieldLengths[11]];
                    plainText[FieldLengths[11]] = RawTaxCardData;
                    BuyerTaxId = plainText[FieldLengths[12]];
                    plainText[FieldLengths[12]] = BuyerTaxId;
                    Drawer = plainText[FieldLengths[13]];
                    plainText[FieldLengths[13]] = drawer;
                    if (plainText[FieldLengths[14]] != null)
                    {
                        taxRateText = plainText[FieldLengths[14]];
                        plainText[FieldLengths[14]] = taxRateText;
                    }
                    if (plainText[FieldLengths[15]] != null)
                    {
                        pendingTaxCode = plainText[FieldLengths[15]];
                        plainText[FieldLengths[15]] = pendingTaxCode;
                    }

                    // DataArgs now holds the cipher text and the rewritten plaintext; this pair is
                    // copied into fpXx.data near the end.
                    this.DataArgs = new object[]{cipherText,plainText};

                    // Counter drops by one on every KT/KC call, so a count received in slot 16
                    // sets how many calls reuse the same permutation before it is rebuilt.
                    Counter--;
                    functionName = "数据解密结束";
                }
                #endregion

                #region 先从界面元素内获取数据
                // Interface, red-invoice and deduction checks run only when ChaiFenMode is 0; any
                // other value goes straight to the large-detail check and record assembly.
                if (ChaiFenMode == 0)
                {
                    InvoiceHandler ih = new InvoiceHandler();
                    // With SkipDetailCheck set only the pre-tax total is checked as a decimal; the
                    // field and tax-code checks below are skipped.
                    if (this.SkipDetailCheck)
                    {
                        if (!FieldFormatter.Text2.ValidateBigDecimal(GetHjJeNotHs(), AppConfiguration.ConfigConstants.BaseResourcePath))
                        {
                            Code = ResourceStrings.StringLookup.GetString(8366);
                            return null;
                        }
                    }
                    else
                    {
                        functionName = "按界面验证数据";
                        // Runs before CheckInvoice, so CheckInvoice sees any changes it makes to
                        // the invoice text.
                        this.NormalizeInvoiceText();
                        functionName = "按界面验证数据完成";
                        //检验发票信息
                        if (!CheckInvoice())
                        {
                            // Null is returned here without assigning Code or Params.
                            return null;
                        }

                        functionName = ResourceStrings.StringLookup.GetString(8390);
                        // checkMsg is reused by the checks that follow. Each check runs only when
                        // its field is non-empty, and a non-empty result returns at once. A
                        // skipped check therefore leaves checkMsg empty, and its test passes.
                        string checkMsg = string.Empty;
                        // Old-style motor-vehicle invoices (JDCFP with motorVersionNewFlag false)
                        // skip the ExtraInfo tax-code check.
                        if (!(this.invoiceType == InvoiceType2.JDCFP && !this.motorVersionNewFlag) && this.ExtraInfo.Length > 0)
                        {
                            checkMsg = ih.CheckTaxCode(this.ExtraInfo, this.invoiceType);
                        }
                        if (!checkMsg.Equals(string.Empty))
                        {
                            Code = checkMsg;
                            // Params carries the label of the failed field; freight invoices
                            // (HYFP) get a different label string from the other types.
                            Params = new string[] { this.invoiceType == InvoiceType2.HYFP ? ResourceStrings.StringLookup.GetString(8418) : ResourceStrings.StringLookup.GetString(8396) };
                            return null;
                        }

                        // For NCP_SG invoices CargoListNo is also validated as a tax code.
                        if (this.SpecialType == InvoiceCategory.NCP_SG && this.CargoListNo.Length > 0)
                        {
                            checkMsg = ih.CheckTaxCode(this.CargoListNo, this.invoiceType);
                            if (!checkMsg.Equals(string.Empty))
                            {
                                Code = checkMsg;
                                Params = new string[] { ResourceStrings.StringLookup.GetString(8444) };
                                return null;
                            }
                        }

                        if (this.SellerName.Length > 0)
                        {
                            // The validator for SellerName depends on motorVersionNewFlag:
                            // CheckZzjgdm_New when it is set, CheckZzjgdm otherwise.
                            checkMsg = this.motorVersionNewFlag ? ih.CheckZzjgdm_New(this.SellerName) : ih.CheckZzjgdm(this.SellerName);
                        }
                        if (!checkMsg.Equals(string.Empty))
                        {
                            Code = checkMsg;
                            Params = new string[] { ResourceStrings.StringLookup.GetString(8476) };
                            return null;
                        }

                        if (this.Drawer2.Length > 0)
                        {
                            checkMsg = ih.CheckTaxCode(this.Drawer2, this.invoiceType);
                        }
                        if (!checkMsg.Equals(string.Empty))
                        {
                            Code = checkMsg;
                            Params = new string[] { ResourceStrings.StringLookup.GetString(8504) };
                            return null;
                        }

                        if (this.PayeeName.Length > 0)
                        {
                            checkMsg = ih.CheckTaxCode(this.PayeeName, this.invoiceType);
                        }
                        if (!checkMsg.Equals(string.Empty))
                        {
                            Code = checkMsg;
                            Params = new string[] { ResourceStrings.StringLookup.GetString(8526) };
                            return null;
                        }
                    }

                    #region 获取开票客户端信息

                    functionName = "获取开票客户端信息";

                    // The tax card supplies the issuer's tax code, used by the deduction check
                    // below, and the QYLX.ISTLQY flag that relaxes the freight red-invoice rules.
                    TaxCard tc = TaxCardFactory.CreateTaxCard();

                    string taxCode = tc.TaxCode;

                    #endregion

                    #region 获取并验证红蓝信息

                    // Red-invoice checks run when AppendBlankRate is set (it becomes fpXx.isRed
                    // later), unless SkipSetup or software card mode is active.
                    if (this.AppendBlankRate && !SkipSetup && !this.softwareCardMode)
                    {
                        // ZYFP, and HYFP for non-ISTLQY enterprises, need the notice number
                        // redNumber. Because of the else-if, the blue code/number check for PTFP,
                        // JDCFP, DZFP and JSFP runs only when this first test fails.
                        if (string.IsNullOrEmpty(redNumber) &&
                            (invoiceType == InvoiceType2.ZYFP || (invoiceType == InvoiceType2.HYFP && !tc.QYLX.ISTLQY)))
                        {
                            Code = "红票录入未提供原蓝票号码";
                            return null;
                        }
                        else if (string.IsNullOrEmpty(InvoiceCode2) || string.IsNullOrEmpty(CurrentFphm))
                        {
                            if(invoiceType == InvoiceType2.PTFP || invoiceType == InvoiceType2.JDCFP || invoiceType == InvoiceType2.DZFP || invoiceType==InvoiceType2.JSFP)
                            {
                                Code = "红票录入未提供原蓝票代码与号码";
                                return null;
                            }
                        }

                        // piaozhonglx is the numeric kind passed to NotesUtil.GetInfo: ZYFP 1,
                        // PTFP 0, HYFP 2, JDCFP 3, DZFP 4, JSFP 0, and 0 for any other type. The
                        // test fplx > JDCFP relies on the enum's numeric order.
                        int piaozhonglx = 0;
                        InvoiceType2 fplx = this.invoiceType;
                        if (fplx > InvoiceType2.JDCFP)
                        {
                            if (fplx == InvoiceType2.JSFP)
                            {
                                piaozhonglx = 0;
                            }
                            else if (fplx == InvoiceType2.DZFP)
                            {
                                piaozhonglx = 4;
                            }
                        }
                        else
                        {
                            switch (fplx)
                            {
                                case InvoiceType2.ZYFP:
                                    piaozhonglx = 1;
                                    break;
                                case InvoiceType2.PTFP:
                                    piaozhonglx = 0;
                                    break;
                                default:
                                    switch (fplx)
                                {
                                    case InvoiceType2.HYFP:
                                        piaozhonglx = 2;
                                        break;
                                    case InvoiceType2.JDCFP:
                                        piaozhonglx = 3;
                                        break;
                                    default:
                                        break;
                                }
                                    break;
                            }
                        }

                        functionName = "验证原蓝票通知单";

                        string fplx2str = FPLX2Str(this.invoiceType);
                        //验证原蓝票通知单是否可用。
                        if (!string.IsNullOrEmpty(redNumber) && !NotesUtil.CheckTzdh(redNumber, fplx2str))
                        {
                            Code = "通知单号检验失败";
                            return null;
                        }

                        // Blue code plus number left-padded to 8 digits: code "1100000000" with
                        // number "123" gives "110000000000000123", 18 characters. An error is
                        // raised only if the text is non-empty, fails ValidateFpdmhm, and is
                        // neither 18 nor 20 long.
                        string fpdmhm = InvoiceCode2 + (CurrentFphm == null ? "" : CurrentFphm.PadLeft(8, '0'));
                        //验证蓝票代码与发票号码。
                        if (fpdmhm.Length > 0 && !FieldFormatter.Text2.ValidateFpdmhm(fpdmhm) && fpdmhm.Length != 18 && fpdmhm.Length != 20)
                        {
                            Code = "红票蓝票发票代码号码验证失败";
                            return null;
                        }

                        functionName = "从票据内验证原蓝票通知单是否可用";

                        // Reads the notice number or blue code/number recorded in the remark notes
                        // for this kind; an empty result means nothing was recorded.
                        string strTzdhInvNote = NotesUtil.GetInfo(this.remark, piaozhonglx, "");

                        // 验证是否保存已录入的通知单号。若没有，则发票红蓝对冲不能进行
                        if (strTzdhInvNote == string.Empty)
                        {
                            // With nothing recorded, every type other than ZYFP and HYFP fails
                            // here. ZYFP then fails at the next test, so only HYFP for ISTLQY
                            // enterprises continues.
                            if (invoiceType != InvoiceType2.ZYFP && invoiceType != InvoiceType2.HYFP)
                            {
                                Code = "通知单号打印请进入“专用发票”菜单进入“发票打印”功能操作红票打印";
                                Params = new string[] { InvoiceCode2, CurrentFphm.PadLeft(8, '0') };
                                return null;
                            }
                            if (invoiceType != InvoiceType2.HYFP || !tc.QYLX.ISTLQY)
                            {
                                Code = "通知单号打印请进入“纸票清卡”功能操作";
                                Params = new string[] { redNumber };
                                return null;
                            }
                        }
                        else
                        {
                            // With a recorded value, ZYFP and HYFP must match redNumber exactly
                            // (HYFP for ISTLQY enterprises is exempt), while the four other types
                            // must match the joined code and number in fpdmhm.
                            if ((invoiceType == InvoiceType2.ZYFP || invoiceType == InvoiceType2.HYFP) && (!string.Equals(strTzdhInvNote, redNumber)) && ((invoiceType != InvoiceType2.HYFP) || (!tc.QYLX.ISTLQY)))
                            {
                                Code = "红票录入通知单号与磁盘票据中的不符，无法开具。";
                                Params = new string[] { redNumber };
                                return null;
                            }
                            if ((invoiceType == InvoiceType2.PTFP || invoiceType == InvoiceType2.JDCFP || invoiceType == InvoiceType2.DZFP || invoiceType == InvoiceType2.JSFP) && (!string.Equals(strTzdhInvNote, fpdmhm)))
                            {
                                Code = "红票录入原蓝票代码号码与磁盘票据中的不符，无法开具。";
                                Params = new string[] { InvoiceCode2, CurrentFphm.PadLeft(8, '0') };
                                return null;
                            }
                        }
                    }
                    #endregion

                    #region 验证抵扣抵税

                    functionName = "验证抵扣抵税";

                    // Deduction checks apply to a 15-character tax code with "DK" at positions 8
                    // and 9, ignoring case: "12345678DK12345" gives Substring(8, 2) = "DK".
                    if (!this.SkipDetailCheck && taxCode.Length == 15 && taxCode.Substring(8, 2).ToUpper().Equals("DK") && !this.softwareCardMode && !SkipSetup)
                    {
                        // The fields are tested in order and only the first empty one is reported;
                        // the sellerBankAccount test applies to ZYFP alone.
                        if (this.invoiceType == InvoiceType2.ZYFP && string.IsNullOrEmpty(this.sellerBankAccount))
                        {
                            Code = "增值税抵扣发票的销货单位纳税人识别号不能为空";
                            return null;
                        }
                        else if (string.IsNullOrEmpty(this.sellerAddressPhone))
                        {
                            Code = "增值税抵扣发票的销货单位地址不能为空";
                            return null;
                        }
                        else if (string.IsNullOrEmpty(this.enterpriseName))
                        {
                            Code = "增值税抵扣发票的销货单位电话不可为空";
                            return null;
                        }
                        else if (string.IsNullOrEmpty(this.enterpriseTaxNo))
                        {
                            Code = "增值税抵扣发票的抵扣清单不可为空";
                            return null;
                        }
                        // enterpriseTaxNo must pass CheckDkqysh and then match exactly the tax
                        // number and address/phone stored in the notes for the previous deduction
                        // invoice.
                        string msg = ih.CheckDkqysh(enterpriseTaxNo);
                        if (!msg.Equals(string.Empty))
                        {
                            Code = msg;
                            return null;
                        }

                        string zzsh, xfdzdh;

                        msg = NotesUtil.GetDKQYFromInvNotes(this.remark, out zzsh, out xfdzdh);
                        if (!msg.Equals(string.Empty))
                        {
                            Code = "最近开具的抵扣发票信息不存在，程序出错";
                            return null;
                        }
                        if (!string.Equals(zzsh, enterpriseTaxNo))
                        {
                            Code = "纳税人识别号与上一份发票不一致，增值税抵扣发票的纳税人识别号应一致。";
                            Params = new string[1] { enterpriseTaxNo };
                            return null;
                        }
                        if (!string.Equals(xfdzdh, enterpriseName))
                        {
                            Code = "销货单位地址电话与上一份发票不一致，增值税抵扣发票的销货单位地址电话应一致。";
                            Params = new string[1] { enterpriseName };
                            return null;
                        }
                    }

                    #endregion

                    functionName = "获取上一版本中的详细数据";
                }
                #endregion

                // Once the point in time passed to IsDateReached has been reached,
                // ValidateLargeInvoiceDetail must also pass; on failure null is returned without
                // setting Code here.
                if (FieldFormatter.Text2.IsDateReached(2019, 7, 1, 0, 0, 0) && !ValidateLargeInvoiceDetail("0"))
                {
                    return null;
                }

                #region 获取数据

                // Accepts year-month-day with dashes for years 1600 to 9999, optional leading
                // zeros on month and day. Months 1, 3, 5, 7, 8, 10 and 12 allow day 31, others 30,
                // February 28, and February 29 only for years that match the last group.
                System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("^((((1[6-9]|[2-9]\\d)\\d{2})-(0?[13578]|1[02])-(0?[1-9]|[12]\\d|3[01]))|(((1[6-9]|[2-9]\\d)\\d{2})-(0?[13456789]|1[012])-(0?[1-9]|[12]\\d|30))|(((1[6-9]|[2-9]\\d)\\d{2})-0?2-(0?[1-9]|1\\d|2[0-8]))|(((1[6-9]|[2-9]\\d)(0[48]|2[048]|[13579][26]))-0?2-29))$");

                // taxJbhDm is ExtraInfo for NCP_SG invoices and CargoListNo otherwise.
                string taxJbhDm = this.SpecialType == InvoiceCategory.NCP_SG ? this.ExtraInfo : this.CargoListNo;

                // Red, blank-waste and deduction-style invoices may omit the date text and it is
                // checked only when present; every other invoice must supply a valid one. Dots
                // become zeros before matching, so "yyyy-.7-01" is tested as "yyyy-07-01".
                if (this.AppendBlankRate || this.SkipDetailCheck || (taxJbhDm.Length == 15 && taxJbhDm.Substring(8, 2).ToUpper().Equals("DK")))
                {
                    if (!string.IsNullOrEmpty(this.discountText))
                    {
                        if (!(reg.IsMatch((this.discountText).Replace('.', '0'))))
                        {
                            Code = "发票日期应为yyyy-MM-dd格式的合法日期！";
                            Params = new string[1] { discountText };
                            return null;
                        }
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(this.discountText) || !(reg.IsMatch((this.discountText).Replace('.', '0'))))
                    {
                        Code = "发票日期应为yyyy-MM-dd格式的合法日期！";
                        Params = new string[1] { discountText };
                        return null;
                    }
                }

                // The date text validated above is stored in bmbbbh.
                InvoiceRecord fpXx = new InvoiceRecord();
                fpXx.bmbbbh = this.discountText;
                fpXx.fpdm = this.OriginalFpdm;
                fpXx.fphm = this.OriginalFphm;
                fpXx.mw = this.encryptedText;
                fpXx.jym = this.checkCode;
                fpXx.xsdjbh = this.salesDocumentNumber;
                fpXx.gfmc = this.buyerName;
                fpXx.yddk = this.BranchCode;
                fpXx.dkbdbs = this.bureauCodeValue;
                // yshwxx defaults to the product's inner version; freight invoices overwrite it
                // with transportGoodsInfo below.
                fpXx.yshwxx = Alritec.Framework.Plugin.Core.Util.ProductName.innerVersion;
                // JSFP records leave buyer and seller address, bank account, drawer and reviewer
                // unset.
                if (invoiceType != InvoiceType2.JSFP)
                {
                    fpXx.gfdzdh = this.buyerAddressPhone;
                    fpXx.gfyhzh = this.buyerBankAccount;
                    fpXx.xfdzdh = this.sellerAddressPhone;
                    fpXx.xfyhzh = this.sellerBankAccount;
                    fpXx.kpr = this.drawer;
                    fpXx.fhr = this.reviewer;
                }
                fpXx.bz = this.Remark;
                if (SpecialType == InvoiceCategory.CEZS)
                {
                    // The item-code text is put in front of the remark unless it already appears
                    // anywhere in it: remark "abc" with text "X" gives "Xabc", while "aXb" is left
                    // as it is.
                    string tit = BuildItemCodes();
                    if (fpXx.bz.IndexOf(tit) < 0)
                    {
                        fpXx.bz = tit + fpXx.bz;
                    }
                }

                // Afterwards the remark starts with ClientIdentifier exactly when dbtsFlag is set.
                // Replace removes every occurrence of the identifier, not only the leading one.
                if (this.dbtsFlag)
                {
                    if (!fpXx.bz.StartsWith(AppConfiguration.ConfigConstants.ClientIdentifier))
                    {
                        fpXx.bz = AppConfiguration.ConfigConstants.ClientIdentifier + fpXx.bz;
                    }
                }
                else if (fpXx.bz.StartsWith(AppConfiguration.ConfigConstants.ClientIdentifier))
                {
                    fpXx.bz = fpXx.bz.Replace(AppConfiguration.ConfigConstants.ClientIdentifier, "");
                }

                fpXx.isNewJdcfp = this.motorVersionNewFlag;
                fpXx.gfsh = this.ExtraInfo;
                // For JDCFP and ESC the amounts and rate set here are overwritten below with
                // pendingTaxCode, CachedMessage and taxRateText.
                fpXx.je = this.GetHjJeNotHs();
                fpXx.se = this.GetHjSe();
                fpXx.sLv = this.taxRateText;
                fpXx.isBlankWaste = this.SkipDetailCheck;
                fpXx.xfsh = this.CargoListNo;
                fpXx.xfmc = this.CommodityCode;
                fpXx.fplx = this.invoiceType;
                fpXx.hzfw = this.IsQuotaExempt;
                fpXx.skr = this.RawTaxCardData;
                fpXx.zyfpLx = this.SpecialType;
                fpXx.dy_mb = dy_mb;

                fpXx.Mxxx = this.BuildInvoiceItems(false);
                functionName = "明细数组M01";

                // Red invoices carry no list rows; otherwise Qdxx comes from GetSavedItems and may
                // still be null or empty.
                if (this.AppendBlankRate)
                {
                    fpXx.Qdxx = null;
                }
                else
                {
                    fpXx.Qdxx = this.GetSavedItems(false);
                }


                // For JZ_50_15 and CEZS, list rows are normalized when Qdxx is non-null, otherwise
                // detail rows; both loops apply the same rules and edit the dictionaries in place
                // inside fpXx.
                if (SpecialType == InvoiceCategory.JZ_50_15 || SpecialType == InvoiceCategory.CEZS)
                {
                    if (fpXx.Qdxx != null)
                    {
                        for (int i = 0; i < fpXx.Qdxx.Count; i++)
                        {
                            Dictionary<InvoiceItemField, string> row = fpXx.Qdxx[i];
                            // KCE must be a decimal when present, except for CEZS; Params holds
                            // the 1-based row number, so the first row reports "1".
                            if (!string.IsNullOrEmpty(row[InvoiceItemField.KCE]) && (!FieldFormatter.Text2.ValidateBigDecimal(row[InvoiceItemField.KCE], AppConfiguration.ConfigConstants.BaseResourcePath)) && SpecialType != InvoiceCategory.CEZS)
                            {
                                Code = "折扣金额只能为数字";
                                Params = new string[] { Convert.ToString(i + 1) };
                                return null;
                            }
                            // Rows flagged "0" in HSJBZ have the flag cleared, and a non-empty
                            // unit price is recomputed and then formatted with RmbFormat.
                            if (row[InvoiceItemField.HSJBZ].Equals("0"))
                            {
                                row[InvoiceItemField.HSJBZ] = "";
                                if (row[InvoiceItemField.DJ].Length > 0)
                                {
                                    // CEZS rows with both JE and SL get DJ from CalculateFast_Back
                                    // on those two; all other rows get it from CalculateFast on
                                    // the current DJ and the row.
                                    if (SpecialType == InvoiceCategory.CEZS && (!string.IsNullOrEmpty(row[InvoiceItemField.JE]) && !string.IsNullOrEmpty(row[InvoiceItemField.SL])))
                                    {
                                        row[InvoiceItemField.DJ] = FieldFormatter.Text2.CalculateFast_Back(row[InvoiceItemField.JE], row[InvoiceItemField.SL], AppConfiguration.ConfigConstants.MaxSearchResults);
                                    }
                                    else
                                    {
                                        row[InvoiceItemField.DJ] = FieldFormatter.Text2.CalculateFast(SpecialType, row[InvoiceItemField.DJ], AppConfiguration.ConfigConstants.MaxSearchResults, row, null);
                                    }
                                    row[InvoiceItemField.DJ] = FieldFormatter.Text2.RmbFormat(row[InvoiceItemField.DJ], AppConfiguration.ConfigConstants.MaxExportRows, false, -1, true);
                                }
                            }
                        }
                    }
                    else if (fpXx.Mxxx != null)
                    {
                        // Same validation and unit-price recomputation as the loop above, applied
                        // to detail rows when there are no list rows.
                        for (int i = 0; i < fpXx.Mxxx.Count; i++)
                        {
                            Dictionary<InvoiceItemField, string> row = fpXx.Mxxx[i];
                            if (!string.IsNullOrEmpty(row[InvoiceItemField.KCE]) && (!FieldFormatter.Text2.ValidateBigDecimal(row[InvoiceItemField.KCE], AppConfiguration.ConfigConstants.BaseResourcePath)) && SpecialType != InvoiceCategory.CEZS)
                            {
                                Code = "折扣金额只能为数字";
                                Params = new string[] { Convert.ToString(i + 1) };
                                return null;
                            }
                            if (row[InvoiceItemField.HSJBZ].Equals("0"))
                            {
                                row[InvoiceItemField.HSJBZ] = "";
                                if (row[InvoiceItemField.DJ].Length > 0)
                                {
                                    if (SpecialType == InvoiceCategory.CEZS && (!string.IsNullOrEmpty(row[InvoiceItemField.JE]) && !string.IsNullOrEmpty(row[InvoiceItemField.SL])))
                                    {
                                        row[InvoiceItemField.DJ] = FieldFormatter.Text2.CalculateFast_Back(row[InvoiceItemField.JE], row[InvoiceItemField.SL], AppConfiguration.ConfigConstants.MaxSearchResults);
                                    }
                                    else
                                    {
                                        row[InvoiceItemField.DJ] = FieldFormatter.Text2.CalculateFast(SpecialType, row[InvoiceItemField.DJ], AppConfiguration.ConfigConstants.MaxSearchResults, row, null);
                                    }
                                    row[InvoiceItemField.DJ] = FieldFormatter.Text2.RmbFormat(row[InvoiceItemField.DJ], AppConfiguration.ConfigConstants.MaxExportRows, false, -1, true);
                                }
                            }
                        }
                    }
                }

                // After submission the detail rows must pass ValidateDetailRows; null is returned
                // without setting Code here.
                if (this.IsSubmitted && fpXx.Mxxx != null && !this.ValidateDetailRows(fpXx.Mxxx))
                {
                    return null;
                }

                // Main product name and description come from the first list row if there is one,
                // otherwise from the first detail row, both trimmed.
                if (fpXx.Qdxx != null && fpXx.Qdxx.Count > 0)
                {
                    fpXx.zyspmc = fpXx.Qdxx[0][InvoiceItemField.SPMC].Trim();
                    fpXx.zyspsm = fpXx.Qdxx[0][InvoiceItemField.SPSM].Trim();
                }
                else if (fpXx.Mxxx != null && fpXx.Mxxx.Count > 0)
                {
                    fpXx.zyspmc = fpXx.Mxxx[0][InvoiceItemField.SPMC].Trim();
                    fpXx.zyspsm = fpXx.Mxxx[0][InvoiceItemField.SPSM].Trim();
                }

                // The JDCFP branch below assigns these two fields again whatever SkipDiscountLines
                // is.
                if (invoiceType == InvoiceType2.JDCFP && SkipDiscountLines)
                {
                    fpXx.zyspmc = KeyCode;
                    fpXx.zyspsm = goodsDescription;
                }

                functionName = "验证通知单";

                // isRed mirrors AppendBlankRate, and data takes DataArgs, which for KT and KC is
                // the pair rebuilt at the start.
                fpXx.isRed = AppendBlankRate;
                fpXx.redNum = redNumber;
                fpXx.blueFpdm = InvoiceCode2;
                fpXx.blueFphm = CurrentFphm;
                fpXx.data = DataArgs;

                // Type-specific fields: HYFP maps carrier, consignee and shipper names and tax
                // numbers; JDCFP vehicle details; DZFP and JSFP only the machine number; ESC the
                // second-hand vehicle fields. Other types add nothing.
                if (fpXx.fplx == InvoiceType2.HYFP)
                {
                    fpXx.cyrnsrsbh = CargoListNo;
                    fpXx.cyrmc = CommodityCode;
                    fpXx.spfnsrsbh = ExtraInfo;
                    fpXx.shrmc = ReviewerName2;
                    fpXx.shrnsrsbh = Drawer2;
                    fpXx.fhrmc = Cashier;
                    fpXx.fhrnsrsbh = PayeeName;
                    fpXx.qyd = enterpriseCode;
                    fpXx.yshwxx = transportGoodsInfo;
                    fpXx.jqbh = machineNumber;
                    fpXx.czch = ownerName;
                    fpXx.ccdw = measurementUnit;
                    fpXx.zgswjgdm = taxAuthorityCode;
                    fpXx.zgswjgmc = taxAuthorityName;
                }
                else
                {
                    if (fpXx.fplx == InvoiceType2.JDCFP)
                    {
                        fpXx.jqbh = machineNumber;
                        fpXx.sfzhm = SellerName;
                        fpXx.cllx = SellerAddressPhone2;
                        fpXx.cpxh = SellerBankAccount;
                        fpXx.cd = placeOfOrigin;
                        fpXx.hgzh = customsCertNo;
                        fpXx.jkzmsh = machineCertNo;
                        fpXx.sjdh = mobilePhone;
                        fpXx.fdjhm = engineNumber;
                        fpXx.clsbdh = Remark3;
                        fpXx.sccjmc = manufacturerName;
                        // In the KT/KC path pendingTaxCode and CachedMessage are filled from
                        // plaintext slots 15 and 10, and they replace the computed totals here.
                        fpXx.je = pendingTaxCode;
                        fpXx.se = CachedMessage;
                        fpXx.xfdh = phone;
                        fpXx.xfzh = accountNumber;
                        fpXx.xfdz = address;
                        fpXx.xfyh = bankName;
                        fpXx.sLv = taxRateText;
                        fpXx.zgswjgdm = taxAuthorityCode;
                        fpXx.zgswjgmc = taxAuthorityName;
                        fpXx.dw = companyName;
                        fpXx.xcrs = sellerCode;
                        fpXx.zyspmc = KeyCode;
                        fpXx.zyspsm = goodsDescription;
                        fpXx.sbbz = conditionalNote;
                    }
                    else if (fpXx.fplx == InvoiceType2.DZFP||fpXx.fplx==InvoiceType2.JSFP)
                    {
                        fpXx.jqbh = machineNumber;
                    }
                    else if (fpXx.fplx == InvoiceType2.ESC)
                    {
                        fpXx.esc_kpr = escDrawer;
                        fpXx.jqbh = machineNumber;
                        fpXx.je = pendingTaxCode;
                        fpXx.se = CachedMessage;
                        fpXx.sLv = taxRateText;
                        fpXx.esc_qylx = InvoiceTypeCode;
                        fpXx.zgswjgdm = taxAuthorityCode;
                        fpXx.zgswjgmc = taxAuthorityName;

                        fpXx.esc_gfdm = SellerName3;
                        fpXx.esc_gfdz = SellerTaxNumber;
                        fpXx.esc_gfdh = SellerAddress;
                        fpXx.esc_xfmc = SellerBankAccount3;
                        fpXx.esc_xfdm = BuyerAddress;
                        fpXx.esc_xfdz = SellerBankName;
                        fpXx.esc_xfdh = SellerPhone;
                        fpXx.esc_cpzh = BuyerTaxNumber;
                        fpXx.esc_djzh = BuyerBankName;
                        fpXx.esc_cllx = BuyerBankAccount2;
                        fpXx.esc_cjh = BuyerPhone;
                        fpXx.esc_cpxh = Payee2;
                        fpXx.esc_cgsmc = Reviewer2;
                        fpXx.esc_jymc = transactionName;
                        fpXx.esc_jydh = AgentAddress;
                        fpXx.esc_jydz = AgentName;
                        fpXx.esc_jysh = transactionTaxId;
                        fpXx.esc_jyyhzh = AgentTaxNumber;
                        fpXx.esc_scmc = productionName;
                        fpXx.esc_scdh = OriginalInvoiceNumber;
                        fpXx.esc_scdz = OriginalInvoiceCode;
                        fpXx.esc_scsh = productionTaxId;
                        fpXx.esc_scyhzh = OriginalInvoiceDate;
                        fpXx.esc_flbm = classificationCode;
                        fpXx.esc_xsyh = sellerBank;
                        fpXx.esc_lslbs = retailFlag;
                        fpXx.esc_yhsm = bankDisplayName;
                        fpXx.esc_zxbm = itemCode;
                        fpXx.esc_bz = escRemark;
                    }
                }

                //增加自定义项、其他信息保存
                fpXx.CustomFields = ExtraFields;
                // Custom and other fields are taken as they are; isCardMode is true when either
                // hardware or software card mode is set.
                fpXx.OtherFields = SavedFields;
                fpXx.isCardMode = HardwareCardMode || SoftwareCardMode;
                Code = string.Empty;
                return fpXx;
                #endregion
            }
            catch (Exception e)
            {
                // Any exception is logged with the step name, Code is set to a fixed marker and
                // Params carries functionName, so the caller can report where the build failed.
                Logger.ErrorFormat("出现异常:{0}:{1}",functionName,e.ToString());
                Code = "GetFpxxBySystemControl:";
                Params = new string[] { functionName };
                return null;
            }

        }

        #endregion

    }
}
