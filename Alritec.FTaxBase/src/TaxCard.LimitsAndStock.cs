/*
 * Reads invoice limits, monthly invoice amounts and invoice stock from a tax card device, and
 * counts the months between two dates. Device queries build a packet with BuildCommandPacket, send
 * it through ExecuteCardCommand, store the result in LastErrorCode and then decode the reply. Most
 * replies land in the shared responseBuffer, so one query's reply replaces the last one;
 * GetInvStockCount uses a buffer of its own. GetInvNumber calls GetInvStock first so that it sums
 * a freshly parsed InvStock list.
 */
namespace Alritec.FTaxBase
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    public partial class TaxCard
    {
        /// <summary>
        /// Tries each limit source in turn: the quota entry for this invoice type, then the cached
        /// limit text for the type, and last the value of CurrentInvCode after GetCurrentInvCode
        /// has run.
        /// </summary>
        public double GetInvLimit(InvoiceType invoiceType)
        {
            double num = 0.0;
            InvSQInfo taxDevPZSQMoneyInfo = this.QuotaInfo;
            // The quota lookup key is the enum's numeric value written as text, so value 2 looks
            // up "2".
            string key = ((int) invoiceType).ToString();
            PZSQType type = taxDevPZSQMoneyInfo.GetPZSQType(key);
            if (type != null)
            {
                return type.InvAmountLimit;
            }
            if ((((int) invoiceType) == 0) && !string.IsNullOrEmpty(this.NormalLimitText))
            {
                return Convert.ToDouble(this.NormalLimitText);
            }
            if ((((int) invoiceType) == 2) && !string.IsNullOrEmpty(this.SpecialLimitText))
            {
                return Convert.ToDouble(this.SpecialLimitText);
            }
            if ((invoiceType == InvoiceType.transportation) && !string.IsNullOrEmpty(this.TransportLimitText))
            {
                return Convert.ToDouble(this.TransportLimitText);
            }
            if ((invoiceType == InvoiceType.vehiclesales) && !string.IsNullOrEmpty(this.VehicleSalesLimitText))
            {
                return Convert.ToDouble(this.VehicleSalesLimitText);
            }
            if ((invoiceType == InvoiceType.Electronic) && !string.IsNullOrEmpty(this.ElectronicLimitText))
            {
                return Convert.ToDouble(this.ElectronicLimitText);
            }
            if ((invoiceType == InvoiceType.volticket) && !string.IsNullOrEmpty(this.VolTicketLimitText))
            {
                return Convert.ToDouble(this.VolTicketLimitText);
            }
            this.CurrentInvCode = string.Empty;
            this.GetCurrentInvCode(invoiceType);
            num = Convert.ToDouble(this.CurrentInvCode);
            return num;
        }

        /// <summary>
        /// Sends command 0x15 with arguments "0" and "1", decodes up to five fixed records, builds
        /// a text of the form "type,amount,amount;" and then splits that text into
        /// InvoiceAmountType items. If the command fails, the text stays empty and the list comes
        /// back empty.
        /// </summary>
        public List<InvoiceAmountType> GetInvMonthAmount()
        {
            byte[] bytes;
            // The start of -76 cancels the 0x4c base, so record fields sit at payload offsets 0
            // (type byte), 1 (12 bytes) and 13 (12 bytes).
            int startIndex = -76;
            List<InvoiceAmountType> list = new List<InvoiceAmountType>();
            string str2 = string.Empty;
            List<string> list2 = new List<string>();
            list2.Clear();
            list2.Add("0");
            list2.Add("1");
            bytes = this.BuildCommandPacket(0x15, 0, list2);
            this.LastErrorCode = this.ExecuteCardCommand(bytes, this.responseBuffer);
            if (this.LastErrorCode == 0)
            {
                // The reply starts with a 16-bit length, and the payload is copied from offset 2
                // onward, so payload index 0 is reply byte 2.
                int num2 = BitConverter.ToUInt16(this.responseBuffer, 0);
                bytes = new byte[num2];
                for (int i = 0; i < num2; i++)
                {
                    bytes[i] = this.responseBuffer[i + 2];
                }
                // A type byte of zero marks an empty slot, and that record adds nothing to the
                // text.
                if (bytes[0] > 0)
                {
                    str2 = str2 + Convert.ToString(bytes[0x4c + startIndex]) + ",";
                    string str3 = Encoding.Default.GetString(bytes, 0x4d + startIndex, 12).Trim();
                    str3 = CommonTool.GetStringFromBuffer(Encoding.GetEncoding("GBK").GetBytes(str3), 0, str3.Length);
                    // Padding to at least three characters leaves one digit before the decimal
                    // point. For example, "5" becomes "005" and then "0.05", and "12345" becomes
                    // "123.45".
                    while (str3.Length < 3)
                    {
                        str3 = "0" + str3;
                    }
                    str2 = str2 + str3.Substring(0, str3.Length - 2) + ".";
                    str2 = str2 + str3.Substring(str3.Length - 2, 2) + ",";
                    str3 = Encoding.Default.GetString(bytes, 0x59 + startIndex, 12).Trim();
                    str3 = CommonTool.GetStringFromBuffer(Encoding.GetEncoding("GBK").GetBytes(str3), 0, str3.Length);
                    while (str3.Length < 3)
                    {
                        str3 = "0" + str3;
                    }
                    str2 = str2 + str3.Substring(0, str3.Length - 2) + ".";
                    str2 = str2 + str3.Substring(str3.Length - 2, 2) + ";";
                }
                // Each record is 0x19 (25) bytes long. Type bytes are read at payload offsets 0,
                // 25, 50, 75 and 100, and the last record reads up to offset 124.
                startIndex += 0x19;
                if (Convert.ToInt32(bytes[0x4c + startIndex]) > 0)
                {
                    str2 = str2 + Convert.ToString(bytes[0x4c + startIndex]) + ",";
                    string str4 = Encoding.Default.GetString(bytes, 0x4d + startIndex, 12).Trim();
                    str4 = CommonTool.GetStringFromBuffer(Encoding.GetEncoding("GBK").GetBytes(str4), 0, str4.Length);
                    while (str4.Length < 3)
                    {
                        str4 = "0" + str4;
                    }
                    str2 = str2 + str4.Substring(0, str4.Length - 2) + ".";
                    str2 = str2 + str4.Substring(str4.Length - 2, 2) + ",";
                    str4 = Encoding.Default.GetString(bytes, 0x59 + startIndex, 12).Trim();
                    str4 = CommonTool.GetStringFromBuffer(Encoding.GetEncoding("GBK").GetBytes(str4), 0, str4.Length);
                    while (str4.Length < 3)
                    {
                        str4 = "0" + str4;
                    }
                    str2 = str2 + str4.Substring(0, str4.Length - 2) + ".";
                    str2 = str2 + str4.Substring(str4.Length - 2, 2) + ";";
                }
                startIndex += 0x19;
                if (Convert.ToInt32(bytes[0x4c + startIndex]) > 0)
                {
                    str2 = str2 + Convert.ToString(bytes[0x4c + startIndex]) + ",";
                    string str5 = Encoding.Default.GetString(bytes, 0x4d + startIndex, 12).Trim();
                    str5 = CommonTool.GetStringFromBuffer(Encoding.GetEncoding("GBK").GetBytes(str5), 0, str5.Length);
                    while (str5.Length < 3)
                    {
                        str5 = "0" + str5;
                    }
                    str2 = str2 + str5.Substring(0, str5.Length - 2) + ".";
                    str2 = str2 + str5.Substring(str5.Length - 2, 2) + ",";
                    str5 = Encoding.Default.GetString(bytes, 0x59 + startIndex, 12).Trim();
                    str5 = CommonTool.GetStringFromBuffer(Encoding.GetEncoding("GBK").GetBytes(str5), 0, str5.Length);
                    while (str5.Length < 3)
                    {
                        str5 = "0" + str5;
                    }
                    str2 = str2 + str5.Substring(0, str5.Length - 2) + ".";
                    str2 = str2 + str5.Substring(str5.Length - 2, 2) + ";";
                }
                startIndex += 0x19;
                if (bytes[0x4c + startIndex] > 0)
                {
                    str2 = str2 + Convert.ToString(bytes[0x4c + startIndex]) + ",";
                    string str6 = Encoding.Default.GetString(bytes, 0x4d + startIndex, 12).Trim();
                    str6 = CommonTool.GetStringFromBuffer(Encoding.GetEncoding("GBK").GetBytes(str6), 0, str6.Length);
                    while (str6.Length < 3)
                    {
                        str6 = "0" + str6;
                    }
                    str2 = str2 + str6.Substring(0, str6.Length - 2) + ".";
                    str2 = str2 + str6.Substring(str6.Length - 2, 2) + ",";
                    str6 = Encoding.Default.GetString(bytes, 0x59 + startIndex, 12).Trim();
                    str6 = CommonTool.GetStringFromBuffer(Encoding.GetEncoding("GBK").GetBytes(str6), 0, str6.Length);
                    while (str6.Length < 3)
                    {
                        str6 = "0" + str6;
                    }
                    str2 = str2 + str6.Substring(0, str6.Length - 2) + ".";
                    str2 = str2 + str6.Substring(str6.Length - 2, 2) + ";";
                }
                startIndex += 0x19;
                if (bytes[0x4c + startIndex] > 0)
                {
                    str2 = str2 + Convert.ToString(bytes[0x4c + startIndex]) + ",";
                    string str7 = Encoding.Default.GetString(bytes, 0x4d + startIndex, 12).Trim();
                    str7 = CommonTool.GetStringFromBuffer(Encoding.GetEncoding("GBK").GetBytes(str7), 0, str7.Length);
                    while (str7.Length < 3)
                    {
                        str7 = "0" + str7;
                    }
                    str2 = str2 + str7.Substring(0, str7.Length - 2) + ".";
                    str2 = str2 + str7.Substring(str7.Length - 2, 2) + ",";
                    str7 = Encoding.Default.GetString(bytes, 0x59 + startIndex, 12).Trim();
                    str7 = CommonTool.GetStringFromBuffer(Encoding.GetEncoding("GBK").GetBytes(str7), 0, str7.Length);
                    while (str7.Length < 3)
                    {
                        str7 = "0" + str7;
                    }
                    str2 = str2 + str7.Substring(0, str7.Length - 2) + ".";
                    str2 = str2 + str7.Substring(str7.Length - 2, 2) + ";";
                }
            }
            // The empty piece after the final ";" has only one field, and the length check drops
            // it. Each kept entry maps field 0 to InvType, field 1 to KPMoney and field 2 to
            // TPMoney.
            foreach (string str9 in str2.Split(new char[] { ';' }))
            {
                string[] strArray2 = str9.Split(new char[] { ',' });
                if (strArray2.Length >= 3)
                {
                    list.Add(new InvoiceAmountType { InvType = CommonTool.GetStringFromBuffer(Encoding.GetEncoding("GBK").GetBytes(strArray2[0]), 0, strArray2[0].Length), KPMoney = CommonTool.GetStringFromBuffer(Encoding.GetEncoding("GBK").GetBytes(strArray2[1]), 0, strArray2[1].Length), TPMoney = CommonTool.GetStringFromBuffer(Encoding.GetEncoding("GBK").GetBytes(strArray2[2]), 0, strArray2[2].Length) });
                }
            }
            return list;
        }

        /// <summary>
        /// Adds up Number across every stock entry whose InvType byte equals the enum value. If
        /// GetInvStock returns null, the loop still runs over whatever InvStock already holds.
        /// </summary>
        public uint GetInvNumber(InvoiceType invoiceType)
        {
            uint num = 0;
            this.GetInvStock();
            for (int i = 0; i < this.InvStock.Count; i++)
            {
                if (this.InvStock[i].InvType == ((byte) invoiceType))
                {
                    num += this.InvStock[i].Number;
                }
            }
            return num;
        }

        /// <summary>
        /// Returns null when the driver is not open or when RetCode is non-zero. On success it
        /// clears InvStock, refills it with ParseInvStock and returns that same list object.
        /// </summary>
        public List<InvVolumeApp> GetInvStock()
        {
            if (this.GetDriverState() != DrvState.dsOpen)
            {
                return null;
            }
            List<string> list = new List<string>();
            byte[] buffer = this.BuildCommandPacket(13, 1, list);
            // The GBK bytes of a fixed character are written into the packet at offset 0x3e8 after
            // the packet is built and before it is sent.
            byte[] bytes = Encoding.GetEncoding("GBK").GetBytes(Convert.ToString('胜'));
            bytes.CopyTo(buffer, 0x3e8);
            this.LastErrorCode = this.ExecuteCardCommand(buffer, this.responseBuffer);
            // Success is judged by RetCode, not by the LastErrorCode value set just above.
            if (this.RetCode == 0)
            {
                this.InvStock.Clear();
                this.ParseInvStock();
                return this.InvStock;
            }
            return null;
        }

        /// <summary>
        /// Sends command 4 with the invoice type, the period and three empty arguments, then reads
        /// the count from the first four bytes of the reply. It returns 0 when the command fails.
        /// </summary>
        public int GetInvStockCount(int invType, int period)
        {
            byte[] arrBuffer = null;
            List<string> list = new List<string>();
            // This call uses a separate 0x11800-byte buffer, so the shared responseBuffer is left
            // as it was.
            arrBuffer = new byte[0x11800];
            list.Clear();
            list.Add(invType.ToString());
            list.Add(period.ToString());
            list.Add("");
            list.Add("");
            list.Add("");
            this.LastErrorCode = this.ExecuteCardCommand(this.BuildCommandPacket(4, 0, list), arrBuffer);
            uint num = 0;
            if (this.LastErrorCode == 0)
            {
                num = BitConverter.ToUInt32(arrBuffer, 0);
                string str = "结果： ";
                // The logged text shows the four count bytes as hex pairs in the order they
                // arrive.
                str = str + BitConverter.ToString(arrBuffer, 0, 4);
                AppLogger.Logger.ShowText(str);
            }
            // In the default unchecked context, a count above int.MaxValue wraps to a negative
            // number here.
            return (int) num;
        }

        /// <summary>
        /// Uses the same command 4 as GetInvStockCount but with the arguments "", "" and "1", and
        /// writes the reply into the shared responseBuffer.
        /// </summary>
        public InvDetail GetLastInvDetailFormDev()
        {
            int command = 4;
            byte[] buffer = this.responseBuffer;
            List<string> list = new List<string>();
            list.Add("");
            list.Add("");
            list.Add("1");
            byte[] buffer2 = this.BuildCommandPacket(command, 0, list);
            this.LastErrorCode = this.ExecuteCardCommand(buffer2, buffer);
            // ParseInvDetail(true) runs whatever LastErrorCode holds, and that value is not
            // checked first.
            return this.ParseInvDetail(true);
        }

        /// <summary>
        /// Only years and months are compared and days are ignored. The result is -1 when the end
        /// month comes before the start month.
        /// </summary>
        public int GetMonth(DateTime startDate, DateTime endDate)
        {
            int num = 0;
            if ((endDate.Year < startDate.Year) || ((endDate.Year == startDate.Year) && (endDate.Month < startDate.Month)))
            {
                return -1;
            }
            // Within one year the result is a plain month difference: from March to July gives 4.
            if ((endDate.Year - startDate.Year) == 0)
            {
                num = endDate.Month - startDate.Month;
            }
            if (endDate.Year > startDate.Year)
            {
                if (endDate.Month < startDate.Month)
                {
                    // This branch gives the same number as the formula below it. For example,
                    // November of one year to February two years later gives (1*12)+(12-11)+2 =
                    // 15, and 2*12+2-11 is also 15.
                    num = (((endDate.Year - startDate.Year) - 1) * 12) + (12 - startDate.Month) + endDate.Month;
                    return num;
                }
                num = ((endDate.Year - startDate.Year) * 12) + endDate.Month - startDate.Month;
            }
            return num;
        }
    }
}
