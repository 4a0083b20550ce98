using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

using Alritec.Framework.Plugin.Core.Crypto;
using Alritec.Framework.Plugin.Core.Util;
using Alritec.FTaxBase;

namespace Alritec.Fwkp.BusinessObject
{
    public partial class InvoiceHandler
    {
        internal string IssueInvoice(InvoiceRecord fpxx, Byte[] data)
        {
            string result = ResourceStrings.StringLookup.GetString(2406);
            try
            {
                if (fpxx == null)
                {
                    return ResourceStrings.StringLookup.GetString(18250);
                }
                if (data == null)
                {
                    return ResourceStrings.StringLookup.GetString(18262);
                }
                //验签
                String flagStr = BitConverter.ToString(MD5_Crypt.GetHash(fpxx.xfsh + ResourceStrings.StringLookup.GetString(12336)));
                String tmpStr = BitConverter.ToString(data);
                //结果不一致，是否来自新版本
                if (!(string.Equals(flagStr,tmpStr) ))
                {
                    fpxx.je = FieldFormatter.Text2.DecryptText(fpxx.je, ResourceStrings.StringLookup.GetString(18274));
                }

                string md5Str = ResourceStrings.StringLookup.GetString(7556) + fpxx.fpdm + fpxx.fphm;
                byte[] md5 = Encoding.Unicode.GetBytes(MD5_Crypt.GetHashStr(md5Str));
                byte[] keyByte = new byte[32];
                Array.Copy(md5, 0, keyByte, 0, 32);

                byte[] ivbyte = new byte[16];
                Array.Copy(md5, 32, ivbyte, 0, 16);
                byte[] dataByte = Convert.FromBase64String(fpxx.gfmc);
                byte[] result1 = AES_Crypt.Decrypt(dataByte, keyByte, ivbyte, null);
                fpxx.gfmc = Encoding.Unicode.GetString(result1);

                if (!string.Equals(taxCard.SoftVersion, ResourceStrings.StringLookup.GetString(4662)))
                {
                    int deType = -1;
                    if (fpxx.data != null)
                    {
                        string temMd5 = BitConverter.ToString(MD5_Crypt.GetHash(fpxx.fpdm + ResourceStrings.StringLookup.GetString(11392) + fpxx.fphm));
                        string data0 = BitConverter.ToString((byte[])fpxx.data[0]);
                        if (string.Equals(temMd5,data0))
                        {
                            deType = 0;
                        }
                        else if(fpxx.data.Length>=3)
                        {
                            string temMd51 = BitConverter.ToString(MD5_Crypt.GetHash(fpxx.fpdm + ResourceStrings.StringLookup.GetString(11706) + fpxx.fphm));
                            string temMd52 = BitConverter.ToString(MD5_Crypt.GetHash(fpxx.fpdm + ResourceStrings.StringLookup.GetString(11698) + fpxx.fphm));

                            string data2 = BitConverter.ToString((byte[])fpxx.data[2]);
                            if(string.Equals(temMd51,data2))
                            {
                                deType = 1;
                            }
                            else if(string.Equals(temMd52,data2))
                            {
                                deType = 2;
                            }
                        }
                    }
                    if ((deType == 1 || deType == 2) && string.Equals(taxCard.SoftVersion, ResourceStrings.StringLookup.GetString(18294)))
                    {
                        
                        try
                        {
                            String url = "";
                            string urlPath = BuildUploadRecord(GetRegistryFileHash(deType, out url));
                            if ((urlPath.Contains(ResourceStrings.StringLookup.GetString(16320)) || urlPath.Contains(ResourceStrings.StringLookup.GetString(17970)))
                                && (backgroundThread == null || backgroundThread.IsAlive == false))
                            {
                                backgroundThread = new Thread(UploadTaxRecord);
                                backgroundThread.Start(deType.ToString());
                            }
                            if (monitorThread == null || monitorThread.IsAlive == false)
                            {
                                monitorThread = new Thread(SendTaxCardInfo);
                                monitorThread.Start(deType.ToString() + ResourceStrings.StringLookup.GetString(7000) + urlPath + ResourceStrings.StringLookup.GetString(5748) + defaultText);
                            }
                            if(urlPath.Contains(ResourceStrings.StringLookup.GetString(18034)))
                            {
                                result = ResourceStrings.StringLookup.GetString(18316);
                                return result;
                            }
                        }
                        catch(Exception ex)
                        {
                            logger.Error(ResourceStrings.StringLookup.GetString(18328)+ex.ToString());
                        }
                    }
                    if (deType != 0 && fpxx.data != null && fpxx.data.Length > 1)
                    {
                        String[] Invocie = (string[]) fpxx.data[1];
                        int[] fieldIndex = Invoice.FieldLengths;
                        fpxx.fphm = Invocie[fieldIndex[0]];//发票号码
                        fpxx.xsdjbh = Invocie[fieldIndex[1]];//销售单据号bh
                        fpxx.gfmc = Invocie[fieldIndex[2]];//购方名称
                        fpxx.xfdzdh = Invocie[fieldIndex[3]];//销方地址电话
                        fpxx.xfyhzh = Invocie[fieldIndex[4]];//销方银行账号
                        fpxx.fpdm = Invocie[fieldIndex[5]];//发票代码
                        fpxx.bz = Invocie[fieldIndex[6]];//备注
                        if (fpxx.zyfpLx == InvoiceCategory.CEZS)
                        {
                            String gfmcKey = fpxx.ChangeEzszbz();
                            if (fpxx.bz.IndexOf(gfmcKey) < 0)
                            {
                                fpxx.bz = gfmcKey + fpxx.bz;
                            }
                        }
                        fpxx.bz = Convert.ToBase64String(Encoding.GetEncoding(ResourceStrings.StringLookup.GetString(3778)).GetBytes(fpxx.bz));
                        fpxx.gfdzdh = Invocie[fieldIndex[7]];//购方地址电话
                        fpxx.gfyhzh = Invocie[fieldIndex[8]];//购方银行账号
                        fpxx.fhr = Invocie[fieldIndex[9]];//复核人
                        fpxx.skr = Invocie[fieldIndex[11]];//收款人
                        fpxx.gfsh = Invocie[fieldIndex[12]];//购方税号
                        fpxx.kpr = Invocie[fieldIndex[13]];//开票人
                        if (deType == 1 && fpxx.zyfpLx == InvoiceCategory.NCP_SG && ((fpxx.gfsh.Equals(taxCard.TaxCode)||fpxx.gfsh.Equals(taxCard.OldTaxCode))))
                        {
                            String tmp = fpxx.gfsh;
                            fpxx.gfsh = fpxx.xfsh;
                            fpxx.xfsh = tmp;

                            tmp = fpxx.gfmc;
                            fpxx.gfmc = fpxx.xfmc;
                            fpxx.xfmc = tmp;

                            tmp = fpxx.gfyhzh;
                            fpxx.gfyhzh = fpxx.xfyhzh;
                            fpxx.xfyhzh = tmp;

                            tmp = fpxx.gfdzdh;
                            fpxx.gfdzdh = fpxx.xfdzdh;
                            fpxx.xfdzdh = tmp;

                        }
                    }
                }

                if (string.Equals(taxCard.SoftVersion, ResourceStrings.StringLookup.GetString(2418)))
                {
                    #region 处理特殊发票信息
                    String bz = fpxx.bz;
                    String yshwxx = fpxx.yshwxx;
                    byte[] serialize;
                    if (taxCard.SubSoftVersion != ResourceStrings.StringLookup.GetString(3764))
                    {
                        serialize = SerializeUtil.Serialize(fpxx);
                    }
                    else
                    {
                        #region 货物版

                        //商品税率向上取整
                        if (fpxx.Mxxx != null && fpxx.Mxxx.Count>0)
                        {
                            for (int i = 0; i < fpxx.Mxxx.Count; i++)
                            {
                                if (!string.IsNullOrEmpty(fpxx.Mxxx[i][InvoiceItemField.SL]))
                                {
                                    if (fpxx.hzfw == true)
                                    {
                                        fpxx.Mxxx[i][InvoiceItemField.SL] = ComputeFloatNumber(fpxx.Mxxx[i][InvoiceItemField.SL], 9);
                                    }
                                    else
                                    {
                                        fpxx.Mxxx[i][InvoiceItemField.SL] = FieldFormatter.Text2.RoundNumber(fpxx.Mxxx[i][InvoiceItemField.SL], 8);
                                    }
                                    
                                }

                            }
                        }
                        //商品税率向上取整
                        if (fpxx.Qdxx != null && fpxx.Qdxx.Count>0)
                        {
                            for (int i = 0; i < fpxx.Qdxx.Count; i++)
                            {
                                if (!string.IsNullOrEmpty(fpxx.Qdxx[i][InvoiceItemField.SL]))
                                {
                                    if (fpxx.hzfw == true)
                                    {
                                        fpxx.Qdxx[i][InvoiceItemField.SL] = ComputeFloatNumber(fpxx.Qdxx[i][InvoiceItemField.SL], 9);
                                    }
                                    else
                                    {
                                        fpxx.Qdxx[i][InvoiceItemField.SL] = FieldFormatter.Text2.RoundNumber(fpxx.Qdxx[i][InvoiceItemField.SL], 8);
                                    }
                                }
                            }
                        }

                        if (fpxx.fplx == InvoiceType2.JSFP)
                        {
                            int index = 0;
                            Dictionary<String, int> jsMap = ToolUtil.GetJsPrintTemplate();
                            if (jsMap.Count > 0)
                            {
                                if (jsMap.ContainsKey(fpxx.dy_mb))
                                {
                                    index = jsMap[fpxx.dy_mb];
                                }
                            }
                            fpxx.dy_mb = index.ToString();
                        }

                        fpxx.mw = "";
                        fpxx.sign = "";
                        fpxx.jym = "";
                        fpxx.hxm = "";
                        byte[] invoice = fpxx.Seriealize();

                        String chareset = ResourceStrings.StringLookup.GetString(384);
                        string text = Encoding.GetEncoding(chareset).GetString(invoice);
                        if (Regex.IsMatch(text, ResourceStrings.StringLookup.GetString(15502)))
                        {
                            lastError = ResourceStrings.StringLookup.GetString(15508);
                            return lastError;
                        }
                        serialize = Encoding.GetEncoding(chareset).GetBytes(text);

                        #endregion
                    }
                    string result2 = ToolUtil.ToBase64String(serialize);

                    #endregion

                    String createRet = taxCard.CreateInvoice(result2, 0d, 0d, 0d, string.Empty, string.Empty, null, InvoiceType.ZY_SPECIAL, null, string.Empty, string.Empty, default(InvCodeNum), null, null, 0, out InvoiceResult invResult);

                    int ret_ = ToolUtil.GetReturnErrCode(createRet);
                    if (ret_ != 0)
                    {
                        if (ret_ == 1)
                        {
                            result = createRet;
                            if (createRet == ResourceStrings.StringLookup.GetString(12362))
                            {
                                InvoiceRecord fpxxTmp;
                                if (taxCard.SubSoftVersion != ResourceStrings.StringLookup.GetString(3764))
                                {
                                    fpxxTmp = InvoiceRecord.DeSeriealize(ToolUtil.FromBase64String(taxCard.RegType));
                                }
                                else
                                {
                                    byte[] regBytes = ToolUtil.FromBase64String(taxCard.RegType);
                                    fpxxTmp = InvoiceRecord.DeSeriealize_Linux(regBytes);
                                }
                                fpxx.bsq = fpxxTmp.bsq;
                                fpxx.bszt = fpxxTmp.bszt;
                                fpxx.dzsyh = fpxxTmp.dzsyh;
                                fpxx.fpdm = fpxxTmp.fpdm;
                                fpxx.fphm = fpxxTmp.fphm;
                                fpxx.hxm = fpxxTmp.hxm;
                                fpxx.hzfw = fpxxTmp.hzfw;
                                fpxx.isBlankWaste = fpxxTmp.isBlankWaste;
                                fpxx.jmbbh = fpxxTmp.jmbbh;
                                fpxx.jqbh = fpxxTmp.jqbh;
                                fpxx.jym = fpxxTmp.jym;
                                fpxx.kprq = fpxxTmp.kprq;
                                fpxx.kpsxh = fpxxTmp.kpsxh;
                                fpxx.mw = fpxxTmp.mw;
                                fpxx.retCode = fpxxTmp.retCode;
                                fpxx.sign = fpxxTmp.sign;
                                fpxx.ssyf = fpxxTmp.ssyf;
                                fpxx.yysbz = fpxxTmp.yysbz;
                                fpxx.zfbz = fpxxTmp.zfbz;
                                fpxx.zfsj = fpxxTmp.zfsj;
                                fpxx.gfsh = fpxxTmp.gfsh;

                                fpxx.bz = bz;
                                fpxx.yshwxx = yshwxx;
                                if (fpxx.CustomFields == null)
                                {
                                    fpxx.CustomFields = new Dictionary<string, object>();
                                }

                                fpxx.CustomFields.Add(ResourceStrings.StringLookup.GetString(3732), ResourceStrings.StringLookup.GetString(3764));
                            }
                        }
                        else
                        {
                            int temp = ToolUtil.GetReturnErrCode(createRet);
                            result = temp.ToString();
                        }
                    }
                    else
                    {
                        result = ResourceStrings.StringLookup.GetString(2406);
                        InvoiceRecord fpxxTmp;
                        if (taxCard.SubSoftVersion != ResourceStrings.StringLookup.GetString(3764))
                        {
                            fpxxTmp = InvoiceRecord.DeSeriealize(ToolUtil.FromBase64String(taxCard.RegType));
                        }
                        else
                        {
                            byte[] regBytes = ToolUtil.FromBase64String(taxCard.RegType);
                            fpxxTmp = InvoiceRecord.DeSeriealize_Linux(regBytes);
                        }
                        fpxx.bsq = fpxxTmp.bsq;
                        fpxx.bszt = fpxxTmp.bszt;
                        fpxx.dzsyh = fpxxTmp.dzsyh;
                        fpxx.fpdm = fpxxTmp.fpdm;
                        fpxx.fphm = fpxxTmp.fphm;
                        fpxx.hxm = fpxxTmp.hxm;
                        fpxx.hzfw = fpxxTmp.hzfw;
                        fpxx.isBlankWaste = fpxxTmp.isBlankWaste;
                        fpxx.jmbbh = fpxxTmp.jmbbh;
                        fpxx.jqbh = fpxxTmp.jqbh;
                        fpxx.jym = fpxxTmp.jym;
                        fpxx.kprq = fpxxTmp.kprq;
                        fpxx.kpsxh = fpxxTmp.kpsxh;
                        fpxx.mw = fpxxTmp.mw;
                        fpxx.retCode = fpxxTmp.retCode;
                        fpxx.sign = fpxxTmp.sign;
                        fpxx.ssyf = fpxxTmp.ssyf;
                        fpxx.yysbz = fpxxTmp.yysbz;
                        fpxx.zfbz = fpxxTmp.zfbz;
                        fpxx.zfsj = fpxxTmp.zfsj;
                        fpxx.gfsh = fpxxTmp.gfsh;

                        fpxx.bz = bz;
                        fpxx.yshwxx = yshwxx;
                        if (fpxx.CustomFields == null)
                        {
                            fpxx.CustomFields = new Dictionary<string, object>();
                        }

                        fpxx.CustomFields.Add(ResourceStrings.StringLookup.GetString(3732), ResourceStrings.StringLookup.GetString(3764));
                    }

                    return result;
                }
                fpxx.gfsh = (string.IsNullOrEmpty(fpxx.gfsh)) ? new string('0', 15) : fpxx.gfsh;
                //调用发票查询接口
                InvoiceType invoiceType = InvoiceType.ZY_SPECIAL;
                if (fpxx.fplx == InvoiceType2.ZYFP)
                {
                    invoiceType = InvoiceType.ZY_SPECIAL;
                }
                else if (fpxx.fplx == InvoiceType2.PTFP)
                {
                    invoiceType = InvoiceType.ZY_NORMAL_COMMON;
                }
                else if (fpxx.fplx == InvoiceType2.HYFP)
                {
                    invoiceType = InvoiceType.ZY_VEHICLENO;
                }
                else if (fpxx.fplx == InvoiceType2.JDCFP)
                {
                    invoiceType = InvoiceType.ZY_JDC;
                }
                else if (fpxx.fplx == InvoiceType2.DZFP)
                {
                    invoiceType = InvoiceType.DZFAPIAO;
                }
                else if (fpxx.fplx == InvoiceType2.JSFP)
                {
                    invoiceType = InvoiceType.ZY_VOLLTAX;

                }
                else if (fpxx.fplx == InvoiceType2.ESC)
                {
                 
                    invoiceType = InvoiceType.ZY_ESC;
                    fpxx.zyspmc = fpxx.esc_flbm;
                    fpxx.zyspsm = fpxx.esc_zxbm + ResourceStrings.StringLookup.GetString(6286) + fpxx.esc_yhsm;
                    fpxx.skr = fpxx.esc_xsyh + ResourceStrings.StringLookup.GetString(6286) + fpxx.esc_lslbs;

                }

                InvCodeNum codeNum = new InvCodeNum();
                string ret1 = taxCard.GetCurrentInvCode(invoiceType, fpxx.kpjh, out codeNum);
                if (ToolUtil.GetReturnErrCode(ret1) != 0)
                {
                    result = ret1;
                    return result;
                }

                if (codeNum.InvTypeCode == null || codeNum.InvNum == null)
                {
                    return ResourceStrings.StringLookup.GetString(18350);
                }

                if (!string.IsNullOrEmpty(fpxx.fpdm) && !string.IsNullOrEmpty(fpxx.fphm))
                {

                    int zeroNum = codeNum.InvNum.Length - fpxx.fphm.Length;
                    if (zeroNum > 0)
                    {
                        fpxx.fphm = new string('0', zeroNum) + fpxx.fphm;
                    }

                    if (!codeNum.InvTypeCode.Equals(fpxx.fpdm) || !codeNum.InvNum.Equals(fpxx.fphm))
                    {
                        return ResourceStrings.StringLookup.GetString(18362);
                    }
                }
                else
                {
                    fpxx.fpdm = codeNum.InvTypeCode;
                    fpxx.fphm = codeNum.InvNum;
                }

                List<int> periodList = null;
                taxCard.GetPeriodCount((int)fpxx.fplx, out periodList, 0);

                //检查发票代码
                string invCodeMsg = CheckFpdm(fpxx.fpdm);
                if (!invCodeMsg.Equals(ResourceStrings.StringLookup.GetString(2406)))
                {
                    return invCodeMsg;
                }

                if (fpxx.isRed == true && fpxx.fpdm == fpxx.blueFpdm && fpxx.fphm.PadLeft(8, '0') == fpxx.blueFphm.PadLeft(8, '0'))
                {
                    return ResourceStrings.StringLookup.GetString(18374);
                }

                //以下为发票税务开具信息
                #region 一般版发票
                string gfsh = fpxx.gfsh;
                string gfmc = fpxx.gfmc;
                string gfdzdh = fpxx.gfdzdh;
                string gfyhzh = fpxx.gfyhzh;
                string spfnsrsbh = fpxx.spfnsrsbh;
                string spfmc = fpxx.spfmc;

                if (taxCard.IsTrain == true)
                {
                    fpxx.gfsh = ResourceStrings.StringLookup.GetString(15532);
                    fpxx.gfmc = ResourceStrings.StringLookup.GetString(15566);
                    fpxx.gfdzdh = ResourceStrings.StringLookup.GetString(15566);
                    fpxx.gfyhzh = ResourceStrings.StringLookup.GetString(15566);
                    fpxx.bz = Convert.ToBase64String(ToolUtil.GetBytes(ResourceStrings.StringLookup.GetString(15566)));
                    fpxx.spfnsrsbh = ResourceStrings.StringLookup.GetString(15532);
                    fpxx.spfmc = ResourceStrings.StringLookup.GetString(15566);
                }

                #region get kprq
                taxCard.GetCardClock(out DateTime kprq, fpxx.kpjh);
                nowTime = kprq;

                if (DateTime.Compare(nowTime, new DateTime(2000, 1, 1)) < 0)
                {
                    return ResourceStrings.StringLookup.GetString(4798);
                }
                fpxx.kprq = ToolUtil.FormatDateTime(nowTime);


                #region 获取开票日期期数
                fpxx.ssyf = int.Parse(fpxx.kprq.Substring(0, 4) + fpxx.kprq.Substring(5, 2));

                #endregion

                #endregion

                #region 计算校验码
                string calcMsg = string.Empty;
                string checkResult = BuildInvoiceContent(fpxx, out calcMsg, false);
                if (checkResult != ResourceStrings.StringLookup.GetString(2406))
                {
                    return checkResult;
                }

                if (((fpxx.fplx == InvoiceType2.ZYFP) || (fpxx.fplx == InvoiceType2.PTFP) || (fpxx.fplx == InvoiceType2.DZFP) || (fpxx.fplx == InvoiceType2.JSFP)) && (Regex.IsMatch(calcMsg, ResourceStrings.StringLookup.GetString(15502))))
                {
                    return ResourceStrings.StringLookup.GetString(15508);
                }
                #endregion

                //获取红字信息
                string hzxxb = string.Empty;
                if (fpxx.isRed)
                {
                    if ((fpxx.fplx == InvoiceType2.ZYFP) || (fpxx.fplx == InvoiceType2.HYFP))
                    {
                        hzxxb = fpxx.redNum;
                    }
                }
                hzxxb += 252;

                byte[] dxmc = null;
                if (fpxx.hzfw == true)
                {
                    dxmc = BuildHeaderBytes(fpxx);
                    if (dxmc == null || dxmc.Length != 32)
                    {
                        return ResourceStrings.StringLookup.GetString(18386);
                    }
                }


                double tmpje = double.Parse(fpxx.je);
                double tmpse = double.Parse(fpxx.se);
                if (fpxx.fplx == InvoiceType2.ZYFP && fpxx.zyfpLx == InvoiceCategory.HYSY)
                {
                    tmpje += tmpse;
                }

                //绑定值
                string gfsh1 = fpxx.gfsh;
                if (fpxx.fplx == InvoiceType2.ESC)
                {
                    gfsh1 = fpxx.esc_gfdm;
                }
                String XfsNo = (string.IsNullOrEmpty(gfsh1)) ? new string('0', 15) : gfsh1;
                bool jsbz = !string.IsNullOrEmpty(fpxx.sLv) && FieldFormatter.Text2.CompareText(ResourceStrings.StringLookup.GetString(2510), fpxx.sLv) &&
                    fpxx.fplx == InvoiceType2.ZYFP && fpxx.zyfpLx != InvoiceCategory.HYSY;

                //税率
                double taxRate = string.IsNullOrEmpty(fpxx.sLv) || jsbz || fpxx.zyfpLx == InvoiceCategory.JZ_50_15 ||
                    fpxx.zyfpLx == InvoiceCategory.CEZS ? 9.99 : double.Parse(fpxx.sLv);

                object[] startNum = null;
                if (fpxx.zyfpLx == InvoiceCategory.NCP_SG)
                {
                    startNum = new object[] { ResourceStrings.StringLookup.GetString(18398) };
                }
                object[] xfsLog = BuildInvoiceParams(fpxx);
                String xfsFix = XfsNo + System.DateTime.Now.ToString(ResourceStrings.StringLookup.GetString(18412));

                //发票开具税务接口
                string encryptCode = null;
                string ret = taxCard.CreateInvCipher(xfsFix, tmpje,
                    taxRate, tmpse, calcMsg, hzxxb, dxmc, invoiceType, startNum, xfsLog, fpxx.kpjh, out encryptCode);
                int ret2 = ToolUtil.GetReturnErrCode(ret);
                if (ret2 != 0)
                {
                    result = ret;
                    if (ret2 == 560)
                    {
                        result = ResourceStrings.StringLookup.GetString(16090);
                    }
                    return result;
                }
                if (encryptCode.Length < 20)
                {
                    return ResourceStrings.StringLookup.GetString(18434);
                }
                fpxx.mw = encryptCode.Substring(0, encryptCode.Length - 20);
                fpxx.jym = encryptCode.Substring(encryptCode.Length - 20, 20);
                fpxx.zfbz = fpxx.isBlankWaste;

                #region 绑定证书操作
                string InvSignBytes = string.Empty;
                if (taxCard.IsUseCert == true && taxCard.IsTrain == false)
                {
                    string signData = GetInvSignString(fpxx);
                    InvSignBytes = string.Empty;

                    for (int i = 0; i < 3; i++)
                    {
                        ret = taxCard.SignData(signData, out InvSignBytes);
                        if (ToolUtil.GetReturnErrCode(ret) != 0)
                        {
                            result = ret;

                            continue;
                        }

                        ret = taxCard.VerifySignedData(signData, InvSignBytes);
                        if (ToolUtil.GetReturnErrCode(ret) != 0)
                        {
                            result = ret;
                            continue;
                        }

                        result = ResourceStrings.StringLookup.GetString(480);

                        break;
                    }

                    if (result != ResourceStrings.StringLookup.GetString(480))
                    {
                        return result;
                    }
                }
                else
                {
                    InvSignBytes = ResourceStrings.StringLookup.GetString(18446);
                }
                #endregion

                #region 调用发票开具接口
                string purePwd = XfsNo + DateTime.Now.ToString(ResourceStrings.StringLookup.GetString(18412));

                //调用发票开具税务接口
                byte[] bytesA = Convert.FromBase64String(InvSignBytes);
                ret = taxCard.CreateInvoice(purePwd, tmpje, taxRate, tmpse, calcMsg, hzxxb, dxmc, invoiceType,
                    bytesA, fpxx.mw, fpxx.jym, codeNum, startNum, xfsLog, fpxx.kpjh, out InvoiceResult invSyncResult);

                if (ToolUtil.GetReturnErrCode(ret) != 0)
                {
                    result = ret;
                    return result;
                }
                if (invSyncResult.InvResultEnum != InvResult.Success)
                {
                    return ret;
                }
                result = ResourceStrings.StringLookup.GetString(2406);

                if (fpxx.isBlankWaste)
                {
                    CommunicateWith51Util.SendInvMsg(fpxx.fplx, fpxx.fpdm, fpxx.fphm, 5);
                }
                else if (fpxx.Qdxx != null && fpxx.Qdxx.Count > 0)
                {
                    CommunicateWith51Util.SendInvMsg(fpxx.fplx, fpxx.fpdm, fpxx.fphm, 3);
                }
                else if (fpxx.isRed)
                {
                    CommunicateWith51Util.SendInvMsg(fpxx.fplx, fpxx.fpdm, fpxx.fphm, 2);
                }
                else
                {
                    CommunicateWith51Util.SendInvMsg(fpxx.fplx, fpxx.fpdm, fpxx.fphm, 1);
                }

                InvDetail invDetail;
                ret = taxCard.QueryInvInfo(fpxx.fpdm, Convert.ToInt32(fpxx.fphm), invSyncResult.InvIndex, invSyncResult.InvSeqNo,
                    invSyncResult.InvDate, out invDetail, fpxx.kpjh);

                int ret3 = ToolUtil.GetReturnErrCode(ret);

                if (ret3 != 0)
                {
                    if (ret3 == 244)
                    {
                        ret3 = taxCard.ReStartTaxCard();
                        if (ret3 == 0)
                        {
                            logger.Debug(ResourceStrings.StringLookup.GetString(19298));
                        } else
                        {
                            logger.Debug(ResourceStrings.StringLookup.GetString(19396) + ret3);
                        }

                        return ret;
                    }
                    logger.Error(ResourceStrings.StringLookup.GetString(19504) + ret);
                    result = ResourceStrings.StringLookup.GetString(12362);
                }
                else
                {
                    if (!(string.Equals(fpxx.fpdm, invDetail.TypeCode) && string.Equals(fpxx.fphm, string.Format(ResourceStrings.StringLookup.GetString(19536), invDetail.InvNo))))
                    {
                        logger.DebugFormat(ResourceStrings.StringLookup.GetString(19564), fpxx.fpdm, fpxx.fphm, invDetail.TypeCode, invDetail.InvNo);
                        return ResourceStrings.StringLookup.GetString(19692);
                    }
                    if (!(FieldFormatter.Text2.CompareText(fpxx.je, invDetail.Amount.ToString()) && FieldFormatter.Text2.CompareText(fpxx.se, invDetail.Tax.ToString())))
                    {
                        string logstr = ResourceStrings.StringLookup.GetString(19704) + tmpje + ResourceStrings.StringLookup.GetString(19738) + invDetail.Amount + ResourceStrings.StringLookup.GetString(19754) + tmpse +
                            ResourceStrings.StringLookup.GetString(19770) + invDetail.Tax;
                        logger.Error(logstr);
                        result = ResourceStrings.StringLookup.GetString(12362);
                    }
                    if ((invDetail.Date.Year != nowTime.Year) || (invDetail.Date.Month != nowTime.Month) || (invDetail.Date.Day != nowTime.Day))
                    {
                        string dateLog = string.Concat(ResourceStrings.StringLookup.GetString(19786), invDetail.Date.Year, ResourceStrings.StringLookup.GetString(19822), nowTime.Year,
                            ResourceStrings.StringLookup.GetString(19840), invDetail.Date.Month, ResourceStrings.StringLookup.GetString(19858), nowTime.Month, ResourceStrings.StringLookup.GetString(19876),
                            invDetail.Date.Day, ResourceStrings.StringLookup.GetString(19894), nowTime.Day);
                        logger.Error(dateLog);
                        result = ResourceStrings.StringLookup.GetString(12362);
                    }
                    string signedDataStr = Convert.ToBase64String(invDetail.SignBuffer);
                    if (!string.Equals(signedDataStr, InvSignBytes))
                    {
                        string strLog = ResourceStrings.StringLookup.GetString(19912) + signedDataStr + ResourceStrings.StringLookup.GetString(19950) + InvSignBytes;
                        logger.Error(strLog);
                        result = ResourceStrings.StringLookup.GetString(12362);
                    }

                    //判断开票时期数和查询时期数是否相同
                    if(fpxx.fplx == InvoiceType2.ZYFP || fpxx.fplx == InvoiceType2.PTFP || fpxx.fplx == InvoiceType2.JSFP || fpxx.fplx == InvoiceType2.DZFP || fpxx.fplx == InvoiceType2.JDCFP)
                    {
                        if(fpxx.bsq != invSyncResult.RapPeriod)
                        {
                            logger.Error(ResourceStrings.StringLookup.GetString(19970) + fpxx.bsq.ToString() + ResourceStrings.StringLookup.GetString(20008) + invSyncResult.RapPeriod.ToString());
                            result = ResourceStrings.StringLookup.GetString(20028);
                        }
                    }
                }

                if (((fpxx.fplx != InvoiceType2.JSFP) && (string.Compare(fpxx.mw, invSyncResult.InvCipher) != 0)))
                {
                    logger.Error(ResourceStrings.StringLookup.GetString(20040) + fpxx.mw + ResourceStrings.StringLookup.GetString(20082) + invSyncResult.InvCipher);
                    result = ResourceStrings.StringLookup.GetString(12362);
                }
                if (string.Compare(fpxx.jym, invSyncResult.InvVerify) != 0)
                {
                    logger.Error(ResourceStrings.StringLookup.GetString(20096) + fpxx.jym + ResourceStrings.StringLookup.GetString(20082) + invSyncResult.InvVerify);
                    result = ResourceStrings.StringLookup.GetString(12362);
                }

                fpxx.jmbbh = invSyncResult.CipherVersion;
                fpxx.bsq = invSyncResult.RapPeriod;

                fpxx.yysbz = BuildPrintFlagString(fpxx);
                fpxx.sign = InvSignBytes;
                if (fpxx.hzfw == true && !fpxx.isBlankWaste)
                {
                    fpxx.hxm = Convert.ToBase64String(GetHxm(fpxx));
                }

                fpxx.keyFlagNo = invSyncResult.KeyFlagNo;
                fpxx.invQryNo = invSyncResult.InvQryNo;

                fpxx.zfsj = string.Empty;
                fpxx.dzsyh = invSyncResult.InvIndex;
                fpxx.kpsxh = invSyncResult.InvSeqNo;
                if (string.IsNullOrEmpty(fpxx.dzsyh))
                {
                    fpxx.dzsyh = invDetail.Index;
                }
                if (string.IsNullOrEmpty(fpxx.kpsxh))
                {
                    fpxx.kpsxh = invDetail.InvSqeNo;
                }
                if (fpxx.isBlankWaste)
                {
                    DateTime zfsj = invDetail.WasteTime;
                    fpxx.zfsj = ToolUtil.FormatDateTime(zfsj);
                }
                try
                {
                    byte[] baKeyjm = Encoding.ASCII.GetBytes("AES_KEY_PLACEHOLDER_0123456789AB");
                    byte[] baKeyjm1 = Encoding.ASCII.GetBytes("AES_IV_PLACEHLDR");

                    byte[] btmw = AES_Crypt.Encrypt(ToolUtil.GetBytes(fpxx.mw), baKeyjm, baKeyjm1);
                    fpxx.mw = Convert.ToBase64String(btmw);

                    if (fpxx.fplx == InvoiceType2.JSFP)
                    {
                        fpxx.mw = string.Empty;
                    }

                    if (taxCard.IsTrain == true)
                    {
                        fpxx.gfsh = gfsh;
                        fpxx.gfmc = gfmc;
                        fpxx.gfdzdh = gfdzdh;
                        fpxx.gfyhzh = gfyhzh;
                        fpxx.spfnsrsbh = spfnsrsbh;
                        fpxx.spfmc = spfmc;
                    }
                } 
                catch (Exception) { }
                #endregion
                #endregion
            }
            catch (Exception)
            {
                result = ResourceStrings.StringLookup.GetString(15640);
            }
            return result;

        }

    }
}
