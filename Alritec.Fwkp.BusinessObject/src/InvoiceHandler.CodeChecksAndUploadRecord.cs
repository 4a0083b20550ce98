/*
 * Validates invoice and tax-number codes against length, character-set, date and check-character
 * rules, and builds a status string from registry-file and tax-card data. Each validator returns a
 * lookup string: the lookup 2406 text when the checks pass, or a lookup error text for the first
 * rule that fails. ValidateTaxNumber picks, by length and invoice type, which of the boolean
 * helpers to try, and an 18-or-more-character code is accepted when any one helper accepts it.
 * GetRegistryFileHash keeps each file's CRC and stop date in fields after the first read, while
 * BuildUploadRecord appends to the shared static defaultText on every call.
 */
namespace Alritec.Fwkp.BusinessObject
{
    using System;
    using System.Globalization;
    using Alritec.Framework.Plugin.Core.Util;

    public partial class InvoiceHandler
    {
        /// <summary>
        /// Every passing path returns the lookup 2406 text. HYFP and JDCFP skip the structural
        /// checks and only get the length and character-set checks at the end; any other type is
        /// checked by length: 15, 17, or 18/20.
        /// </summary>
        private string ValidateInvoiceCode(string code, bool allowPrefix, InvoiceType2 invoiceType)
        {

            // string.Equals tolerates a null code here, so the marker comparison runs before any
            // null handling.
            if (string.Equals(code, ResourceStrings.StringLookup.GetString(16056)))
            {
                return ResourceStrings.StringLookup.GetString(16090);
            }
            if ((invoiceType != InvoiceType2.HYFP) && (invoiceType != InvoiceType2.JDCFP))
            {
                // For PTFP an empty or null code gets the passing result, whereas every other
                // non-HYFP/JDCFP type rejects it just below.
                if ((invoiceType == InvoiceType2.PTFP) && string.IsNullOrEmpty(code))
                {
                    return ResourceStrings.StringLookup.GetString(2406);
                }
                if (string.IsNullOrEmpty(code))
                {
                    return ResourceStrings.StringLookup.GetString(16102);
                }
                if (((code.Length != 15) && (code.Length != 17)) && ((code.Length != 18) && (code.Length != 20)))
                {
                    return ResourceStrings.StringLookup.GetString(16114);
                }
                // Only checked when allowPrefix is false; the first character is compared with the
                // lookup 480 text.
                if (!allowPrefix && code.Substring(0, 1).Equals(ResourceStrings.StringLookup.GetString(480)))
                {
                    return ResourceStrings.StringLookup.GetString(16126);
                }
                int length;
                // A 15-character code is accepted outright when all 15 characters are digits. At
                // the first non-digit the loop stops scanning and validates a check character
                // instead, so every path in this branch returns.
                if (code.Length == 15)
                {
                    length = 15;
                    for (int index = 0; index < code.Length; index++)
                    {
                        if (char.IsDigit(code[index]))
                        {
                            continue;
                        }
                        length = index;
                        // The first non-digit must sit at index 6 or later, otherwise the code is
                        // rejected.
                        if (length < 6)
                        {
                            return ResourceStrings.StringLookup.GetString(16138);
                        }
                        int sum = 0;
                        int[] weights = new int[] { 3, 7, 9, 10, 5, 8, 4, 2 };

                        // Positions 6 to 13 are weighted by 3,7,9,10,5,8,4,2. Digits count 0–9 and
                        // higher characters count from 'A' = 10, 'B' = 11 and so on, but only
                        // after passing the lookup 16150 character set.
                        for (int position = 6; position < 14; position++)
                        {
                            if (ResourceStrings.StringLookup.GetString(16150).IndexOf(code[position]) < 0)
                            {
                                return ResourceStrings.StringLookup.GetString(16218);
                            }
                            sum += weights[position - 6] * ((code[position] <= '9') ? (code[position] - '0') : ((code[position] - 'A') + 10));
                        }
                        // Example: a weighted sum of 50 gives 50 % 11 = 6 and 11 − 6 = 5, so
                        // code[14] must be '5'. A remainder of 1 gives 10, which maps to 'X', and
                        // a remainder of 0 gives 11, which maps to '0'.
                        sum = 11 - (sum % 11);
                        char checkChar;
                        if (sum == 10)
                        {
                            checkChar = 'X';
                        }
                        else if (sum == 11)
                        {
                            checkChar = '0';
                        }
                        else
                        {
                            checkChar = (char)(sum + 0x30);
                        }
                        if (code[14] == checkChar)
                        {
                            return ResourceStrings.StringLookup.GetString(2406);
                        }
                        return ResourceStrings.StringLookup.GetString(16230);
                    }
                    if (length == 15)
                    {
                        return ResourceStrings.StringLookup.GetString(2406);
                    }
                }
                // A 17-character code needs digits in its first 15 positions and characters from
                // the lookup 16150 set in the last two. It has no checksum or date check.
                if (code.Length == 17)
                {
                    for (int index = 0; index < code.Length; index++)
                    {
                        if (index < 15)
                        {
                            if (!char.IsDigit(code[index]))
                            {
                                return ResourceStrings.StringLookup.GetString(16218);
                            }
                            continue;
                        }
                        if ((ResourceStrings.StringLookup.GetString(16150).IndexOf(code[index]) < 0))
                        {
                            return ResourceStrings.StringLookup.GetString(16218);
                        }
                    }
                    return ResourceStrings.StringLookup.GetString(2406);
                }
                if ((code.Length != 18) && (code.Length != 20))
                {
                    return ResourceStrings.StringLookup.GetString(16114);
                }
                // For lengths 18 and 20 the first 17 characters must be digits and index 17 a
                // digit or 'X'. Indexes 18–19, present only at length 20, use the lookup 16150
                // set.
                for (int index = 0; index < code.Length; index++)
                {
                    if (index < 17)
                    {
                        if (!char.IsDigit(code[index]))
                        {
                            return ResourceStrings.StringLookup.GetString(16218);
                        }
                    }
                    else if (index == 17)
                    {
                        if (!(char.IsDigit(code[index]) || (code[index] == 'X')))
                        {
                            return ResourceStrings.StringLookup.GetString(16218);
                        }
                    }
                    else if (ResourceStrings.StringLookup.GetString(16150).IndexOf(code[index]) < 0)
                    {
                        return ResourceStrings.StringLookup.GetString(16218);
                    }
                }
                try
                {
                    // Characters 6–13 are parsed as a date in the lookup 15948 format. A parse
                    // failure and a year outside 1900–2069 give the same error.
                    DateTime birthDate = DateTime.ParseExact(code.Substring(6, 8), ResourceStrings.StringLookup.GetString(15948), null);
                    if ((birthDate.Year < 1900) || (birthDate.Year > 2069))
                    {
                        string dateError = ResourceStrings.StringLookup.GetString(16242);
                        return dateError;
                    }
                }
                catch (Exception)
                {
                    string dateError = ResourceStrings.StringLookup.GetString(16242);
                    return dateError;
                }
                int checkSum = 0;
                byte[] factors = new byte[] { 7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2, 1 };
                char[] checkChars = new char[] { '1', '0', 'X', '9', '8', '7', '6', '5', '4', '3', '2' };
                // int.Parse is safe here because the loop above already required the first 17
                // characters to be digits. Example: if the weighted sum is 100, 100 % 11 = 1
                // selects checkChars[1] = '0'.
                for (int index = 0; index < 0x11; index++)
                {
                    checkSum += int.Parse(code[index].ToString()) * factors[index];
                }
                checkSum %= 11;
                if (code[0x11] == checkChars[checkSum])
                {
                    return ResourceStrings.StringLookup.GetString(2406);
                }
                return ResourceStrings.StringLookup.GetString(16230);
            }
            if (invoiceType == InvoiceType2.HYFP)
            {
                if (string.IsNullOrEmpty(code))
                {
                    return ResourceStrings.StringLookup.GetString(16102);
                }
                if (((code.Length != 15) && (code.Length != 17)) && ((code.Length != 18) && (code.Length != 20)))
                {
                    return ResourceStrings.StringLookup.GetString(16114);
                }
            }
            // A null JDCFP code becomes empty. Length 0 or 9–20 passes, and an empty code then
            // clears the character loop with no iterations and is accepted.
            if (invoiceType == InvoiceType2.JDCFP)
            {
                if (code == null)
                {
                    code = string.Empty;
                }
                if (!((code.Length <= 0) || ((code.Length >= 9) && (code.Length <= 20))))
                {
                    return ResourceStrings.StringLookup.GetString(16114);
                }
            }
            // Final check for HYFP and JDCFP: every character must occur in the lookup 15134 set.
            for (int index = 0; index < code.Length; index++)
            {
                if (ResourceStrings.StringLookup.GetString(15134).IndexOf(code[index]) >= 0)
                {
                    continue;
                }
                return ResourceStrings.StringLookup.GetString(16218);
            }
            return ResourceStrings.StringLookup.GetString(2406);
        }

        /// <summary>
        /// The code is uppercased before any check, so lowercase letters are judged as capitals.
        /// For HYFP and JDCFP only the 6–20 length and IsValidCode matter. For other types the
        /// length band selects the helpers: up to 15 uses IsValidCode, 16–18 uses the three ID
        /// checks, and 19–20 uses the five compound checks.
        /// </summary>
        private string ValidateTaxNumber(string code, bool allowPrefix, InvoiceType2 invoiceType)
        {
            if (code == null)
            {
                code = string.Empty;
            }
            code = code.ToUpper();
            if (string.Equals(code, ResourceStrings.StringLookup.GetString(16056)))
            {
                return ResourceStrings.StringLookup.GetString(16090);
            }
            if ((invoiceType == InvoiceType2.HYFP) || (invoiceType == InvoiceType2.JDCFP))
            {
                if ((code.Length < 6) || (code.Length > 20))
                {
                    return ResourceStrings.StringLookup.GetString(16114);
                }
                if (this.IsValidCode(code))
                {
                    return ResourceStrings.StringLookup.GetString(2406);
                }
                return ResourceStrings.StringLookup.GetString(16218);
            }
            if ((code.Length < 6) || (code.Length > 20))
            {
                return ResourceStrings.StringLookup.GetString(16114);
            }
            if (code.Length <= 15)
            {
                if (!this.IsValidCode(code))
                {
                    return ResourceStrings.StringLookup.GetString(16218);
                }
                return ResourceStrings.StringLookup.GetString(2406);
            }
            if ((code.Length >= 0x10) && (code.Length <= 0x12))
            {
                if (!((this.IsValidIdCardNumber(code) || this.IsValidLetterPrefixedId(code)) || this.IsValidTwoLetterPrefixedId(code)))
                {
                    return ResourceStrings.StringLookup.GetString(16218);
                }
                return ResourceStrings.StringLookup.GetString(2406);
            }
            if (!((this.IsValid15PlusCode(code) || this.IsValid18PlusCode(code)) || ((this.IsValidLetterPrefixed15Code(code) || this.IsValidLetterPrefixed18Code(code)) || this.IsValidSixDigitPrefixCode(code))))
            {
                return ResourceStrings.StringLookup.GetString(16218);
            }
            return ResourceStrings.StringLookup.GetString(2406);
        }

        /// <summary>
        /// Applies the same 18-character rules as ValidateInvoiceCode (17 digits, then a digit or
        /// 'X', a date in 1900–2069, and the weighted mod-11 check character) but returns a bool.
        /// Null or empty input fails the length test.
        /// </summary>
        private bool IsValid18DigitCode(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                code = string.Empty;
            }
            if (code.Length != 0x12)
            {
                return false;
            }
            for (int index = 0; index < code.Length; index++)
            {
                if (index < 0x11)
                {
                    if (!char.IsDigit(code[index]))
                    {
                        return false;
                    }
                }
                else if (!(char.IsDigit(code[index]) || (code[index] == 'X')))
                {
                    return false;
                }
            }
            try
            {
                DateTime birthDate = DateTime.ParseExact(code.Substring(6, 8), ResourceStrings.StringLookup.GetString(15948), null);
                if ((birthDate.Year < 1900) || (birthDate.Year > 2069))
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            int checkSum = 0;
            byte[] factors = new byte[] { 7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2, 1 };
            char[] checkChars = new char[] { '1', '0', 'X', '9', '8', '7', '6', '5', '4', '3', '2' };
            for (int index = 0; index < 0x11; index++)
            {
                checkSum += int.Parse(code[index].ToString()) * factors[index];
            }
            checkSum %= 11;
            return (code[0x11] == checkChars[checkSum]);
        }

        /// <summary>
        /// Accepts 19–20 characters whose first 15 pass IsValidFifteenDigitId and whose remaining
        /// 4–5 characters pass IsValidCode.
        /// </summary>
        private bool IsValid15PlusCode(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                code = string.Empty;
            }
            if ((code.Length < 0x13) || (code.Length > 20))
            {
                return false;
            }
            string prefix = code.Substring(0, 15);
            if (!this.IsValidFifteenDigitId(prefix))
            {
                return false;
            }
            return this.IsValidCode(code.Substring(15));
        }

        /// <summary>
        /// Accepts 19–20 characters whose first 18 pass IsValidEighteenCharId and whose trailing
        /// 1–2 characters pass IsValidCode.
        /// </summary>
        private bool IsValid18PlusCode(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                code = string.Empty;
            }
            if ((code.Length < 0x13) || (code.Length > 20))
            {
                return false;
            }
            string prefix = code.Substring(0, 0x12);
            if (!this.IsValidEighteenCharId(prefix))
            {
                return false;
            }
            return this.IsValidCode(code.Substring(0x12));
        }

        /// <summary>
        /// The leading character must pass IsHexDigit, characters 1–15 must pass
        /// IsValidFifteenDigitId, and the remaining 3–4 characters from index 16 must pass
        /// IsValidCode.
        /// </summary>
        private bool IsValidLetterPrefixed15Code(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                code = string.Empty;
            }
            if ((code.Length < 0x13) || (code.Length > 20))
            {
                return false;
            }
            string ch = code.Substring(0, 1);
            if (!this.IsHexDigit(ch[0]))
            {
                return false;
            }
            string prefix = code.Substring(1, 15);
            if (!this.IsValidFifteenDigitId(prefix))
            {
                return false;
            }
            string suffix = code.Substring(0x10);
            return this.IsValidCode(suffix);
        }

        /// <summary>
        /// The leading character must pass IsHexDigit and characters 1–18 must pass
        /// IsValidEighteenCharId. Only a 20-character code has its last two characters, from index
        /// 18, run through IsValidCode; a 19-character code is accepted with no suffix check.
        /// </summary>
        private bool IsValidLetterPrefixed18Code(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                code = string.Empty;
            }
            if ((code.Length < 0x13) || (code.Length > 20))
            {
                return false;
            }
            string ch = code.Substring(0, 1);
            if (!this.IsHexDigit(ch[0]))
            {
                return false;
            }
            string prefix = code.Substring(1, 0x12);
            if (!this.IsValidEighteenCharId(prefix))
            {
                return false;
            }
            if (code.Length == 20)
            {
                string suffix = code.Substring(0x12);
                return this.IsValidCode(suffix);
            }
            return true;
        }

        /// <summary>
        /// The first six characters must pass IsValidAreaCode, and each of the remaining 13–14
        /// characters must be in the lookup 16150 set.
        /// </summary>
        private bool IsValidSixDigitPrefixCode(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                code = string.Empty;
            }
            if ((code.Length < 0x13) || (code.Length > 20))
            {
                return false;
            }
            string prefix = code.Substring(0, 6);
            if (!this.IsValidAreaCode(prefix))
            {
                return false;
            }
            string rest = code.Substring(6);
            for (int index = 0; index < rest.Length; index++)
            {
                if (ResourceStrings.StringLookup.GetString(16150).IndexOf(rest[index]) < 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// fileType 1 and 2 each read a different registry file, chosen by lookup text, once per
        /// empty cache. The CRC32 of the file is returned as uppercase hex with no zero padding, so
        /// a CRC of 0x0A1B2C3D gives "A1B2C3D". The file's StopDate goes out through stopDate; any
        /// other fileType returns empty strings.
        /// </summary>
        private string GetRegistryFileHash(int fileType, out string stopDate)
        {

            stopDate = "";
            if (fileType == 1)
            {
                // The reload is keyed on the hash field only. cachedCompanyName holds the CRC text
                // and cachedCompanyAddress the stop date, and both are filled together.
                if (cachedCompanyName == "")
                {
                    Alritec.Framework.Plugin.Core.Registry.RegFileInfo regFileInfo = Alritec.Framework.Plugin.Core.Registry.RegisterManager.GetRegFileInfo(ResourceStrings.StringLookup.GetString(8304));
                    cachedCompanyAddress = new string(regFileInfo.FileContent.StopDate);
                    uint file = Alritec.Framework.Plugin.Core.Crypto.Crc32.GetFileCRC32(regFileInfo.FileName);
                    cachedCompanyName = Convert.ToString(file, 0x10).ToUpper();
                }
                stopDate = cachedCompanyAddress;
                return cachedCompanyName;
            }
            if (fileType == 2)
            {
                // Same scheme for fileType 2: cachedBankAccount holds the CRC text and
                // cachedPhoneNumber the stop date.
                if (cachedBankAccount == "")
                {
                    Alritec.Framework.Plugin.Core.Registry.RegFileInfo secondInfo = Alritec.Framework.Plugin.Core.Registry.RegisterManager.GetRegFileInfo(ResourceStrings.StringLookup.GetString(8296));
                    cachedPhoneNumber = new string(secondInfo.FileContent.StopDate);
                    uint crc = Alritec.Framework.Plugin.Core.Crypto.Crc32.GetFileCRC32(secondInfo.FileName);
                    cachedBankAccount = Convert.ToString(crc, 0x10).ToUpper();
                }
                stopDate = cachedPhoneNumber;
                return cachedBankAccount;
            }
            return "";
        }

        /// <summary>
        /// Reads the registry file again on every call, with no caching. Any fileType other than 1
        /// selects the second file.
        /// </summary>
        private string GetSoftwareId(int fileType)
        {
            Alritec.Framework.Plugin.Core.Registry.RegFileInfo regFileInfo = Alritec.Framework.Plugin.Core.Registry.RegisterManager.GetRegFileInfo((fileType == 1) ? ResourceStrings.StringLookup.GetString(8304) : ResourceStrings.StringLookup.GetString(8296));
            string str = new string(regFileInfo.FileContent.SoftwareID);
            return str;
        }

        /// <summary>
        /// Combines two stored entries for the code, the tax card's clock and the file hash into a
        /// status string, and also appends a trace to the static defaultText. Any exception,
        /// including a parse failure or an entry with fewer than three comma fields, makes the
        /// result an empty string.
        /// </summary>
        private string BuildUploadRecord(string code)
        {
            string result;
            try
            {
                // A non-empty clientCode takes priority. Otherwise the tax card's hash bytes are
                // formatted by BitConverter.ToString, the lookup 5748 text is removed, and the
                // result is uppercased and left-padded with '0' to at least 8 characters, so a
                // 6-character result gains two leading zeros.
                string fileHash = !string.IsNullOrEmpty(InvoiceHandler.clientCode) ? InvoiceHandler.clientCode : BitConverter.ToString(this.taxCard.ReadFileHash(), 0).Replace(ResourceStrings.StringLookup.GetString(5748), string.Empty).ToUpper().PadLeft(8, '0');
                string cachedEntry = FindCachedEntry(code);
                string decryptedRecord = LoadDecryptedRecord(code);
                string cachedFlag = "";
                string recordFlag = "";
                DateTime taxClock = this.taxCard.TaxClock;
                int cachedDays = 0;
                int recordDays = 0;
                // Field 1 of the entry is a date in the lookup 16254 format and field 2 is a flag.
                // TimeSpan.Days truncates, so an age of 8 days 5 hours counts as 8, and a date
                // later than TaxClock gives a negative count.
                if (cachedEntry != "")
                {
                    string[] cachedParts = cachedEntry.Split(new char[] { ',' });
                    string s = cachedParts[1];
                    cachedFlag = cachedParts[2];
                    DateTime time = DateTime.ParseExact(s, ResourceStrings.StringLookup.GetString(16254), CultureInfo.CurrentCulture);
                    TimeSpan span = (TimeSpan)(taxClock - time);
                    cachedDays = span.Days;
                }
                if (decryptedRecord != "")
                {
                    string[] recordParts = decryptedRecord.Split(new char[] { ',' });
                    string recordDate = recordParts[1];
                    recordFlag = recordParts[2];
                    DateTime time = DateTime.ParseExact(recordDate, ResourceStrings.StringLookup.GetString(16254), CultureInfo.CurrentCulture);
                    TimeSpan recordSpan = (TimeSpan)(taxClock - time);
                    recordDays = recordSpan.Days;
                }
                // defaultText is static and is only ever appended to here, so the trace grows with
                // every call across all instances.
                InvoiceHandler.defaultText = InvoiceHandler.defaultText + ResourceStrings.StringLookup.GetString(16286) + InvoiceHandler.clientCode + ResourceStrings.StringLookup.GetString(5748);
                InvoiceHandler.defaultText = InvoiceHandler.defaultText + fileHash;
                string text = InvoiceHandler.defaultText;
                InvoiceHandler.defaultText = text + ResourceStrings.StringLookup.GetString(5748) + code + ResourceStrings.StringLookup.GetString(16292) + this.taxCard.RecordCheck;
                string status = "";
                // Runs when either flag is missing or the hash equals the lookup 16300 text.
                // Contains does a substring match against the Base64-decoded list, so the tax code
                // only has to appear somewhere inside it.
                if (((recordFlag == "") || (cachedFlag == "")) || fileHash.Equals(ResourceStrings.StringLookup.GetString(16300)))
                {
                    status += ResourceStrings.StringLookup.GetString(16320);
                    string encodedCodes = ResourceStrings.StringLookup.GetString(16334);
                    if (ToolUtil.GetString(ToolUtil.FromBase64String(encodedCodes)).Contains(this.taxCard.TaxCode))
                    {
                        status += ResourceStrings.StringLookup.GetString(17954);
                    }
                }
                // Runs independently of the block above. Example: with both flags present and ages
                // of 3 and 9 days, only this block adds text. When both blocks run, the lookup
                // 17954 text can be appended twice.
                if ((cachedDays > 7) || (recordDays > 7))
                {
                    status += ResourceStrings.StringLookup.GetString(17970);
                    string encodedCodes = ResourceStrings.StringLookup.GetString(16334);
                    if (ToolUtil.GetString(ToolUtil.FromBase64String(encodedCodes)).Contains(this.taxCard.TaxCode))
                    {
                        status += ResourceStrings.StringLookup.GetString(17954);
                    }
                }
                // Exactly one of the two closing texts is always appended. The lookup 18034 text
                // is chosen when either flag equals the lookup 17988 text, when the hash equals
                // the code zero-padded to 8 characters, or when the hash equals the lookup 18002
                // text.
                if ((cachedFlag == ResourceStrings.StringLookup.GetString(17988)) || (recordFlag == ResourceStrings.StringLookup.GetString(17988)) || fileHash.Equals(code.PadLeft(8, '0')) || fileHash.Equals(ResourceStrings.StringLookup.GetString(18002)))
                {
                    status += ResourceStrings.StringLookup.GetString(18034);
                }
                else
                {
                    status += ResourceStrings.StringLookup.GetString(18022);
                }
                result = status;
            }
            catch (Exception)
            {
                result = "";
            }
            return result;
        }
    }
}
