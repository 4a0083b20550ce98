/*
 * Turns a list of invoice records into one XML document declared as gb2312: a business root
 * holding a Head element whose first children are three header codes read from handler fields,
 * followed by one Fpsjxx element per invoice. For each invoice, fields are copied or derived
 * (status code, sign-based amount class, formatted dates, rounded totals), then each item line
 * becomes an fpmx element under fpmxs. Amounts and prices go through RoundDecimalString. A runtime
 * flag adds optional elements at both levels.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Alritec.Fwkp.BusinessObject;
using Alritec.Framework.Plugin.Core.Crypto;
using Alritec.Framework.Plugin.Core.Util;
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
		/// <summary>
		/// Builds one XML document for all given invoices: a Head element with the header codes,
		/// then one Fpsjxx element per invoice, each holding its item lines under fpmxs. A build
		/// that fails part way is logged and thrown on, so no partial document is returned.
		/// </summary>
		private XmlDocument BuildInvoiceXml(List<Fpxx> invoices)
		{
			XmlDocument xmlDocument = new XmlDocument();
			XmlDocument result;
			// A null or empty list skips all building and returns a bare XmlDocument with no
			// declaration and no root element, so callers get a document either way and must not
			// assume a business node exists.
			bool hasInvoices = invoices != null && invoices.Count >= 1;
			if (hasInvoices)
			{
				try
				{
					// The declaration must be appended before the root element, because
					// XmlDocument allows it only as the first node.
					XmlDeclaration declaration = xmlDocument.CreateXmlDeclaration("1.0", "gb2312", "");
					xmlDocument.AppendChild(declaration);
					XmlNode businessNode = xmlDocument.CreateNode(XmlNodeType.Element, "business", "");
					xmlDocument.AppendChild(businessNode);
					XmlNode headNode = xmlDocument.CreateNode(XmlNodeType.Element, "Head", "");
					businessNode.AppendChild(headNode);
					// The three header codes come from handler fields, so they are the same for
					// every invoice in the batch and must be set before this method is called.
					XmlNode invoiceTypeNode = xmlDocument.CreateNode(XmlNodeType.Element, "fplxdm", "");
					invoiceTypeNode.InnerText = this.firstValue;
					headNode.AppendChild(invoiceTypeNode);
					XmlNode machineNode = xmlDocument.CreateNode(XmlNodeType.Element, "kplx", "");
					machineNode.InnerText = this.billingMachineNumber;
					headNode.AppendChild(machineNode);
					XmlNode taxNumberNode = xmlDocument.CreateNode(XmlNodeType.Element, "nsrsbh", "");
					taxNumberNode.InnerText = this.branchCode;
					headNode.AppendChild(taxNumberNode);
					for (int i = 0; i < invoices.Count; i++)
					{
						Fpxx fpxx = invoices[i];
						// Each Fpsjxx is appended under Head, not under business, so Head holds
						// both the header codes and all invoice records.
						XmlNode invoiceNode = xmlDocument.CreateNode(XmlNodeType.Element, "Fpsjxx", "");
						headNode.AppendChild(invoiceNode);
						// Works out the seconds elapsed since a fixed baseline time, turns that
						// number into text and then bytes, and encrypts it. The result goes to
						// Get_Print_Dj with a null line. The call's return value is not used here.
						DateTime baseTime = new DateTime(2013, 9, 10, 8, 34, 30);
						byte[] encryptedTimestamp = AES_Crypt.Encrypt(ToolUtil.GetBytes((DateTime.Now - baseTime).TotalSeconds.ToString()), new byte[32], new byte[16]);
						fpxx.Get_Print_Dj(null, 1, encryptedTimestamp);
						// When this runtime flag is set, bmbbbh is written. The same flag later
						// adds the descriptive fields of each item line.
						bool settingEnabled = RuntimeSettings.IsLoggingEnabled;
						if (settingEnabled)
						{
							XmlElement bmbbbhElement = xmlDocument.CreateElement("bmbbbh");
							bmbbbhElement.InnerText = fpxx.bmbbbh;
							invoiceNode.AppendChild(bmbbbhElement);
						}
						XmlElement printSysElement = xmlDocument.CreateElement("PrintSys");
						printSysElement.InnerText = "NNPrinter";
						invoiceNode.AppendChild(printSysElement);
						XmlElement fpdmElement = xmlDocument.CreateElement("fpdm");
						fpdmElement.InnerText = fpxx.fpdm;
						invoiceNode.AppendChild(fpdmElement);
						XmlElement fphmElement = xmlDocument.CreateElement("fphm");
						fphmElement.InnerText = fpxx.fphm;
						invoiceNode.AppendChild(fphmElement);
						XmlElement zfbzElement = xmlDocument.CreateElement("zfbz");
						// Maps the invoice category to a status code: ZPHZFKPXE gives "3",
						// ZPHZTKPXE "4", HT or HT_ZRDW "2", CPY "5". Any other category leaves the
						// element empty.
						if (fpxx.zyfpLx == ZYFP_LX.ZPHZFKPXE)
						{
							zfbzElement.InnerText = "3";
						}
						else if (fpxx.zyfpLx == ZYFP_LX.ZPHZTKPXE)
						{
							zfbzElement.InnerText = "4";
						}
						else if (fpxx.zyfpLx == ZYFP_LX.HT || fpxx.zyfpLx == ZYFP_LX.HT_ZRDW)
						{
							zfbzElement.InnerText = "2";
						}
						else if (fpxx.zyfpLx == ZYFP_LX.CPY)
						{
							zfbzElement.InnerText = "5";
						}
						else
						{
							zfbzElement.InnerText = "";
						}
						invoiceNode.AppendChild(zfbzElement);
						XmlElement hjjeElement = xmlDocument.CreateElement("hjje");
						// Sorts the invoice by the sign of je and the zfbz flag. For example, je
						// "-50" with zfbz false gives "normalBlue", and with zfbz true gives
						// "blueRed". If je is zero and zfbz is false, or je does not parse
						// (TryParse then yields 0), no branch matches and the element stays empty.
						double dRes = 0.0;
						double.TryParse(fpxx.je, out dRes);
						if (dRes > 0.0 && !fpxx.zfbz)
						{
							hjjeElement.InnerText = "normal";
						}
						else if (dRes < 0.0 && !fpxx.zfbz)
						{
							hjjeElement.InnerText = "normalBlue";
						}
						else if (dRes == 0.0 && fpxx.zfbz)
						{
							hjjeElement.InnerText = "zero";
						}
						else if (dRes > 0.0 && fpxx.zfbz)
						{
							hjjeElement.InnerText = "normalRed";
						}
						else if (dRes < 0.0 && fpxx.zfbz)
						{
							hjjeElement.InnerText = "blueRed";
						}
						invoiceNode.AppendChild(hjjeElement);
						XmlElement sfzElement = xmlDocument.CreateElement("export_sfz");
						if (fpxx.zfbz)
						{
							sfzElement.InnerText = "true";
						}
						else
						{
							sfzElement.InnerText = "false";
						}
						invoiceNode.AppendChild(sfzElement);
						XmlElement mwElement = xmlDocument.CreateElement("js_sl");
						mwElement.InnerText = fpxx.mw;
						invoiceNode.AppendChild(mwElement);
						XmlElement xfshElement = xmlDocument.CreateElement("xfsh");
						xfshElement.InnerText = fpxx.xfsh;
						invoiceNode.AppendChild(xfshElement);
						XmlElement xfmcElement = xmlDocument.CreateElement("xfmc");
						xfmcElement.InnerText = fpxx.xfmc;
						invoiceNode.AppendChild(xfmcElement);
						XmlElement xfdzdhElement = xmlDocument.CreateElement("xfdzdh");
						xfdzdhElement.InnerText = fpxx.xfdzdh;
						invoiceNode.AppendChild(xfdzdhElement);
						XmlElement xfyhzhElement = xmlDocument.CreateElement("xfyhzh");
						xfyhzhElement.InnerText = fpxx.xfyhzh;
						invoiceNode.AppendChild(xfyhzhElement);
						XmlElement gfshElement = xmlDocument.CreateElement("gfsh");
						gfshElement.InnerText = fpxx.gfsh;
						invoiceNode.AppendChild(gfshElement);
						XmlElement gfmcElement = xmlDocument.CreateElement("gfmc");
						gfmcElement.InnerText = fpxx.gfmc;
						invoiceNode.AppendChild(gfmcElement);
						XmlElement gfdzdhElement = xmlDocument.CreateElement("gfdzdh");
						gfdzdhElement.InnerText = fpxx.gfdzdh;
						invoiceNode.AppendChild(gfdzdhElement);
						XmlElement gfyhzhElement = xmlDocument.CreateElement("gfyhzh");
						gfyhzhElement.InnerText = fpxx.gfyhzh;
						invoiceNode.AppendChild(gfyhzhElement);
						XmlElement kpsjElement = xmlDocument.CreateElement("kpsj");
						DateTime dateTime;
						// kprq is parsed twice, once for each format. If it does not parse, both
						// kpsj and kpsj2 are appended empty. kpsj carries date, time and
						// milliseconds, with the milliseconds after a space. kpsj2 carries only a
						// Chinese-style year-month-day date.
						if (DateTime.TryParse(fpxx.kprq, out dateTime))
						{
							kpsjElement.InnerText = dateTime.ToString("yyyy-MM-dd HH:mm:ss fff");
						}
						invoiceNode.AppendChild(kpsjElement);
						XmlElement kpsj2Element = xmlDocument.CreateElement("kpsj2");
						if (DateTime.TryParse(fpxx.kprq, out dateTime))
						{
							kpsj2Element.InnerText = dateTime.ToString("yyyy年MM月dd日");
						}
						invoiceNode.AppendChild(kpsj2Element);
						XmlElement sysjElement = xmlDocument.CreateElement("export_sysj");
						DateTime dateTime2;
						// Same pattern as the issue date, applied to zfsj: a text that does not
						// parse leaves both elements empty.
						if (DateTime.TryParse(fpxx.zfsj, out dateTime2))
						{
							sysjElement.InnerText = dateTime2.ToString("yyyy-MM-dd HH:mm:ss fff");
						}
						invoiceNode.AppendChild(sysjElement);
						XmlElement szjeElement = xmlDocument.CreateElement("export_szje");
						if (DateTime.TryParse(fpxx.zfsj, out dateTime2))
						{
							szjeElement.InnerText = dateTime2.ToString("yyyy年MM月dd日");
						}
						invoiceNode.AppendChild(szjeElement);
						XmlElement jeElement = xmlDocument.CreateElement("je");
						// je and se are rounded to 2 decimals from their own strings. hj is
						// computed separately from the parsed numbers below.
						jeElement.InnerText = RoundDecimalString(fpxx.je, 2);
						invoiceNode.AppendChild(jeElement);
						XmlElement seElement = xmlDocument.CreateElement("se");
						seElement.InnerText = RoundDecimalString(fpxx.se, 2);
						invoiceNode.AppendChild(seElement);
						double dRes2 = 0.0;
						double dRes3 = 0.0;
						XmlElement hjElement = xmlDocument.CreateElement("hj");
						// Any text that does not parse counts as 0 in the total. For example, je
						// "100" and se "13" give the sum 113, while je "100" and se "abc" give
						// 100. The sum is turned back into a string and rounded to 2 decimals.
						bool jeInvalid = !double.TryParse(fpxx.je, out dRes2);
						if (jeInvalid)
						{
							dRes2 = 0.0;
						}
						bool seInvalid = !double.TryParse(fpxx.se, out dRes3);
						if (seInvalid)
						{
							dRes3 = 0.0;
						}
						hjElement.InnerText = RoundDecimalString(Convert.ToString(dRes2 + dRes3), 2);
						invoiceNode.AppendChild(hjElement);
						XmlElement bzElement = xmlDocument.CreateElement("bz");
						bzElement.InnerText = fpxx.bz;
						invoiceNode.AppendChild(bzElement);
						XmlElement userElement = xmlDocument.CreateElement("export_user");
						userElement.InnerText = fpxx.kpr;
						invoiceNode.AppendChild(userElement);
						XmlElement skrElement = xmlDocument.CreateElement("skr");
						skrElement.InnerText = fpxx.skr;
						invoiceNode.AppendChild(skrElement);
						XmlElement fhrElement = xmlDocument.CreateElement("fhr");
						fhrElement.InnerText = fpxx.fhr;
						invoiceNode.AppendChild(fhrElement);
						XmlElement creditNumElement = xmlDocument.CreateElement("creditNum");
						// Plain invoices of type ZYFP_PTFP get an empty creditNum. Every other
						// type carries redNum.
						bool isPlainInvoice = fpxx.fplx == FPLX.ZYFP_PTFP;
						if (isPlainInvoice)
						{
							creditNumElement.InnerText = "";
						}
						else
						{
							creditNumElement.InnerText = fpxx.redNum;
						}
						invoiceNode.AppendChild(creditNumElement);
						XmlElement jymElement = xmlDocument.CreateElement("jym");
						jymElement.InnerText = fpxx.jym;
						invoiceNode.AppendChild(jymElement);
						XmlElement blueFpdmElement = xmlDocument.CreateElement("blueFpdm");
						blueFpdmElement.InnerText = fpxx.blueFpdm;
						invoiceNode.AppendChild(blueFpdmElement);
						XmlElement blueFphmElement = xmlDocument.CreateElement("blueFphm");
						blueFphmElement.InnerText = fpxx.blueFphm;
						invoiceNode.AppendChild(blueFphmElement);
						XmlElement dkqyshElement = xmlDocument.CreateElement("dkqysh");
						dkqyshElement.InnerText = fpxx.dkqysh;
						invoiceNode.AppendChild(dkqyshElement);
						XmlElement dkqymcElement = xmlDocument.CreateElement("dkqymc");
						dkqymcElement.InnerText = fpxx.dkqymc;
						invoiceNode.AppendChild(dkqymcElement);
						XmlNode detailsNode = xmlDocument.CreateNode(XmlNodeType.Element, "fpmxs", "");
						invoiceNode.AppendChild(detailsNode);
						// fpmxs is always appended, even when there are no item lines, so each
						// invoice record has the element, possibly empty.
						bool hasDetails = fpxx.Mxxx != null && fpxx.Mxxx.Count > 0;
						if (hasDetails)
						{
							int j = 0;
							while (j < fpxx.Mxxx.Count)
							{
								XmlNode detailNode = xmlDocument.CreateNode(XmlNodeType.Element, "fpmx", "");
								detailsNode.AppendChild(detailNode);
								// DJ is read directly without a ContainsKey check, as are FPHXZ,
								// HSJBZ and the JE and SE keys used for the line total. Each line
								// is therefore expected to carry these keys. roundStringValue is
								// the price Get_Print_Dj returns for this line.
								string str = fpxx.Mxxx[j][SPXX.DJ];
								string roundStringValue = fpxx.Get_Print_Dj(fpxx.Mxxx[j], 1, null);
								XmlElement fphxzElement = xmlDocument.CreateElement("fphxz");
								fphxzElement.InnerText = fpxx.Mxxx[j][SPXX.FPHXZ];
								detailNode.AppendChild(fphxzElement);
								bool lineSettingEnabled = RuntimeSettings.IsLoggingEnabled;
								if (lineSettingEnabled)
								{
									XmlElement spmcElement = xmlDocument.CreateElement("spmc");
									spmcElement.InnerText = fpxx.Mxxx[j][SPXX.SPMC];
									detailNode.AppendChild(spmcElement);
									XmlElement spsmElement = xmlDocument.CreateElement("spsm");
									spsmElement.InnerText = fpxx.Mxxx[j][SPXX.SPSM];
									detailNode.AppendChild(spsmElement);
									XmlElement jldwElement = xmlDocument.CreateElement("jldw");
									// A null unit is written as an empty string instead of calling
									// ToString on it.
									bool unitMissing = fpxx.Mxxx[j][SPXX.JLDW] == null;
									if (unitMissing)
									{
										jldwElement.InnerText = "";
									}
									else
									{
										jldwElement.InnerText = fpxx.Mxxx[j][SPXX.JLDW].ToString();
									}
									detailNode.AppendChild(jldwElement);
									XmlElement ggxhElement = xmlDocument.CreateElement("ggxh");
									ggxhElement.InnerText = fpxx.Mxxx[j][SPXX.GGXH];
									detailNode.AppendChild(ggxhElement);
									XmlElement sphxzElement = xmlDocument.CreateElement("sphxz");
									sphxzElement.InnerText = fpxx.Mxxx[j][SPXX.SPHXZ];
									detailNode.AppendChild(sphxzElement);
								}
								// For xh, je, slv, se, sl, slvmc and fpsm, a missing key still
								// appends the element, just with no text. The output shape
								// therefore stays the same from line to line.
								XmlElement xhElement = xmlDocument.CreateElement("xh");
								bool hasXh = fpxx.Mxxx[j].ContainsKey(SPXX.XH);
								if (hasXh)
								{
									xhElement.InnerText = fpxx.Mxxx[j][SPXX.XH];
								}
								detailNode.AppendChild(xhElement);
								XmlElement lineJeElement = xmlDocument.CreateElement("je");
								bool hasJe = fpxx.Mxxx[j].ContainsKey(SPXX.JE);
								if (hasJe)
								{
									lineJeElement.InnerText = RoundDecimalString(fpxx.Mxxx[j][SPXX.JE], 2);
								}
								detailNode.AppendChild(lineJeElement);
								XmlElement slvElement = xmlDocument.CreateElement("slv");
								bool hasSlv = fpxx.Mxxx[j].ContainsKey(SPXX.SLV);
								if (hasSlv)
								{
									slvElement.InnerText = fpxx.Mxxx[j][SPXX.SLV];
								}
								detailNode.AppendChild(slvElement);
								XmlElement lineSeElement = xmlDocument.CreateElement("se");
								bool hasSe = fpxx.Mxxx[j].ContainsKey(SPXX.SE);
								if (hasSe)
								{
									lineSeElement.InnerText = RoundDecimalString(fpxx.Mxxx[j][SPXX.SE], 2);
								}
								detailNode.AppendChild(lineSeElement);
								// The line total is built like the invoice total: values that do
								// not parse count as 0, and the sum is rounded to 2 decimals.
								double lineJe = 0.0;
								double.TryParse(fpxx.Mxxx[j][SPXX.JE], out lineJe);
								double lineSe = 0.0;
								double.TryParse(fpxx.Mxxx[j][SPXX.SE], out lineSe);
								XmlElement lineHjjeElement = xmlDocument.CreateElement("hjje");
								lineHjjeElement.InnerText = RoundDecimalString(Convert.ToString(lineJe + lineSe), 2);
								detailNode.AppendChild(lineHjjeElement);
								XmlElement djElement = xmlDocument.CreateElement("dj");
								// When HSJBZ is "2", dj takes the raw DJ value and lslvbs takes
								// the Get_Print_Dj value. Otherwise the two are swapped. Both are
								// rounded to 8 decimals.
								bool isFlagTwo = fpxx.Mxxx[j][SPXX.HSJBZ].Equals("2");
								if (isFlagTwo)
								{
									djElement.InnerText = RoundDecimalString(str, 8);
								}
								else
								{
									djElement.InnerText = RoundDecimalString(roundStringValue, 8);
								}
								detailNode.AppendChild(djElement);
								XmlElement slElement = xmlDocument.CreateElement("sl");
								bool hasSl = fpxx.Mxxx[j].ContainsKey(SPXX.SL);
								if (hasSl)
								{
									slElement.InnerText = RoundDecimalString(fpxx.Mxxx[j][SPXX.SL], 8);
								}
								detailNode.AppendChild(slElement);
								XmlElement lslvbsElement = xmlDocument.CreateElement("lslvbs");
								// Must use the same HSJBZ test as dj so that the two elements
								// always hold opposite sources.
								bool isFlagTwoAgain = fpxx.Mxxx[j][SPXX.HSJBZ].Equals("2");
								if (isFlagTwoAgain)
								{
									lslvbsElement.InnerText = RoundDecimalString(roundStringValue, 8);
								}
								else
								{
									lslvbsElement.InnerText = RoundDecimalString(str, 8);
								}
								detailNode.AppendChild(lslvbsElement);
								XmlElement slvmcElement = xmlDocument.CreateElement("slvmc");
								bool hasSlvmc = fpxx.Mxxx[j].ContainsKey(SPXX.SLVMC);
								if (hasSlvmc)
								{
									slvmcElement.InnerText = fpxx.Mxxx[j][SPXX.SLVMC];
								}
								detailNode.AppendChild(slvmcElement);
								XmlElement fpsmElement = xmlDocument.CreateElement("fpsm");
								bool hasFpsm = fpxx.Mxxx[j].ContainsKey(SPXX.FPSM);
								if (hasFpsm)
								{
									fpsmElement.InnerText = fpxx.Mxxx[j][SPXX.FPSM];
								}
								detailNode.AppendChild(fpsmElement);
								j++;
							}
						}
						// sign is appended last, after all item lines, so it closes each Fpsjxx
						// element.
						XmlElement signElement = xmlDocument.CreateElement("sign");
						signElement.InnerText = fpxx.sign;
						invoiceNode.AppendChild(signElement);
					}
				}
				catch (Exception ex)
				{
					// The full exception text is logged with a prefix. The bare throw then
					// rethrows the exception with its stack trace, so the caller never receives a
					// half-built document.
					FileLogger.LogMessage("生成发票查验Xml 异常:" + ex.ToString());
					throw;
				}
				result = xmlDocument;
			}
			else
			{
				result = xmlDocument;
			}
			return result;
		}
	}
}
