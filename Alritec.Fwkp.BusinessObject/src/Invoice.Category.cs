/*
 * Validates and applies a special category to the whole invoice, and also maps short codes to
 * invoice kinds and dumps the invoice as text. SetZyfpLx runs a chain of checks: invoice type, tax
 * card capability, consistency with the current special type, and per-item types. Each failed
 * check sets Code and returns false before anything changes. On success it tags every item,
 * relabels some item names and records the category on the invoice. ToString reads public
 * properties by reflection and then appends each item's own text.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using Alritec.FTaxBase;
using Alritec.Framework.Plugin.Core;
using System;
using AppConfiguration;

namespace Alritec.Fwkp.BusinessObject
{
    public partial class Invoice
    {
        /// <summary>
        /// Returns true only after every check passes, and in that case Code is "2406". Each
        /// rejection leaves a distinct code in Code; the name-length check also fills Params.
        /// </summary>
        public bool SetZyfpLx(InvoiceCategory category)
        {
            bool flag;
            // These two categories are accepted only on PTFP or DZFP invoices; any other invoice
            // type is rejected before the tax card is consulted.
            if (((category == InvoiceCategory.NCP_SG) || (category == InvoiceCategory.NCP_XS)) && ((this.invoiceType != InvoiceType2.PTFP) && (this.invoiceType != InvoiceType2.DZFP)))
            {
                this.Code = "11078";
                flag = false;
            }
            else
            {
                TaxCard card = Framework.Plugin.Core.TaxCardFactory.CreateTaxCard();
                if ((category == InvoiceCategory.NCP_SG) && !card.QYLX.ISNCPSG)
                {
                    this.Code = "11090";
                    flag = false;
                }
                else if ((category == InvoiceCategory.NCP_XS) && !card.QYLX.ISNCPXS)
                {
                    this.Code = "11102";
                    flag = false;
                }
                else if ((category == InvoiceCategory.CEZS) && !card.GetExtandParams("CEZS").Equals("0"))
                {
                    this.Code = "11138";
                    flag = false;
                }
                else
                {
                    // With at most one item, the invoice-level SpecialType is compared, and it
                    // must be unset or already equal to the requested category.
                    if (this.Items.Count <= 1)
                    {
                        if ((category == InvoiceCategory.HYSY) && ((this.SpecialType != default(InvoiceCategory)) && (this.SpecialType != InvoiceCategory.HYSY)))
                        {
                            this.Code = "11150";
                            return false;
                        }
                        if ((category == InvoiceCategory.JZ_50_15) && ((this.SpecialType != default(InvoiceCategory)) && (this.SpecialType != InvoiceCategory.JZ_50_15)))
                        {
                            this.Code = "11162";
                            return false;
                        }
                        if ((category == InvoiceCategory.CEZS) && ((this.SpecialType != default(InvoiceCategory)) && (this.SpecialType != InvoiceCategory.CEZS)))
                        {
                            this.Code = "11174";
                            return false;
                        }
                    }
                    else
                    {
                        // With several items, each item's own type must agree in both directions.
                        // For HYSY, every item must already be HYSY. For any other category, no
                        // item may be HYSY. For example, category JZ_50_15 with one HYSY item
                        // fails the first test with 11150.
                        foreach (InvoiceItem fxx in this.Items)
                        {
                            if (((category == InvoiceCategory.HYSY) && (fxx.GetSpecialType() != InvoiceCategory.HYSY)) || ((category != InvoiceCategory.HYSY) && (fxx.GetSpecialType() == InvoiceCategory.HYSY)))
                            {
                                this.Code = "11150";
                                return false;
                            }
                            if (((category == InvoiceCategory.JZ_50_15) && (fxx.GetSpecialType() != InvoiceCategory.JZ_50_15)) || ((category != InvoiceCategory.JZ_50_15) && (fxx.GetSpecialType() == InvoiceCategory.JZ_50_15)))
                            {
                                this.Code = "11162";
                                return false;
                            }
                            if (((category == InvoiceCategory.CEZS) && (fxx.GetSpecialType() != InvoiceCategory.CEZS)) || ((category != InvoiceCategory.CEZS) && (fxx.GetSpecialType() == InvoiceCategory.CEZS)))
                            {
                                this.Code = "11174";
                                return false;
                            }
                        }
                    }
                    bool flag3 = false;
                    // flag3 marks the four categories whose label is written into item names;
                    // these are refused unless invoiceType is still the default value.
                    if (((((category == InvoiceCategory.SNY) || (category == InvoiceCategory.SNY_DDZG)) || (category == InvoiceCategory.RLY)) || (category == InvoiceCategory.RLY_DDZG)))
                    {
                        flag3 = true;
                    }
                    if ((this.invoiceType != default(InvoiceType2)) && flag3)
                    {
                        this.Code = "11186";
                        return false;
                    }
                    bool flag4 = false;
                    // flag4 notes that the current SpecialType is also one of the labelled four,
                    // so its old label must be stripped before the new one is added.
                    if ((((this.SpecialType == InvoiceCategory.SNY) || (this.SpecialType == InvoiceCategory.SNY_DDZG)) || (this.SpecialType == InvoiceCategory.RLY)) || (this.SpecialType == InvoiceCategory.RLY_DDZG))
                    {
                        flag4 = true;
                    }
                    // This first pass checks that every affected name can hold the new label,
                    // before the second pass touches type or unit. It works on a copied array, and
                    // unlike the second pass it includes ZKXX lines when SkipDiscountLines is set.
                    if (flag3)
                    {
                        InvoiceItem[] array = new InvoiceItem[this.Items.Count];
                        this.Items.CopyTo(array);
                        int index = 0;
                        while (index < array.Length)
                        {
                            InvoiceItem fxx2 = array[index];
                            if ((fxx2.GetLineNature() == LineNature.SPXX) || (fxx2.GetLineNature() == LineNature.SPXX_ZK) || (this.SkipDiscountLines && (fxx2.GetLineNature() == LineNature.ZKXX)))
                            {
                                string str = fxx2.Spmc;
                                if (flag4)
                                {
                                    fxx2.Spmc = fxx2.Spmc.Replace(ConfigConstants.InvoiceTypeLabels[this.SpecialType], "");
                                }
                                fxx2.Spmc = fxx2.Spmc.Replace(ConfigConstants.InvoiceTypeLabels[category], "");
                                // The label is assigned and then read back. If Spmc does not
                                // return the exact value written, the old name is restored and the
                                // 1-based line number goes into Params with code 9312.
                                string str2 = fxx2.Spmc = fxx2.Spmc + ConfigConstants.InvoiceTypeLabels[category];
                                if (!string.Equals(fxx2.Spmc, str2))
                                {
                                    fxx2.Spmc = str;
                                    this.Code = "9312";
                                    this.Params = new string[] { Convert.ToString(index + 1) };
                                    return false;
                                }
                            }
                            index++;
                        }
                    }
                    // Every item receives the category, whether or not its name is relabelled.
                    foreach (InvoiceItem fxx3 in this.Items)
                    {
                        fxx3.SetSpecialType(category);
                        if (flag3 && ((fxx3.GetLineNature() == LineNature.SPXX) || (fxx3.GetLineNature() == LineNature.SPXX_ZK)))
                        {
                            if (flag4)
                            {
                                fxx3.Spmc = fxx3.Spmc.Replace(ConfigConstants.InvoiceTypeLabels[this.SpecialType], "");
                            }
                            // The label is removed before it is appended, so a name of "A" plus
                            // the label becomes "A" and then "A" plus the label again, keeping
                            // exactly one trailing copy. Relabelled lines also have JLdw set to
                            // BlankText.
                            fxx3.Spmc = fxx3.Spmc.Replace(ConfigConstants.InvoiceTypeLabels[category], "");
                            fxx3.Spmc = fxx3.Spmc + ConfigConstants.InvoiceTypeLabels[category];
                            fxx3.JLdw = ConfigConstants.BlankText;
                        }
                    }
                    this.SpecialType = category;
                    if (category == InvoiceCategory.HYSY)
                    {
                        // Only HYSY turns CheckAmountFlag on; other categories leave it as it was.
                        this.CheckAmountFlag = true;
                    }
                    this.Code = "2406";
                    flag = true;
                }
            }
            return flag;
        }

        /// <summary>
        /// Returns true only for "034", "032", "025" or "036". Every other value gives false,
        /// including null and the six codes tested first.
        /// </summary>
        public bool IsTaxableItemName(string value)
        {
            return value != "004" && value != "024" && value != "008" && value != "028" && value != "022" && value != "005" && (value == "034" || value == "032" || value == "025" || value == "036");
        }

        /// <summary>
        /// Maps the digits "0" to "6" to invoice kinds. Any other string, including null or an
        /// empty string, falls to the default branch and gives ZYFP, the same result as "0".
        /// </summary>
        public static InvoiceType2 ParseInvoiceKind(string value)
        {
            InvoiceType2 result;
            switch (value)
            {
                case "0":
                    result = InvoiceType2.ZYFP;
                    break;
                case "1":
                    result = InvoiceType2.PTFP;
                    break;
                case "2":
                    result = InvoiceType2.HYFP;
                    break;
                case "3":
                    result = InvoiceType2.JDCFP;
                    break;
                case "4":
                    result = InvoiceType2.DZFP;
                    break;
                case "5":
                    result = InvoiceType2.JSFP;
                    break;
                case "6":
                    result = InvoiceType2.ESC;
                    break;
                default:
                    result = InvoiceType2.ZYFP;
                    break;
            }
            return result;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Only public instance properties are read. Each is written as name:value when its
            // type is a value type or its type name starts with IList, Xxmx or QDXXMX; a generic
            // IList`1 matches the IList prefix.
            PropertyInfo[] properties = GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
            PropertyInfo[] propertyInfoArray = properties;
            for (int i = 0; i < propertyInfoArray.Length; i++)
            {
                PropertyInfo property = propertyInfoArray[i];
                string propertyName = property.Name;
                object value = property.GetValue(this, null);
                if (property.PropertyType.IsValueType || property.PropertyType.Name.StartsWith("IList") || property.PropertyType.Name.StartsWith("Xxmx")
                    || property.PropertyType.Name.StartsWith("QDXXMX"))
                {
                    sb.Append(string.Format("{0}:{1} \r\n", propertyName, value));
                }
            }
            // operationType and Remark2 are appended under fixed labels after the reflected
            // properties, whatever their types.
            sb.Append(string.Format("{0}:{1} \r\n", "是否有红冲信息", operationType));
            sb.Append(string.Format("{0}:{1} \r\n", "本票总金额", Remark2));
            // Each item is printed after a line break and its zero-based index, followed by the
            // item's own ToString output.
            for (int i = 0; i < Items.Count; i++)
            {
                sb.Append("\r\n").Append(i);
                sb.Append(Items[i].ToString());
            }
            return sb.ToString();
        }
    }
}
