/*
 * Decodes the byte buffer read from the tax card into TaxCard state. The buffer holds a
 * fixed-offset header, two tax-rate sections, a type-length-value segment area behind a marker at
 * byte 237, eight per-invoice-type records at 4101, single-byte flags at 4338–4354 and a quota
 * block at 4355. The trailing version and date fields come after the quota block, so their
 * position depends on its length. Segment bodies are first flattened into separator-joined
 * strings, then parsed back into PZSQType objects, and the quota block then updates or extends
 * those entries. When aisionKeyVerified is set, only common, volticket and Electronic entries are
 * added to the quota list, and several flags are forced to a fixed resource string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Alritec.FTaxBase
{
    public partial class TaxCard
    {

        /// <summary>
        /// Writes stateInfo, QuotaInfo, taxRateAuth, taxRateAuthBackup, extendedParams and several
        /// private fields in one pass over `result`. Offsets are read without length checks: the
        /// log dumps alone need 1237 bytes, and the trailer reaches 4357 + quotaLength + 41. A
        /// shorter buffer throws partway through, and by then the fields already assigned stay
        /// overwritten.
        /// </summary>
        private void ParseCardInfo(byte[] result)
        {
            // When switch 292 reports disabled, the method returns before any assignment, so every
            // field keeps the value from an earlier call.
            if (AppResources.ResourceStrings.IsDisabled(292))
            {
                return;
            }
            // pendingItems is recreated only by a type 38 segment, so null after this call means
            // no such segment was read.
            this.pendingItems = null;
            // IsAisionKey runs before any read of aisionKeyVerified further down.
            // RegisteredTaxCode is cleared next so that it stays empty unless a type 34 segment
            // fills it.
            this.IsAisionKey();
            this.RegisteredTaxCode = "";
            // Byte 0 is stored offset by 46: a byte of 50 gives exponent 4, which
            // CommonTool.ToPow10 turns into InvLimit. A byte below 46 gives a negative exponent.
            int limitExponent = result[0] - 46;
            AppLogger.Logger.Info(AppResources.ResourceStrings.Get(12888) + limitExponent.ToString());
            this.stateInfo.InvLimit = CommonTool.ToPow10(limitExponent);
            AppLogger.Logger.Info(AppResources.ResourceStrings.Get(12964) + BitConverter.ToString(result, 0, 2));
            // The dump copies the first 1000 bytes, so this line alone throws if the buffer is
            // shorter than that.
            AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(13024) + BitConverter.ToString(result, 0, 1000));
            // Bytes 2–17 are decoded with encoding 1336 only when the first of them is above 32;
            // otherwise TaxCode keeps its old value. Either way, TaxCode is replaced by DeviceCode
            // once the header has been read.
            if (result[2] > 32)
            {
                this.stateInfo.TaxCode = Encoding.GetEncoding(AppResources.ResourceStrings.Get(1336)).GetString(result, 2, 16);
            }
            AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(13052) + BitConverter.ToString(result, 237, 1000));
            // cardClockTime comes from 7 bytes starting at 18, and CardClock from 4 bytes at 32.
            // cardClockTime is compared with changeDate three times below to decide whether the
            // default rates are added.
            this.cardClockTime = CommonTool.AcqTaxDateTime(result, 18, 7, 2);
            this.CardClock = CommonTool.AcqTaxDateTime(result, 32, 4, 2);
            // Bytes 40–44 are stored raw. Of them only IsMainMachine is tested here, and any value
            // above zero counts as set.
            this.stateInfo.IsInvEmpty = result[40];
            this.stateInfo.IsRepReached = result[41];
            this.stateInfo.IsLockReached = result[42];
            this.stateInfo.IsMainMachine = result[43];
            this.stateInfo.IsWithChild = result[44];
            // The machine number spans two non-adjacent bytes: byte 1 is the high byte and byte 45
            // the low byte, so 0x01 and 0x03 give 259. The largest result, 255 × 256 + 255 =
            // 65535, still fits in UInt16.
            ushort highByte = Convert.ToUInt16(result[1] * 256);
            this.stateInfo.MachineNumber = Convert.ToUInt16(result[45] + highByte);
            // A main machine always gets slot 0. Any other machine uses its machine number as slot
            // index.
            if (this.stateInfo.IsMainMachine > 0)
            {
                this.SlotIndex = 0;
            }
            else
            {
                this.SlotIndex = this.stateInfo.MachineNumber;
            }
            AppLogger.Logger.Debug(string.Format(AppResources.ResourceStrings.Get(13092), this.stateInfo.IsMainMachine, this.SlotIndex, this.stateInfo.MachineNumber));
            // Byte 46 gives the device code length and the text starts at 47. With a length of
            // zero, DeviceCode keeps its previous value, and that value then also becomes TaxCode.
            int deviceCodeLength = result[46];
            if (deviceCodeLength > 0)
            {
                this.DeviceCode = Encoding.GetEncoding(AppResources.ResourceStrings.Get(1336)).GetString(result, 47, deviceCodeLength).Trim();
            }
            AppLogger.Logger.Info(string.Format(AppResources.ResourceStrings.Get(13158), deviceCodeLength.ToString(), this.DeviceCode));
            // Six separate bytes, 155 to 160, are passed one by one to build LastCheckDate.
            this.LastCheckDate = CommonTool.AcqTaxDateTime(result[155], result[156], result[157], result[158], result[159], result[160], 0);
            // Bytes 162–166 are copied one each into the state fields. Byte 161 is not read here.
            this.stateInfo.TutorialFlag = result[162];
            this.stateInfo.BigAmountInvCount = result[163];
            this.stateInfo.ICCapacity = result[164];
            this.stateInfo.MajorVersion = result[165];
            this.stateInfo.MinorVersion = result[166];
            // CompanyAuth holds 10 bytes from 167 in Encoding.Default, or an empty string when the
            // first of them is zero.
            this.stateInfo.CompanyAuth = ((result[167] == 0) ? "" : Encoding.Default.GetString(result, 167, 10));
            // The same offset is read again through GetStingByteArray and normalised to exactly 10
            // characters plus suffix 13230. For example, "ABC" becomes "ABC" followed by seven
            // spaces and the suffix, and longer text is cut to its first 10 characters.
            this.rawInvoiceInfo = CommonTool.GetStingByteArray(result, 167);
            if (this.rawInvoiceInfo.Length > 10)
            {
                this.rawInvoiceInfo = this.rawInvoiceInfo.Substring(0, 10) + AppResources.ResourceStrings.Get(13230);
            }
            else
            {
                this.rawInvoiceInfo = this.rawInvoiceInfo.PadRight(10, ' ') + AppResources.ResourceStrings.Get(13230);
            }
            // In the verified case, the 10-character part and CompanyAuth are each checked with
            // InvoiceCodes.IsInvalid. A rejected value is replaced by string 5716, and
            // rawInvoiceInfo keeps its suffix.
            if (this.aisionKeyVerified)
            {
                AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(13236) + this.stateInfo.CompanyAuth);
                string str = this.rawInvoiceInfo.Substring(0, 10);
                if (TaxCodeConstants.InvoiceCodes.IsInvalid(str))
                {
                    this.rawInvoiceInfo = AppResources.ResourceStrings.Get(5716) + this.rawInvoiceInfo.Substring(10, this.rawInvoiceInfo.Length - 10);
                    AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(13268) + this.rawInvoiceInfo);
                }
                if (TaxCodeConstants.InvoiceCodes.IsInvalid(this.stateInfo.CompanyAuth))
                {
                    this.stateInfo.CompanyAuth = AppResources.ResourceStrings.Get(5716);
                    AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(13324) + this.stateInfo.CompanyAuth);
                }
            }
            // regionCode takes the final, normalised rawInvoiceInfo, including any replacement
            // made just above.
            this.regionCode = this.rawInvoiceInfo;
            this.stateInfo.TaxCode = this.DeviceCode;
            string noTaxRates = "";
            string taxRates = "";
            // The rate sections start at 177 and 207. A first byte of 255 means the section is
            // absent and its list stays empty. SortAndFormatDigits receives everything from the
            // section start to the end of the buffer, not a fixed length.
            if (result[177] != 255)
            {
                byte[] noTaxBytes = CommonTool.GetSubArray(result, 177, result.Length - 177);
                noTaxRates = SortAndFormatDigits(noTaxBytes);
                AppLogger.Logger.Info(AppResources.ResourceStrings.Get(13404) + noTaxRates);
            }
            if (result[207] != 255)
            {
                byte[] taxBytes = CommonTool.GetSubArray(result, 207, result.Length - 207);
                taxRates = SortAndFormatDigits(taxBytes);
            }
            AppLogger.Logger.Info(AppResources.ResourceStrings.Get(13438) + taxRates);
            // Both lists are cleared before refilling, so rates from an earlier card never remain.
            // Each comma-separated part is parsed as a double in the current culture and divided
            // by 100: "6,13" gives 0.06 and 0.13. Parts that TryParse rejects, including empty
            // text, are dropped.
            this.taxRateAuth.TaxRateNoTax.Clear();
            this.taxRateAuth.TaxRateTax.Clear();
            foreach (string rateText in noTaxRates.Split(new char[]
            {
                ','
            }))
            {
                double parsedRate = 0.0;
                if (double.TryParse(rateText, out parsedRate))
                {
                    this.taxRateAuth.TaxRateNoTax.Add(parsedRate / 100.0);
                }
            }
            foreach (string rateText in taxRates.Split(new char[]
            {
                ','
            }))
            {
                double parsedRate = 0.0;
                if (double.TryParse(rateText, out parsedRate))
                {
                    this.taxRateAuth.TaxRateTax.Add(parsedRate / 100.0);
                }
            }
            // These defaults are matched with exact double equality. A parsed 5 divided by 100.0,
            // or 1.5 divided by 100.0, rounds to the same double as the literal, so a card that
            // already lists them gets no duplicate.
            double simpleRate = 0.05;
            double reducedRate = 0.015;
            // changeDate is reused below for the Electronic entries and for the backup rates, so
            // all three checks share one boundary.
            DateTime changeDate = new DateTime(2016, 5, 1);
            // TotalDays ≥ 0 means a card clock exactly at changeDate counts as on or after it.
            if (this.cardClockTime.Subtract(changeDate).TotalDays >= 0.0)
            {
                if (!this.taxRateAuth.TaxRateNoTax.Contains(simpleRate))
                {
                    this.taxRateAuth.TaxRateNoTax.Add(simpleRate);
                }
                if (!this.taxRateAuth.TaxRateTax.Contains(reducedRate))
                {
                    this.taxRateAuth.TaxRateTax.Add(reducedRate);
                }
                // Key 13470 ends as string 5036 when the card clock is on or after changeDate, and
                // as 5030 otherwise. An existing key is overwritten through the indexer, and a
                // missing one is added.
                if (this.extendedParams.ContainsKey(AppResources.ResourceStrings.Get(13470)))
                {
                    this.extendedParams[AppResources.ResourceStrings.Get(13470)] = AppResources.ResourceStrings.Get(5036);
                }
                else
                {
                    this.extendedParams.Add(AppResources.ResourceStrings.Get(13470), AppResources.ResourceStrings.Get(5036));
                }
            }
            else
            {
                if (this.extendedParams.ContainsKey(AppResources.ResourceStrings.Get(13470)))
                {
                    this.extendedParams[AppResources.ResourceStrings.Get(13470)] = AppResources.ResourceStrings.Get(5030);
                }
                else
                {
                    this.extendedParams.Add(AppResources.ResourceStrings.Get(13470), AppResources.ResourceStrings.Get(5030));
                }
            }
            Encoding.Default.GetString(result);
            int offset = 0;
            // Byte 237 must equal 170 for the segment area to be parsed. The offset starts at 1,
            // so the first segment type sits at 238. Without the marker, the signature,
            // invoice-type records, PZSQType list and QuotaInfo text fields in this block all keep
            // their previous values.
            if (result[237] == 170)
            {
                offset++;
                string pzsqText = "";
                string hysqText = "";
                string zgjgText = "";
                string djkhzcText = "";
                string specialAuthText = "";
                // extensionText starts as string 7828 and changes only when a type 31 segment is
                // read. The other accumulators stay empty unless their segment appears.
                string extensionText = AppResources.ResourceStrings.Get(7828);
                string invoiceCodeText = "";
                bool parsing = true;
                // Each pass reads the segment at 237 + offset: one type byte, then a two-byte
                // length read by BitConverter in machine byte order, then the body. The offset
                // moves past all 3 + length bytes. Only the default branch clears `parsing`, so
                // the area must end with an unknown type that has length zero or overruns the
                // bound.
                while (parsing)
                {
                    string segmentText = string.Empty;
                    byte segmentType = result[237 + offset];
                    ushort segmentLength;
                    switch (segmentType)
                    {
                        // Type 6 steps the offset in parts: past the type byte, then past the
                        // length. The body is therefore read at 237 + offset, and the final offset
                        // += segmentLength gives the same total advance as the other cases' length
                        // + 3.
                        case 6:
                        {
                            AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(13494));
                            offset++;
                            segmentLength = BitConverter.ToUInt16(result, 237 + offset);
                            offset += 2;
                            if (segmentLength > 0)
                            {
                                // The checksum adds every body byte except the last, wrapping at
                                // 256, and compares the sum with the last byte. A body of 0x10
                                // 0x20 0x30 passes because 0x10 + 0x20 = 0x30. On a mismatch
                                // nothing is decoded, but the offset still advances.
                                byte checksum = 0;
                                for (int i = 0; i < segmentLength - 1; i++)
                                {
                                    checksum += result[237 + offset + i];
                                }
                                if (checksum == result[237 + offset + segmentLength - 1])
                                {
                                    int pos = 0;
                                    do
                                    {
                                        // Each record starts with a type byte. Amounts sit at
                                        // record bytes 1, 7 and 13, the rate count at 19, and
                                        // 6-byte rate entries from 20 on. ToUInt64 reads 8 bytes,
                                        // and the modulus 2^48 keeps only the low 6 of them.
                                        pzsqText = pzsqText + Convert.ToString(result[237 + offset + pos]) + AppResources.ResourceStrings.Get(8038);
                                        ulong amount = BitConverter.ToUInt64(result, 238 + offset + pos) % 281474976710656UL;
                                        string amountText = amount.ToString();
                                        // An amount is shown with two implied decimals. It is
                                        // padded with string 5030 until it has at least three
                                        // characters, then split before its last two digits with
                                        // separator 8576, so 12345 becomes "123", the separator
                                        // and "45".
                                        while (amountText.Length < 3)
                                        {
                                            amountText = AppResources.ResourceStrings.Get(5030) + amountText;
                                        }
                                        pzsqText = pzsqText + amountText.Substring(0, amountText.Length - 2) + AppResources.ResourceStrings.Get(8576) + amountText.Substring(amountText.Length - 2, 2) + AppResources.ResourceStrings.Get(8038);
                                        amount = BitConverter.ToUInt64(result, 244 + offset + pos) % 281474976710656UL;
                                        amountText = amount.ToString();
                                        while (amountText.Length < 3)
                                        {
                                            amountText = AppResources.ResourceStrings.Get(5030) + amountText;
                                        }
                                        pzsqText = pzsqText + amountText.Substring(0, amountText.Length - 2) + AppResources.ResourceStrings.Get(8576) + amountText.Substring(amountText.Length - 2, 2) + AppResources.ResourceStrings.Get(8038);
                                        amount = BitConverter.ToUInt64(result, 250 + offset + pos) % 281474976710656UL;
                                        amountText = amount.ToString();
                                        while (amountText.Length < 3)
                                        {
                                            amountText = AppResources.ResourceStrings.Get(5030) + amountText;
                                        }
                                        pzsqText = pzsqText + amountText.Substring(0, amountText.Length - 2) + AppResources.ResourceStrings.Get(8576) + amountText.Substring(amountText.Length - 2, 2) + AppResources.ResourceStrings.Get(8038);
                                        byte rateCount = result[256 + offset + pos];
                                        pzsqText = pzsqText + Convert.ToString(result[256 + offset + pos]) + AppResources.ResourceStrings.Get(8038);
                                        for (int j = 0; j < rateCount; j++)
                                        {
                                            // The rate code is the low 3 bytes of the entry,
                                            // padded with '0' to six digits, so 1234 becomes
                                            // "001234". The rate value is the next 3 bytes,
                                            // divided by 1000 and formatted with 5740.
                                            uint rateCode = BitConverter.ToUInt32(result, 257 + offset + pos + j * 6) % 16777216u;
                                            pzsqText = pzsqText + PadLeftWithChar(rateCode.ToString(), 6, '0') + AppResources.ResourceStrings.Get(8038);
                                            double rateValue = BitConverter.ToUInt32(result, 257 + offset + pos + j * 6 + 3) % 16777216u;
                                            pzsqText = pzsqText + (rateValue / 1000.0).ToString(AppResources.ResourceStrings.Get(5740)) + AppResources.ResourceStrings.Get(8038);
                                        }
                                        // Every field in a record ends with 8038 and the record
                                        // ends with 8114. The parsing of pzsqText below splits
                                        // entries on ',' and fields on '-', so these separators
                                        // have to match those characters.
                                        pzsqText += AppResources.ResourceStrings.Get(8114);
                                        // A record takes 20 bytes plus 6 per rate: two rates give
                                        // 32 bytes. The loop stops once pos reaches the checksum
                                        // byte at segmentLength − 1.
                                        pos = pos + 20 + 6 * rateCount;
                                    }
                                    while (pos < segmentLength - 1);
                                }
                                offset += segmentLength;
                            }
                            break;
                        }
                        case 7:
                        {
                            // From here on the cases read the length at 238 + offset and the body
                            // at 240 + offset without moving the offset first. Each then advances
                            // by length + 3.
                            AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(13526));
                            segmentLength = BitConverter.ToUInt16(result, 238 + offset);
                            if (segmentLength > 0)
                            {
                                byte checksum = 0;
                                for (int k = 0; k < segmentLength - 1; k++)
                                {
                                    checksum += result[240 + offset + k];
                                }
                                if (checksum == result[240 + offset + segmentLength - 1])
                                {
                                    // Body byte 0 is the item count. Each item holds a 3-byte
                                    // industry code, padded to six digits, then a name-length byte
                                    // and the name. A name of 5 bytes puts the next item 9 bytes
                                    // further on. Code and name are each followed by 8114.
                                    byte itemCount = result[240 + offset];
                                    int pos = 0;
                                    for (int l = 0; l < itemCount; l++)
                                    {
                                        uint industryCode = BitConverter.ToUInt32(result, 241 + offset + pos);
                                        industryCode = industryCode % 16777216u;
                                        hysqText = hysqText + PadLeftWithChar(industryCode.ToString(), 6, '0') + AppResources.ResourceStrings.Get(8114);
                                        byte nameLength = result[244 + offset + pos];
                                        hysqText = hysqText + Encoding.Default.GetString(result, 245 + offset + pos, nameLength) + AppResources.ResourceStrings.Get(8114);
                                        pos = pos + 4 + nameLength;
                                    }
                                }
                            }
                            // The advance happens even when the checksum fails or the length is
                            // zero; in the latter case it moves just past the 3 header bytes.
                            offset += segmentLength + 3;
                            break;
                        }
                        case 28:
                        {
                            AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(13570));
                            segmentLength = BitConverter.ToUInt16(result, 238 + offset);
                            // The first 5 body bytes, kept by the modulus 2^40, form a code. The
                            // remaining length − 5 bytes are trimmed text, which follows the code
                            // and separator 8114.
                            ulong officeCode = BitConverter.ToUInt64(result, 240 + offset) % 1099511627776UL;
                            zgjgText = zgjgText + officeCode.ToString() + AppResources.ResourceStrings.Get(8114);
                            segmentText = Encoding.Default.GetString(result, 245 + offset, segmentLength - 5).Trim();
                            zgjgText += segmentText;
                            offset += segmentLength + 3;
                            break;
                        }
                        case 29:
                            AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(13612));
                            segmentLength = BitConverter.ToUInt16(result, 238 + offset);
                            // The whole body is decoded with Encoding.Default, trimmed, and
                            // appended to djkhzcText.
                            segmentText = Encoding.Default.GetString(result, 240 + offset, segmentLength).Trim();
                            djkhzcText += segmentText;
                            offset += segmentLength + 3;
                            break;
                        case 30:
                        {
                            AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(13676));
                            segmentLength = BitConverter.ToUInt16(result, 238 + offset);
                            if (segmentLength > 0)
                            {
                                byte checksum = 0;
                                for (int i = 0; i < segmentLength - 1; i++)
                                {
                                    checksum += result[240 + offset + i];
                                }
                                if (checksum == result[240 + offset + segmentLength - 1])
                                {
                                    int pos = 0;
                                    do
                                    {
                                        // Each record holds a type byte, a pair count, and then
                                        // that many pairs, each a length-prefixed key followed by
                                        // a length-prefixed value. A 3-byte key with a 2-byte
                                        // value takes 1 + 3 + 1 + 2 = 7 bytes. Every piece ends
                                        // with 8038 and every record with 8114.
                                        specialAuthText = specialAuthText + result[240 + offset + pos].ToString() + AppResources.ResourceStrings.Get(8038);
                                        pos++;
                                        byte pairCount = result[240 + offset + pos];
                                        specialAuthText = specialAuthText + pairCount.ToString() + AppResources.ResourceStrings.Get(8038);
                                        pos++;
                                        for (int p = 0; p < pairCount; p++)
                                        {
                                            byte keyLength = result[240 + offset + pos];
                                            pos++;
                                            specialAuthText = specialAuthText + Encoding.Default.GetString(result, 240 + offset + pos, keyLength) + AppResources.ResourceStrings.Get(8038);
                                            pos += keyLength;
                                            byte valueLength = result[240 + offset + pos];
                                            pos++;
                                            specialAuthText = specialAuthText + Encoding.Default.GetString(result, 240 + offset + pos, valueLength) + AppResources.ResourceStrings.Get(8038);
                                            pos += valueLength;
                                        }
                                        specialAuthText += AppResources.ResourceStrings.Get(8114);
                                    }
                                    while (pos < segmentLength - 1);
                                }
                            }
                            offset += segmentLength + 3;
                            break;
                        }
                        case 31:
                            AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(13724));
                            segmentLength = BitConverter.ToUInt16(result, 238 + offset);
                            // Decoding runs from the body to the end of the buffer and is trimmed.
                            // Only the first segmentLength characters are then kept as
                            // extensionText.
                            segmentText = Encoding.Default.GetString(result, 240 + offset, result.Length - 240 - offset).Trim();
                            extensionText = segmentText.Substring(0, segmentLength);
                            offset += segmentLength + 3;
                            break;
                        case 33:
                        {
                            AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(13764));
                            // Type 33 moves the offset the same way as type 6: the body starts at
                            // 237 + offset, and the length is added once at the end.
                            offset++;
                            ushort codeLength = BitConverter.ToUInt16(result, 237 + offset);
                            offset += 2;
                            if (codeLength > 0)
                            {
                                // Entries are 9 bytes each: a type byte and 8 bytes of
                                // encoding-1336 text. At most six are read, and only while 9n <
                                // codeLength, so a length of 18 reads entries 0 and 1. Entries are
                                // joined with 13230, and type and text are separated by 8038.
                                for (int n = 0; n < 6; n++)
                                {
                                    int pos = 9 * n;
                                    if (pos >= codeLength)
                                    {
                                        break;
                                    }
                                    if (!string.Empty.Equals(invoiceCodeText))
                                    {
                                        invoiceCodeText += AppResources.ResourceStrings.Get(13230);
                                    }
                                    invoiceCodeText = invoiceCodeText + result[237 + offset + pos].ToString() + AppResources.ResourceStrings.Get(8038) + Encoding.GetEncoding(AppResources.ResourceStrings.Get(1336)).GetString(result, 237 + offset + pos + 1, 8);
                                    // Entries with type 12, 51, 41 or 42 also set sellerPhone,
                                    // buyerTaxId, buyerAddress or buyerName. A later entry of the
                                    // same type overwrites an earlier one.
                                    if (result[237 + offset + pos] == 12)
                                    {
                                        this.sellerPhone = Encoding.GetEncoding(AppResources.ResourceStrings.Get(1336)).GetString(result, 237 + offset + pos + 1, 8);
                                    }
                                    if (result[237 + offset + pos] == 51)
                                    {
                                        this.buyerTaxId = Encoding.GetEncoding(AppResources.ResourceStrings.Get(1336)).GetString(result, 237 + offset + pos + 1, 8);
                                    }
                                    if (result[237 + offset + pos] == 41)
                                    {
                                        this.buyerAddress = Encoding.GetEncoding(AppResources.ResourceStrings.Get(1336)).GetString(result, 237 + offset + pos + 1, 8);
                                    }
                                    if (result[237 + offset + pos] == 42)
                                    {
                                        this.buyerName = Encoding.GetEncoding(AppResources.ResourceStrings.Get(1336)).GetString(result, 237 + offset + pos + 1, 8);
                                    }
                                }
                                offset += codeLength;
                                AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(13854) + invoiceCodeText + AppResources.ResourceStrings.Get(13924) + this.buyerName.ToString());
                            }
                            break;
                        }
                        case 34:
                            AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(13936));
                            segmentLength = BitConverter.ToUInt16(result, 238 + offset);
                            segmentText = Encoding.Default.GetString(result, 240 + offset, segmentLength).Trim();
                            // RegisteredTaxCode was cleared at the start, so it holds the trimmed
                            // body only when this segment is present.
                            this.RegisteredTaxCode = segmentText;
                            offset += segmentLength + 3;
                            AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(13970) + this.RegisteredTaxCode);
                            break;
                        case 36:
                        {
                            segmentLength = BitConverter.ToUInt16(result, 238 + offset);
                            segmentText = Encoding.Default.GetString(result, 240 + offset, segmentLength).Trim();
                            AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(14004) + segmentText);
                            string countLabel = AppResources.ResourceStrings.Get(14044);
                            int matchCount = Regex.Matches(segmentText, AppResources.ResourceStrings.Get(14066)).Count;
                            AppLogger.Logger.Debug(countLabel + matchCount.ToString());
                            // The four period fields are set only when the text is not blank and
                            // regex 14066 matches exactly three times. They then take the first
                            // four parts of a split on '@'. Otherwise they keep their earlier
                            // values.
                            if (!string.IsNullOrWhiteSpace(segmentText) && Regex.Matches(segmentText, AppResources.ResourceStrings.Get(14066)).Count == 3)
                            {
                                string[] periods = segmentText.Split(new char[]
                                {
                                    '@'
                                });
                                this.QuotaInfo.CPYQYSJ = periods[0];
                                this.QuotaInfo.CPYJZSJ = periods[1];
                                this.QuotaInfo.CPYBMDQYSJ = periods[2];
                                this.QuotaInfo.CPYBMDJZSJ = periods[3];
                            }
                            offset += segmentLength + 3;
                            break;
                        }
                        case 38:
                            // The list is created even when the length is 4 or less, so reading
                            // this segment always leaves a non-null, possibly empty pendingItems.
                            this.pendingItems = new List<string>();
                            segmentLength = BitConverter.ToUInt16(result, 238 + offset);
                            if (segmentLength > 4)
                            {
                                // Every body byte except the last 4 is an index into
                                // OilTools.F2CList: a length of 7 gives 3 codes. Null or empty
                                // names are skipped.
                                for (int m = 0; m < segmentLength - 4; m++)
                                {
                                    int code = result[240 + offset + m];
                                    string oilName = OilTools.F2CList[code];
                                    if (!string.IsNullOrEmpty(oilName))
                                    {
                                        this.pendingItems.Add(oilName);
                                    }
                                }
                            }
                            offset += segmentLength + 3;
                            break;
                        default:
                            // Unknown types are skipped by their length. A length of zero, or an
                            // end past 4096 measured from offset, stops the loop: offset 4000 with
                            // length 100 gives 4103 > 4096. These are the only two exits.
                            segmentLength = BitConverter.ToUInt16(result, 238 + offset);
                            if (segmentLength == 0)
                            {
                                AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(14072));
                                parsing = false;
                            }
                            else if (offset + segmentLength + 3 > 4096)
                            {
                                AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(14072));
                                parsing = false;
                            }
                            else
                            {
                                string skipLabel = AppResources.ResourceStrings.Get(14130);
                                int skipLength = segmentLength + 3;
                                AppLogger.Logger.Debug(skipLabel + skipLength.ToString());
                                offset += segmentLength + 3;
                            }
                            break;
                    }
                }
                // Bytes 4096 and 4097 are each read as one Encoding.Default character and stored
                // in QuotaInfo after the loop.
                string fxbz = Encoding.Default.GetString(result, 4096, 1);
                string dhybz = Encoding.Default.GetString(result, 4097, 1);
                // The signature is the hex of byte 4098 with no padding, followed by bytes 4099
                // and 4100, each padded to two characters with 5030. Bytes 0x1A 0x2B 0x3C give
                // "1a2b3c", since Convert.ToString(byte, 16) writes lowercase.
                this.signature = Convert.ToString(result[4098], 16);
                string hexPart = Convert.ToString(result[4099], 16);
                AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(14180) + hexPart);
                if (hexPart.Length == 1)
                {
                    hexPart = AppResources.ResourceStrings.Get(5030) + hexPart;
                }
                this.signature += hexPart;
                hexPart = Convert.ToString(result[4100], 16);
                AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(14200) + hexPart);
                if (hexPart.Length == 1)
                {
                    hexPart = AppResources.ResourceStrings.Get(5030) + hexPart;
                }
                this.signature += hexPart;
                AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(14220) + this.signature);
                // Bytes 4101–4308 hold eight records of 26 bytes each. They are copied out so the
                // offsets below can be taken relative to the block.
                byte[] invTypeBlock = new byte[208];
                for (int i = 0; i < 208; i++)
                {
                    invTypeBlock[i] = result[i + 4101];
                }
                AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(14238));
                AppLogger.Logger.Debug(BitConverter.ToString(invTypeBlock));
                AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(14388));
                // The list is rebuilt from scratch. Only records whose first byte is 11, 12, 51,
                // 41 or 42 are added, so zero-filled or other slots are skipped.
                this.stateInfo.InvTypeInfo.Clear();
                AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(14546));
                for (int m = 0; m < 8; m++)
                {
                    int start = m * 26;
                    int invType = invTypeBlock[start];
                    if (invType != 11 && invType != 12 && invType != 51 && invType != 41 && invType != 42)
                    {
                        continue;
                    }
                    AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(14574) + invType.ToString());
                    // Byte 0 of the record is the type and bytes 1–7 are single-byte fields.
                    // LastRepDate uses bytes 8–13, NextRepDate 14–17 and LockedDate 18–21, and
                    // bytes 22–25 are the JSP fields.
                    InvTypeInfo invTypeInfo = default(InvTypeInfo);
                    invTypeInfo.InvType = invTypeBlock[start];
                    invTypeInfo.IsRepTime = invTypeBlock[start + 1];
                    invTypeInfo.IsLockTime = invTypeBlock[start + 2];
                    invTypeInfo.ICRepInfo = invTypeBlock[start + 3];
                    invTypeInfo.ICRepDone = invTypeBlock[start + 4];
                    invTypeInfo.ICBuyInv = invTypeBlock[start + 5];
                    invTypeInfo.ICRetInv = invTypeBlock[start + 6];
                    invTypeInfo.Reserve = invTypeBlock[start + 7];
                    // BitConverter.ToString turns each byte into two uppercase hex digits, so
                    // bytes 0x12 and 0x34 give "1234". Separators 8038, 5758 and 14588 are placed
                    // between the parts.
                    invTypeInfo.LastRepDate = string.Concat(new string[]
                    {
                        BitConverter.ToString(invTypeBlock, start + 8, 1),
                        BitConverter.ToString(invTypeBlock, start + 8 + 1, 1),
                        AppResources.ResourceStrings.Get(8038),
                        BitConverter.ToString(invTypeBlock, start + 8 + 2, 1),
                        AppResources.ResourceStrings.Get(8038),
                        BitConverter.ToString(invTypeBlock, start + 8 + 3, 1),
                        AppResources.ResourceStrings.Get(5758),
                        BitConverter.ToString(invTypeBlock, start + 8 + 4, 1),
                        AppResources.ResourceStrings.Get(14588),
                        BitConverter.ToString(invTypeBlock, start + 8 + 5, 1)
                    });
                    invTypeInfo.NextRepDate = string.Concat(new string[]
                    {
                        BitConverter.ToString(invTypeBlock, start + 14, 1),
                        BitConverter.ToString(invTypeBlock, start + 14 + 1, 1),
                        AppResources.ResourceStrings.Get(8038),
                        BitConverter.ToString(invTypeBlock, start + 14 + 2, 1),
                        AppResources.ResourceStrings.Get(8038),
                        BitConverter.ToString(invTypeBlock, start + 14 + 3, 1)
                    });
                    invTypeInfo.LockedDate = string.Concat(new string[]
                    {
                        BitConverter.ToString(invTypeBlock, start + 18, 1),
                        BitConverter.ToString(invTypeBlock, start + 18 + 1, 1),
                        AppResources.ResourceStrings.Get(8038),
                        BitConverter.ToString(invTypeBlock, start + 18 + 2, 1),
                        AppResources.ResourceStrings.Get(8038),
                        BitConverter.ToString(invTypeBlock, start + 18 + 3, 1)
                    });
                    invTypeInfo.JSPRepInfo = invTypeBlock[start + 22];
                    invTypeInfo.JSPRepDone = invTypeBlock[start + 23];
                    invTypeInfo.JSPBuyInv = invTypeBlock[start + 24];
                    invTypeInfo.JSPRetInv = invTypeBlock[start + 25];
                    this.stateInfo.InvTypeInfo.Add(invTypeInfo);
                    AppLogger.Logger.Debug(string.Format(AppResources.ResourceStrings.Get(14594), new object[]
                    {
                        invType,
                        invTypeInfo.LastRepDate,
                        invTypeInfo.NextRepDate,
                        invTypeInfo.LockedDate
                    }));
                }
                // These two lookups only feed the log. Nothing they return is stored.
                InvTypeInfo transportInfo = this.stateInfo.GetInvTypeInfo(InvoiceType.transportation);
                AppLogger.Logger.Debug(string.Format(AppResources.ResourceStrings.Get(14672), transportInfo.LastRepDate, transportInfo.NextRepDate, transportInfo.LockedDate));
                InvTypeInfo vehicleInfo = this.stateInfo.GetInvTypeInfo(InvoiceType.vehiclesales);
                AppLogger.Logger.Debug(string.Format(AppResources.ResourceStrings.Get(14738), vehicleInfo.LastRepDate, vehicleInfo.NextRepDate, vehicleInfo.LockedDate));
                string pzsq = pzsqText;
                AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(14806) + pzsqText);
                // The PZSQType list is cleared and rebuilt from the text collected from type 6
                // segments. The trailing record terminator leaves an empty last entry, which the
                // blank check drops.
                this.QuotaInfo.PZSQType.Clear();
                if (!string.IsNullOrEmpty(pzsq))
                {
                    string[] entries = pzsq.Split(new char[]
                    {
                        ','
                    });
                    if (entries.Length > 0)
                    {
                        foreach (string entry in entries)
                        {
                            if (!string.IsNullOrEmpty(entry.Trim()))
                            {
                                PZSQType pzsqType = new PZSQType();
                                string[] fields = entry.Split(new char[]
                                {
                                    '-'
                                });
                                if (fields.Length > 0)
                                {
                                    InvoiceType invoiceType;
                                    // The type field is compared with resource strings in turn,
                                    // and anything that matches none of them becomes bk1.
                                    string typeCode = fields[0];
                                    if (typeCode == AppResources.ResourceStrings.Get(5030))
                                    {
                                        invoiceType = InvoiceType.special;
                                    }
                                    else if (typeCode == AppResources.ResourceStrings.Get(4878))
                                    {
                                        invoiceType = InvoiceType.common;
                                    }
                                    else if (typeCode == AppResources.ResourceStrings.Get(4226))
                                    {
                                        invoiceType = InvoiceType.transportation;
                                    }
                                    else if (typeCode == AppResources.ResourceStrings.Get(14830))
                                    {
                                        invoiceType = InvoiceType.vehiclesales;
                                    }
                                    else if (typeCode == AppResources.ResourceStrings.Get(14838))
                                    {
                                        invoiceType = InvoiceType.Electronic;
                                    }
                                    else if (typeCode == AppResources.ResourceStrings.Get(14846))
                                    {
                                        invoiceType = InvoiceType.volticket;
                                    }
                                    else if (typeCode == AppResources.ResourceStrings.Get(14854))
                                    {
                                        invoiceType = InvoiceType.secondhandcar;
                                    }
                                    else
                                    {
                                        invoiceType = InvoiceType.bk1;
                                    }
                                    pzsqType.invType = invoiceType;
                                    pzsqType.InvAmountLimit = Convert.ToDouble(fields[1]);
                                    pzsqType.MonthAmountLimit = Convert.ToDouble(fields[2]);
                                    pzsqType.ReturnAmountLimit = Convert.ToDouble(fields[3]);
                                    int rateCount = Convert.ToInt32(fields[4]);
                                    for (int r = 0; r < rateCount; r++)
                                    {
                                        TaxRateType entryRate = new TaxRateType();
                                        entryRate.Sm = fields[5 + r * 2];
                                        // The rate is divided by 100 and then passed through a
                                        // string in format 14862 and back, which limits it to the
                                        // digits that format keeps.
                                        double rate = Convert.ToDouble(fields[6 + r * 2]) / 100.0;
                                        entryRate.Rate = Convert.ToDouble(rate.ToString(AppResources.ResourceStrings.Get(14862)));
                                        pzsqType.TaxRate.Add(entryRate);
                                        AppLogger.Logger.Debug(string.Format(AppResources.ResourceStrings.Get(14872), pzsqType.invType, entryRate.Rate));
                                    }
                                    AppLogger.Logger.Debug(string.Format(AppResources.ResourceStrings.Get(14922), new object[]
                                    {
                                        pzsqType.invType,
                                        pzsqType.InvAmountLimit,
                                        pzsqType.MonthAmountLimit,
                                        pzsqType.ReturnAmountLimit
                                    }));
                                    // Electronic entries on or after changeDate get simpleRate
                                    // appended to TaxRate without first checking whether it is
                                    // already there.
                                    if (pzsqType.invType == InvoiceType.Electronic && this.cardClockTime.Subtract(changeDate).TotalDays >= 0.0)
                                    {
                                        TaxRateType simpleRateType = new TaxRateType();
                                        simpleRateType.Rate = simpleRate;
                                        pzsqType.TaxRate.Add(simpleRateType);
                                    }
                                    // Unverified cards keep every parsed entry. Verified cards
                                    // keep only common, volticket and Electronic.
                                    if (!this.aisionKeyVerified)
                                    {
                                        this.QuotaInfo.PZSQType.Add(pzsqType);
                                    }
                                    else if (pzsqType.invType == InvoiceType.common || pzsqType.invType == InvoiceType.volticket || pzsqType.invType == InvoiceType.Electronic)
                                    {
                                        this.QuotaInfo.PZSQType.Add(pzsqType);
                                    }
                                }
                            }
                        }
                    }
                }
                // All segment text goes to QuotaInfo only inside the marker branch, so a card
                // without the marker leaves these fields unchanged.
                this.QuotaInfo.HYSQ = hysqText;
                this.QuotaInfo.ZGJGDMMC = zgjgText;
                this.QuotaInfo.DJKHZC = djkhzcText;
                this.QuotaInfo.SpecialAuthInfo = specialAuthText;
                this.QuotaInfo.ExtensionInfo = extensionText;
                this.QuotaInfo.FXBZ = fxbz;
                this.QuotaInfo.DHYBZ = dhybz;
            }
            // From here on the reads happen whether or not byte 237 held the marker. NSRXZ is byte
            // 4338 written as a decimal number.
            this.QuotaInfo.NSRXZ = Convert.ToString(result[4338]);
            // HYLX covers bytes 4339–4348. The single-character flags read below from 4339 to 4346
            // fall inside that same range, so each one repeats a character of HYLX.
            this.QuotaInfo.HYLX = Encoding.ASCII.GetString(result, 4339, 10);
            // IsSpecialIndustry is true only when the first character equals string 5036.
            if (Encoding.ASCII.GetString(result, 4339, 1) == AppResources.ResourceStrings.Get(5036))
            {
                this.QuotaInfo.IsSpecialIndustry = true;
            }
            else
            {
                this.QuotaInfo.IsSpecialIndustry = false;
            }
            // Character 4340 is remapped: string 4878 becomes 5030 and string 12482 becomes 5036.
            // Any other value stays as read.
            this.QuotaInfo.IndustryFlag = Encoding.ASCII.GetString(result, 4340, 1);
            if (this.QuotaInfo.IndustryFlag == AppResources.ResourceStrings.Get(4878))
            {
                this.QuotaInfo.IndustryFlag = AppResources.ResourceStrings.Get(5030);
            }
            else if (this.QuotaInfo.IndustryFlag == AppResources.ResourceStrings.Get(12482))
            {
                this.QuotaInfo.IndustryFlag = AppResources.ResourceStrings.Get(5036);
            }
            AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(15092) + this.QuotaInfo.IndustryFlag);
            this.QuotaInfo.IndustryFlag2 = Encoding.ASCII.GetString(result, 4341, 1);
            // On verified cards the three flags are forced to 5030 and bytes 4342, 4345 and 4346
            // are not read.
            if (this.aisionKeyVerified)
            {
                this.QuotaInfo.IndustryFlag3 = AppResources.ResourceStrings.Get(5030);
                this.QuotaInfo.CPYBZ = AppResources.ResourceStrings.Get(5030);
                this.QuotaInfo.CPYBMDBZ = AppResources.ResourceStrings.Get(5030);
            }
            else
            {
                this.QuotaInfo.IndustryFlag3 = Encoding.ASCII.GetString(result, 4342, 1);
                AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(15110) + this.QuotaInfo.IndustryFlag3.ToString());
                this.QuotaInfo.CPYBZ = Encoding.ASCII.GetString(result, 4345, 1);
                AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(15128) + this.QuotaInfo.CPYBZ.ToString());
                this.QuotaInfo.CPYBMDBZ = Encoding.ASCII.GetString(result, 4346, 1);
                AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(15148) + this.QuotaInfo.CPYBMDBZ.ToString());
            }
            this.QuotaInfo.IndustryFlag4 = Encoding.ASCII.GetString(result, 4343, 1);
            AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(15176) + this.QuotaInfo.IndustryFlag4.ToString());
            this.QuotaInfo.ESCHYLX = Encoding.ASCII.GetString(result, 4344, 1);
            AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(15198) + this.QuotaInfo.ESCHYLX.ToString());
            this.QuotaInfo.TLQYBS = Encoding.ASCII.GetString(result, 4349, 1);
            // HasTlqyFlag is set when character 4349 equals string 5036 or string 4878.
            if (Encoding.ASCII.GetString(result, 4349, 1) == AppResources.ResourceStrings.Get(5036) || Encoding.ASCII.GetString(result, 4349, 1) == AppResources.ResourceStrings.Get(4878))
            {
                this.QuotaInfo.HasTlqyFlag = true;
            }
            else
            {
                this.QuotaInfo.HasTlqyFlag = false;
            }
            // LXSSQ is byte 4350, and LXKPTIME is a 4-byte value read from 4351 to 4354.
            this.QuotaInfo.LXSSQ = result[4350];
            this.QuotaInfo.LXKPTIME = BitConverter.ToUInt32(result, 4351);
            string typeText = string.Empty;
            // The quota block length sits at 4355, and quotaPos counts from there, so the first
            // record starts at 4357. Each record holds a type byte, a 6-byte InvAmountLimit at +1,
            // a 6-byte OffLineAmoutLimit at +13 and a length byte at +19. It takes 20 + that byte.
            ushort quotaLength = BitConverter.ToUInt16(result, 4355);
            int quotaPos = 2;
            if (quotaLength > 0)
            {
                // With a non-zero length, at least one record is read. The loop ends once quotaPos
                // reaches quotaLength − 1, a position that includes the two length bytes.
                do
                {
                    // The type byte, written as a decimal string, is the lookup key. A matching
                    // entry is updated in place, which replaces the limits taken from the type 6
                    // segment. When byte 237 lacked the marker, this also reaches entries kept
                    // from an earlier call.
                    typeText = Convert.ToString(result[4355 + quotaPos]);
                    PZSQType quota = this.QuotaInfo.GetPZSQType(typeText);
                    bool isNew = false;
                    if (quota == null)
                    {
                        isNew = true;
                        quota = new PZSQType();
                        // Each numeric code maps straight to an enum value, and any unlisted code
                        // becomes bk1.
                        int typeCode = Convert.ToInt32(typeText);
                        if (typeCode == 0)
                        {
                            quota.invType = InvoiceType.special;
                        }
                        else if (typeCode == 2)
                        {
                            quota.invType = InvoiceType.common;
                        }
                        else if (typeCode == 11)
                        {
                            quota.invType = InvoiceType.transportation;
                        }
                        else if (typeCode == 12)
                        {
                            quota.invType = InvoiceType.vehiclesales;
                        }
                        else if (typeCode == 51)
                        {
                            quota.invType = InvoiceType.Electronic;
                        }
                        else if (typeCode == 41)
                        {
                            quota.invType = InvoiceType.volticket;
                        }
                        else if (typeCode == 42)
                        {
                            quota.invType = InvoiceType.secondhandcar;
                        }
                        else
                        {
                            quota.invType = InvoiceType.bk1;
                        }
                    }
                    ulong quotaAmount = BitConverter.ToUInt64(result, 4356 + quotaPos) % 281474976710656UL;
                    string quotaText = quotaAmount.ToString();
                    while (quotaText.Length < 3)
                    {
                        quotaText = AppResources.ResourceStrings.Get(5030) + quotaText;
                    }
                    quota.InvAmountLimit = Convert.ToDouble(quotaText.Substring(0, quotaText.Length - 2) + AppResources.ResourceStrings.Get(8576) + quotaText.Substring(quotaText.Length - 2, 2));
                    quotaAmount = BitConverter.ToUInt64(result, 4368 + quotaPos) % 281474976710656UL;
                    quotaText = quotaAmount.ToString();
                    while (quotaText.Length < 3)
                    {
                        quotaText = AppResources.ResourceStrings.Get(5030) + quotaText;
                    }
                    quota.OffLineAmoutLimit = Convert.ToDouble(quotaText.Substring(0, quotaText.Length - 2) + AppResources.ResourceStrings.Get(8576) + quotaText.Substring(quotaText.Length - 2, 2));
                    // This byte is added to quotaPos as a plain byte count. It is not multiplied
                    // by a per-rate size.
                    byte rateBytes = result[4374 + quotaPos];
                    AppLogger.Logger.Debug(string.Format(AppResources.ResourceStrings.Get(15222), new object[]
                    {
                        quota.invType,
                        quota.InvAmountLimit,
                        quota.MonthAmountLimit,
                        quota.OffLineAmoutLimit
                    }));
                    // Only newly created entries are added, and the verified filter applies to
                    // them. Updated entries are already in the list.
                    if (isNew)
                    {
                        AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(15418));
                        if (this.aisionKeyVerified)
                        {
                            AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(15440));
                            if (quota.invType == InvoiceType.common || quota.invType == InvoiceType.volticket || quota.invType == InvoiceType.Electronic)
                            {
                                this.QuotaInfo.PZSQType.Add(quota);
                            }
                        }
                        else
                        {
                            AppLogger.Logger.Debug(AppResources.ResourceStrings.Get(15492));
                            this.QuotaInfo.PZSQType.Add(quota);
                        }
                    }
                    quotaPos = quotaPos + 20 + rateBytes;
                }
                while (quotaPos < quotaLength - 1);
            }
            // Backup rates start right after the quota block and are read only when ISPTFP is set
            // and the first byte is not 255. The length result.Length − 4096 − 229 − 32 −
            // quotaLength equals result.Length − (4357 + quotaLength), the rest of the buffer.
            // When skipped, the backup lists keep their previous contents.
            if (this.SqDetailList.ISPTFP && result[4357 + quotaLength] != 255)
            {
                ushort backupMarker = Convert.ToUInt16(result[4357 + quotaLength]);
                AppLogger.Logger.Debug(string.Format(AppResources.ResourceStrings.Get(15526), backupMarker, 4357 + quotaLength));
                byte[] backupBytes = CommonTool.GetSubArray(result, 4357 + quotaLength, result.Length - 4096 - 229 - 32 - quotaLength);
                string backupRates = SortAndFormatDigits(backupBytes);
                AppLogger.Logger.Info(AppResources.ResourceStrings.Get(15572) + backupRates);
                string[] backupParts = backupRates.Split(new char[]
                {
                    ','
                });
                // Parsed backup values go only into TaxRateNoTax. TaxRateTax gets only
                // reducedRate, and only on or after changeDate.
                this.taxRateAuthBackup.TaxRateNoTax.Clear();
                this.taxRateAuthBackup.TaxRateTax.Clear();
                foreach (string backupText in backupParts)
                {
                    double backupRate = 0.0;
                    if (double.TryParse(backupText, out backupRate))
                    {
                        this.taxRateAuthBackup.TaxRateNoTax.Add(backupRate / 100.0);
                    }
                }
                if (this.cardClockTime.Subtract(changeDate).TotalDays >= 0.0)
                {
                    if (!this.taxRateAuthBackup.TaxRateNoTax.Contains(simpleRate))
                    {
                        this.taxRateAuthBackup.TaxRateNoTax.Add(simpleRate);
                    }
                    if (!this.taxRateAuthBackup.TaxRateTax.Contains(reducedRate))
                    {
                        this.taxRateAuthBackup.TaxRateTax.Add(reducedRate);
                    }
                }
            }
            // The trailer sits at 4357 + quotaLength + 30. It holds a version byte written in
            // decimal, a two-byte year at +31, a month byte at +33 and eight ASCII characters at
            // +34 to +41.
            this.lastCipherVersion = Convert.ToString(result[4357 + quotaLength + 30]);
            AppLogger.Logger.Debug(string.Format(AppResources.ResourceStrings.Get(15596), this.lastCipherVersion, 4357 + quotaLength + 30));
            int endYear = BitConverter.ToUInt16(result, 4357 + quotaLength + 30 + 1);
            int endMonth = Convert.ToUInt16(result[4357 + quotaLength + 30 + 3]);
            // The year is written unpadded, and the month is padded to two digits, so month 7
            // appends "07".
            this.endNo = endYear.ToString() + endMonth.ToString().PadLeft(2, '0');
            AppLogger.Logger.Debug(string.Format(AppResources.ResourceStrings.Get(15636), this.endNo, 4357 + quotaLength + 30 + 1));
            // The date text is four characters, separator 8038, two characters, 8038, then two
            // more. Each byte is cast straight to a char.
            string[] dateParts = new string[10];
            dateParts[0] = ((char)result[4357 + quotaLength + 30 + 3 + 1]).ToString();
            dateParts[1] = ((char)result[4357 + quotaLength + 30 + 3 + 2]).ToString();
            dateParts[2] = ((char)result[4357 + quotaLength + 30 + 3 + 3]).ToString();
            dateParts[3] = ((char)result[4357 + quotaLength + 30 + 3 + 4]).ToString();
            dateParts[4] = AppResources.ResourceStrings.Get(8038);
            dateParts[5] = ((char)result[4357 + quotaLength + 30 + 3 + 5]).ToString();
            dateParts[6] = ((char)result[4357 + quotaLength + 30 + 3 + 6]).ToString();
            dateParts[7] = AppResources.ResourceStrings.Get(8038);
            dateParts[8] = ((char)result[4357 + quotaLength + 30 + 3 + 7]).ToString();
            dateParts[9] = ((char)result[4357 + quotaLength + 30 + 3 + 8]).ToString();
            string dateText = string.Concat(dateParts);
            // DateTime.Parse uses the current culture. If it fails, the first day of endYear and
            // endMonth is used instead. That constructor throws ArgumentOutOfRangeException for a
            // month outside 1–12 or a year outside 1–9999, and that exception is not caught here.
            try
            {
                this.lastWriteTime = DateTime.Parse(dateText);
            }
            catch (Exception)
            {
                this.lastWriteTime = new DateTime(endYear, endMonth, 1);
            }
            // The entry found by string 5030, the same string that maps to InvoiceType.special
            // above, gets TaxRate replaced by taxRateAuth.TaxRateNoTax and TaxRate2 by TaxRateTax.
            // Each list is replaced only when its source is non-empty; otherwise the parsed rates
            // stay.
            if (this.QuotaInfo.GetPZSQType(AppResources.ResourceStrings.Get(5030)) != null)
            {
                if (this.taxRateAuth.TaxRateNoTax.Count > 0)
                {
                    this.QuotaInfo.GetPZSQType(AppResources.ResourceStrings.Get(5030)).TaxRate.Clear();
                    foreach (double noTaxRate in this.taxRateAuth.TaxRateNoTax)
                    {
                        TaxRateType noTaxRateType = new TaxRateType();
                        noTaxRateType.Rate = noTaxRate;
                        this.QuotaInfo.GetPZSQType(AppResources.ResourceStrings.Get(5030)).TaxRate.Add(noTaxRateType);
                    }
                }
                if (this.taxRateAuth.TaxRateTax.Count > 0)
                {
                    this.QuotaInfo.GetPZSQType(AppResources.ResourceStrings.Get(5030)).TaxRate2.Clear();
                    foreach (double taxRate in this.taxRateAuth.TaxRateTax)
                    {
                        TaxRateType taxRateType = new TaxRateType();
                        taxRateType.Rate = taxRate;
                        this.QuotaInfo.GetPZSQType(AppResources.ResourceStrings.Get(5030)).TaxRate2.Add(taxRateType);
                    }
                }
            }
            // The entry found by string 4878, which maps to InvoiceType.common above, gets the
            // same treatment from the backup lists.
            if (this.QuotaInfo.GetPZSQType(AppResources.ResourceStrings.Get(4878)) != null)
            {
                if (this.taxRateAuthBackup.TaxRateNoTax.Count > 0)
                {
                    this.QuotaInfo.GetPZSQType(AppResources.ResourceStrings.Get(4878)).TaxRate.Clear();
                    foreach (double backupNoTaxRate in this.taxRateAuthBackup.TaxRateNoTax)
                    {
                        TaxRateType backupNoTaxRateType = new TaxRateType();
                        backupNoTaxRateType.Rate = backupNoTaxRate;
                        this.QuotaInfo.GetPZSQType(AppResources.ResourceStrings.Get(4878)).TaxRate.Add(backupNoTaxRateType);
                    }
                }
                if (this.taxRateAuthBackup.TaxRateTax.Count > 0)
                {
                    this.QuotaInfo.GetPZSQType(AppResources.ResourceStrings.Get(4878)).TaxRate2.Clear();
                    foreach (double backupTaxRate in this.taxRateAuthBackup.TaxRateTax)
                    {
                        TaxRateType backupTaxRateType = new TaxRateType();
                        backupTaxRateType.Rate = backupTaxRate;
                        this.QuotaInfo.GetPZSQType(AppResources.ResourceStrings.Get(4878)).TaxRate2.Add(backupTaxRateType);
                    }
                }
            }
            // This runs after the replacements above, so it also sees the copied lists. It adds
            // 0.16 to TaxRate when HasRate finds 0.17 but not 0.16, and adds 0.1 when it finds
            // 0.11 but not 0.1. TaxRate2 is not touched.
            if (this.QuotaInfo != null && this.QuotaInfo.GetPZSQCount() > 0)
            {
                for (int index = 0; index < this.QuotaInfo.GetPZSQCount(); index++)
                {
                    if (HasRate(this.QuotaInfo.GetPZSQAt(index).TaxRate, 0.17) && !HasRate(this.QuotaInfo.GetPZSQAt(index).TaxRate, 0.16))
                    {
                        TaxRateType newRate16 = new TaxRateType();
                        newRate16.Rate = 0.16;
                        this.QuotaInfo.GetPZSQAt(index).TaxRate.Add(newRate16);
                    }
                    if (HasRate(this.QuotaInfo.GetPZSQAt(index).TaxRate, 0.11) && !HasRate(this.QuotaInfo.GetPZSQAt(index).TaxRate, 0.1))
                    {
                        TaxRateType newRate10 = new TaxRateType();
                        newRate10.Rate = 0.1;
                        this.QuotaInfo.GetPZSQAt(index).TaxRate.Add(newRate10);
                    }
                }
            }
            // This removal comes after TaxRateTax was copied into the special entry's TaxRate2, so
            // that copy still holds simpleRate if the card listed it.
            if (this.aisionKeyVerified && this.taxRateAuth.TaxRateTax.Contains(simpleRate))
            {
                this.taxRateAuth.TaxRateTax.Remove(simpleRate);
            }
        }

    }
}
