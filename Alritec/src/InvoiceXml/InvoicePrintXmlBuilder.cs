/*
 * Builds a GBK-declared XML document that lists a batch of invoice records and signs each one.
 * BuildInvoiceXml3 writes a fixed header under the business root, then adds one FPXX node per
 * record under body/FPXXS. Each FPXX holds FPJM elements told apart by their KEY1 attribute. While
 * each element is written, its text is also appended to a StringBuilder, and the 32-character MD5
 * of that text becomes the record's closing signature element. The instance members branchCode and
 * firstValue, and the static key and IV byte arrays, are shared across all records.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Alritec.Fwkp.BusinessObject;
using Alritec.Framework.Plugin.Core.Crypto;
using App.Logging;

using Fpxx = Alritec.Fwkp.BusinessObject.InvoiceRecord;
namespace InvoiceXml
{
    internal partial class InvoiceXmlHandler
    {
        //密钥占位，需替换为实际密钥
        private static readonly byte[] ExportKeyPlaceholder = new byte[32];
        //向量占位，需替换为实际向量
        private static readonly byte[] ExportIvPlaceholder = new byte[16];

        /// <summary>
        /// Returns the finished document, or null when the list is null or empty or when any step
        /// throws. Records are written in list order, and the FPSL count equals e.Count.
        /// </summary>
        private XmlDocument BuildInvoiceXml3(List<Fpxx> e)
        {
            // A null or empty list produces no document at all, not an empty one, so callers must
            // handle null.
            if ( e == null || e.Count < 1 )
                return null;

            // Any exception from a record, such as a parse or substring error, drops the whole
            // batch. It is logged below, and the method returns null instead of a partial
            // document.
            try
            {
                //组成字符串
                StringBuilder sb = new StringBuilder();

                XmlDocument doc = new XmlDocument();
                //加入XML的声明段落
                doc.AppendChild(doc.CreateXmlDeclaration("1.0", "GBK", ""));

                //加入一个根元素
                XmlNode root = doc.CreateNode(XmlNodeType.Element, "business", "");
                // The root is attached straight after the declaration so that every later element
                // nests under business.
                doc.AppendChild(root);

                //加入另外一个元素
                XmlElement xe1 = doc.CreateElement("comment");
                // The comment, id, fwm and z header elements carry the same values for every call
                // and are not part of any record signature.
                xe1.InnerText = "发票开具";//设置文本节点
                root.AppendChild(xe1);

                XmlElement id = doc.CreateElement("id");
                id.InnerText = "FPKJ_XMLFPXX";
                root.AppendChild(id);

                // fwm is always written as an empty element.
                XmlElement fwm = doc.CreateElement("fwm");
                fwm.InnerText = "";
                root.AppendChild(fwm);

                // z is appended with no text at all.
                XmlElement z = doc.CreateElement("z");
                root.AppendChild(z);

                XmlNode body = doc.CreateNode(XmlNodeType.Element, "body", "");
                root.AppendChild(body);

                // Counts the records, not the elements, so a list of 3 records gives "3".
                XmlElement fpsl = doc.CreateElement("FPSL");
                fpsl.InnerText = e.Count.ToString();
                body.AppendChild(fpsl);

                XmlNode FPXXS = doc.CreateNode(XmlNodeType.Element, "FPXXS", "");
                body.AppendChild(FPXXS);

                // Each pass builds one FPXX node and its signature from record e[j] alone.
                for ( int j = 0; j < e.Count; j++ )
                {
                    // Clearing the builder makes each signature cover only the current record's
                    // fields. Without this, every record would hash the text of all earlier
                    // records too.
                    sb.Length = 0;
                    XmlNode FPXX = doc.CreateNode(XmlNodeType.Element, "FPXX", "");
                    FPXXS.AppendChild(FPXX);


                    // Takes the seconds elapsed since this fixed instant, formatted with "#" so it
                    // has no decimals; for example, 12345.6 seconds becomes "12346". The result is
                    // AES-encrypted with the class's key and IV fields. DateTime.Now is read on
                    // every pass, so each record gets freshly computed bytes.
                    DateTime dt1 = new DateTime( 2013, 9, 10, 8, 34, 30 );
                    byte[] bxcrs = Alritec.Framework.Plugin.Core.Crypto.AES_Crypt.Encrypt( Alritec.Framework.Plugin.Core.Util.ToolUtil.GetBytes( (DateTime.Now - dt1).TotalSeconds.ToString( "#" ) ),
                        ExportKeyPlaceholder,
                        ExportIvPlaceholder );

                    // Called before any field of the record is read, with the encrypted bytes just
                    // computed.
                    e[ j ].Get_Print_Dj( null, 1, bxcrs );
                    // Every field element is named FPJM and identified only by KEY1. The order of
                    // the following appends fixes both the XML order and the signature input, so
                    // moving, adding or removing a field changes every signature.
                    XmlElement fpdm = doc.CreateElement("FPJM");
                    fpdm.SetAttribute("KEY1", "FPDM");
                    fpdm.InnerText = e[ j ].fpdm.ToString();
                    FPXX.AppendChild(fpdm);

                    //发票代码
                    sb.Append(fpdm.InnerText);

                    XmlElement fphm = doc.CreateElement("FPJM");
                    fphm.SetAttribute("KEY1", "FPHM");
                    fphm.InnerText = e[ j ].fphm;
                    FPXX.AppendChild(fphm);

                    //发票号码
                    sb.Append(fphm.InnerText);

                    XmlElement bz = doc.CreateElement("FPJM");
                    bz.SetAttribute("KEY1", "BZ");

                    // branchCode comes from the handler instance, so it is identical for every
                    // record in the batch.
                    bz.InnerText = this.branchCode;

                    FPXX.AppendChild( bz );

                    sb.Append( bz.InnerText );

                    XmlElement kprq = doc.CreateElement( "FPJM" );
                    kprq.SetAttribute( "KEY1", "KPRQ" );
                    DateTime kprq_dt;
                    // An unparsable kprq leaves the element empty but still appended. It then adds
                    // nothing to the signature text.
                    if ( DateTime.TryParse( e[ j ].kprq, out kprq_dt ) )
                    {
                        kprq.InnerText = kprq_dt.ToString("yyyy年MM月dd日");
                    }
                    FPXX.AppendChild(kprq);

                    sb.Append(kprq.InnerText);

                    // kprq is parsed a second time to produce the compact eight-digit yyyyMMdd
                    // form.
                    XmlElement KPRQ2 = doc.CreateElement("FPJM");
                    KPRQ2.SetAttribute("KEY1", "KPRQ2");
                    if ( DateTime.TryParse( e[ j ].kprq, out kprq_dt ) )
                    {
                        KPRQ2.InnerText = kprq_dt.ToString("yyyyMMdd");
                    }
                    FPXX.AppendChild(KPRQ2);
                    sb.Append(KPRQ2.InnerText);

                    XmlElement mw = doc.CreateElement("FPJM");
                    mw.SetAttribute("KEY1", "MW");
                    mw.InnerText = e[ j ].mw;
                    FPXX.AppendChild(mw);
                    sb.Append(mw.InnerText);

                    XmlElement gfmc = doc.CreateElement("FPJM");
                    gfmc.SetAttribute("KEY1", "GFMC");
                    gfmc.InnerText = e[ j ].gfmc;
                    FPXX.AppendChild(gfmc);
                    sb.Append(gfmc.InnerText);

                    XmlElement sccjmc = doc.CreateElement("FPJM");
                    sccjmc.SetAttribute("KEY1", "SCCJMC");
                    sccjmc.InnerText = e[j].sccjmc;
                    FPXX.AppendChild(sccjmc);
                    sb.Append(sccjmc.InnerText);

                    XmlElement sfzhm = doc.CreateElement("FPJM");
                    sfzhm.SetAttribute("KEY1", "SFZHM");
                    sfzhm.InnerText = e[j].sfzhm;
                    FPXX.AppendChild(sfzhm);
                    sb.Append(sfzhm.InnerText);

                    XmlElement xfmc = doc.CreateElement("FPJM");
                    xfmc.SetAttribute("KEY1", "XFMC");
                    xfmc.InnerText = e[ j ].xfmc;
                    FPXX.AppendChild(xfmc);
                    sb.Append(xfmc.InnerText);

                    XmlElement gfsh = doc.CreateElement("FPJM");
                    gfsh.SetAttribute("KEY1", "SHXYDM");
                    // The SHXYDM value is the instance's firstValue and not a record field, so it
                    // repeats across all records.
                    gfsh.InnerText = this.firstValue;
                    FPXX.AppendChild(gfsh);
                    sb.Append(gfsh.InnerText);

                    XmlElement xfdz = doc.CreateElement("FPJM");
                    xfdz.SetAttribute("KEY1", "XFDZ");
                    xfdz.InnerText = e[ j ].xfdz;
                    FPXX.AppendChild(xfdz);
                    sb.Append(xfdz.InnerText);

                    XmlElement xfdh = doc.CreateElement("FPJM");
                    xfdh.SetAttribute("KEY1", "XFDH");
                    xfdh.InnerText = e[ j ].xfdh;
                    FPXX.AppendChild(xfdh);
                    sb.Append(xfdh.InnerText);

                    XmlElement xfyh = doc.CreateElement("FPJM");
                    xfyh.SetAttribute("KEY1", "XFYH");
                    xfyh.InnerText = e[ j ].xfyh;
                    FPXX.AppendChild(xfyh);
                    sb.Append(xfyh.InnerText);

                    XmlElement xfzh = doc.CreateElement("FPJM");
                    xfzh.SetAttribute("KEY1", "XFZH");
                    xfzh.InnerText = e[ j ].xfzh;
                    FPXX.AppendChild(xfzh);
                    sb.Append(xfzh.InnerText);

                    XmlElement cpxh = doc.CreateElement("FPJM");
                    cpxh.SetAttribute("KEY1", "CPXH");
                    cpxh.InnerText = e[ j ].cpxh;
                    FPXX.AppendChild(cpxh);
                    sb.Append(cpxh.InnerText);

                    XmlElement cllx = doc.CreateElement("FPJM");
                    cllx.SetAttribute("KEY1", "CLLX");
                    cllx.InnerText = e[ j ].cllx;
                    FPXX.AppendChild(cllx);
                    sb.Append(cllx.InnerText);

                    XmlElement hgzh = doc.CreateElement("FPJM");
                    hgzh.SetAttribute("KEY1", "HGZH");
                    hgzh.InnerText = e[j].hgzh;
                    FPXX.AppendChild(hgzh);
                    sb.Append(hgzh.InnerText);

                    XmlElement jkzmsh = doc.CreateElement("FPJM");
                    jkzmsh.SetAttribute("KEY1", "JKZMSH");
                    jkzmsh.InnerText = e[ j ].jkzmsh;
                    FPXX.AppendChild(jkzmsh);
                    sb.Append(jkzmsh.InnerText);

                    XmlElement cd = doc.CreateElement("FPJM");
                    cd.SetAttribute("KEY1", "CD");
                    cd.InnerText = e[j].cd;
                    FPXX.AppendChild(cd);
                    sb.Append(cd.InnerText);

                    XmlElement sjdh = doc.CreateElement("FPJM");
                    sjdh.SetAttribute("KEY1", "SJDH");
                    sjdh.InnerText = e[j].sjdh;
                    FPXX.AppendChild(sjdh);
                    sb.Append(sjdh.InnerText);

                    XmlElement fdjhm = doc.CreateElement("FPJM");
                    fdjhm.SetAttribute("KEY1", "FDJHM");
                    fdjhm.InnerText = e[ j ].fdjhm;
                    FPXX.AppendChild(fdjhm);
                    sb.Append(fdjhm.InnerText);

                    XmlElement clsbdh = doc.CreateElement("FPJM");
                    clsbdh.SetAttribute("KEY1", "CLSBDH");
                    clsbdh.InnerText = e[ j ].clsbdh;
                    FPXX.AppendChild(clsbdh);
                    sb.Append(clsbdh.InnerText);

                    // HJJE carries the record's je string unchanged. The numeric form parsed below
                    // is used only for JSHJ and the QMCS choice.
                    XmlElement je = doc.CreateElement("FPJM");
                    je.SetAttribute("KEY1", "HJJE");

                    je.InnerText = e[j].je;

                    FPXX.AppendChild(je);
                    sb.Append(je.InnerText);

                    XmlElement sLv = doc.CreateElement("FPJM");
                    sLv.SetAttribute("KEY1", "SLV");

                    sLv.InnerText = e[j].sLv;

                    FPXX.AppendChild(sLv);
                    sb.Append(sLv.InnerText);

                    XmlElement se = doc.CreateElement("FPJM");
                    se.SetAttribute("KEY1", "SE");

                    se.InnerText = e[ j ].se;

                    FPXX.AppendChild(se);
                    sb.Append(se.InnerText);

                    // TryParse leaves the value at 0 when a string is null or unparsable, so a bad
                    // je or se silently counts as zero. Parsing uses the current culture.
                    double jshj = 0;
                    double sehj = 0;
                    double.TryParse( e[ j ].je, out jshj );
                    double.TryParse(e[ j ].se, out sehj);
                    XmlElement jshjFPJM = doc.CreateElement( "FPJM" );//价税合计
                    jshjFPJM.SetAttribute( "KEY1", "JSHJ" );

                    // JSHJ is the sum of je and se; for example, je "100" and se "13" give "113".
                    // The text follows double.ToString in the current culture.
                    jshjFPJM.InnerText = ( jshj + sehj ).ToString();

                    FPXX.AppendChild( jshjFPJM );
                    sb.Append( jshjFPJM.InnerText );

                    XmlElement kpr = doc.CreateElement("FPJM");
                    kpr.SetAttribute("KEY1", "KPR");
                    kpr.InnerText = e[ j ].kpr;
                    FPXX.AppendChild(kpr);
                    sb.Append(kpr.InnerText);

                    XmlElement dw = doc.CreateElement("FPJM");
                    dw.SetAttribute("KEY1", "DW");
                    dw.InnerText = e[j].dw;
                    FPXX.AppendChild(dw);
                    sb.Append(dw.InnerText);

                    XmlElement xcrs = doc.CreateElement("FPJM");
                    xcrs.SetAttribute("KEY1", "XCRS");
                    xcrs.InnerText = e[ j ].xcrs;
                    FPXX.AppendChild(xcrs);
                    sb.Append(xcrs.InnerText);

                    XmlElement qmcs = doc.CreateElement("FPJM");
                    qmcs.SetAttribute("KEY1", "QMCS");
                    // QMCS is chosen from the sign of je and the zfbz flag: positive and not
                    // flagged gives 蓝字3, negative and not flagged gives 红字3, zero and flagged
                    // gives 零票. Positive and negative flagged totals give the two 作废 texts. A zero
                    // total that is not flagged matches no branch, so the element stays empty.
                    if ( jshj>0 && !e[j].zfbz)
                    {
                        qmcs.InnerText = "蓝字3";
                    }
                    else if( jshj <0 && !e[ j ].zfbz)
                    {
                        qmcs.InnerText = "红字3";
                    }
                    else if ( jshj == 0 && e[ j ].zfbz )
                    {
                        qmcs.InnerText = "零票";
                    }
                    else if( jshj >0 && e[ j ].zfbz )
                    {
                        qmcs.InnerText = "蓝字作废";
                    }
                    else if( jshj < 0 && e[ j ].zfbz )
                    {
                        qmcs.InnerText = "红字作废";
                    }
                    FPXX.AppendChild(qmcs);
                    sb.Append(qmcs.InnerText);

                    XmlElement zgswjgdm = doc.CreateElement("FPJM");
                    zgswjgdm.SetAttribute("KEY1", "ZGSWJGDM");
                    zgswjgdm.InnerText = e[ j ].zgswjgdm;
                    FPXX.AppendChild(zgswjgdm);
                    sb.Append(zgswjgdm.InnerText);

                    XmlElement zgswjgmc = doc.CreateElement("FPJM");
                    zgswjgmc.SetAttribute("KEY1", "ZGSWJGMC");
                    zgswjgmc.InnerText = e[ j ].zgswjgmc;
                    FPXX.AppendChild(zgswjgmc);
                    sb.Append(zgswjgmc.InnerText);

                    XmlElement blueFpdm = doc.CreateElement("FPJM");
                    blueFpdm.SetAttribute("KEY1", "BLUEFPDM");
                    blueFpdm.InnerText = e[ j ].blueFpdm;
                    FPXX.AppendChild(blueFpdm);
                    sb.Append(blueFpdm.InnerText);

                    XmlElement blueFphm = doc.CreateElement("FPJM");
                    blueFphm.SetAttribute("KEY1", "BLUEFPHM");
                    blueFphm.InnerText = e[ j ].blueFphm;
                    FPXX.AppendChild(blueFphm);
                    sb.Append(blueFphm.InnerText);

                    XmlElement zfsj = doc.CreateElement("FPJM");
                    zfsj.SetAttribute("KEY1", "ZFSJ");
                    DateTime zfsj_dt;
                    // An unparsable zfsj is written explicitly as empty text rather than left
                    // unset.
                    if ( DateTime.TryParse(e [j].zfsj, out zfsj_dt ))
                    {
                        zfsj.InnerText= zfsj_dt.ToString("yyyy年MM月dd日");
                    }
                    else
                    {
                        zfsj.InnerText ="";
                    }

                    FPXX.AppendChild(zfsj);
                    sb.Append(zfsj.InnerText);

                    XmlElement zfsj2 = doc.CreateElement("FPJM");
                    zfsj2.SetAttribute("KEY1", "ZFSJ2");
                    if ( DateTime.TryParse(e [j].zfsj, out zfsj_dt ))
                    {
                        // A parsed value of DateTime.MinValue formats as "00010101" and is written
                        // as empty. Any other date gives its eight digits.
                        if (!zfsj_dt.ToString("yyyyMMdd").Equals("00010101"))
                        {
                            zfsj2.InnerText = zfsj_dt.ToString("yyyyMMdd");
                        }
                        else
                        {
                            zfsj2.InnerText = "";                           
                        }
                    }
                    else
                    {
                        zfsj2.InnerText="";
                    }

                    FPXX.AppendChild(zfsj2);
                    sb.Append(zfsj2.InnerText);

                    // KPR2 repeats the kpr value, so that text enters the signature twice.
                    XmlElement Kpr2 = doc.CreateElement("FPJM");
                    Kpr2.SetAttribute("KEY1", "KPR2");
                    Kpr2.InnerText = e[ j ].kpr;
                    FPXX.AppendChild(Kpr2);
                    sb.Append(Kpr2.InnerText);

                    // This BMBBBH element is always empty. When the setting checked below is on, a
                    // second BMBBBH element with the record's value follows later.
                    XmlElement bmbbbh = doc.CreateElement("FPJM");
                    bmbbbh.SetAttribute("KEY1", "BMBBBH");
                    bmbbbh.InnerText = "";
                    FPXX.AppendChild(bmbbbh);
                    sb.Append(bmbbbh.InnerText);

                    XmlElement gfshJdc = doc.CreateElement("FPJM");
                    gfshJdc.SetAttribute("KEY1", "GFSH");
                    // GFSH gets the record's gfsh only when isNewJdcfp is set. Otherwise it is an
                    // empty element.
                    if ( e[ j ].isNewJdcfp )
                    {
                        gfshJdc.InnerText = e[ j ].gfsh;
                    }
                    FPXX.AppendChild(gfshJdc);
                    sb.Append(gfshJdc.InnerText);

                    XmlElement sign = doc.CreateElement("FPJM");
                    sign.SetAttribute("KEY1", "SIGN");
                    sign.InnerText = e[ j ].sign;
                    FPXX.AppendChild(sign);
                    sb.Append(sign.InnerText);

                    // Only when this runtime setting is on are five more elements written: BMBBBH,
                    // ZYSPMC, SPSMBQH, GYR, SH and GB. Their text also joins the signature, so the
                    // same record signs differently depending on the setting.
                    if ( TaxDeviceConfig.RuntimeSettings.IsLoggingEnabled )
                    {
                        XmlElement bmbb = doc.CreateElement("FPJM");
                        bmbb.SetAttribute("KEY1", "BMBBBH");
                        bmbb.InnerText = e[ j ].bmbbbh;
                        FPXX.AppendChild(bmbb);
                        sb.Append(bmbb.InnerText);

                        XmlElement spmc = doc.CreateElement("FPJM");
                        spmc.SetAttribute("KEY1", "ZYSPMC");
                        spmc.InnerText = e[ j ].zyspmc;
                        FPXX.AppendChild(spmc);
                        sb.Append(spmc.InnerText);

                        // zyspsm is split at its first '*'. The part before the star feeds
                        // SPSMBQH, and the part two characters after it feeds GB.
                        string spJm = e[ j ].zyspsm;
                        int spIndex = spJm.IndexOf( "*" );

                        XmlElement spsmbqh = doc.CreateElement("FPJM");
                        spsmbqh.SetAttribute("KEY1", "SPSMBQH");
                        // Without a '*', both SPSMBQH and GB stay empty.
                        if ( spIndex > -1)
                        {
                            spsmbqh.InnerText = spJm.Substring(0, spIndex);//编码字典号
                        }
                        FPXX.AppendChild(spsmbqh);
                        sb.Append(spsmbqh.InnerText);


                        // A null skr is replaced with an empty string, so the split below finds no
                        // '*' and leaves GYR and SH empty.
                        string Name = e[ j ].skr ?? "";
                        int sIndex = Name.IndexOf( "*" );

                        XmlElement gyr = doc.CreateElement("FPJM");
                        gyr.SetAttribute("KEY1", "GYR");
                        if ( sIndex > -1)
                        {
                            gyr.InnerText =  Name.Substring(0,sIndex);
                        }
                        FPXX.AppendChild(gyr);
                        sb.Append(gyr.InnerText);

                        XmlElement sh = doc.CreateElement("FPJM");
                        sh.SetAttribute("KEY1", "SH");
                        if ( sIndex > -1)
                        {
                            // Skips both the '*' and the character after it; for example,
                            // "abc*-123" gives GYR "abc" and SH "123".
                            sh.InnerText = Name.Substring(sIndex + 2);
                        }
                        FPXX.AppendChild(sh);
                        sb.Append(sh.InnerText);

                        XmlElement gb = doc.CreateElement("FPJM");
                        gb.SetAttribute("KEY1", "GB");
                        if ( spIndex > -1 )
                        {
                            // Uses the same two-character skip as SH, taking the text from two
                            // characters past the '*' in zyspsm.
                            gb.InnerText = spJm.Substring(spIndex + 2);//国别简码
                        }
                        FPXX.AppendChild(gb);
                        sb.Append(gb.InnerText);
                    }
                    // The signature is the MD5 of every earlier field text joined with no
                    // separators, in append order. For example, values "a", "" and "b" hash as
                    // "ab". Its own text is not added to the builder.
                    XmlElement fpxx3 = doc.CreateElement("FPJM");
                    fpxx3.SetAttribute("KEY1", "signature");
                    fpxx3.InnerText =Alritec.Framework.Plugin.Core.Crypto.MD5_Crypt.GetHashString32(sb.ToString());
                    FPXX.AppendChild(fpxx3);
                }
                // Returned only after all records have been written without an exception.
                return doc;
            }
            catch ( Exception ex )
            {
            	// The exception is logged, and control falls through to return null.
            	FileLogger.LogSafe("组成Xml发生异常：" + ex.ToString());
            }
            return null;
        }
    }
}
