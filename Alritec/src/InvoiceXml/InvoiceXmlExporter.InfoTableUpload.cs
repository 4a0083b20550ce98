/*
 * Builds an XML information table for one tax number and invoice code, saves it through
 * DataStorage and renames the saved file to carry its CRC32. ExportInvoiceXml queries invoice
 * records with GetFpInfoDal and writes only the first returned record. Its header fields go under
 * fpsj, and each of its detail items becomes an xsxx_mx element under pub_xsxx_all_queryMx_info.
 * The file is saved before its resolved path is checksummed and renamed, so that order must hold.
 * Failures inside the main try, including a rethrown rename error, are logged rather than passed
 * to the caller.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Alritec.Fwkp.BusinessObject;
using Alritec.Framework.MainForm.UpDown;
using System.Xml;
using Alritec.Framework.Plugin.Core.Crypto;
using Alritec.Framework.Plugin.Core.Util;
using App.Logging;
using App.Storage;
using TaxDeviceConfig;

using Fpxx = Alritec.Fwkp.BusinessObject.InvoiceRecord;
using SPXX = Alritec.Fwkp.BusinessObject.InvoiceItemField;
using ZYFP_LX = Alritec.Fwkp.BusinessObject.InvoiceCategory;
namespace InvoiceXml
{
    internal partial class InvoiceXmlHandler
    {
        /// <summary>
        /// 上传发票数据
        /// </summary>
        /// <param name="departmentcode">税号</param>
        /// <param name="fpdm">发票代码</param>
        public void ExportInvoiceXml(string departmentcode, string fpdm)
        {
            // Work starts only when the trimmed tax number is non-blank and fpdm is not exactly
            // empty; fpdm is not trimmed, so a value of spaces passes. Any other case falls to the
            // final else, which logs an empty-value message.
            if (!(departmentcode.Trim() == "" || fpdm == ""))
            {
                FileLogger.LogMessage("开始信息表上传");
                try
                {
                    GetFpInfoDal fpinfo = new GetFpInfoDal();
                    // The query passes fixed literal flags together with fpdm and departmentcode.
                    // Only element 0 of the result is used below, even when Count is greater than
                    // 1.
                    List<Fpxx> listfpxx = fpinfo.GetFpInfo(
                        "1", "0",
                        UpdateTransMethod.BszAndWbs,
                        fpdm, departmentcode,
                        "1", "");
                    // A null or empty list writes no file and only logs a zero-count message in
                    // the else branch.
                    if (!(listfpxx == null || listfpxx.Count < 1))
                    {
                        FileLogger.LogMessage("开始信息表上传，税号=" + departmentcode + "，发票代码=" + fpdm +"，发票数量=" + listfpxx.Count);
                        //-----------创建xml文档-----------------
                        XmlDocument doc = new XmlDocument();
                        //创建类型声明节点   
                        XmlDeclaration xmldecl;
                        xmldecl = doc.CreateXmlDeclaration("1.0", "UTF-8", "");
                        doc.AppendChild(xmldecl);
                        //创建根节点   
                        FileLogger.LogMessage("创建根节点");
                        // The tree is operation > pub_xsxx_query_info, which holds the fpsj header
                        // and, added later, the pub_xsxx_all_queryMx_info item container as its
                        // sibling.
                        XmlNode root = doc.CreateNode(XmlNodeType.Element, "operation", "");
                        doc.AppendChild(root);
                        XmlNode xsxx = doc.CreateNode(XmlNodeType.Element, "pub_xsxx_query_info", "");
                        root.AppendChild(xsxx);
                        XmlNode fpsjd = doc.CreateNode(XmlNodeType.Element, "fpsj", "");
                        xsxx.AppendChild(fpsjd);
                        FileLogger.LogMessage("--XML节点创建完成");
                        //创建节点   
                        XmlElement fpcj = doc.CreateElement("fpcj");
                        // fpcj is chosen from the first record's category: six categories map to
                        // fixed codes (for example DZZP gives "3"), and any other category leaves
                        // the element empty.
                        if (listfpxx[0].zyfpLx == ZYFP_LX.DZFP)
                        {
                            fpcj.InnerText = "4";
                        }
                        else if (listfpxx[0].zyfpLx == ZYFP_LX.DZZP)
                        {
                            fpcj.InnerText = "3";
                        }
                        else if (listfpxx[0].zyfpLx == ZYFP_LX.JDC)
                        {
                            fpcj.InnerText = "6";
                        }
                        else if (listfpxx[0].zyfpLx == ZYFP_LX.ESC)
                        {
                            fpcj.InnerText = "7";
                        }
                        else if (listfpxx[0].zyfpLx == ZYFP_LX.FLSPXS)
                        {
                            fpcj.InnerText = "2";
                        }
                        else if (listfpxx[0].zyfpLx == ZYFP_LX.DZSYDPSJZP)
                        {
                            fpcj.InnerText = "14";
                        }
                        else
                        {
                            fpcj.InnerText = "";
                        }

                        fpsjd.AppendChild(fpcj);


                        XmlElement yysbz = doc.CreateElement("yysbz");
                        yysbz.InnerText = "0";
                        double rate = 0.00;
                        // A failed parse leaves rate at 0, so it can never match 0.015 below.
                        double.TryParse(listfpxx[0].sLv, out rate);
                        // The character at index 8 of yysbz decides first: "0" gives "0".
                        // Otherwise "1" is written only when sLv parses to exactly 0.015, and any
                        // other rate keeps the default "0". Fewer than nine characters makes
                        // Substring throw, which the outer catch logs.
                        if (listfpxx[0].yysbz.Substring(8, 1) == "0")
                        {
                            yysbz.InnerText = "0";
                        }
                        else if (rate == 0.015)
                        {
                            yysbz.InnerText = "1";
                        }
                        fpsjd.AppendChild(yysbz);
                        


                        XmlElement mainbmbbbh = doc.CreateElement("mainbmbbbh");
                        // mainbmbbbh receives xfsh unless that field holds the literal text
                        // "null", in which case the element is appended empty.
                        if (!listfpxx[0].xfsh.Equals("null"))
                        {
                            FileLogger.LogMessage("----开始信息表上传，税号=" + departmentcode + "，发票代码=" + fpdm + "，XML专票1=" + listfpxx[0].xfsh);
                            mainbmbbbh.InnerText = listfpxx[0].xfsh;
                        }
                        fpsjd.AppendChild(mainbmbbbh);
                        FileLogger.LogMessage("--XML销方传入");
                        // Seller name, address/phone and bank account are copied unchanged from
                        // the first record.
                        XmlElement trailinfo_xf = doc.CreateElement("mainxfmc");
                        trailinfo_xf.InnerText = listfpxx[0].xfmc;
                        fpsjd.AppendChild(trailinfo_xf);
                        XmlElement trailinfo_xfdz = doc.CreateElement("mainxfdh");
                        trailinfo_xfdz.InnerText = listfpxx[0].xfdzdh;
                        fpsjd.AppendChild(trailinfo_xfdz);
                        XmlElement trailinfo_xfyh = doc.CreateElement("mainxfyhzh");
                        trailinfo_xfyh.InnerText = listfpxx[0].xfyhzh;
                        fpsjd.AppendChild(trailinfo_xfyh);

                        XmlElement mainfpqh = doc.CreateElement("mainfpqh");

                        // mainfpqh follows the same rule with gfsh: the literal text "null" leaves
                        // it empty.
                        if (!listfpxx[0].gfsh.Equals("null"))
                        {
                            FileLogger.LogMessage("----开始信息表上传，税号=" + departmentcode + "，发票代码=" + fpdm + "，XML专票2=" + listfpxx[0].gfsh);
                            mainfpqh.InnerText = listfpxx[0].gfsh;
                        }
                        fpsjd.AppendChild(mainfpqh);
                        XmlElement trailinfo_gf = doc.CreateElement("mainghfmc");
                        trailinfo_gf.InnerText = listfpxx[0].gfmc;
                        fpsjd.AppendChild(trailinfo_gf);
                        XmlElement trailinfo_gfdz = doc.CreateElement("mainghfdh");
                        trailinfo_gfdz.InnerText = listfpxx[0].gfdzdh;
                        fpsjd.AppendChild(trailinfo_gfdz);
                        XmlElement trailinfo_gfyh = doc.CreateElement("mainghfyhzh");
                        trailinfo_gfyh.InnerText = listfpxx[0].gfyhzh;
                        fpsjd.AppendChild(trailinfo_gfyh);
                        // billversioncode is added only when RuntimeSettings.IsLoggingEnabled is
                        // true, so the header's element set depends on that setting.
                        if (RuntimeSettings.IsLoggingEnabled)
                        {

                            XmlElement billversioncode = doc.CreateElement("billversioncode");
                            billversioncode.InnerText = listfpxx[0].bmbbbh;
                            fpsjd.AppendChild(billversioncode);

                        }
                        XmlElement trailinfo_kpr = doc.CreateElement("mainkpr");
                        trailinfo_kpr.InnerText = listfpxx[0].kpr;
                        fpsjd.AppendChild(trailinfo_kpr);
                        XmlElement trailinfo_skr = doc.CreateElement("mainskr");
                        trailinfo_skr.InnerText = listfpxx[0].skr;
                        fpsjd.AppendChild(trailinfo_skr);
                        XmlElement trailinfo_fhr = doc.CreateElement("mainfhr");
                        trailinfo_fhr.InnerText = listfpxx[0].fhr;
                        fpsjd.AppendChild(trailinfo_fhr);
                        FileLogger.LogMessage("--发票基本信息传入");

                        // je and se are parsed as doubles, and an unparsable value counts as 0.
                        // The sum is turned into a string and rounded to 2 places, so je "100.5"
                        // and se "13.07" pass "113.57" to RoundDecimalString.
                        double maintTotalJshjVal = 0.00;
                        double.TryParse(listfpxx[0].je, out maintTotalJshjVal);
                        double maintTotalHjseVal = 0.00;
                        double.TryParse(listfpxx[0].se, out maintTotalHjseVal);
                        XmlElement maintTotalJshj = doc.CreateElement("maintotaljshj");
                        maintTotalJshj.InnerText = RoundDecimalString(Convert.ToString(maintTotalJshjVal + maintTotalHjseVal), 2);
                        fpsjd.AppendChild(maintTotalJshj);
                        FileLogger.LogMessage("--价税合计传入");
                        XmlElement maintTotalJe = doc.CreateElement("maintotaljehj");
                        // The amount and tax totals are rounded from the raw record strings, not
                        // from the parsed doubles above.
                        maintTotalJe.InnerText = RoundDecimalString(listfpxx[0].je, 2);
                        fpsjd.AppendChild(maintTotalJe);
                        XmlElement maintTotalSe = doc.CreateElement("maintotalsehj");
                        maintTotalSe.InnerText = RoundDecimalString(listfpxx[0].se, 2);
                        fpsjd.AppendChild(maintTotalSe);
                        XmlElement mainremark = doc.CreateElement("mainremark");
                        // The remark is stored Base64-encoded; it is decoded to bytes and turned
                        // back into text with ToolUtil before being written.
                        byte[] mainremarkbytes = ToolUtil.FromBase64String(listfpxx[0].bz);
                        string mainremarkstring = ToolUtil.GetString(mainremarkbytes);
                        mainremark.InnerText = mainremarkstring;

                        fpsjd.AppendChild(mainremark);

                        XmlElement ystzbs = doc.CreateElement("ystzbs");
                        ystzbs.InnerText = "0";
                        // ystzbs is "1" when zfbz is true and "0" otherwise.
                        if (listfpxx[0].zfbz)
                        {
                            ystzbs.InnerText = "1";
                        }
                        fpsjd.AppendChild(ystzbs);
                        // Machine number, invoice code and invoice number are copied from the
                        // record itself, not from the method arguments.
                        XmlElement trailinfo_jqbh = doc.CreateElement("mainjqbh");
                        trailinfo_jqbh.InnerText = listfpxx[0].jqbh;
                        fpsjd.AppendChild(trailinfo_jqbh);
                        XmlElement trailinfo_jmbb = doc.CreateElement("mainfpdm");
                        trailinfo_jmbb.InnerText = listfpxx[0].fpdm;
                        fpsjd.AppendChild(trailinfo_jmbb);
                        XmlElement trailinfo_djh = doc.CreateElement("mainfphm");
                        trailinfo_djh.InnerText = listfpxx[0].fphm;
                        fpsjd.AppendChild(trailinfo_djh);
                        FileLogger.LogMessage("--jqbh, fplxdm, nsrsbh, djh,传入");

                        XmlElement trailinfo_dkbbm = doc.CreateElement("mainkprq");
                        DateTime fpriqi = new DateTime();
                        // Only year and month are written, as six digits. If kprq cannot be
                        // parsed, fpriqi is DateTime.MinValue and the element reads "000101".
                        DateTime.TryParse(listfpxx[0].kprq, out fpriqi);
                        trailinfo_dkbbm.InnerText = fpriqi.ToString("yyyyMM");
                        fpsjd.AppendChild(trailinfo_dkbbm);
                        XmlElement tmp = doc.CreateElement("mainmw");
                        DateTime stdt = new DateTime(2013, 9, 10, 8, 34, 30);
                        // The whole seconds elapsed since a fixed reference moment, formatted with
                        // "0" (rounded, no decimals), are converted to bytes and encrypted with
                        // AES_Crypt using the inline key and IV arrays. The ciphertext goes to
                        // Get_Print_Dj below.
                        byte[] tmpps = AES_Crypt.Encrypt(ToolUtil.GetBytes((DateTime.Now - stdt).TotalSeconds.ToString("0")),
                        new byte[] {
                                        0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                        0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                        0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                        0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
                                    }, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
                        // With a null item and mode 0, Get_Print_Dj is given the encrypted bytes,
                        // and the code then reads the record's mw field as the result for mainmw.
                        listfpxx[0].Get_Print_Dj(null, 0, tmpps);
                        tmp.InnerText = listfpxx[0].mw;
                        fpsjd.AppendChild(tmp);

                        XmlElement trailinfo_gfjym = doc.CreateElement("mainjym");
                        trailinfo_gfjym.InnerText = listfpxx[0].jym;
                        fpsjd.AppendChild(trailinfo_gfjym);
                        XmlElement trailinfo_dzywbm = doc.CreateElement("mainqdbz");
                        trailinfo_dzywbm.InnerText = "";
                        fpsjd.AppendChild(trailinfo_dzywbm);




                        // The item container is appended to pub_xsxx_query_info after fpsj, so
                        // items follow the header in the output.
                        XmlNode xmxx = doc.CreateNode(XmlNodeType.Element, "pub_xsxx_all_queryMx_info", "");
                        xsxx.AppendChild(xmxx);
                        FileLogger.LogMessage("--开始发票项目信息传入");
                        // Each entry of Mxxx is indexed by SPXX keys, and most values are copied
                        // as strings straight into child elements.
                        for (int i = 0; i < listfpxx[0].Mxxx.Count; i++)
                        {

                            XmlNode mx = doc.CreateNode(XmlNodeType.Element, "xsxx_mx", "");
                            xmxx.AppendChild(mx);
                            // Get_Print_Dj is called per item in mode 1. Its string return is
                            // kept, because the unit price below may be replaced by it.
                            string ErrorInfo = listfpxx[0].Get_Print_Dj(listfpxx[0].Mxxx[i], 1, null);

                            // mainmw is reassigned after each item's call, so its final text is mw
                            // after the last item, or after the mode-0 call when there are no
                            // items.
                            tmp.InnerText = listfpxx[0].mw;

                            //商品税目
                            XmlElement goodsname = doc.CreateElement("mxspmc");
                            goodsname.InnerText =listfpxx[0].Mxxx[i][SPXX.SPMC];
                            mx.AppendChild(goodsname);

                            //商品规格
                            XmlElement goodstype = doc.CreateElement("mxggxh");
                            goodstype.InnerText = listfpxx[0].Mxxx[i][SPXX.GGXH];
                            mx.AppendChild(goodstype);
                            XmlElement goodsunit = doc.CreateElement("mxdw");
                            goodsunit.InnerText = listfpxx[0].Mxxx[i][SPXX.JLDW];

                            mx.AppendChild(goodsunit);
                            XmlElement goodsnum = doc.CreateElement("mxsl");
                            goodsnum.InnerText = listfpxx[0].Mxxx[i][SPXX.SL];

                            mx.AppendChild(goodsnum);
                            XmlElement goodsprice = doc.CreateElement("mxdj");
                            goodsprice.InnerText = listfpxx[0].Mxxx[i][SPXX.DJ];
                            // When HSJBZ is "1", the DJ value is replaced by the string
                            // Get_Print_Dj returned for this item.
                            if (listfpxx[0].Mxxx[i][SPXX.HSJBZ].Equals("1"))
                            {
                                goodsprice.InnerText = ErrorInfo;
                            }
                            mx.AppendChild(goodsprice);
                            XmlElement moneyinfo = doc.CreateElement("mxje");
                            // Amount and tax are rounded to 2 places; quantity and tax rate are
                            // written as stored, without rounding.
                            moneyinfo.InnerText = RoundDecimalString(listfpxx[0].Mxxx[i][SPXX.JE], 2);

                            mx.AppendChild(moneyinfo);
                            XmlElement taxrate = doc.CreateElement("mxsl1");
                            taxrate.InnerText = listfpxx[0].Mxxx[i][SPXX.SLV];
                            mx.AppendChild(taxrate);
                            XmlElement tax = doc.CreateElement("mxse");
                            tax.InnerText = RoundDecimalString(listfpxx[0].Mxxx[i][SPXX.SE], 2);

                            mx.AppendChild(tax);
                            // As in the header, these extra item elements appear only when
                            // IsLoggingEnabled is true.
                            if (RuntimeSettings.IsLoggingEnabled)
                            {
                                XmlElement billversioncode = doc.CreateElement("mxspbm");
                                billversioncode.InnerText = listfpxx[0].Mxxx[i][SPXX.FLBM];
                                mx.AppendChild(billversioncode);

                                XmlElement mx_flag = doc.CreateElement("mxflag");
                                mx_flag.InnerText = listfpxx[0].Mxxx[i][SPXX.FLAG];
                                mx.AppendChild(mx_flag);

                                //明细栏次
                                XmlElement mxlc = doc.CreateElement("mxlc");
                                // LC is the one item field checked for null: null gives an empty
                                // element, and anything else is written through ToString.
                                if (listfpxx[0].Mxxx[i][SPXX.LC] == null)
                                {
                                    mxlc.InnerText = "";
                                }
                                else
                                {
                                    mxlc.InnerText = listfpxx[0].Mxxx[i][SPXX.LC].ToString();
                                }
                                mx.AppendChild(mxlc);



                                XmlElement bottomline = doc.CreateElement("FPHXZ");
                                bottomline.InnerText = listfpxx[0].Mxxx[i][SPXX.FPHXZ];
                                mx.AppendChild(bottomline);
                                XmlElement packetinfo = doc.CreateElement("zkh");
                                packetinfo.InnerText = listfpxx[0].Mxxx[i][SPXX.ZKH];
                                mx.AppendChild(packetinfo);
                            }
                        }

                        FileLogger.LogMessage("--信息表XML整体生成处理--开始 ");
                        // The name joins tax number, invoice code, a fixed literal segment and a
                        // timestamp. "H" is an unpadded hour, so the name length varies (hour 9
                        // gives one digit, hour 19 gives two).
                        string filetemp = departmentcode + "-" + fpdm + "-@@@@@@@@@@@-" + DateTime.Now.ToString("yyyyMMddHmmss")
                                                   + ".xml";

                        DataStorage.SaveXmlToData(doc, filetemp);
                        // ResolvePath gives the full path of the saved file; an empty result skips
                        // the CRC rename and leaves the file under its first name.
                        string sSignFile = DataStorage.ResolvePath(filetemp);
                        if (sSignFile != "")
                        {
                            try
                            {
                                // The CRC32 is computed over the bytes already saved to disk, so
                                // it must run after SaveXmlToData.
                                uint filecrc = Alritec.Framework.Plugin.Core.Crypto.Crc32.GetFileCRC32(sSignFile);
                                // Hex is uppercase with no leading zeros: a CRC of 0x0A1B2C3D
                                // gives "A1B2C3D".
                                string filecrcHex = Convert.ToString((long)filecrc, 16).ToUpper();
                                // Replace acts on each ".xml" in the full path, not only the
                                // extension, inserting "-" and the CRC before it.
                                string newfilepath = sSignFile.Replace(".xml", "-" + filecrcHex + ".xml");
//====更改XML文件名格式====================
                                File.Move(sSignFile, newfilepath);
                            }
                            catch (Exception e)
                            {
                                // The rename error is logged and rethrown; the outer catch logs it
                                // again, so it does not reach the caller.
                                FileLogger.LogSafe("修改XML文件名失败" + e.ToString());
                                throw e;
                            }
                        }
                    }
                    else
                    {
                        // This is reached when the query returned null or no records.
                        FileLogger.LogSafe("税号" + departmentcode + "获取税控服务器上传参数失败发票代码" + fpdm + "待上传" + "发票数量 0");
                    }
                }
                catch (Exception e)
                {
                    // Any exception from the query, XML building, saving or renaming ends here and
                    // is logged with its details.
                    FileLogger.LogSafe("税号" + departmentcode + "获取税控服务器上传参数失败发票代码" + fpdm + "待上传" + " 详细 " + e.ToString());
                }
            }
            else
            {
                // This is reached when the tax number is blank or the invoice code is empty.
                FileLogger.LogSafe("税号" + departmentcode + "获取税控服务器上传参数失败发票代码" + fpdm + "待上传" + " 空值 ");
            }
        }
    }
}
