/*
 * Turns one invoice record into a detached "StatisticNode" XML element whose children hold the
 * record's codes, dates, party details, amounts and flags, mostly copied as text and some derived.
 * Besides the record, BuildInvoiceNode reads state kept elsewhere in the partial class (the
 * taxCard field and IsSpecialTaxCode), the logged-in user and RuntimeSettings. The supplied
 * document only creates the nodes and nothing is inserted into it, so the caller must attach the
 * returned element itself. Children are written in a fixed append order, and the last six appear
 * only when logging is enabled.
 */
using System;
using System.Xml;
using Alritec.FTaxBase;
using StringLookup;
using TaxDeviceConfig;

namespace InvoiceXml
{
    internal partial class InvoiceXmlHandler
    {
        /// <summary>
        /// еҲӣе»әеҸ‘зҘЁStatisticNodeж–Үжң¬
        /// </summary>
        /// <param name="fpxx">еҸ‘зҘЁдҝЎжҒҜ</param>
        /// <returns>StatisticNode</returns>
        private XmlNode BuildInvoiceNode(Alritec.Fwkp.BusinessObject.InvoiceRecord fpxx, ref XmlDocument mXmlDoc)
        {
            // Stays null when either argument is null, so callers get null rather than an
            // exception and must check for it.
            XmlNode statisticNode = null;
            if (fpxx != null && mXmlDoc != null)
            {
                // CreateNode returns a node owned by mXmlDoc but attached to no parent; every
                // child below comes from the same document, which is what lets AppendChild accept
                // them.
                statisticNode = mXmlDoc.CreateNode(XmlNodeType.Element, "StatisticNode", "");

                //pererrorйҖүйЎ№еӨ„зҗҶ
                XmlElement perError = mXmlDoc.CreateElement("PERROR");
                // This value is written the same way for every record, whatever fpxx holds.
                perError.InnerText = "102";
                statisticNode.AppendChild(perError);

                //еҸ‘зҘЁд»Јз Ғ
                XmlElement kpr = mXmlDoc.CreateElement("FPDM");
                // Plain fields like this one are copied as they are, and each element is appended
                // even when its text is empty, so the set of tags stays the same from record to
                // record.
                kpr.InnerText = fpxx.fpdm;
                statisticNode.AppendChild(kpr);

                //еҸ‘зҘЁеҸ·з Ғ
                XmlElement kpry = mXmlDoc.CreateElement("FPHM");
                kpry.InnerText = fpxx.fphm;
                statisticNode.AppendChild(kpry);

                //ејҖзҘЁж—Ҙжңҹ
                XmlElement kpxe = mXmlDoc.CreateElement("KPRQ");
                DateTime kprq;
                // Parsing follows the current culture; when it fails, KPRQ is still appended but
                // with no text. A parsed value becomes eight digits: year, then month, then day.
                if (DateTime.TryParse(fpxx.kprq, out kprq))
                {
                    kpxe.InnerText = kprq.ToString("yyyyMMdd");
                }

                statisticNode.AppendChild(kpxe);

                XmlElement kprqWithN = mXmlDoc.CreateElement("KPRQWITHN");
                // Uses kprq even when the parse above failed, because TryParse then leaves
                // DateTime.MinValue, so this element reads 0001-01-01 while KPRQ stays empty.
                kprqWithN.InnerText = kprq.ToString("yyyy-MM-dd");
                statisticNode.AppendChild(kprqWithN);

                //еҸ‘зҘЁзұ»еһӢ
                XmlElement fplx = mXmlDoc.CreateElement("FPLX");
                // zfbz false gives "0" and true gives "2"; the same flag later also decides WTFLAG
                // and SENDNAME.
                if (!fpxx.zfbz)
                {
                    fplx.InnerText = "0";//yl
                }
                else
                {
                    fplx.InnerText = "2";//zf
                }
                statisticNode.AppendChild(fplx);

                //дәӨжҳ“з Ғ
                XmlElement jym = mXmlDoc.CreateElement("JYM");
                jym.InnerText = fpxx.jym;
                statisticNode.AppendChild(jym);

                //жүҖеұһжңҹ
                XmlElement BilletBelongMonth = mXmlDoc.CreateElement("BILLETBELONGMONTH");
                // The choice depends only on IsSpecialTaxCode from elsewhere in the class, not on
                // anything in the record.
                if (IsSpecialTaxCode())
                {
                    BilletBelongMonth.InnerText = "167772160";
                }
                else
                    {
                        BilletBelongMonth.InnerText = "0";
                    }

                statisticNode.AppendChild(BilletBelongMonth);
                //еҸ‘зҘЁзұ»еһӢ

                XmlElement commontype = mXmlDoc.CreateElement("COMMONTYPE");

                // Only the ESCHYLX values "2", "4" and "5" set a code; "2".Equals(...) returns
                // false for a null value, so any other or missing value leaves COMMONTYPE appended
                // but empty.
                if ("2".Equals(taxCard.SQInfo.ESCHYLX))
                {
                    commontype.InnerText = "121955328";//ж—§ж©ҷеҚҸж©ҷеҚҸзұ»еһӢ
                }
                else if ("4".Equals(taxCard.SQInfo.ESCHYLX))
                {
                    commontype.InnerText = "560930560";//ж–°ж©ҷеҚҸж©ҷеҚҸзұ»еһӢ
                }
                else if ("5".Equals(taxCard.SQInfo.ESCHYLX))
                {
                    commontype.InnerText = "155651";
                }
                statisticNode.AppendChild(commontype);

                //й”Җе”®ж–№зәізЁҺдәәиҜҶеҲ«еҸ·  xfsh
                XmlElement xfsh = mXmlDoc.CreateElement("XFSH");
                xfsh.InnerText = fpxx.xfsh;
                statisticNode.AppendChild(xfsh);

                //иҙӯд№°ж–№еҗҚз§° gfmc
                XmlElement gfmc = mXmlDoc.CreateElement("GFMC");
                gfmc.InnerText = fpxx.gfmc;
                statisticNode.AppendChild(gfmc);

                //иҙӯд№°ж–№зәізЁҺдәәиҜҶеҲ«еҸ·
                XmlElement esc_gfdm = mXmlDoc.CreateElement("GFDM");
                esc_gfdm.InnerText = fpxx.esc_gfdm;
                statisticNode.AppendChild(esc_gfdm);

                //иҙӯд№°ж–№ең°еқҖ
                XmlElement esc_gfdz = mXmlDoc.CreateElement("GFDZ");
                esc_gfdz.InnerText = fpxx.esc_gfdz;
                statisticNode.AppendChild(esc_gfdz);

                //иҙӯд№°ж–№з”өиҜқ
                XmlElement esc_gfdh = mXmlDoc.CreateElement("GFDH");
                esc_gfdh.InnerText = fpxx.esc_gfdh;
                statisticNode.AppendChild(esc_gfdh);

                //й”Җе”®ж–№еҗҚз§°
                XmlElement esc_xfmc = mXmlDoc.CreateElement("XFMC");
                esc_xfmc.InnerText = fpxx.esc_xfmc;
                statisticNode.AppendChild(esc_xfmc);

                //й”Җе”®ж–№зәізЁҺдәәиҜҶеҲ«еҸ·
                XmlElement esc_xfdm = mXmlDoc.CreateElement("XFDM");
                esc_xfdm.InnerText = fpxx.esc_xfdm;
                statisticNode.AppendChild(esc_xfdm);

                //й”Җе”®ж–№ең°еқҖ 
                XmlElement esc_xfdz = mXmlDoc.CreateElement("XFDZ");
                esc_xfdz.InnerText = fpxx.esc_xfdz;
                statisticNode.AppendChild(esc_xfdz);

                //й”Җе”®ж–№з”өиҜқ
                XmlElement esc_xfdh = mXmlDoc.CreateElement("XFDH");
                esc_xfdh.InnerText = fpxx.esc_xfdh;
                statisticNode.AppendChild(esc_xfdh);

                XmlElement esc_cpzh = mXmlDoc.CreateElement("CPZH");
                esc_cpzh.InnerText = fpxx.esc_cpzh;//иҪҰзүҢеҸ·
                statisticNode.AppendChild(esc_cpzh);

                // The HEDU element takes esc_djzh, so element names and field names do not always
                // match and both need checking when one is changed.
                XmlElement esc_djzh = mXmlDoc.CreateElement("HEDU");
                esc_djzh.InnerText = fpxx.esc_djzh;//жҢӮиҪҰиҜҒеҸ·
                statisticNode.AppendChild(esc_djzh);

                XmlElement esc_cllx = mXmlDoc.CreateElement("CLLX");
                esc_cllx.InnerText = fpxx.esc_cllx;
                statisticNode.AppendChild(esc_cllx);

                XmlElement esc_cjh = mXmlDoc.CreateElement("CJH");
                esc_cjh.InnerText = fpxx.esc_cjh;
                statisticNode.AppendChild(esc_cjh);

                XmlElement esc_cpxh = mXmlDoc.CreateElement("CPXH");
                esc_cpxh.InnerText = fpxx.esc_cpxh;
                statisticNode.AppendChild(esc_cpxh);

                XmlElement esc_cgsmc = mXmlDoc.CreateElement("CGSMC");
                esc_cgsmc.InnerText = fpxx.esc_cgsmc;
                statisticNode.AppendChild(esc_cgsmc);

                //е°ҸеҶҷйҮ‘йўқ
                XmlElement je = mXmlDoc.CreateElement("JE");
                // The amount is copied as raw text here; its numeric value is parsed separately
                // below to decide WTFLAG.
                je.InnerText = fpxx.je;
                statisticNode.AppendChild(je);

                XmlElement esc_jymc = mXmlDoc.CreateElement("JYMC");
                esc_jymc.InnerText = fpxx.esc_jymc;
                statisticNode.AppendChild(esc_jymc);

                XmlElement esc_jydz = mXmlDoc.CreateElement("JYDZ");
                esc_jydz.InnerText = fpxx.esc_jydz;
                statisticNode.AppendChild(esc_jydz);

                XmlElement esc_jysh = mXmlDoc.CreateElement("JYSH");
                esc_jysh.InnerText = fpxx.esc_jysh;
                statisticNode.AppendChild(esc_jysh);

                XmlElement esc_jyyhzh = mXmlDoc.CreateElement("JYYHZH");
                esc_jyyhzh.InnerText = fpxx.esc_jyyhzh;
                statisticNode.AppendChild(esc_jyyhzh);

                XmlElement esc_jydh = mXmlDoc.CreateElement("JYDH");
                esc_jydh.InnerText = fpxx.esc_jydh;
                statisticNode.AppendChild(esc_jydh);

                XmlElement esc_scmc = mXmlDoc.CreateElement("SCMC");
                esc_scmc.InnerText = fpxx.esc_scmc;
                statisticNode.AppendChild(esc_scmc);

                XmlElement esc_scsh = mXmlDoc.CreateElement("SCSH");
                esc_scsh.InnerText = fpxx.esc_scsh;
                statisticNode.AppendChild(esc_scsh);

                XmlElement esc_scdz = mXmlDoc.CreateElement("SCDZ");
                esc_scdz.InnerText = fpxx.esc_scdz;
                statisticNode.AppendChild(esc_scdz);

                XmlElement esc_scyhzh = mXmlDoc.CreateElement("SCYHZH");
                esc_scyhzh.InnerText = fpxx.esc_scyhzh;
                statisticNode.AppendChild(esc_scyhzh);

                XmlElement esc_scdh = mXmlDoc.CreateElement("SCDH");
                esc_scdh.InnerText = fpxx.esc_scdh;
                statisticNode.AppendChild(esc_scdh);

                //еӨҮжіЁ
                XmlElement esc_bz = mXmlDoc.CreateElement("BZ");
                esc_bz.InnerText = fpxx.esc_bz;
                statisticNode.AppendChild(esc_bz);

                //ејҖзҘЁдәә
                XmlElement esc_kpr = mXmlDoc.CreateElement("KPR");
                esc_kpr.InnerText = fpxx.esc_kpr;
                statisticNode.AppendChild(esc_kpr);

                //й—®йўҳзҘЁзҘЁз§Қ
                XmlElement esc_wtflag = mXmlDoc.CreateElement("WTFLAG");
                double value_je = 0;
                // A missing or non-numeric amount makes TryParse fail and leaves value_je at 0,
                // which is then handled like a real zero.
                double.TryParse(fpxx.je, out value_je);
                // The sign of the amount and zfbz choose the flag: positive without zfbz gives
                // "1", negative without it "2", zero with it "0", positive with it "3", negative
                // with it "4". For example, je "-80" with zfbz false reaches the second branch and
                // writes "2". Zero with zfbz false matches no branch, so WTFLAG is appended empty.
                if (value_je > 0 && !fpxx.zfbz)
                {
                    esc_wtflag.InnerText = "1";
                }
                else if (value_je < 0 && !fpxx.zfbz)
                {
                    esc_wtflag.InnerText = "2";
                }
                else if (value_je == 0 && fpxx.zfbz)
                {
                    esc_wtflag.InnerText = "0";
                }
                else if (value_je > 0 && fpxx.zfbz)
                {
                    esc_wtflag.InnerText = "3";
                }
                else if (value_je < 0 && fpxx.zfbz)
                {
                    esc_wtflag.InnerText = "4";
                }
                statisticNode.AppendChild(esc_wtflag);

                //ејҖзҘЁжңәе…ій—®йўҳзҘЁдҝЎжҒҜеҜ№еә”ејҖзҘЁжңәе…із®ЎзҗҶд»Јз Ғ
                XmlElement esc_zgswjgdm = mXmlDoc.CreateElement("ESC_ZGSWJGDM");
                // These two come from zgswjgdm and zgswjgmc on the record and are copied without
                // any check that they are set.
                esc_zgswjgdm.InnerText = fpxx.zgswjgdm;
                statisticNode.AppendChild(esc_zgswjgdm);

                //ејҖзҘЁжңәе…ій—®йўҳзҘЁдҝЎжҒҜеҜ№еә”ејҖзҘЁжңәе…із®ЎзҗҶз§°
                XmlElement esc_zgswjgmc = mXmlDoc.CreateElement("ESC_ZGSWJGMC");
                esc_zgswjgmc.InnerText = fpxx.zgswjgmc;
                statisticNode.AppendChild(esc_zgswjgmc);

                //зәўеӯ—зЎ®и®Өз”іиҜ·еҚ•еҜ№еә”еҸ‘зҘЁд»Јз Ғ
                XmlElement esc_bfpdm = mXmlDoc.CreateElement("ESC_BFPDM");
                // Copied straight from blueFpdm and blueFphm; nothing here checks whether the
                // record has them.
                esc_bfpdm.InnerText = fpxx.blueFpdm;
                statisticNode.AppendChild(esc_bfpdm);

                //зәўеӯ—зЎ®и®Өз”іиҜ·еҚ•еҜ№еә”еҸ‘зҘЁеҸ·з Ғ
                XmlElement esc_bfphm = mXmlDoc.CreateElement("ESC_BFPHM");
                esc_bfphm.InnerText = fpxx.blueFphm;
                statisticNode.AppendChild(esc_bfphm);

                //ж”№еҚ•ж—¶й—ҙ
                XmlElement zfrqWithT = mXmlDoc.CreateElement("ZFRQ");
                DateTime zfrq;
                // Unlike KPRQWITHN, this element is explicitly set to empty text when zfsj does
                // not parse.
                if (DateTime.TryParse(fpxx.zfsj, out zfrq))
                {
                    zfrqWithT.InnerText = zfrq.ToString("yyyyMMdd");
                }
                else
                {
                    zfrqWithT.InnerText = "";
                }
                statisticNode.AppendChild(zfrqWithT);

                XmlElement zfrqWithN = mXmlDoc.CreateElement("ZFRQWITHN");
                DateTime zfrqDay;
                // zfsj is parsed a second time. The text is left empty when parsing fails or when
                // the formatted day equals the value returned by StringTable, so that particular
                // day never appears in this element.
                if (DateTime.TryParse(fpxx.zfsj, out zfrqDay) && !zfrqDay.ToString("yyyy-MM-dd").Equals(StringTable.uQBNJOeZxZ(40880)))
                {
                    zfrqWithN.InnerText = zfrqDay.ToString("yyyy-MM-dd");
                }
                else
                {
                    zfrqWithN.InnerText = "";
                }
                statisticNode.AppendChild(zfrqWithN);


                //ж”№еҚ•жҠҘе‘Ҡдәә
                XmlElement sendName = mXmlDoc.CreateElement("SENDNAME");
                // Only records with zfbz set get a name, and it comes from the currently logged-in
                // user, not from the record; in every other case SENDNAME is appended empty.
                if (fpxx.zfbz)
                {
                    sendName.InnerText = Alritec.Framework.Startup.Login.UserInfo.Yhmc;
                }
                statisticNode.AppendChild(sendName);

                    // SIGN is written every time the node is built, outside the logging condition
                    // that follows.
                    XmlElement esc_sign = mXmlDoc.CreateElement("SIGN");
                    esc_sign.InnerText = fpxx.sign;
                    statisticNode.AppendChild(esc_sign);

                    //жүҝиҜәжӣёж ҮеҝҶ
                    if (RuntimeSettings.IsLoggingEnabled)
                    {
                        // This block runs only when RuntimeSettings.IsLoggingEnabled is true;
                        // otherwise CATEGORYCODENO, SHUIZHOUYIN, ZHONGXIAO, PH, QXYY and LSLBS are
                        // left out of the node entirely rather than added with empty text.
                        XmlElement esc_bmbbbh = mXmlDoc.CreateElement("CATEGORYCODENO");
                    esc_bmbbbh.InnerText = fpxx.bmbbbh;
                    statisticNode.AppendChild(esc_bmbbbh);

                        //зЁҺж”¶еҲҶзұ»зј–з Ғ
                        XmlElement esc_flbm = mXmlDoc.CreateElement("SHUIZHOUYIN");
                    esc_flbm.InnerText = fpxx.esc_flbm;
                    statisticNode.AppendChild(esc_flbm);

                        //зЁҺж”¶иҜҙжҳҺз Ғ
                        XmlElement esc_zxbm = mXmlDoc.CreateElement("ZHONGXIAO");
                    esc_zxbm.InnerText = fpxx.esc_zxbm;
                    statisticNode.AppendChild(esc_zxbm);

                        //иҘҝдј еёҗеҸ·
                        XmlElement ph = mXmlDoc.CreateElement("PH");
                    // A null skr is treated as empty text before IndexOf is called.
                    string KHPH = fpxx.skr ?? "";
                    // IndexOf(string) uses a culture-sensitive comparison, and only the first
                    // occurrence of the marker matters.
                    int Phindex = KHPH.IndexOf("西传帐号");
                    if (Phindex > -1)
                    {
                        // PH holds only the text before the marker, for example "123西传帐号..."
                        // gives "123". If the marker is absent, PH is appended empty.
                        ph.InnerText = KHPH.Substring(0, Phindex);
                    }
                    statisticNode.AppendChild(ph);

                        //еҸ–ж¶ҲеҺҹеӣ 
                        XmlElement esc_qxyy = mXmlDoc.CreateElement("QXYY");
                    // QXYY is filled from esc_yhsm, not from a field with a matching name.
                    esc_qxyy.InnerText = fpxx.esc_yhsm;
                    statisticNode.AppendChild(esc_qxyy);

                        //иҖҒеҸ‘зҘЁдёҡеҠЎеҸ·
                        XmlElement esc_lslbs = mXmlDoc.CreateElement("LSLBS");
                    esc_lslbs.InnerText = fpxx.esc_lslbs;
                    statisticNode.AppendChild(esc_lslbs);
                }
            }
            // Returns the filled element, or null when the check at the top was not passed.
            return statisticNode;
        }
    }
}
