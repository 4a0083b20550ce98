/*
 * Turns one invoice record into a detached TCKP XmlNode. BuildInvoiceXml creates every element
 * through the supplied XmlDocument but never inserts the result into it, so the caller must append
 * the returned node. Header fields come first, and several of them are coded differently when the
 * invoice type is DZFP. Next come the optional TCKPMXXXS and TCKPQDXXS lists, built from the
 * record's Mxxx and Qdxx entries, and the YZMBZ element comes last.
 * RuntimeSettings.IsLoggingEnabled decides whether version and item-code elements are emitted, and
 * fp.Get_Print_Dj is called once for the whole record before any element exists and again once per
 * list entry.
 */
using System;
using System.Text;
using System.Xml;
using Alritec.Fwkp.BusinessObject;
using Alritec.Framework.Plugin.Core.Util;
using Alritec.Framework.Plugin.Core.Crypto;
using App.Logging;
using TaxDeviceConfig;

using Fpxx = Alritec.Fwkp.BusinessObject.InvoiceRecord;
using FPLX = Alritec.Fwkp.BusinessObject.InvoiceType2;
using SPXX = Alritec.Fwkp.BusinessObject.InvoiceItemField;
using ZYFP_LX = Alritec.Fwkp.BusinessObject.InvoiceCategory;
namespace InvoiceXml
{
    internal partial class InvoiceXmlHandler
    {
        // 方法
        //将发票对象转换为XML
        private XmlNode BuildInvoiceXml(Fpxx fp, ref XmlDocument dom)
        {
            // Stays null only when fp or dom is null; in that case the else branch returns null
            // before any later block dereferences fp.
            XmlNode itemNode = null;
            if (fp != null && dom != null)
            {
                // Fixed reference moment. The seconds elapsed since it are rounded to a whole
                // number, rendered as text, encrypted and handed to Get_Print_Dj.
                DateTime dt = new DateTime(2013, 9, 10, 8, 34, 30);
                // Math.Round uses banker's rounding on the double seconds, so 12.5 becomes 12 and
                // 13.5 becomes 14. ToolUtil.GetBytes turns the decimal string into bytes before
                // AES_Crypt.Encrypt runs.
                byte[] write_time = AES_Crypt.Encrypt(ToolUtil.GetBytes(Math.Round((DateTime.Now - dt).TotalSeconds).ToString()), new byte[32], new byte[16]);
                // Called with a null item and the encrypted time before any element is built; the
                // return value is ignored here, unlike the per-entry calls in the lists below.
                fp.Get_Print_Dj(null, 1, write_time);
                // Root element TCKP with no namespace; every header, list and trailer element
                // hangs under it.
                itemNode = dom.CreateNode(XmlNodeType.Element, "TCKP", "");
                // With the flag on, DZFP records get the version as BMB_BBH, the first child;
                // other types get it as BMBBBH at the end of the header instead.
                if ((RuntimeSettings.IsLoggingEnabled == true) && (fp.fplx == FPLX.DZFP))
                {

                    XmlElement bmbbbh_node_head = dom.CreateElement("BMB_BBH");
                    bmbbbh_node_head.InnerText = fp.bmbbbh;//版本号
                    itemNode.AppendChild(bmbbbh_node_head);
                }
                XmlElement fplx = dom.CreateElement("FPLX");
                // DZFP is written as the literal "2"; every other type goes through
                // Convert.ToString of the fplx value.
                if (fp.fplx == FPLX.DZFP)
                {
                    fplx.InnerText = "2";
                }
                else
                {
                    fplx.InnerText = Convert.ToString(fp.fplx);
                }
                itemNode.AppendChild(fplx);

                XmlElement se_node = dom.CreateElement("KPJH");
                // When the tax card reports exactly "UNSUPPORT" as its software version, the
                // handler's billingMachineNumber field is used instead of the record's kpjh.
                // String.Equals here is an ordinal, case-sensitive comparison.
                if (String.Equals(taxCard.SoftVersion, "UNSUPPORT"))
                {
                    se_node.InnerText = billingMachineNumber;
                }
                else
                {
                    se_node.InnerText = Convert.ToString(fp.kpjh);
                }
                itemNode.AppendChild(se_node);

                XmlElement sl_node = dom.CreateElement("SLV");
                sl_node.InnerText = fp.sLv;
                itemNode.AppendChild(sl_node);

                XmlElement dm_node = dom.CreateElement("FPDM");
                dm_node.InnerText = fp.fpdm;
                itemNode.AppendChild(dm_node);

                XmlElement hm_node = dom.CreateElement("FPHM");
                hm_node.InnerText = fp.fphm;
                itemNode.AppendChild(hm_node);

                XmlElement yysbz_node = dom.CreateElement("YYSBZ");
                // First pass of the YYSBZ code, run for every type: GeneralInvoice gives 0,
                // vat_card_normal 1, and vat_elec_normal, vat_roll_normal, vehicleInvoiceElec and
                // vehicleInvoice 4. HY gives 2 or 5, and any other category, SpecialInvoice
                // included, gives an empty string.
                if (fp.zyfpLx == ZYFP_LX.GeneralInvoice)
                {
                    yysbz_node.InnerText = "0";
                }
                else if (fp.zyfpLx == ZYFP_LX.vat_card_normal)
                {
                    yysbz_node.InnerText = "1";
                }
                else if (fp.zyfpLx == ZYFP_LX.vat_elec_normal || fp.zyfpLx == ZYFP_LX.vat_roll_normal || fp.zyfpLx == ZYFP_LX.vehicleInvoiceElec || fp.zyfpLx == ZYFP_LX.vehicleInvoice)
                {
                    yysbz_node.InnerText = "4";
                }
                else if (fp.zyfpLx == ZYFP_LX.HY)
                {
                    // Reads the character at index 10 of fp.yysbz, so an HY record needs a yysbz
                    // at least 11 characters long or Substring throws ArgumentOutOfRangeException.
                    // "1" there selects 5; anything else selects 2.
                    if (fp.yysbz.Substring(10, 1) == "1")
                    {
                        yysbz_node.InnerText = "5";
                    }
                    else
                    {
                        yysbz_node.InnerText = "2";
                    }
                }
                else
                {
                    yysbz_node.InnerText = "";//其他
                }

                // For DZFP this second chain overwrites the first result. vat_elec_normal changes
                // from 4 to 7, SpecialInvoice gets 6 instead of empty, and HY is always 2. Both
                // vehicle categories end up empty. The first chain has already run, so an HY
                // record still needs its 11-character yysbz.
                if (fp.fplx == FPLX.DZFP)
                {
                    if (fp.zyfpLx == ZYFP_LX.GeneralInvoice)
                    {
                        yysbz_node.InnerText = "0";
                    }
                    else if (fp.zyfpLx == ZYFP_LX.vat_card_normal)
                    {
                        yysbz_node.InnerText = "1";
                    }
                    else if (fp.zyfpLx == ZYFP_LX.vat_roll_normal)
                    {
                        yysbz_node.InnerText = "4";
                    }
                    else if (fp.zyfpLx == ZYFP_LX.vat_elec_normal)
                    {
                        yysbz_node.InnerText = "7";
                    }
                    else if (fp.zyfpLx == ZYFP_LX.SpecialInvoice)
                    {
                        yysbz_node.InnerText = "6";
                    }
                    else if (fp.zyfpLx == ZYFP_LX.HY)
                    {
                        yysbz_node.InnerText = "2";
                    }
                    else
                    {
                        yysbz_node.InnerText = "";//其他
                    }
                }
                itemNode.AppendChild(yysbz_node);

                // PrintFPLX uses its own two-digit code per category; a category missing from the
                // switch leaves the empty string.
                string yysbz = String.Empty;
                switch (fp.zyfpLx)
                {
                    case ZYFP_LX.SpecialInvoice:
                        yysbz = "01";
                        break;
                    case ZYFP_LX.vat_roll_normal:
                        yysbz = "02";
                        break;
                    case ZYFP_LX.vat_elec_normal:
                        yysbz = "03";
                        break;
                    case ZYFP_LX.vat_card_normal:
                        yysbz = "04";
                        break;
                    case ZYFP_LX.GeneralInvoice:
                        yysbz = "05";
                        break;
                    case ZYFP_LX.HY:
                        // Same index-10 test as in the YYSBZ chain, with the same length
                        // requirement: "1" gives 06, anything else 07.
                        if (fp.yysbz.Substring(10, 1) == "1")
                        {
                            yysbz = "06";
                        }
                        else
                        {
                            yysbz = "07";
                        }
                        break;
                    case ZYFP_LX.vehicleInvoice:
                        yysbz = "08";
                        break;
                    case ZYFP_LX.vehicleInvoiceElec:
                        yysbz = "09";
                        break;
                }
                XmlElement yysbz_node1 = dom.CreateElement("PrintFPLX");
                yysbz_node1.InnerText = yysbz;
                itemNode.AppendChild(yysbz_node1);
    
                XmlElement flag_node = dom.CreateElement("FLAG");
                // FLAG is 1 when zfbz is set, otherwise 0; the same flag also drives BWBZ below.
                if (fp.zfbz == true)
                {
                    flag_node.InnerText = "1";
                }
                else
                {
                    flag_node.InnerText = "0";
                }
                itemNode.AppendChild(flag_node);

                XmlElement mw = dom.CreateElement("MW");
                mw.InnerText = fp.mw;
                itemNode.AppendChild(mw);

                // The XF and GF fields below are copied verbatim from the matching record
                // properties, in this fixed order.
                XmlElement xf_ysh_node = dom.CreateElement("XFSH");
                xf_ysh_node.InnerText = fp.xfsh;
                itemNode.AppendChild(xf_ysh_node);

                XmlElement xf_mc_node = dom.CreateElement("XFMC");
                xf_mc_node.InnerText = fp.xfmc;
                itemNode.AppendChild(xf_mc_node);

                XmlElement xf_dz_node = dom.CreateElement("XFDZDH");
                xf_dz_node.InnerText = fp.xfdzdh;
                itemNode.AppendChild(xf_dz_node);

                XmlElement xf_zh_node = dom.CreateElement("XFYHZH");
                xf_zh_node.InnerText = fp.xfyhzh;
                itemNode.AppendChild(xf_zh_node);

                XmlElement gf_ysh_node = dom.CreateElement("GFSH");
                gf_ysh_node.InnerText = fp.gfsh;
                itemNode.AppendChild(gf_ysh_node);

                XmlElement gf_mc_node = dom.CreateElement("GFMC");
                gf_mc_node.InnerText = fp.gfmc;
                itemNode.AppendChild(gf_mc_node);

                XmlElement gf_dz_node = dom.CreateElement("GFDZDH");
                gf_dz_node.InnerText = fp.gfdzdh;
                itemNode.AppendChild(gf_dz_node);

                XmlElement gf_zh_node = dom.CreateElement("GFYHZH");
                gf_zh_node.InnerText = fp.gfyhzh;
                itemNode.AppendChild(gf_zh_node);

                XmlElement kprq_node = dom.CreateElement("KPRQ");
                DateTime kpsj;
                // Text that DateTime.TryParse accepts under the current culture is reformatted, as
                // compact yyyyMMdd for DZFP and as yyyy-MM-dd otherwise. Text it rejects leaves
                // KPRQ appended empty.
                if (DateTime.TryParse(fp.kprq, out kpsj))
                {
                    if (fp.fplx == FPLX.DZFP)
                    {
                        kprq_node.InnerText = kpsj.ToString("yyyyMMdd");
                    }
                    else
                    {
                        kprq_node.InnerText = kpsj.ToString("yyyy-MM-dd");
                    }
                }
                itemNode.AppendChild(kprq_node);

                // FP_ZFRQ reuses kpsj. When kprq failed to parse, TryParse has set kpsj to
                // DateTime.MinValue, and that value is what gets formatted.
                if (fp.fplx == FPLX.DZFP)
                {
                    XmlElement zfrq_node = dom.CreateElement("FP_ZFRQ");
                    zfrq_node.InnerText = kpsj.ToString("yyyyMMdd");
                    itemNode.AppendChild(zfrq_node);
                }

                // BWBZ combines the sign of je with zfbz: positive and unset gives 0, negative and
                // unset 1, zero and set 1, positive and set 2, negative and set 3. An unparsable
                // je counts as 0, so with zfbz unset no case matches and the element stays empty.
                if (fp.fplx == FPLX.DZFP)
                {
                    XmlElement bwbz_node = dom.CreateElement("BWBZ");
                    double je = 0;
                    double.TryParse(fp.je, out je);
                    if (je > 0 && !fp.zfbz)
                    {
                        bwbz_node.InnerText = "0";
                    }
                    else if (je < 0 && !fp.zfbz)
                    {
                        bwbz_node.InnerText = "1";
                    }
                    else if (je == 0 && fp.zfbz)
                    {
                        bwbz_node.InnerText = "1";
                    }
                    else if (je > 0 && fp.zfbz)
                    {
                        bwbz_node.InnerText = "2";
                    }
                    else if (je < 0 && fp.zfbz)
                    {
                        bwbz_node.InnerText = "3";
                    }

                    itemNode.AppendChild(bwbz_node);
                }


                XmlElement zf_sj_node = dom.CreateElement("ZFSJ");
                DateTime zfsj;
                // The void time follows the same parse-and-format rule as KPRQ; ZFSJ stays empty
                // when fp.zfsj does not parse.
                if (DateTime.TryParse(fp.zfsj, out zfsj))
                {
                    if (fp.fplx == FPLX.DZFP)
                    {
                        zf_sj_node.InnerText = zfsj.ToString("yyyyMMdd");
                    }
                    else
                    {
                        zf_sj_node.InnerText = zfsj.ToString("yyyy-MM-dd");
                    }
                }
                itemNode.AppendChild(zf_sj_node);

                // HY_ZFRQ is written for DZFP only. Like FP_ZFRQ, it formats zfsj even when
                // parsing failed, which gives DateTime.MinValue in compact form.
                if (fp.fplx == FPLX.DZFP)
                {
                    XmlElement hy_zfdate_node = dom.CreateElement("HY_ZFRQ");
                    hy_zfdate_node.InnerText = zfsj.ToString("yyyyMMdd");
                    itemNode.AppendChild(hy_zfdate_node);
                }



                // Header amount and tax totals are rounded to two places through
                // RoundDecimalString.
                XmlElement je_node = dom.CreateElement("HJJE");
                je_node.InnerText = RoundDecimalString(fp.je, 2);
                itemNode.AppendChild(je_node);

                XmlElement se_node_se = dom.CreateElement("HJSE");
                se_node_se.InnerText = RoundDecimalString(fp.se, 2);
                itemNode.AppendChild(se_node_se);

                // JSHJ is recomputed as je plus se rather than read from the record, and text that
                // fails to parse counts as 0. For example, je "100.5" and se "" sum to 100.5,
                // which is converted back to text and rounded to two places.
                double fp_je = 0;
                double fp_se = 0;
                XmlElement jshj_node = dom.CreateElement("JSHJ");
                if (!double.TryParse(fp.je, out fp_je))
                {
                    fp_je = 0;
                }
                if (!double.TryParse(fp.se, out fp_se))
                {
                    fp_se = 0;
                }
                jshj_node.InnerText = RoundDecimalString(Convert.ToString(fp_je + fp_se), 2);
                itemNode.AppendChild(jshj_node);


                XmlElement bz_node = dom.CreateElement("BZ");
                bz_node.InnerText = fp.bz;
                itemNode.AppendChild(bz_node);

                XmlElement kpr_node = dom.CreateElement("KPR");
                kpr_node.InnerText = fp.kpr;
                itemNode.AppendChild(kpr_node);

                XmlElement skr_node = dom.CreateElement("SKR");
                skr_node.InnerText = fp.skr;
                itemNode.AppendChild(skr_node);

                XmlElement fhr_node = dom.CreateElement("FHR");
                fhr_node.InnerText = fp.fhr;
                itemNode.AppendChild(fhr_node);
                XmlElement redNum_node = dom.CreateElement("REDNUM");
                // PTFP invoices always send an empty REDNUM; every other type carries fp.redNum.
                if (fp.fplx == FPLX.PTFP)
                {
                    redNum_node.InnerText = "";
                }
                else
                {
                    redNum_node.InnerText = fp.redNum;
                }
                itemNode.AppendChild(redNum_node);

                // DZFP records get a second JYM element later, holding fp.randomNum, so they carry
                // two JYM children: this one first.
                XmlElement jym_node = dom.CreateElement("JYM");
                jym_node.InnerText = fp.jym;
                itemNode.AppendChild(jym_node);

                XmlElement blueFpdm_node = dom.CreateElement("BLUEFPDM");
                blueFpdm_node.InnerText = fp.blueFpdm;
                itemNode.AppendChild(blueFpdm_node);

                XmlElement blueFphm_node = dom.CreateElement("BLUEFPHM");
                blueFphm_node.InnerText = fp.blueFphm;
                itemNode.AppendChild(blueFphm_node);

                XmlElement bsq_node = dom.CreateElement("BSQ");
                // Concatenating with "" gives the string form of bsq, or an empty string when it
                // is null. DKQYSH and DKQYMC below use the same pattern.
                bsq_node.InnerText = fp.bsq + "";
                itemNode.AppendChild(bsq_node);
                // Writes the invoice number and bsq, comma-separated, to the file log each time a
                // record is built.
                FileLogger.LogMessage(fp.fphm + "," + fp.bsq);

                XmlElement dkqysh_node = dom.CreateElement("DKQYSH");
                dkqysh_node.InnerText = fp.dkqysh + ""; ;
                itemNode.AppendChild(dkqysh_node);

                XmlElement dkqymc_node = dom.CreateElement("DKQYMC");
                dkqymc_node.InnerText = fp.dkqymc + ""; ;
                itemNode.AppendChild(dkqymc_node);

                // Non-DZFP counterpart of BMB_BBH: a different tag name, placed at the end of the
                // header.
                if (RuntimeSettings.IsLoggingEnabled == true && fp.fplx != FPLX.DZFP)
                {
                    XmlElement bmbbbh_node = dom.CreateElement("BMBBBH");
                    bmbbbh_node.InnerText = fp.bmbbbh;//版本号
                    itemNode.AppendChild(bmbbbh_node);
                }
            }
            else
            {
                // Because this returns, every statement after the if/else can treat fp and dom as
                // non-null.
                return null;
            }

            // For non-DZFP the 0.015 rate test runs first, so a record with that rate never reads
            // yysbz; otherwise yysbz needs a character at index 8. Exact double equality holds
            // because text that parses to 0.015, such as "0.015" or "0.0150", yields the same
            // double as the literal.
            if (fp.fplx != FPLX.DZFP)
            {
                XmlElement sfmxzk_node = dom.CreateElement("SFMXZK");
                sfmxzk_node.InnerText = "0";
                double t = 0;
                double.TryParse(fp.sLv, out t);
                if (t == 0.015)
                {
                    sfmxzk_node.InnerText = "1";
                }
                else if (fp.yysbz.Substring(8, 1) == "1")
                {
                    sfmxzk_node.InnerText = "1";
                }
                itemNode.AppendChild(sfmxzk_node);
            }

            // The DZFP branch reaches the same 0 or 1 result but tests yysbz index 8 first. Here
            // yysbz must always be at least nine characters long, whatever the rate.
            if (fp.fplx == FPLX.DZFP)
            {
                XmlElement sfmxzk_node = dom.CreateElement("SFMXZK");
                sfmxzk_node.InnerText = "0";
                double t = 0;
                double.TryParse(fp.sLv, out t);
                if (fp.yysbz.Substring(8, 1) == "1")
                {
                    sfmxzk_node.InnerText = "1";
                }
                else if (t == 0.015)
                {
                    sfmxzk_node.InnerText = "1";
                }
                itemNode.AppendChild(sfmxzk_node);
            }
            // Only PTFP records get YDDK and TXFPLDK. Each is 1 only for the exact string "1" in
            // yddk or dkbdbs, and 0 for null or any other value.
            if (fp.fplx == FPLX.PTFP)
            {
                XmlElement tbyy_node = dom.CreateElement("YDDK");
                if ("1" == fp.yddk)
                {
                    tbyy_node.InnerText = "1";
                }
                else
                {
                    tbyy_node.InnerText = "0";
                }
                itemNode.AppendChild(tbyy_node);

                XmlElement tbtxfpldk_node = dom.CreateElement("TXFPLDK");
                if ("1" == fp.dkbdbs)
                {
                    tbtxfpldk_node.InnerText = "1";
                }
                else
                {
                    tbtxfpldk_node.InnerText = "0";
                }
                itemNode.AppendChild(tbtxfpldk_node);
            }
            // DZFP-only tail of the header: FWM_LX and FWM_BH from fwptlx and fwptbh, then the
            // second JYM from randomNum.
            if (fp.fplx == FPLX.DZFP)
            {
                XmlElement fwptlx_node = dom.CreateElement("FWM_LX");
                fwptlx_node.InnerText = fp.fwptlx;
                itemNode.AppendChild(fwptlx_node);

                XmlElement fwptbh_node = dom.CreateElement("FWM_BH");
                fwptbh_node.InnerText = fp.fwptbh;
                itemNode.AppendChild(fwptbh_node);

                XmlElement jydm_node = dom.CreateElement("JYM");
                jydm_node.InnerText = fp.randomNum;
                itemNode.AppendChild(jydm_node);
            }
            // TCKPMXXXS is emitted only when Mxxx has at least one entry; each entry's fields are
            // looked up by SPXX keys.
            if (fp != null && fp.Mxxx != null && fp.Mxxx.Count > 0)
            {

                XmlNode mxxn_node = dom.CreateNode(XmlNodeType.Element, "TCKPMXXXS", "");//明细列表
                itemNode.AppendChild(mxxn_node);

                
                for (int mx = 0; mx < fp.Mxxx.Count; mx++)
                {

                    XmlNode mxItem_node = dom.CreateNode(XmlNodeType.Element, "TCKPMXXX", "");//一条明细
                    mxxn_node.AppendChild(mxItem_node);
                    // Per-entry call with a null third argument. Its string result is used only
                    // for HJDJBH, and only when the entry has a JLDW key.
                    string je1 = fp.Get_Print_Dj(fp.Mxxx[mx], 1, null);


                    XmlElement je1_node = dom.CreateElement("FPJE1");
                    je1_node.InnerText = fp.Mxxx[mx][SPXX.JSJE];
                    mxItem_node.AppendChild(je1_node);
                    // With the flag on, DZFP entries get the code and discount fields right after
                    // FPJE1, using the tag SPJYE and putting ZK_JE before ZK_HJSE. Non-DZFP
                    // entries get them after XJ2, with the tag SP_DJJE and the two ZK elements in
                    // the reverse order.
                    if (RuntimeSettings.IsLoggingEnabled == true && fp.fplx == FPLX.DZFP)
                    {
                        XmlElement SPBM_node1 = dom.CreateElement("SP_BM");
                        SPBM_node1.InnerText = fp.Mxxx[mx][SPXX.SPBM];
                        mxItem_node.AppendChild(SPBM_node1);

                        XmlElement sfjye_node = dom.CreateElement("SPJYE");
                        sfjye_node.InnerText = fp.Mxxx[mx][SPXX.SP_DJJE];
                        mxItem_node.AppendChild(sfjye_node);


                        XmlElement zkrq_node = dom.CreateElement("ZK_RQ");
                        // A null ZK_RQ gives an empty element; otherwise its string form is
                        // written.
                        if (fp.Mxxx[mx][SPXX.ZK_RQ] == null)
                        {
                            zkrq_node.InnerText = "";
                        }
                        else
                        {
                            zkrq_node.InnerText = fp.Mxxx[mx][SPXX.ZK_RQ].ToString();
                        }
                        mxItem_node.AppendChild(zkrq_node);

                        XmlElement zkjge_node_h = dom.CreateElement("ZK_JE");
                        zkjge_node_h.InnerText = fp.Mxxx[mx][SPXX.ZK_JE];
                        mxItem_node.AppendChild(zkjge_node_h);

                        XmlElement zkhjje_node_h = dom.CreateElement("ZK_HJSE");
                        zkhjje_node_h.InnerText = fp.Mxxx[mx][SPXX.ZK_HJSE];
                        mxItem_node.AppendChild(zkhjje_node_h);
                    }

                    // Each optional field from here on is always appended and is left empty when
                    // its key is missing, so the entry keeps the same child elements in the same
                    // order.
                    XmlElement spms_node = dom.CreateElement("SP_MC");
                    if (fp.Mxxx[mx].ContainsKey(SPXX.SPMC))
                    {
                        spms_node.InnerText = fp.Mxxx[mx][SPXX.SPMC];
                    }
                    mxItem_node.AppendChild(spms_node);

                    XmlElement je_node_mx = dom.CreateElement("HJJE");
                    if (fp.Mxxx[mx].ContainsKey(SPXX.JE))
                    {
                        // Line amount and tax are rounded to two places for every invoice type.
                        je_node_mx.InnerText = RoundDecimalString(fp.Mxxx[mx][SPXX.JE], 2);
                    }
                    mxItem_node.AppendChild(je_node_mx);

                    XmlElement slv_node_mx = dom.CreateElement("SLV");
                    if (fp.Mxxx[mx].ContainsKey(SPXX.SLV))
                    {
                        slv_node_mx.InnerText = fp.Mxxx[mx][SPXX.SLV];
                    }
                    mxItem_node.AppendChild(slv_node_mx);

                    XmlElement se_node_mx = dom.CreateElement("HJSE");
                    if (fp.Mxxx[mx].ContainsKey(SPXX.SE))
                    {
                        se_node_mx.InnerText = RoundDecimalString(fp.Mxxx[mx][SPXX.SE], 2);
                    }
                    mxItem_node.AppendChild(se_node_mx);

                    XmlElement dj_node_mx = dom.CreateElement("HJDJ");
                    if (fp.Mxxx[mx].ContainsKey(SPXX.DJ))
                    {
                        // Unit price is rounded to eight places for DZFP and passed through
                        // unchanged otherwise; HJDJBH below applies the same rule to je1.
                        if (fp.fplx == FPLX.DZFP)
                        {
                            dj_node_mx.InnerText = RoundDecimalString(fp.Mxxx[mx][SPXX.DJ], 8);
                        }
                        else
                        {
                            dj_node_mx.InnerText = fp.Mxxx[mx][SPXX.DJ];
                        }
                    }
                    mxItem_node.AppendChild(dj_node_mx);

                    XmlElement dj2_node_mx = dom.CreateElement("HJDJBH");
                    // HJDJBH depends on the JLDW key being present, not on je1. Without JLDW the
                    // element is empty even when je1 holds a value.
                    if (fp.Mxxx[mx].ContainsKey(SPXX.JLDW))
                    {
                        if (fp.fplx == FPLX.DZFP)
                        {
                            dj2_node_mx.InnerText = RoundDecimalString(je1, 8);
                        }
                        else
                        {
                            dj2_node_mx.InnerText = je1;
                        }
                    }
                    mxItem_node.AppendChild(dj2_node_mx);

                    XmlElement xj1_node_mx = dom.CreateElement("XJ1");
                    if (fp.Mxxx[mx].ContainsKey(SPXX.XH))
                    {
                        xj1_node_mx.InnerText = fp.Mxxx[mx][SPXX.XH];
                    }
                    mxItem_node.AppendChild(xj1_node_mx);

                    XmlElement xj2_node_mx = dom.CreateElement("XJ2");
                    if (fp.Mxxx[mx].ContainsKey(SPXX.GGXH))
                    {
                        xj2_node_mx.InnerText = fp.Mxxx[mx][SPXX.GGXH];
                    }
                    mxItem_node.AppendChild(xj2_node_mx);

                    // Non-DZFP placement of the code and discount block, after XJ2; ZK_HJSE comes
                    // before ZK_JE here.
                    if (RuntimeSettings.IsLoggingEnabled == true && fp.fplx != FPLX.DZFP)
                    {
                        XmlElement sfmxzk_node = dom.CreateElement("SP_BM");
                        sfmxzk_node.InnerText = fp.Mxxx[mx][SPXX.SPBM];
                        mxItem_node.AppendChild(sfmxzk_node);

                        XmlElement sfjye_node = dom.CreateElement("SP_DJJE");
                        sfjye_node.InnerText = fp.Mxxx[mx][SPXX.SP_DJJE];
                        mxItem_node.AppendChild(sfjye_node);


                        XmlElement zkrq_node = dom.CreateElement("ZK_RQ");
                        if (fp.Mxxx[mx][SPXX.ZK_RQ] == null)
                        {
                            zkrq_node.InnerText = "";
                        }
                        else
                        {
                            zkrq_node.InnerText = fp.Mxxx[mx][SPXX.ZK_RQ].ToString();
                        }
                        mxItem_node.AppendChild(zkrq_node);

                        XmlElement zkhjje_node = dom.CreateElement("ZK_HJSE");
                        zkhjje_node.InnerText = fp.Mxxx[mx][SPXX.ZK_HJSE];
                        mxItem_node.AppendChild(zkhjje_node);

                        XmlElement zkjge_node = dom.CreateElement("ZK_JE");
                        zkjge_node.InnerText = fp.Mxxx[mx][SPXX.ZK_JE];
                        mxItem_node.AppendChild(zkjge_node);
                    }
                }
            }

            //清单数据
            if (fp != null && fp.Qdxx != null && fp.Qdxx.Count > 0)
            {

                // TCKPQDXXS mirrors the detail list for Qdxx entries, with the same tags and
                // rounding. The differences are that FPJE1 is filled only when JSJE is present,
                // and the code and discount block depends on the flag alone, for every invoice
                // type.
                XmlNode qdxn_node = dom.CreateNode(XmlNodeType.Element, "TCKPQDXXS", "");//明细列表
                itemNode.AppendChild(qdxn_node);

                for (int mx = 0; mx < fp.Qdxx.Count; mx++)
                {

                    XmlNode qdItem_node = dom.CreateNode(XmlNodeType.Element, "TCKPQDXX", "");//一条明细
                    qdxn_node.AppendChild(qdItem_node);
                    // Same per-entry call as for Mxxx; the result feeds HJDJBH when the entry has
                    // JLDW.
                    string je1 = fp.Get_Print_Dj(fp.Qdxx[mx], 1, null);


                    XmlElement je1_node = dom.CreateElement("FPJE1");
                    if (fp.Qdxx[mx].ContainsKey(SPXX.JSJE))
                    {
                        je1_node.InnerText = fp.Qdxx[mx][SPXX.JSJE];
                    }
                    qdItem_node.AppendChild(je1_node);


                    XmlElement spms_node = dom.CreateElement("SP_MC");
                    if (fp.Qdxx[mx].ContainsKey(SPXX.SPMC))
                    {
                        spms_node.InnerText = fp.Qdxx[mx][SPXX.SPMC];
                    }
                    qdItem_node.AppendChild(spms_node);

                    XmlElement je_node_mx = dom.CreateElement("HJJE");
                    if (fp.Qdxx[mx].ContainsKey(SPXX.JE))
                    {
                        je_node_mx.InnerText = RoundDecimalString(fp.Qdxx[mx][SPXX.JE], 2);
                    }
                    qdItem_node.AppendChild(je_node_mx);

                    XmlElement slv_node_mx = dom.CreateElement("SLV");
                    if (fp.Qdxx[mx].ContainsKey(SPXX.SLV))
                    {
                        slv_node_mx.InnerText = fp.Qdxx[mx][SPXX.SLV];
                    }
                    qdItem_node.AppendChild(slv_node_mx);

                    XmlElement se_node_mx = dom.CreateElement("HJSE");
                    if (fp.Qdxx[mx].ContainsKey(SPXX.SE))
                    {
                        se_node_mx.InnerText = RoundDecimalString(fp.Qdxx[mx][SPXX.SE], 2);
                    }
                    qdItem_node.AppendChild(se_node_mx);

                    XmlElement dj_node_mx = dom.CreateElement("HJDJ");
                    if (fp.Qdxx[mx].ContainsKey(SPXX.DJ))
                    {
                        if (fp.fplx == FPLX.DZFP)
                        {
                            dj_node_mx.InnerText = RoundDecimalString(fp.Qdxx[mx][SPXX.DJ], 8);
                        }
                        else
                        {
                            dj_node_mx.InnerText = fp.Qdxx[mx][SPXX.DJ];
                        }
                    }
                    qdItem_node.AppendChild(dj_node_mx);

                    XmlElement dj2_node_mx = dom.CreateElement("HJDJBH");
                    if (fp.Qdxx[mx].ContainsKey(SPXX.JLDW))
                    {
                        if (fp.fplx == FPLX.DZFP)
                        {
                            dj2_node_mx.InnerText = RoundDecimalString(je1, 8);
                        }
                        else
                        {
                            dj2_node_mx.InnerText = je1;
                        }
                    }
                    qdItem_node.AppendChild(dj2_node_mx);

                    XmlElement xj1_node_mx = dom.CreateElement("XJ1");
                    if (fp.Qdxx[mx].ContainsKey(SPXX.XH))
                    {
                        xj1_node_mx.InnerText = fp.Qdxx[mx][SPXX.XH];
                    }
                    qdItem_node.AppendChild(xj1_node_mx);

                    XmlElement xj2_node_mx = dom.CreateElement("XJ2");
                    if (fp.Qdxx[mx].ContainsKey(SPXX.GGXH))
                    {
                        xj2_node_mx.InnerText = fp.Qdxx[mx][SPXX.GGXH];
                    }
                    qdItem_node.AppendChild(xj2_node_mx);

                    // Order here is SP_BM, SP_DJJE, ZK_RQ, ZK_HJSE, ZK_JE for all types; a
                    // non-null ZK_RQ is assigned directly rather than through ToString.
                    if (RuntimeSettings.IsLoggingEnabled == true)
                    {
                        XmlElement sfmxzk_node = dom.CreateElement("SP_BM");
                        sfmxzk_node.InnerText = fp.Qdxx[mx][SPXX.SPBM];
                        qdItem_node.AppendChild(sfmxzk_node);

                        XmlElement sfjye_node = dom.CreateElement("SP_DJJE");
                        sfjye_node.InnerText = fp.Qdxx[mx][SPXX.SP_DJJE];
                        qdItem_node.AppendChild(sfjye_node);


                        XmlElement zkrq_node = dom.CreateElement("ZK_RQ");
                        if (fp.Qdxx[mx][SPXX.ZK_RQ] == null)
                        {
                            zkrq_node.InnerText = "";
                        }
                        else
                        {
                            zkrq_node.InnerText = fp.Qdxx[mx][SPXX.ZK_RQ];
                        }
                        qdItem_node.AppendChild(zkrq_node);

                        XmlElement zkhjje_node = dom.CreateElement("ZK_HJSE");
                        zkhjje_node.InnerText = fp.Qdxx[mx][SPXX.ZK_HJSE];
                        qdItem_node.AppendChild(zkhjje_node);

                        XmlElement zkjge_node = dom.CreateElement("ZK_JE");
                        zkjge_node.InnerText = fp.Qdxx[mx][SPXX.ZK_JE];
                        qdItem_node.AppendChild(zkjge_node);
                    }
                }
            }
            // YZMBZ is appended last for every record, after any lists, holding fp.sign.
            XmlElement YZMbz_node = dom.CreateElement("YZMBZ");
            YZMbz_node.InnerText = fp.sign;
            itemNode.AppendChild(YZMbz_node);


            // The node is returned detached from dom. dom is passed by ref but is never reassigned
            // in this method.
            return itemNode;
        }
    }
}
