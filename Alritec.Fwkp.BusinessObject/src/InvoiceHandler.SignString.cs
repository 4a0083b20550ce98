/*
 * Builds the text that is signed for an invoice by concatenating its fields in a fixed order that
 * depends on the invoice type. One branch handles ZYFP, another handles PTFP and DZFP, and a
 * middle branch handles HYFP, JDCFP, JSFP and ESC. Header fields come first, then the red-invoice
 * reference and the void flag, then, for some types, a category tag and numbered detail and list
 * lines. Amounts go through FieldFormatter.Text2, dates are reduced to yyyyMMdd, and remark fields
 * are Base64-decoded through ToolUtil.GetString. Finally every character listed in
 * InvoiceRecord.SpecialChar is replaced by '?', and any exception is logged and recorded in
 * lastError.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Alritec.Framework.Plugin.Core.Util;

namespace Alritec.Fwkp.BusinessObject
{
    public partial class InvoiceHandler
    {
        /// <summary>
        /// Returns null for a null invoice, string.Empty when any step throws, and otherwise the
        /// concatenated text. An fplx value that matches none of the handled types leaves the
        /// builder empty, so that case also returns an empty string. A caller therefore cannot
        /// treat an empty result as proof of an exception. It has to check lastError to know
        /// whether the catch block ran.
        /// </summary>
        public string GetInvSignString(InvoiceRecord invoice)
        {
            try
            {
                // This early null return happens before the try body can throw, so a null input
                // gives null and never reaches the catch block that returns string.Empty.
                if (invoice == null)
                {
                    return null;
                }
                // Fields are appended with no separator between them, so the output relies
                // entirely on field order. Swapping, adding or dropping an Append changes the
                // string for every invoice of that type. StringBuilder.Append appends nothing for
                // a null string, so null and empty fields give the same output.
                StringBuilder builder = new StringBuilder();
                // This is the ZYFP layout: code, number, date, mw, jqbh, buyer block, the three
                // amounts, seller block, the three people, decoded remark, red reference, void
                // flag, category tag, then detail lines followed by list lines.
                if (invoice.fplx == InvoiceType2.ZYFP)
                {
                    builder.Append(invoice.fpdm);
                    // The invoice number goes through PadOrTruncate with width 8, the flag true
                    // and fill character '0'. Every branch treats fphm this way, so each layout
                    // has the same number field.
                    builder.Append(PadOrTruncate(invoice.fphm, 8, true, '0'));
                    // Only two shapes of kprq are accepted. Values of 10 or more characters use
                    // DateTime.Parse, and values of exactly 8 characters must match yyyyMMdd. Any
                    // other length, for example 9, appends no date at all, and the method does not
                    // fail. A null kprq throws on .Length and ends in the catch block.
                    if (invoice.kprq.Length >= 10)
                    {
                        // DateTime.Parse reads the text with the current culture and throws
                        // FormatException on text it cannot read, which sends control to the catch
                        // block. Both date paths write the same eight-digit yyyyMMdd form, so the
                        // signed date does not depend on which input shape was given.
                        builder.Append(DateTime.Parse(invoice.kprq).ToString("yyyyMMdd"));
                    }
                    else if (invoice.kprq.Length == 8)
                    {
                        builder.Append(DateTime.ParseExact(invoice.kprq, "yyyyMMdd", null).ToString("yyyyMMdd"));
                    }
                    builder.Append(invoice.mw);
                    builder.Append(invoice.jqbh);
                    builder.Append(invoice.gfmc);
                    builder.Append(invoice.gfsh);
                    builder.Append(invoice.gfdzdh);
                    builder.Append(invoice.gfyhzh);
                    // The header amounts are rounded to 2 places in the order je, se, then the Add
                    // of je and se. The third value is computed from je and se each time; it is
                    // not read from a stored total field.
                    builder.Append(FieldFormatter.Text2.RoundNumber(invoice.je, 2));
                    builder.Append(FieldFormatter.Text2.RoundNumber(invoice.se, 2));
                    builder.Append(FieldFormatter.Text2.RoundNumber(FieldFormatter.Text2.Add(invoice.je, invoice.se), 2));
                    builder.Append(invoice.xfmc);
                    builder.Append(invoice.xfsh);
                    builder.Append(invoice.xfdzdh);
                    builder.Append(invoice.xfyhzh);
                    builder.Append(invoice.skr);
                    builder.Append(invoice.fhr);
                    builder.Append(invoice.kpr);
                    // bz is stored Base64-encoded and is decoded to bytes and then to text before
                    // it is appended. A null bz or one that is not valid Base64 throws, and the
                    // whole method then returns string.Empty.
                    builder.Append(ToolUtil.GetString(Convert.FromBase64String(invoice.bz)));
                    // For a red ZYFP invoice, redNum is appended here, before the void flag. Blue
                    // invoices add nothing at this point.
                    if (invoice.isRed)
                    {
                        builder.Append(invoice.redNum);
                    }
                    // The void flag always contributes exactly one character: "Y" when zfbz is
                    // true and "N" otherwise.
                    builder.Append(invoice.zfbz ? "Y" : "N");
                    // zyfpLx is mapped to a short tag. NCP_XS gives XS, NCP_SG gives SG, and the
                    // four XT_ categories give XT. CPY gives YFET or ZYFP. Any other category
                    // leaves the tag empty, so nothing is appended for it.
                    string typeTag = "";
                    if (invoice.zyfpLx == InvoiceCategory.NCP_XS)
                    {
                        typeTag = "XS";
                    }
                    else if (invoice.zyfpLx == InvoiceCategory.NCP_SG)
                    {
                        typeTag = "SG";
                    }
                    else if (invoice.zyfpLx == InvoiceCategory.XT_CCP || invoice.zyfpLx == InvoiceCategory.XT_YCL || invoice.zyfpLx == InvoiceCategory.XT_JSJHJ || invoice.zyfpLx == InvoiceCategory.XT_CPJGF)
                    {
                        typeTag = "XT";
                    }
                    else if (invoice.zyfpLx == InvoiceCategory.CPY)
                    {
                        // Inside the ZYFP branch the fplx test is always true. YFET therefore
                        // depends only on taxCard.SQInfo.CPYBZ being "1" and the invoice being
                        // red; a blue CPY invoice gets ZYFP.
                        if (taxCard.SQInfo.CPYBZ == "1" && invoice.fplx == InvoiceType2.ZYFP && invoice.isRed)
                        {
                            typeTag = "YFET";
                        }
                        else
                        {
                            typeTag = "ZYFP";
                        }
                    }
                    builder.Append(typeTag);
                    // Detail lines are written before list lines. A null Mxxx skips this block,
                    // and an empty list appends nothing.
                    if (invoice.Mxxx != null)
                    {
                        int index = 1;
                        foreach (Dictionary<InvoiceItemField, string> item in invoice.Mxxx)
                        {
                            // Each line starts with its running number, counted from 1. Three
                            // detail lines are prefixed 1, 2 and 3, with the number written as
                            // plain decimal digits.
                            builder.Append(index);
                            // The dictionary indexer throws KeyNotFoundException when a key is
                            // missing. Every key read here (SPMC, GGXH, JLDW, SL, DJ, JE, SLV, SE)
                            // must therefore exist on each line, even with an empty value, or the
                            // method returns string.Empty.
                            builder.Append(item[InvoiceItemField.SPMC]);
                            builder.Append(item[InvoiceItemField.GGXH]);
                            builder.Append(item[InvoiceItemField.JLDW]);
                            // An empty quantity appends nothing, while the amount fields below
                            // append "0.00" when empty. A line with no quantity and no price
                            // therefore goes straight from JLDW to the amount.
                            if (string.IsNullOrEmpty(item[InvoiceItemField.SL]))
                            {
                                builder.Append("");
                            }
                            else
                            {
                                builder.Append(FieldFormatter.Text2.RoundNumber(item[InvoiceItemField.SL], 8));
                            }
                            if (string.IsNullOrEmpty(item[InvoiceItemField.DJ]))
                            {
                                builder.Append("");
                            }
                            else
                            {
                                // DJ is only tested for emptiness. The value actually signed comes
                                // from invoice.Get_Print_Dj(item, 3, null) and is rounded to 8
                                // places, so it can differ from the raw DJ text.
                                builder.Append(FieldFormatter.Text2.RoundNumber(invoice.Get_Print_Dj(item, 3, null), 8));
                            }
                            // Empty JE, SLV and SE each append the literal "0.00", so these three
                            // positions are never blank.
                            if (string.IsNullOrEmpty(item[InvoiceItemField.JE]))
                            {
                                builder.Append("0.00");
                            }
                            else
                            {
                                builder.Append(FieldFormatter.Text2.RoundNumber(item[InvoiceItemField.JE], 2));
                            }
                            if (string.IsNullOrEmpty(item[InvoiceItemField.SLV]))
                            {
                                builder.Append("0.00");
                            }
                            else
                            {
                                builder.Append(FieldFormatter.Text2.RoundNumber(item[InvoiceItemField.SLV], 2));
                            }
                            if (string.IsNullOrEmpty(item[InvoiceItemField.SE]))
                            {
                                builder.Append("0.00");
                            }
                            else
                            {
                                builder.Append(FieldFormatter.Text2.RoundNumber(item[InvoiceItemField.SE], 2));
                            }
                            index++;
                        }
                    }
                    // List lines use the same field sequence as detail lines but have their own
                    // counter. With two detail lines and two list lines, the numbers appear as 1,
                    // 2, 1, 2.
                    if (invoice.Qdxx != null)
                    {
                        int listIndex = 1;
                        foreach (Dictionary<InvoiceItemField, string> listItem in invoice.Qdxx)
                        {
                            builder.Append(listIndex);
                            builder.Append(listItem[InvoiceItemField.SPMC]);
                            builder.Append(listItem[InvoiceItemField.GGXH]);
                            builder.Append(listItem[InvoiceItemField.JLDW]);
                            if (string.IsNullOrEmpty(listItem[InvoiceItemField.SL]))
                            {
                                builder.Append("");
                            }
                            else
                            {
                                builder.Append(FieldFormatter.Text2.RoundNumber(listItem[InvoiceItemField.SL], 8));
                            }
                            if (string.IsNullOrEmpty(listItem[InvoiceItemField.DJ]))
                            {
                                builder.Append("");
                            }
                            else
                            {
                                builder.Append(FieldFormatter.Text2.RoundNumber(invoice.Get_Print_Dj(listItem, 3, null), 8));
                            }
                            if (string.IsNullOrEmpty(listItem[InvoiceItemField.JE]))
                            {
                                builder.Append("0.00");
                            }
                            else
                            {
                                builder.Append(FieldFormatter.Text2.RoundNumber(listItem[InvoiceItemField.JE], 2));
                            }
                            if (string.IsNullOrEmpty(listItem[InvoiceItemField.SLV]))
                            {
                                builder.Append("0.00");
                            }
                            else
                            {
                                builder.Append(FieldFormatter.Text2.RoundNumber(listItem[InvoiceItemField.SLV], 2));
                            }
                            if (string.IsNullOrEmpty(listItem[InvoiceItemField.SE]))
                            {
                                builder.Append("0.00");
                            }
                            else
                            {
                                builder.Append(FieldFormatter.Text2.RoundNumber(listItem[InvoiceItemField.SE], 2));
                            }
                            listIndex++;
                        }
                    }
                }
                else if (invoice.fplx != InvoiceType2.PTFP && invoice.fplx != InvoiceType2.DZFP)
                {
                    // In this branch, only HYFP, JDCFP, JSFP and ESC append anything. Any other
                    // fplx leaves the builder empty and the method returns "".
                    if (invoice.fplx == InvoiceType2.HYFP)
                    {
                        // The HYFP layout places mw right after the date. It then takes the
                        // carrier, receiver and shipper names and tax numbers, and qyd, before any
                        // amounts.
                        builder.Append(invoice.fpdm);
                        builder.Append(PadOrTruncate(invoice.fphm, 8, true, '0'));
                        if (invoice.kprq.Length >= 10)
                        {
                            builder.Append(DateTime.Parse(invoice.kprq).ToString("yyyyMMdd"));
                        }
                        else if (invoice.kprq.Length == 8)
                        {
                            builder.Append(DateTime.ParseExact(invoice.kprq, "yyyyMMdd", null).ToString("yyyyMMdd"));
                        }
                        builder.Append(invoice.mw);
                        builder.Append(invoice.cyrmc);
                        builder.Append(invoice.cyrnsrsbh);
                        builder.Append(invoice.spfmc);
                        builder.Append(invoice.spfnsrsbh);
                        builder.Append(invoice.shrmc);
                        builder.Append(invoice.shrnsrsbh);
                        builder.Append(invoice.fhrmc);
                        builder.Append(invoice.fhrnsrsbh);
                        builder.Append(invoice.qyd);
                        builder.Append(FieldFormatter.Text2.RoundNumber(invoice.je, 2));
                        // HYFP signs the invoice-level rate sLv between je and se, so its amount
                        // block has four values: je, sLv, se and the sum.
                        builder.Append(FieldFormatter.Text2.RoundNumber(invoice.sLv, 2));
                        builder.Append(FieldFormatter.Text2.RoundNumber(invoice.se, 2));
                        builder.Append(FieldFormatter.Text2.RoundNumber(FieldFormatter.Text2.Add(invoice.je, invoice.se), 2));
                        builder.Append(invoice.jqbh);
                        builder.Append(invoice.czch);
                        builder.Append(invoice.ccdw);
                        builder.Append(invoice.zgswjgmc);
                        builder.Append(invoice.zgswjgdm);
                        builder.Append(invoice.skr);
                        builder.Append(invoice.fhr);
                        builder.Append(invoice.kpr);
                        // Both bz and yshwxx are Base64 text and are decoded in that order. If
                        // either is null or malformed, the result is string.Empty.
                        builder.Append(ToolUtil.GetString(Convert.FromBase64String(invoice.bz)));
                        builder.Append(ToolUtil.GetString(Convert.FromBase64String(invoice.yshwxx)));
                        if (invoice.isRed)
                        {
                            builder.Append(invoice.redNum);
                        }
                        builder.Append(invoice.zfbz ? "Y" : "N");
                        // HYFP detail lines carry only the running number, SPMC and JE. Only those
                        // keys need to exist on each line; quantity, price, rate and tax are not
                        // read.
                        if (invoice.Mxxx != null)
                        {
                            int index = 1;
                            foreach (Dictionary<InvoiceItemField, string> item in invoice.Mxxx)
                            {
                                builder.Append(index);
                                builder.Append(item[InvoiceItemField.SPMC]);
                                if (string.IsNullOrEmpty(item[InvoiceItemField.JE]))
                                {
                                    builder.Append("0.00");
                                }
                                else
                                {
                                    builder.Append(FieldFormatter.Text2.RoundNumber(item[InvoiceItemField.JE], 2));
                                }
                                index++;
                            }
                        }
                        // HYFP list lines follow the same three-field pattern with their own
                        // counter starting at 1.
                        if (invoice.Qdxx != null)
                        {
                            int listIndex = 1;
                            foreach (Dictionary<InvoiceItemField, string> listItem in invoice.Qdxx)
                            {
                                builder.Append(listIndex);
                                builder.Append(listItem[InvoiceItemField.SPMC]);
                                if (string.IsNullOrEmpty(listItem[InvoiceItemField.JE]))
                                {
                                    builder.Append("0.00");
                                }
                                else
                                {
                                    builder.Append(FieldFormatter.Text2.RoundNumber(listItem[InvoiceItemField.JE], 2));
                                }
                                listIndex++;
                            }
                        }
                    }
                    else if (invoice.fplx == InvoiceType2.JDCFP)
                    {
                        // The JDCFP layout has no detail or list lines and no remark field. Its
                        // red reference uses blueFpdm and blueFphm instead of redNum.
                        builder.Append(invoice.fpdm);
                        builder.Append(PadOrTruncate(invoice.fphm, 8, true, '0'));
                        if (invoice.kprq.Length >= 10)
                        {
                            builder.Append(DateTime.Parse(invoice.kprq).ToString("yyyyMMdd"));
                        }
                        else if (invoice.kprq.Length == 8)
                        {
                            builder.Append(DateTime.ParseExact(invoice.kprq, "yyyyMMdd", null).ToString("yyyyMMdd"));
                        }
                        builder.Append(invoice.mw);
                        builder.Append(invoice.jqbh);
                        builder.Append(invoice.gfmc);
                        builder.Append(invoice.sfzhm);
                        // gfsh is signed only when isNewJdcfp is true. For older JDCFP invoices
                        // the buyer tax number is left out, and cllx follows sfzhm directly.
                        if (invoice.isNewJdcfp)
                        {
                            builder.Append(invoice.gfsh);
                        }
                        builder.Append(invoice.cllx);
                        builder.Append(invoice.cpxh);
                        builder.Append(invoice.cd);
                        builder.Append(invoice.hgzh);
                        builder.Append(invoice.jkzmsh);
                        builder.Append(invoice.sjdh);
                        builder.Append(invoice.fdjhm);
                        builder.Append(invoice.clsbdh);
                        // JDCFP places the total, the Add of je and se, before the seller block.
                        // sLv and se come later and je comes after the tax authority fields, so
                        // its amount order differs from every other layout.
                        builder.Append(FieldFormatter.Text2.RoundNumber(FieldFormatter.Text2.Add(invoice.je, invoice.se), 2));
                        builder.Append(invoice.xfmc);
                        builder.Append(invoice.xfsh);
                        builder.Append(invoice.xfdh);
                        builder.Append(invoice.xfzh);
                        builder.Append(invoice.xfdz);
                        builder.Append(invoice.xfyh);
                        builder.Append(FieldFormatter.Text2.RoundNumber(invoice.sLv, 2));
                        builder.Append(FieldFormatter.Text2.RoundNumber(invoice.se, 2));
                        builder.Append(invoice.zgswjgmc);
                        builder.Append(invoice.zgswjgdm);
                        builder.Append(FieldFormatter.Text2.RoundNumber(invoice.je, 2));
                        builder.Append(invoice.dw);
                        builder.Append(invoice.xcrs);
                        builder.Append(invoice.kpr);
                        // For a red JDCFP invoice, blueFpdm goes through PadOrTruncate with width
                        // 12 and blueFphm with width 8. Each is skipped when empty, so an invoice
                        // with only one of them appends just that one.
                        if (invoice.isRed)
                        {
                            if (!string.IsNullOrEmpty(invoice.blueFpdm))
                            {
                                builder.Append(PadOrTruncate(invoice.blueFpdm, 12, true, '0'));
                            }
                            if (!string.IsNullOrEmpty(invoice.blueFphm))
                            {
                                builder.Append(PadOrTruncate(invoice.blueFphm, 8, true, '0'));
                            }
                        }
                        builder.Append(invoice.zfbz ? "Y" : "N");
                    }
                    else if (invoice.fplx == InvoiceType2.JSFP)
                    {
                        // The JSFP layout uses jym in place of mw and has only names and tax
                        // numbers for buyer and seller. Its single person field is skr.
                        builder.Append(invoice.fpdm);
                        builder.Append(PadOrTruncate(invoice.fphm, 8, true, '0'));
                        if (invoice.kprq.Length >= 10)
                        {
                            builder.Append(DateTime.Parse(invoice.kprq).ToString("yyyyMMdd"));
                        }
                        else if (invoice.kprq.Length == 8)
                        {
                            builder.Append(DateTime.ParseExact(invoice.kprq, "yyyyMMdd", null).ToString("yyyyMMdd"));
                        }
                        builder.Append(invoice.jym);
                        builder.Append(invoice.jqbh);
                        builder.Append(invoice.gfmc);
                        builder.Append(invoice.gfsh);
                        builder.Append(FieldFormatter.Text2.RoundNumber(invoice.je, 2));
                        builder.Append(FieldFormatter.Text2.RoundNumber(invoice.se, 2));
                        builder.Append(FieldFormatter.Text2.RoundNumber(FieldFormatter.Text2.Add(invoice.je, invoice.se), 2));
                        builder.Append(invoice.xfmc);
                        builder.Append(invoice.xfsh);
                        builder.Append(invoice.skr);
                        builder.Append(ToolUtil.GetString(Convert.FromBase64String(invoice.bz)));
                        // Unlike JDCFP, JSFP appends blueFpdm as stored with no padding. Only
                        // blueFphm goes through PadOrTruncate with width 8.
                        if (invoice.isRed)
                        {
                            if (!string.IsNullOrEmpty(invoice.blueFpdm))
                            {
                                builder.Append(invoice.blueFpdm);
                            }
                            if (!string.IsNullOrEmpty(invoice.blueFphm))
                            {
                                builder.Append(PadOrTruncate(invoice.blueFphm, 8, true, '0'));
                            }
                        }
                        builder.Append(invoice.zfbz ? "Y" : "N");
                        // Only detail lines are signed; Qdxx is not read. Each line's amount is
                        // the sum (Add) of its JE and SE. Rate and tax are not signed separately.
                        if (invoice.Mxxx != null)
                        {
                            int index = 1;
                            foreach (Dictionary<InvoiceItemField, string> item in invoice.Mxxx)
                            {
                                builder.Append(index);
                                builder.Append(item[InvoiceItemField.SPMC]);
                                // JSFP detail lines treat quantity and price as in the ZYFP
                                // layout. Empty values append nothing, and the price comes from
                                // Get_Print_Dj rounded to 8 places.
                                if (string.IsNullOrEmpty(item[InvoiceItemField.SL]))
                                {
                                    builder.Append("");
                                }
                                else
                                {
                                    builder.Append(FieldFormatter.Text2.RoundNumber(item[InvoiceItemField.SL], 8));
                                }
                                if (string.IsNullOrEmpty(item[InvoiceItemField.DJ]))
                                {
                                    builder.Append("");
                                }
                                else
                                {
                                    builder.Append(FieldFormatter.Text2.RoundNumber(invoice.Get_Print_Dj(item, 3, null), 8));
                                }
                                if (string.IsNullOrEmpty(item[InvoiceItemField.JE]))
                                {
                                    builder.Append("0.00");
                                }
                                else
                                {
                                    // Only JE is tested for emptiness. A line with JE set and an
                                    // empty SE still goes through Add with that empty SE.
                                    builder.Append(FieldFormatter.Text2.RoundNumber(FieldFormatter.Text2.Add(item[InvoiceItemField.JE], item[InvoiceItemField.SE]), 2));
                                }
                                index++;
                            }
                        }
                    }
                    else if (invoice.fplx == InvoiceType2.ESC)
                    {
                        // The ESC layout takes its party, vehicle, market and remark data from the
                        // esc_-prefixed fields. It appends only the jym verification value, not
                        // mw.
                        builder.Append(invoice.fpdm);
                        builder.Append(PadOrTruncate(invoice.fphm, 8, true, '0'));
                        if (invoice.kprq.Length >= 10)
                        {
                            builder.Append(DateTime.Parse(invoice.kprq).ToString("yyyyMMdd"));
                        }
                        else if (invoice.kprq.Length == 8)
                        {
                            builder.Append(DateTime.ParseExact(invoice.kprq, "yyyyMMdd", null).ToString("yyyyMMdd"));
                        }
                        builder.Append(invoice.jym);
                        builder.Append(invoice.jqbh);
                        builder.Append(invoice.gfmc);
                        builder.Append(invoice.esc_gfdm);
                        builder.Append(invoice.esc_gfdz);
                        builder.Append(invoice.esc_gfdh);
                        builder.Append(invoice.esc_xfmc);
                        builder.Append(invoice.esc_xfdm);
                        builder.Append(invoice.esc_xfdz);
                        builder.Append(invoice.esc_xfdh);
                        builder.Append(invoice.esc_cpzh);
                        builder.Append(invoice.esc_djzh);
                        builder.Append(invoice.esc_cllx);
                        builder.Append(invoice.esc_cjh);
                        builder.Append(invoice.esc_cpxh);
                        builder.Append(invoice.esc_cgsmc);
                        builder.Append(invoice.esc_jymc);
                        builder.Append(invoice.esc_jydz);
                        builder.Append(invoice.esc_jysh);
                        builder.Append(invoice.esc_jyyhzh);
                        builder.Append(invoice.esc_jydh);
                        builder.Append(invoice.esc_scmc);
                        builder.Append(invoice.esc_scsh);
                        builder.Append(invoice.esc_scdz);
                        builder.Append(invoice.esc_scyhzh);
                        builder.Append(invoice.esc_scdh);
                        // ESC signs a single amount, je, with no tax or total. esc_kpr replaces
                        // the shared kpr field.
                        builder.Append(FieldFormatter.Text2.RoundNumber(invoice.je, 2));
                        builder.Append(invoice.esc_kpr);
                        // esc_bz is Base64-decoded in the same way as bz in the other layouts. A
                        // null or malformed value sends control to the catch block.
                        builder.Append(ToolUtil.GetString(Convert.FromBase64String(invoice.esc_bz)));
                        if (invoice.isRed)
                        {
                            if (!string.IsNullOrEmpty(invoice.blueFpdm))
                            {
                                builder.Append(invoice.blueFpdm);
                            }
                            if (!string.IsNullOrEmpty(invoice.blueFphm))
                            {
                                builder.Append(PadOrTruncate(invoice.blueFphm, 8, true, '0'));
                            }
                        }
                        builder.Append(invoice.zfbz ? "Y" : "N");
                    }
                }
                else
                {
                    // This is the PTFP and DZFP layout. It matches ZYFP except that jym follows
                    // mw, the red reference uses the blue code and number instead of redNum, and
                    // the category mapping is narrower.
                    builder.Append(invoice.fpdm);
                    builder.Append(PadOrTruncate(invoice.fphm, 8, true, '0'));
                    if (invoice.kprq.Length >= 10)
                    {
                        builder.Append(DateTime.Parse(invoice.kprq).ToString("yyyyMMdd"));
                    }
                    else if (invoice.kprq.Length == 8)
                    {
                        builder.Append(DateTime.ParseExact(invoice.kprq, "yyyyMMdd", null).ToString("yyyyMMdd"));
                    }
                    // Both mw and jym are signed here, in that order. The other layouts sign only
                    // one of the two.
                    builder.Append(invoice.mw);
                    builder.Append(invoice.jym);
                    builder.Append(invoice.jqbh);
                    builder.Append(invoice.gfmc);
                    builder.Append(invoice.gfsh);
                    builder.Append(invoice.gfdzdh);
                    builder.Append(invoice.gfyhzh);
                    builder.Append(FieldFormatter.Text2.RoundNumber(invoice.je, 2));
                    builder.Append(FieldFormatter.Text2.RoundNumber(invoice.se, 2));
                    builder.Append(FieldFormatter.Text2.RoundNumber(FieldFormatter.Text2.Add(invoice.je, invoice.se), 2));
                    builder.Append(invoice.xfmc);
                    builder.Append(invoice.xfsh);
                    builder.Append(invoice.xfdzdh);
                    builder.Append(invoice.xfyhzh);
                    builder.Append(invoice.skr);
                    builder.Append(invoice.fhr);
                    builder.Append(invoice.kpr);
                    builder.Append(ToolUtil.GetString(Convert.FromBase64String(invoice.bz)));
                    // For red PTFP or DZFP invoices, blueFpdm is appended unpadded and blueFphm is
                    // padded to width 8. Either one is skipped when empty.
                    if (invoice.isRed)
                    {
                        if (!string.IsNullOrEmpty(invoice.blueFpdm))
                        {
                            builder.Append(invoice.blueFpdm);
                        }
                        if (!string.IsNullOrEmpty(invoice.blueFphm))
                        {
                            builder.Append(PadOrTruncate(invoice.blueFphm, 8, true, '0'));
                        }
                    }
                    builder.Append(invoice.zfbz ? "Y" : "N");
                    // Only XT_CCP and XT_YCL map to XT here. XT_JSJHJ and XT_CPJGF fall through to
                    // an empty tag, unlike in the ZYFP branch.
                    string typeTag = "";
                    if (invoice.zyfpLx == InvoiceCategory.NCP_XS)
                    {
                        typeTag = "XS";
                    }
                    else if (invoice.zyfpLx == InvoiceCategory.NCP_SG)
                    {
                        typeTag = "SG";
                    }
                    else if (invoice.zyfpLx == InvoiceCategory.XT_CCP || invoice.zyfpLx == InvoiceCategory.XT_YCL)
                    {
                        typeTag = "XT";
                    }
                    else if (invoice.zyfpLx == InvoiceCategory.CPY)
                    {
                        // CPY always maps to ZYFP in this layout. The YFET case based on CPYBZ and
                        // isRed exists only in the ZYFP branch.
                        typeTag = "ZYFP";
                    }
                    builder.Append(typeTag);
                    // These detail and list loops repeat the ZYFP ones field for field: running
                    // number, SPMC, GGXH, JLDW, quantity to 8 places, price from Get_Print_Dj to 8
                    // places, then JE, SLV and SE to 2 places.
                    if (invoice.Mxxx != null)
                    {
                        int index = 1;
                        foreach (Dictionary<InvoiceItemField, string> item in invoice.Mxxx)
                        {
                            builder.Append(index);
                            builder.Append(item[InvoiceItemField.SPMC]);
                            builder.Append(item[InvoiceItemField.GGXH]);
                            builder.Append(item[InvoiceItemField.JLDW]);
                            if (string.IsNullOrEmpty(item[InvoiceItemField.SL]))
                            {
                                builder.Append("");
                            }
                            else
                            {
                                builder.Append(FieldFormatter.Text2.RoundNumber(item[InvoiceItemField.SL], 8));
                            }
                            if (string.IsNullOrEmpty(item[InvoiceItemField.DJ]))
                            {
                                builder.Append("");
                            }
                            else
                            {
                                builder.Append(FieldFormatter.Text2.RoundNumber(invoice.Get_Print_Dj(item, 3, null), 8));
                            }
                            if (string.IsNullOrEmpty(item[InvoiceItemField.JE]))
                            {
                                builder.Append("0.00");
                            }
                            else
                            {
                                builder.Append(FieldFormatter.Text2.RoundNumber(item[InvoiceItemField.JE], 2));
                            }
                            if (string.IsNullOrEmpty(item[InvoiceItemField.SLV]))
                            {
                                builder.Append("0.00");
                            }
                            else
                            {
                                builder.Append(FieldFormatter.Text2.RoundNumber(item[InvoiceItemField.SLV], 2));
                            }
                            if (string.IsNullOrEmpty(item[InvoiceItemField.SE]))
                            {
                                builder.Append("0.00");
                            }
                            else
                            {
                                builder.Append(FieldFormatter.Text2.RoundNumber(item[InvoiceItemField.SE], 2));
                            }
                            index++;
                        }
                    }
                    // List lines restart their number at 1 and require the same eight keys on
                    // every entry.
                    if (invoice.Qdxx != null)
                    {
                        int listIndex = 1;
                        foreach (Dictionary<InvoiceItemField, string> listItem in invoice.Qdxx)
                        {
                            builder.Append(listIndex);
                            builder.Append(listItem[InvoiceItemField.SPMC]);
                            builder.Append(listItem[InvoiceItemField.GGXH]);
                            builder.Append(listItem[InvoiceItemField.JLDW]);
                            if (string.IsNullOrEmpty(listItem[InvoiceItemField.SL]))
                            {
                                builder.Append("");
                            }
                            else
                            {
                                builder.Append(FieldFormatter.Text2.RoundNumber(listItem[InvoiceItemField.SL], 8));
                            }
                            if (string.IsNullOrEmpty(listItem[InvoiceItemField.DJ]))
                            {
                                builder.Append("");
                            }
                            else
                            {
                                builder.Append(FieldFormatter.Text2.RoundNumber(invoice.Get_Print_Dj(listItem, 3, null), 8));
                            }
                            if (string.IsNullOrEmpty(listItem[InvoiceItemField.JE]))
                            {
                                builder.Append("0.00");
                            }
                            else
                            {
                                builder.Append(FieldFormatter.Text2.RoundNumber(listItem[InvoiceItemField.JE], 2));
                            }
                            if (string.IsNullOrEmpty(listItem[InvoiceItemField.SLV]))
                            {
                                builder.Append("0.00");
                            }
                            else
                            {
                                builder.Append(FieldFormatter.Text2.RoundNumber(listItem[InvoiceItemField.SLV], 2));
                            }
                            if (string.IsNullOrEmpty(listItem[InvoiceItemField.SE]))
                            {
                                builder.Append("0.00");
                            }
                            else
                            {
                                builder.Append(FieldFormatter.Text2.RoundNumber(listItem[InvoiceItemField.SE], 2));
                            }
                            listIndex++;
                        }
                    }
                }
                // The replacement runs on the whole concatenated text, including decoded remarks
                // and item names. Every layout is therefore cleaned the same way.
                string signText = builder.ToString();
                string specialChar = InvoiceRecord.SpecialChar;
                // Each character of InvoiceRecord.SpecialChar becomes '?' wherever it occurs, one
                // character for one, so the length of the text does not change. If SpecialChar
                // holds two characters, say a and b, then "xaybz" becomes "x?y?z".
                foreach (char oldChar in specialChar)
                {
                    signText = signText.Replace(oldChar, '?');
                }
                return signText;
            }
            catch (Exception ex)
            {
                // Any failure ends here, including a bad date, malformed Base64, a missing item
                // key or a null field read with .Length. The exception message is logged, and a
                // fixed message is stored in lastError for the caller to show.
                logger.Error("发票校验码计算出错：" + ex.Message);
                lastError = "获取发票校验码失败！";
                // An empty string signals failure, but an unhandled fplx also yields an empty
                // string, so callers should read lastError to tell the two apart.
                return string.Empty;
            }
        }
    }
}
