/*
 * Builds one month's invoice statistics for one invoice type. It reads invoice records from the
 * tax card and tallies each into the InvAmountTaxStati bucket that TaxStatisData.InvTypeStatData
 * returns for the record's own InvType. When cardInfoFlagged is set, records are loaded area by
 * area through GetInvStockCount and GetStockInvCount; otherwise they are loaded in one batch
 * through GetInvCount. Either way, each record is then fetched by index with GetInvoiceDetail, and
 * LastErrorCode is checked after these card calls. Per record, the code updates the positive,
 * negative and cancelled counters, parses a rate list from the decoded OldTypeCode, routes each
 * rate entry to a per-rate AmountTax bucket, and recomputes the Total bucket. Stock figures from
 * AcqTaxHistStaticsInfo are merged in by position at the end.
 */
using System;
using System.Text;
using System.Windows.Forms;

using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using Newtonsoft.Json;


namespace Alritec.FTaxBase
{
	public partial class TaxCard
	{

		#region 数据分析统计

		/// <summary>
		/// 月数据统计
		/// </summary>
		/// <param name="invType">类型</param>
		/// <param name="month">月份</param>
		/// <param name="taxPeriod">税款期</param>
		public TaxStatisData GetMonthStatistics(int invType, int month, int taxPeriod)
		{
			// Running sum of the record counts the card reports. It feeds only the summary log
			// lines, never the returned statistics.
			long lPeriodAllInv = 0;
		
			// Every exception from here on, including the month check below, is logged by the
			// catch at the end and rethrown unchanged.
			try
			{
				AppLogger.TraceLog.Debug("[GetTaxData]>>int_8:" + invType + ",int_9:" + month + ",int_10:" + taxPeriod);
				// Only months 1 to 12 are accepted. For example, 0 or 13 throws ArgumentException
				// before any card call is made.
				if ((month > 12) || (month < 1))
				{
					throw new System.ArgumentException("无效月份");
				}

				int lYear = this.SysYear;
				// Accumulator for the whole call. Buckets come from InvTypeStatData, so records of
				// different InvType values land in different entries of this collection.
				TaxStatisData lTaxStatisData = new TaxStatisData();

				taxPeriod.ToString();


				// Chooses between the per-area load below and the single batch load in the else
				// branch. Both branches share the same parsing and totalling steps.
				if(this.cardInfoFlagged)
				{
					AppLogger.TraceLog.Info("查询发票库库存卷数");
					// Number of storage areas to walk for this type and month. LastErrorCode is
					// read right after, so it must reflect this call.
					int lTotalStockNum = GetInvStockCount(invType, month);
					// With an error or zero areas, the area loop is skipped entirely, but the
					// summary line after the loop is still logged, with a count of 0.
					if ((this.LastErrorCode == 0) && (lTotalStockNum > 0))
					{
						AppLogger.TraceLog.Debug(string.Format("获取指定时间段内的发票数量.{0}-{1} {2}张", invType, month, lTotalStockNum));
						for (int lStockRow = 0; lStockRow < lTotalStockNum; ++lStockRow)
						{
							// Loads one area, passing the same row as both start and end. The
							// count is added to the running sum before the error check, so an area
							// whose load failed still contributes whatever value was returned.
							long lMonthInv = this.GetStockInvCount(invType, month, lStockRow, lStockRow);
							lPeriodAllInv += lMonthInv;

							// If loading this area set an error, the area is passed over with no
							// data, and the loop goes on to the next area.
							if (this.LastErrorCode == 0)
							{
								// An area reporting zero or fewer records clears the invoice store
								// and stops the walk, so later areas are never read even if they
								// hold records.
								if (lMonthInv <= 0)
								{
									this.ClearInvStore();
									break;
								}
								AppLogger.TraceLog.Debug(string.Format("全电区域[{0} {1}年{2}月 {3}张]", invType, month, lStockRow, lMonthInv));
								AppLogger.TraceLog.Debug("[加载发票库月发票数据]>>InvType" + invType + ",int_9:" + month + ",invCount:" + lMonthInv.ToString());

								// Indices restart at 0 for each area and run up to the count this
								// area's load returned. For example, an area reporting 3 reads
								// details 0, 1 and 2.
								for (int i = 0; i < lMonthInv; i++)
								{
									InvDetail lInvDetail = this.GetInvoiceDetail(i);
									// A failed detail read throws away everything gathered so far,
									// including earlier areas, and returns a fresh empty
									// TaxStatisData.
									if (this.LastErrorCode != 0)
									{
										lTaxStatisData = new TaxStatisData();

										return lTaxStatisData;
									}
									// When aisionKeyVerified is set, records whose InvType is 2,
									// 41 or 51 are skipped without being counted. When it is not
									// set, every record passes this test.
									if (!this.aisionKeyVerified
										|| (lInvDetail.InvType != 2 && lInvDetail.InvType != 41 && lInvDetail.InvType != 51))
									{
										AppLogger.TraceLog.Debug("[读取发票数据]>>发票详细信息:" + lInvDetail == null ? "null" : "\r\n");

										// The report-period filter applies only when
										// filterRepPeriod is non-zero and a positive taxPeriod was
										// given. It runs before any counting, so a filtered record
										// changes no counter or amount.
										if ((this.filterRepPeriod != 0) && (taxPeriod > 0) && (lInvDetail.InvRepPeriod != taxPeriod))
										{
											continue;
										}

										AppLogger.TraceLog.Debug("开始统计该票种信息:" + lInvDetail.InvType.ToString());
										InvAmountTaxStati lInvAmountTaxStati = lTaxStatisData.InvTypeStatData(lInvDetail.InvType);

										// This check only picks which message is logged. The code
										// below uses the bucket in both cases.
										if (lInvAmountTaxStati == null)
										{
											AppLogger.TraceLog.Debug("发票统计结果为NULL.");
										}
										else
										{
											AppLogger.TraceLog.Debug("InvType QryConditionArg:");
										}

										// A zero amount counts as a positive invoice. Cancelled
										// records are counted in addition to, not instead of, the
										// plain counters: a cancelled record with Amount -5 raises
										// both NegativeInvoiceNum and NegativeInvWasteNum.
										if (lInvDetail.Amount >= 0)
										{
											lInvAmountTaxStati.PlusInvoiceNum++;
											if (lInvDetail.CancelFlag)
												lInvAmountTaxStati.PlusInvWasteNum++;
										}
										else
										{
											lInvAmountTaxStati.NegativeInvoiceNum++;
											if (lInvDetail.CancelFlag)
												lInvAmountTaxStati.NegativeInvWasteNum++;
										}

										string lInvTypeCode = string.Empty;
										// The first 9 bytes are decoded as gb2312 and compared
										// with the marker. On a match, the first 32 bytes are
										// dropped as a header: a 100-byte record decodes bytes 32
										// to 99, that is 68 bytes. Any other record is decoded
										// whole.
										if (Encoding.GetEncoding("gb2312").GetString(lInvDetail.OldTypeCode, 0, 9) == "$NSDZFPJ$")
										{
											lInvTypeCode = Encoding.GetEncoding("gb2312").GetString(lInvDetail.OldTypeCode, 32, lInvDetail.OldTypeCode.Length - 32);
										}
										else
										{
											lInvTypeCode = Encoding.GetEncoding("gb2312").GetString(lInvDetail.OldTypeCode);
										}

										// An empty decoded text skips the rest of this record. The
										// counters above have already been bumped, and the Total
										// bucket is not recomputed for it.
										if (string.IsNullOrEmpty(lInvTypeCode))
										{
											AppLogger.TraceLog.Info("无效发票详细");
											continue;
										}

										// The record is treated as CRLF-separated lines. Only the
										// third line (index 2) is parsed further, and it needs at
										// least three lines to exist.
										string[] lArrayInvTypeCode = lInvTypeCode.Split(new string[] { "\r\n" }, StringSplitOptions.None);
										if ((lArrayInvTypeCode != null) && (lArrayInvTypeCode.Length >= 3))
										{
											AppLogger.TraceLog.Info("税率=");
											string lInvTax = lArrayInvTypeCode[2];
											AppLogger.TraceLog.Info("tmp_text:" + lInvTax);

											// The rate list starts after the first '|'. The test
											// is greater than 0, so a '|' in the very first
											// position is handled the same as no '|' at all.
											int lInvNameStartIndex = lInvTax.IndexOf("|");
											if (lInvNameStartIndex > 0)
											{
												// Takes everything after the '|'. For
												// "abc|0.13,100,13;0.06,50,3;" this yields
												// "0.13,100,13;0.06,50,3;".
												string lInvTaxStr = lInvTax.Substring(lInvNameStartIndex + 1, lInvTax.Length - lInvNameStartIndex - 1);
												if (!string.IsNullOrEmpty(lInvTaxStr))
												{
													// TrimEnd removes every trailing ';', so a closing
													// separator does not produce an empty last entry.
													// The example above splits into two entries.
													string[] array_tax_0 = lInvTaxStr.TrimEnd(';').Split(';');
													if (array_tax_0.Length > 0)
													{
														foreach (string str7 in array_tax_0)
														{
															// Each entry is comma-separated: field 0 is the
															// rate, and fields 1 and 2 are parsed as doubles and
															// handed to SWLB_ProcessSaleTax0. An entry with
															// fewer than three fields makes the indexing throw,
															// which the outer catch logs and rethrows.
															string[] array_tmp_tax_0 = str7.Split(new char[] { ',' });

															// An empty rate field keeps this default. It scales
															// to 88000, which matches no case, so the entry goes
															// to TaxClassOther.
															double num4 = 88.0;

															if ((array_tmp_tax_0[0] != null) && (array_tmp_tax_0[0] != ""))
															{
																num4 = Convert.ToDouble(array_tmp_tax_0[0]);
															}
															// The rate is scaled by 1000 and rounded to an
															// integer. For example, "0.13" gives
															// 130.00000000000003, which becomes 130; "0.03"
															// gives 30; "0.015" gives 15, which falls to the
															// default bucket.
															int num5 = Convert.ToInt32(num4 * 1000.0);
															// Case-to-bucket mapping: 0, 30, 40, 50, 60 and 90
															// go to TaxClass0, 3, 4, 5, 6 and 9. The cases 100,
															// 110, 130, 160 and 170 go to AmountTax_4, _3, _2,
															// _1 and _0. The two branches of this method use the
															// same table.
															switch (num5)
															{
																case 0:
																	this.SWLB_ProcessSaleTax0(lInvDetail, lInvAmountTaxStati.TaxClass0, double.Parse(array_tmp_tax_0[1]), double.Parse(array_tmp_tax_0[2]));
																	break;

																case 30:
																	this.SWLB_ProcessSaleTax0(lInvDetail, lInvAmountTaxStati.TaxClass3, double.Parse(array_tmp_tax_0[1]), double.Parse(array_tmp_tax_0[2]));
																	break;
																case 40:
																	this.SWLB_ProcessSaleTax0(lInvDetail, lInvAmountTaxStati.TaxClass4, double.Parse(array_tmp_tax_0[1]), double.Parse(array_tmp_tax_0[2]));
																	break;
																case 50:
																	this.SWLB_ProcessSaleTax0(lInvDetail, lInvAmountTaxStati.TaxClass5, double.Parse(array_tmp_tax_0[1]), double.Parse(array_tmp_tax_0[2]));
																	break;
																case 60:
																	this.SWLB_ProcessSaleTax0(lInvDetail, lInvAmountTaxStati.TaxClass6, double.Parse(array_tmp_tax_0[1]), double.Parse(array_tmp_tax_0[2]));
																	break;
																case 90:
																	this.SWLB_ProcessSaleTax0(lInvDetail, lInvAmountTaxStati.TaxClass9, double.Parse(array_tmp_tax_0[1]), double.Parse(array_tmp_tax_0[2]));
																	break;
															    case 100:
																	this.SWLB_ProcessSaleTax0(lInvDetail, lInvAmountTaxStati.AmountTax_4, double.Parse(array_tmp_tax_0[1]), double.Parse(array_tmp_tax_0[2]));
																	break;
															    case 110:
																	this.SWLB_ProcessSaleTax0(lInvDetail, lInvAmountTaxStati.AmountTax_3, double.Parse(array_tmp_tax_0[1]), double.Parse(array_tmp_tax_0[2]));
																	break;
																case 130:
																	this.SWLB_ProcessSaleTax0(lInvDetail, lInvAmountTaxStati.AmountTax_2, double.Parse(array_tmp_tax_0[1]), double.Parse(array_tmp_tax_0[2]));
																	break;
																case 160:
																	this.SWLB_ProcessSaleTax0(lInvDetail, lInvAmountTaxStati.AmountTax_1, double.Parse(array_tmp_tax_0[1]), double.Parse(array_tmp_tax_0[2]));
																	break;
																case 170:
																	this.SWLB_ProcessSaleTax0(lInvDetail, lInvAmountTaxStati.AmountTax_0, double.Parse(array_tmp_tax_0[1]), double.Parse(array_tmp_tax_0[2]));
																	break;


																// Any scaled rate not listed, including the 88000
																// default, is accumulated in TaxClassOther rather
																// than dropped.
																default:
																	this.SWLB_ProcessSaleTax0(lInvDetail, lInvAmountTaxStati.TaxClassOther, double.Parse(array_tmp_tax_0[1]), double.Parse(array_tmp_tax_0[2]));
																	break;
															}
														}
													}
													else
													{
														this.SWLB_ProcessSaleTax(lInvDetail, lInvAmountTaxStati, lInvDetail.TaxClass); //什么都没匹配过就赋第三字段的发票类型
													}
												}
												else
												{
													this.SWLB_ProcessSaleTax(lInvDetail, lInvAmountTaxStati, lInvDetail.TaxClass);//什么都没匹配过就赋第三字段的发票类型
												}
											}
											else
											{
												// Reached when the third line has no '|' after its
												// first character. The whole record is then handed
												// to SWLB_ProcessSaleTax with the record's own
												// TaxClass instead of a parsed rate list.
												this.SWLB_ProcessSaleTax(lInvDetail, lInvAmountTaxStati, lInvDetail.TaxClass);//什么都没匹配过就赋第三字段的发票类型
											}

											// Total is rebuilt from scratch as the sum of all
											// twelve buckets (AmountTax_0 to _4, TaxClass9, 6, 5,
											// 4, 3, 0 and TaxClassOther), ten fields in all.
											// Because this runs after every record, Total always
											// matches the buckets after the latest processed
											// record. Total itself is never part of the sum.
											lInvAmountTaxStati.Total.SJXSJE = (((((((((((lInvAmountTaxStati.AmountTax_0.SJXSJE + lInvAmountTaxStati.AmountTax_1.SJXSJE) + lInvAmountTaxStati.AmountTax_2.SJXSJE) + lInvAmountTaxStati.AmountTax_3.SJXSJE) + lInvAmountTaxStati.AmountTax_4.SJXSJE) + lInvAmountTaxStati.TaxClass9.SJXSJE)
												+ lInvAmountTaxStati.TaxClass6.SJXSJE) + lInvAmountTaxStati.TaxClass5.SJXSJE) + lInvAmountTaxStati.TaxClass4.SJXSJE) + lInvAmountTaxStati.TaxClass3.SJXSJE) + lInvAmountTaxStati.TaxClass0.SJXSJE) + lInvAmountTaxStati.TaxClassOther.SJXSJE);

											lInvAmountTaxStati.Total.SJXXSE = (((((((((((lInvAmountTaxStati.AmountTax_0.SJXXSE + lInvAmountTaxStati.AmountTax_1.SJXXSE) + lInvAmountTaxStati.AmountTax_2.SJXXSE) + lInvAmountTaxStati.AmountTax_3.SJXXSE) + lInvAmountTaxStati.AmountTax_4.SJXXSE) + lInvAmountTaxStati.TaxClass9.SJXXSE)
												+ lInvAmountTaxStati.TaxClass6.SJXXSE) + lInvAmountTaxStati.TaxClass5.SJXXSE) + lInvAmountTaxStati.TaxClass4.SJXXSE) + lInvAmountTaxStati.TaxClass3.SJXXSE) + lInvAmountTaxStati.TaxClass0.SJXXSE) + lInvAmountTaxStati.TaxClassOther.SJXXSE);

											lInvAmountTaxStati.Total.XXFFJE = (((((((((((lInvAmountTaxStati.AmountTax_0.XXFFJE + lInvAmountTaxStati.AmountTax_1.XXFFJE) + lInvAmountTaxStati.AmountTax_2.XXFFJE) + lInvAmountTaxStati.AmountTax_3.XXFFJE) + lInvAmountTaxStati.AmountTax_4.XXFFJE) + lInvAmountTaxStati.TaxClass9.XXFFJE)
												+ lInvAmountTaxStati.TaxClass6.XXFFJE) + lInvAmountTaxStati.TaxClass5.XXFFJE) + lInvAmountTaxStati.TaxClass4.XXFFJE) + lInvAmountTaxStati.TaxClass3.XXFFJE) + lInvAmountTaxStati.TaxClass0.XXFFJE) + lInvAmountTaxStati.TaxClassOther.XXFFJE);

											lInvAmountTaxStati.Total.XXFFSE = (((((((((((lInvAmountTaxStati.AmountTax_0.XXFFSE + lInvAmountTaxStati.AmountTax_1.XXFFSE) + lInvAmountTaxStati.AmountTax_2.XXFFSE) + lInvAmountTaxStati.AmountTax_3.XXFFSE) + lInvAmountTaxStati.AmountTax_4.XXFFSE) + lInvAmountTaxStati.TaxClass9.XXFFSE)
												+ lInvAmountTaxStati.TaxClass6.XXFFSE) + lInvAmountTaxStati.TaxClass5.XXFFSE) + lInvAmountTaxStati.TaxClass4.XXFFSE) + lInvAmountTaxStati.TaxClass3.XXFFSE) + lInvAmountTaxStati.TaxClass0.XXFFSE) + lInvAmountTaxStati.TaxClassOther.XXFFSE);


											lInvAmountTaxStati.Total.XXFSJE = (((((((((((lInvAmountTaxStati.AmountTax_0.XXFSJE + lInvAmountTaxStati.AmountTax_1.XXFSJE) + lInvAmountTaxStati.AmountTax_2.XXFSJE) + lInvAmountTaxStati.AmountTax_3.XXFSJE) + lInvAmountTaxStati.AmountTax_4.XXFSJE) + lInvAmountTaxStati.TaxClass9.XXFSJE)
												+ lInvAmountTaxStati.TaxClass6.XXFSJE) + lInvAmountTaxStati.TaxClass5.XXFSJE) + lInvAmountTaxStati.TaxClass4.XXFSJE) + lInvAmountTaxStati.TaxClass3.XXFSJE) + lInvAmountTaxStati.TaxClass0.XXFSJE) + lInvAmountTaxStati.TaxClassOther.XXFSJE);

											lInvAmountTaxStati.Total.XXFSSE = (((((((((((lInvAmountTaxStati.AmountTax_0.XXFSSE + lInvAmountTaxStati.AmountTax_1.XXFSSE) + lInvAmountTaxStati.AmountTax_2.XXFSSE) + lInvAmountTaxStati.AmountTax_3.XXFSSE) + lInvAmountTaxStati.AmountTax_4.XXFSSE) + lInvAmountTaxStati.TaxClass9.XXFSSE)
												+ lInvAmountTaxStati.TaxClass6.XXFSSE) + lInvAmountTaxStati.TaxClass5.XXFSSE) + lInvAmountTaxStati.TaxClass4.XXFSSE) + lInvAmountTaxStati.TaxClass3.XXFSSE) + lInvAmountTaxStati.TaxClass0.XXFSSE) + lInvAmountTaxStati.TaxClassOther.XXFSSE);

											lInvAmountTaxStati.Total.XXZFJE = (((((((((((lInvAmountTaxStati.AmountTax_0.XXZFJE + lInvAmountTaxStati.AmountTax_1.XXZFJE) + lInvAmountTaxStati.AmountTax_2.XXZFJE) + lInvAmountTaxStati.AmountTax_3.XXZFJE) + lInvAmountTaxStati.AmountTax_4.XXZFJE) + lInvAmountTaxStati.TaxClass9.XXZFJE)
												+ lInvAmountTaxStati.TaxClass6.XXZFJE) + lInvAmountTaxStati.TaxClass5.XXZFJE) + lInvAmountTaxStati.TaxClass4.XXZFJE) + lInvAmountTaxStati.TaxClass3.XXZFJE) + lInvAmountTaxStati.TaxClass0.XXZFJE) + lInvAmountTaxStati.TaxClassOther.XXZFJE);

											lInvAmountTaxStati.Total.XXZFSE = (((((((((((lInvAmountTaxStati.AmountTax_0.XXZFSE + lInvAmountTaxStati.AmountTax_1.XXZFSE) + lInvAmountTaxStati.AmountTax_2.XXZFSE) + lInvAmountTaxStati.AmountTax_3.XXZFSE) + lInvAmountTaxStati.AmountTax_4.XXZFSE) + lInvAmountTaxStati.TaxClass9.XXZFSE)
												+ lInvAmountTaxStati.TaxClass6.XXZFSE) + lInvAmountTaxStati.TaxClass5.XXZFSE) + lInvAmountTaxStati.TaxClass4.XXZFSE) + lInvAmountTaxStati.TaxClass3.XXZFSE) + lInvAmountTaxStati.TaxClass0.XXZFSE) + lInvAmountTaxStati.TaxClassOther.XXZFSE);

											lInvAmountTaxStati.Total.XXZSJE = (((((((((((lInvAmountTaxStati.AmountTax_0.XXZSJE + lInvAmountTaxStati.AmountTax_1.XXZSJE) + lInvAmountTaxStati.AmountTax_2.XXZSJE) + lInvAmountTaxStati.AmountTax_3.XXZSJE) + lInvAmountTaxStati.AmountTax_4.XXZSJE) + lInvAmountTaxStati.TaxClass9.XXZSJE)
												+ lInvAmountTaxStati.TaxClass6.XXZSJE) + lInvAmountTaxStati.TaxClass5.XXZSJE) + lInvAmountTaxStati.TaxClass4.XXZSJE) + lInvAmountTaxStati.TaxClass3.XXZSJE) + lInvAmountTaxStati.TaxClass0.XXZSJE) + lInvAmountTaxStati.TaxClassOther.XXZSJE);

											lInvAmountTaxStati.Total.XXZSSE = (((((((((((lInvAmountTaxStati.AmountTax_0.XXZSSE + lInvAmountTaxStati.AmountTax_1.XXZSSE) + lInvAmountTaxStati.AmountTax_2.XXZSSE) + lInvAmountTaxStati.AmountTax_3.XXZSSE) + lInvAmountTaxStati.AmountTax_4.XXZSSE) + lInvAmountTaxStati.TaxClass9.XXZSSE)
												+ lInvAmountTaxStati.TaxClass6.XXZSSE) + lInvAmountTaxStati.TaxClass5.XXZSSE) + lInvAmountTaxStati.TaxClass4.XXZSSE) + lInvAmountTaxStati.TaxClass3.XXZSSE) + lInvAmountTaxStati.TaxClass0.XXZSSE) + lInvAmountTaxStati.TaxClassOther.XXZSSE);
										

										}
										else
										{
											// Fewer than three lines: no amounts are added and
											// Total is left as it was, though the record was
											// already counted above.
											AppLogger.TraceLog.Info("无效发票详细");
										}
									}
								}

								// Runs once per area that yielded records, so each dump shows
								// cumulative figures for every type gathered so far, not just this
								// area. It logs at Error level, while the batch branch logs the
								// same dump at Info.
								for (int k = 0; k < lTaxStatisData.Count; k++)
								{
									InvAmountTaxStati lInvATS = lTaxStatisData[k];

									AppLogger.TraceLog.Error("发票类型：" + lInvATS.InvTypeStr + "\r\n");
									AmountTax lAmountTax = lInvATS.AmountTax_0;
									AppLogger.TraceLog.Error(string.Format("17%\tPlus1:{0} {1} {2} {3}\tPlus2:{4} {5} {6} {7}\tje:{8} {9}", new object[] { lAmountTax.XXZSJE, lAmountTax.XXZFJE, lAmountTax.XXFSJE, lAmountTax.XXFFJE, lAmountTax.XXZSSE, lAmountTax.XXZFSE, lAmountTax.XXFSSE, lAmountTax.XXFFSE, lAmountTax.SJXSJE, lAmountTax.SJXXSE }));
									lAmountTax = lInvATS.AmountTax_1;
									AppLogger.TraceLog.Error(string.Format("13%\tPlus1:{0} {1} {2} {3}\tPlus2:{4} {5} {6} {7}\tje:{8} {9}", new object[] { lAmountTax.XXZSJE, lAmountTax.XXZFJE, lAmountTax.XXFSJE, lAmountTax.XXFFJE, lAmountTax.XXZSSE, lAmountTax.XXZFSE, lAmountTax.XXFSSE, lAmountTax.XXFFSE, lAmountTax.SJXSJE, lAmountTax.SJXXSE }));
									lAmountTax = lInvATS.AmountTax_2;
									AppLogger.TraceLog.Error(string.Format("11%\tPlus1:{0} {1} {2} {3}\tPlus2:{4} {5} {6} {7}\tje:{8} {9}", new object[] { lAmountTax.XXZSJE, lAmountTax.XXZFJE, lAmountTax.XXFSJE, lAmountTax.XXFFJE, lAmountTax.XXZSSE, lAmountTax.XXZFSE, lAmountTax.XXFSSE, lAmountTax.XXFFSE, lAmountTax.SJXSJE, lAmountTax.SJXXSE }));
									lAmountTax = lInvATS.AmountTax_3;
									AppLogger.TraceLog.Error(string.Format("16%\tPlus1:{0} {1} {2} {3}\tPlus2:{4} {5} {6} {7}\tje:{8} {9}", new object[] { lAmountTax.XXZSJE, lAmountTax.XXZFJE, lAmountTax.XXFSJE, lAmountTax.XXFFJE, lAmountTax.XXZSSE, lAmountTax.XXZFSE, lAmountTax.XXFSSE, lAmountTax.XXFFSE, lAmountTax.SJXSJE, lAmountTax.SJXXSE }));
									lAmountTax = lInvATS.AmountTax_4;
									AppLogger.TraceLog.Error(string.Format("10%\tPlus1:{0} {1} {2} {3}\tPlus2:{4} {5} {6} {7}\tje:{8} {9}", new object[] { lAmountTax.XXZSJE, lAmountTax.XXZFJE, lAmountTax.XXFSJE, lAmountTax.XXFFJE, lAmountTax.XXZSSE, lAmountTax.XXZFSE, lAmountTax.XXFSSE, lAmountTax.XXFFSE, lAmountTax.SJXSJE, lAmountTax.SJXXSE }));
									lAmountTax = lInvATS.TaxClass9;
									AppLogger.TraceLog.Error(string.Format("9%\tPlus1:{0} {1} {2} {3}\tPlus2:{4} {5} {6} {7}\tje:{8} {9}", new object[] { lAmountTax.XXZSJE, lAmountTax.XXZFJE, lAmountTax.XXFSJE, lAmountTax.XXFFJE, lAmountTax.XXZSSE, lAmountTax.XXZFSE, lAmountTax.XXFSSE, lAmountTax.XXFFSE, lAmountTax.SJXSJE, lAmountTax.SJXXSE }));
									lAmountTax = lInvATS.TaxClass6;
									AppLogger.TraceLog.Error(string.Format("6%\tPlus1:{0} {1} {2} {3}\tPlus2:{4} {5} {6} {7}\tje:{8} {9}", new object[] { lAmountTax.XXZSJE, lAmountTax.XXZFJE, lAmountTax.XXFSJE, lAmountTax.XXFFJE, lAmountTax.XXZSSE, lAmountTax.XXZFSE, lAmountTax.XXFSSE, lAmountTax.XXFFSE, lAmountTax.SJXSJE, lAmountTax.SJXXSE }));
									lAmountTax = lInvATS.TaxClass5;
									AppLogger.TraceLog.Error(string.Format("5%\tPlus1:{0} {1} {2} {3}\tPlus2:{4} {5} {6} {7}\tje:{8} {9}", new object[] { lAmountTax.XXZSJE, lAmountTax.XXZFJE, lAmountTax.XXFSJE, lAmountTax.XXFFJE, lAmountTax.XXZSSE, lAmountTax.XXZFSE, lAmountTax.XXFSSE, lAmountTax.XXFFSE, lAmountTax.SJXSJE, lAmountTax.SJXXSE }));
									lAmountTax = lInvATS.TaxClass4;
									AppLogger.TraceLog.Error(string.Format("4%\tPlus1:{0} {1} {2} {3}\tPlus2:{4} {5} {6} {7}\tje:{8} {9}", new object[] { lAmountTax.XXZSJE, lAmountTax.XXZFJE, lAmountTax.XXFSJE, lAmountTax.XXFFJE, lAmountTax.XXZSSE, lAmountTax.XXZFSE, lAmountTax.XXFSSE, lAmountTax.XXFFSE, lAmountTax.SJXSJE, lAmountTax.SJXXSE }));
									lAmountTax = lInvATS.TaxClass3;
									AppLogger.TraceLog.Error(string.Format("3%\tPlus1:{0} {1} {2} {3}\tPlus2:{4} {5} {6} {7}\tje:{8} {9}", new object[] { lAmountTax.XXZSJE, lAmountTax.XXZFJE, lAmountTax.XXFSJE, lAmountTax.XXFFJE, lAmountTax.XXZSSE, lAmountTax.XXZFSE, lAmountTax.XXFSSE, lAmountTax.XXFFSE, lAmountTax.SJXSJE, lAmountTax.SJXXSE }));
									lAmountTax = lInvATS.TaxClass0;
									AppLogger.TraceLog.Error(string.Format("0%\tPlus1:{0} {1} {2} {3}\tPlus2:{4} {5} {6} {7}\tje:{8} {9}", new object[] { lAmountTax.XXZSJE, lAmountTax.XXZFJE, lAmountTax.XXFSJE, lAmountTax.XXFFJE, lAmountTax.XXZSSE, lAmountTax.XXZFSE, lAmountTax.XXFSSE, lAmountTax.XXFFSE, lAmountTax.SJXSJE, lAmountTax.SJXXSE }));
									lAmountTax = lInvATS.TaxClassOther;
									AppLogger.TraceLog.Error(string.Format("其它\tPlus1:{0} {1} {2} {3}\tPlus2:{4} {5} {6} {7}\tje:{8} {9}", new object[] { lAmountTax.XXZSJE, lAmountTax.XXZFJE, lAmountTax.XXFSJE, lAmountTax.XXFFJE, lAmountTax.XXZSSE, lAmountTax.XXZFSE, lAmountTax.XXFSSE, lAmountTax.XXFFSE, lAmountTax.SJXSJE, lAmountTax.SJXXSE }));
								}
							}
						}
					}
					// The summary shows the number of areas and the running record count. It is
					// logged even when no area was read.
					string lStr = string.Format("[加载发票数据] int_8:{0},int_9:{1},区域数:{2},发票数量:{3}", new object[] { invType, month, lTotalStockNum, lPeriodAllInv });
					AppLogger.TraceLog.Info(lStr);
                }
                else
				{
					// Batch path: one count for the type and month, then a single pass over every
					// record. This path has no InvType 2, 41 or 51 exclusion and never clears the
					// invoice store.
					AppLogger.TraceLog.Info("[当月新增发票]");
					// The count must be loaded before the detail reads, since the indices below
					// run from 0 up to this count.
					long lCount = GetInvCount(invType, month);
					lPeriodAllInv += lCount;

					AppLogger.TraceLog.Info(string.Format("获取指定时间段内的发票数量.{0}-{1} {2}张", invType, month, lPeriodAllInv));
					AppLogger.TraceLog.Debug("[加载发票数据]>>InvType" + invType + ",int_9:" + month + ",invCount:" + lCount.ToString());

					for (int i = 0; i < lCount; i++)
					{
						InvDetail lInvDetail = GetInvoiceDetail(i);
						// As in the area path, a failed detail read discards all gathered counts
						// and returns an empty result.
						if (this.LastErrorCode != 0)
						{
							lTaxStatisData = new TaxStatisData();
							return lTaxStatisData;
						}

						AppLogger.TraceLog.Debug("[读取发票数据]>>发票详细信息:" + lInvDetail == null ? "null" : "\r\n");

						// Same report-period filter as in the area path, applied before any
						// counter is touched.
						if ((this.filterRepPeriod != 0) && (taxPeriod > 0) && (lInvDetail.InvRepPeriod != taxPeriod))
						{
							continue;
						}

						AppLogger.TraceLog.Debug("开始统计该票种信息:" + lInvDetail.InvType.ToString());
						InvAmountTaxStati lInvAmountTaxStati = lTaxStatisData.InvTypeStatData(lInvDetail.InvType);

						// This logs at most the first 100 characters of the raw record.
						string lRawInv = Encoding.GetEncoding("gb2312").GetString(lInvDetail.OldTypeCode);
						AppLogger.TraceLog.Info("原始发票数据:" + lRawInv.Substring(0, Math.Min(100, lRawInv.Length)));

						if (lInvAmountTaxStati == null)
						{
							AppLogger.TraceLog.Debug("发票统计结果为NULL.");
						}
						else
						{
							AppLogger.TraceLog.Debug("InvType QryConditionArg:");
						}

						if (lInvDetail.Amount >= 0)
						{
							lInvAmountTaxStati.PlusInvoiceNum++;
							if (lInvDetail.CancelFlag)
								lInvAmountTaxStati.PlusInvWasteNum++;
						}
						else
						{
							lInvAmountTaxStati.NegativeInvoiceNum++;
							if (lInvDetail.CancelFlag)
								lInvAmountTaxStati.NegativeInvWasteNum++;
						}

						string lInvTypeCode = string.Empty;
						// Same header handling as the area path: a record that starts with the
						// 9-byte marker loses its first 32 bytes before parsing.
						if (Encoding.GetEncoding("gb2312").GetString(lInvDetail.OldTypeCode, 0, 9) == "$NSDZFPJ$")
						{
							lInvTypeCode = Encoding.GetEncoding("gb2312").GetString(lInvDetail.OldTypeCode, 32, lInvDetail.OldTypeCode.Length - 32);
						}
						else
						{
							lInvTypeCode = Encoding.GetEncoding("gb2312").GetString(lInvDetail.OldTypeCode);
						}

						// An empty text here only logs. Counts stay incremented and Total is not
						// recomputed, which matches the continue used in the area path.
						if (string.IsNullOrEmpty(lInvTypeCode))
						{
							AppLogger.TraceLog.Info("无效发票详细");
						}
						else
						{
							string[] lArrayInvTypeCode = lInvTypeCode.Split(new string[] { "\r\n" }, StringSplitOptions.None);
							// The record needs at least three CRLF-separated lines; the rate list
							// is read from the third.
							if ((lArrayInvTypeCode != null) && (lArrayInvTypeCode.Length >= 3))
							{
								AppLogger.TraceLog.Info("税率=");
								string lInvTax = lArrayInvTypeCode[2];
								AppLogger.TraceLog.Info("tmp_text:" + lInvTax);

								int lInvNameStartIndex = lInvTax.IndexOf("|");
								if (lInvNameStartIndex > 0)
								{
									string lInvTaxStr = lInvTax.Substring(lInvNameStartIndex + 1, lInvTax.Length - lInvNameStartIndex - 1);
									if (!string.IsNullOrEmpty(lInvTaxStr))
									{
										string[] array_tax_0 = lInvTaxStr.TrimEnd(';').Split(';');
										if (array_tax_0.Length > 0)
										{
											// The logged text is the trimmed-off remainder after
											// '|', i.e. the full rate list for this record.
											AppLogger.TraceLog.Info("发票税率信息+税额信息:" + lInvTaxStr);

											foreach (string str7 in array_tax_0)
											{
												string[] array_tmp_tax_0 = str7.Split(new char[] { ',' });

												// An empty rate field falls back to 88.0, which is
												// routed to TaxClassOther.
												double num4 = 88.0;

												if ((array_tmp_tax_0[0] != null) && (array_tmp_tax_0[0] != ""))
												{
													num4 = Convert.ToDouble(array_tmp_tax_0[0]);
												}
												// Same scaling as the area path: for example, "0.09"
												// becomes 90 and goes to TaxClass9, while "0.17"
												// becomes 170 and goes to AmountTax_0.
												int num5 = Convert.ToInt32(num4 * 1000.0);
												switch (num5)
												{
													case 0:
														this.SWLB_ProcessSaleTax0(lInvDetail, lInvAmountTaxStati.TaxClass0, double.Parse(array_tmp_tax_0[1]), double.Parse(array_tmp_tax_0[2]));
														break;

													case 30:
														this.SWLB_ProcessSaleTax0(lInvDetail, lInvAmountTaxStati.TaxClass3, double.Parse(array_tmp_tax_0[1]), double.Parse(array_tmp_tax_0[2]));
														break;
													case 40:
														this.SWLB_ProcessSaleTax0(lInvDetail, lInvAmountTaxStati.TaxClass4, double.Parse(array_tmp_tax_0[1]), double.Parse(array_tmp_tax_0[2]));
														break;
													case 50:
														this.SWLB_ProcessSaleTax0(lInvDetail, lInvAmountTaxStati.TaxClass5, double.Parse(array_tmp_tax_0[1]), double.Parse(array_tmp_tax_0[2]));
														break;
													case 60:
														this.SWLB_ProcessSaleTax0(lInvDetail, lInvAmountTaxStati.TaxClass6, double.Parse(array_tmp_tax_0[1]), double.Parse(array_tmp_tax_0[2]));
														break;
													case 90:
														this.SWLB_ProcessSaleTax0(lInvDetail, lInvAmountTaxStati.TaxClass9, double.Parse(array_tmp_tax_0[1]), double.Parse(array_tmp_tax_0[2]));
														break;
												    case 100:
														this.SWLB_ProcessSaleTax0(lInvDetail, lInvAmountTaxStati.AmountTax_4, double.Parse(array_tmp_tax_0[1]), double.Parse(array_tmp_tax_0[2]));
														break;
												    case 110:
														this.SWLB_ProcessSaleTax0(lInvDetail, lInvAmountTaxStati.AmountTax_3, double.Parse(array_tmp_tax_0[1]), double.Parse(array_tmp_tax_0[2]));
														break;
													case 130:
														this.SWLB_ProcessSaleTax0(lInvDetail, lInvAmountTaxStati.AmountTax_2, double.Parse(array_tmp_tax_0[1]), double.Parse(array_tmp_tax_0[2]));
														break;
													case 160:
														this.SWLB_ProcessSaleTax0(lInvDetail, lInvAmountTaxStati.AmountTax_1, double.Parse(array_tmp_tax_0[1]), double.Parse(array_tmp_tax_0[2]));
														break;
													case 170:
														this.SWLB_ProcessSaleTax0(lInvDetail, lInvAmountTaxStati.AmountTax_0, double.Parse(array_tmp_tax_0[1]), double.Parse(array_tmp_tax_0[2]));
														break;


													default:
														this.SWLB_ProcessSaleTax0(lInvDetail, lInvAmountTaxStati.TaxClassOther, double.Parse(array_tmp_tax_0[1]), double.Parse(array_tmp_tax_0[2]));
														break;
												}
											}
										}
										else
										{
											AppLogger.TraceLog.Info("税率列表为空,TaxClass:" + lInvDetail.TaxClass.ToString());
											this.SWLB_ProcessSaleTax(lInvDetail, lInvAmountTaxStati, lInvDetail.TaxClass); //什么都没匹配过就赋第三字段的发票类型
										}
									}
									else
									{
										// Reached when the '|' is the last character, leaving an
										// empty rate list. The record falls back to its TaxClass.
										AppLogger.TraceLog.Info("税率信息为空,TaxClass:" + lInvDetail.TaxClass.ToString());
										this.SWLB_ProcessSaleTax(lInvDetail, lInvAmountTaxStati, lInvDetail.TaxClass);//什么都没匹配过就赋第三字段的发票类型
									}
								}
								else
								{
									// Reached when the third line has no '|' after position 0. The
									// record is processed by its TaxClass alone.
									AppLogger.TraceLog.Info("未找到税率分隔符,TaxClass:" + lInvDetail.TaxClass.ToString());
									this.SWLB_ProcessSaleTax(lInvDetail, lInvAmountTaxStati, lInvDetail.TaxClass);//什么都没匹配过就赋第三字段的发票类型
								}

								// Same running recompute of Total over the twelve buckets as in
								// the area path, done after each record that had at least three
								// lines.
								lInvAmountTaxStati.Total.SJXSJE = (((((((((((lInvAmountTaxStati.AmountTax_0.SJXSJE + lInvAmountTaxStati.AmountTax_1.SJXSJE) + lInvAmountTaxStati.AmountTax_2.SJXSJE) + lInvAmountTaxStati.AmountTax_3.SJXSJE) + lInvAmountTaxStati.AmountTax_4.SJXSJE) + lInvAmountTaxStati.TaxClass9.SJXSJE)
										+ lInvAmountTaxStati.TaxClass6.SJXSJE) + lInvAmountTaxStati.TaxClass5.SJXSJE) + lInvAmountTaxStati.TaxClass4.SJXSJE) + lInvAmountTaxStati.TaxClass3.SJXSJE) + lInvAmountTaxStati.TaxClass0.SJXSJE) + lInvAmountTaxStati.TaxClassOther.SJXSJE);

								lInvAmountTaxStati.Total.SJXXSE = (((((((((((lInvAmountTaxStati.AmountTax_0.SJXXSE + lInvAmountTaxStati.AmountTax_1.SJXXSE) + lInvAmountTaxStati.AmountTax_2.SJXXSE) + lInvAmountTaxStati.AmountTax_3.SJXXSE) + lInvAmountTaxStati.AmountTax_4.SJXXSE) + lInvAmountTaxStati.TaxClass9.SJXXSE)
										+ lInvAmountTaxStati.TaxClass6.SJXXSE) + lInvAmountTaxStati.TaxClass5.SJXXSE) + lInvAmountTaxStati.TaxClass4.SJXXSE) + lInvAmountTaxStati.TaxClass3.SJXXSE) + lInvAmountTaxStati.TaxClass0.SJXXSE) + lInvAmountTaxStati.TaxClassOther.SJXXSE);

								lInvAmountTaxStati.Total.XXFFJE = (((((((((((lInvAmountTaxStati.AmountTax_0.XXFFJE + lInvAmountTaxStati.AmountTax_1.XXFFJE) + lInvAmountTaxStati.AmountTax_2.XXFFJE) + lInvAmountTaxStati.AmountTax_3.XXFFJE) + lInvAmountTaxStati.AmountTax_4.XXFFJE) + lInvAmountTaxStati.TaxClass9.XXFFJE)
										+ lInvAmountTaxStati.TaxClass6.XXFFJE) + lInvAmountTaxStati.TaxClass5.XXFFJE) + lInvAmountTaxStati.TaxClass4.XXFFJE) + lInvAmountTaxStati.TaxClass3.XXFFJE) + lInvAmountTaxStati.TaxClass0.XXFFJE) + lInvAmountTaxStati.TaxClassOther.XXFFJE);

								lInvAmountTaxStati.Total.XXFFSE = (((((((((((lInvAmountTaxStati.AmountTax_0.XXFFSE + lInvAmountTaxStati.AmountTax_1.XXFFSE) + lInvAmountTaxStati.AmountTax_2.XXFFSE) + lInvAmountTaxStati.AmountTax_3.XXFFSE) + lInvAmountTaxStati.AmountTax_4.XXFFSE) + lInvAmountTaxStati.TaxClass9.XXFFSE)
										+ lInvAmountTaxStati.TaxClass6.XXFFSE) + lInvAmountTaxStati.TaxClass5.XXFFSE) + lInvAmountTaxStati.TaxClass4.XXFFSE) + lInvAmountTaxStati.TaxClass3.XXFFSE) + lInvAmountTaxStati.TaxClass0.XXFFSE) + lInvAmountTaxStati.TaxClassOther.XXFFSE);


								lInvAmountTaxStati.Total.XXFSJE = (((((((((((lInvAmountTaxStati.AmountTax_0.XXFSJE + lInvAmountTaxStati.AmountTax_1.XXFSJE) + lInvAmountTaxStati.AmountTax_2.XXFSJE) + lInvAmountTaxStati.AmountTax_3.XXFSJE) + lInvAmountTaxStati.AmountTax_4.XXFSJE) + lInvAmountTaxStati.TaxClass9.XXFSJE)
										+ lInvAmountTaxStati.TaxClass6.XXFSJE) + lInvAmountTaxStati.TaxClass5.XXFSJE) + lInvAmountTaxStati.TaxClass4.XXFSJE) + lInvAmountTaxStati.TaxClass3.XXFSJE) + lInvAmountTaxStati.TaxClass0.XXFSJE) + lInvAmountTaxStati.TaxClassOther.XXFSJE);

								lInvAmountTaxStati.Total.XXFSSE = (((((((((((lInvAmountTaxStati.AmountTax_0.XXFSSE + lInvAmountTaxStati.AmountTax_1.XXFSSE) + lInvAmountTaxStati.AmountTax_2.XXFSSE) + lInvAmountTaxStati.AmountTax_3.XXFSSE) + lInvAmountTaxStati.AmountTax_4.XXFSSE) + lInvAmountTaxStati.TaxClass9.XXFSSE)
										+ lInvAmountTaxStati.TaxClass6.XXFSSE) + lInvAmountTaxStati.TaxClass5.XXFSSE) + lInvAmountTaxStati.TaxClass4.XXFSSE) + lInvAmountTaxStati.TaxClass3.XXFSSE) + lInvAmountTaxStati.TaxClass0.XXFSSE) + lInvAmountTaxStati.TaxClassOther.XXFSSE);

								lInvAmountTaxStati.Total.XXZFJE = (((((((((((lInvAmountTaxStati.AmountTax_0.XXZFJE + lInvAmountTaxStati.AmountTax_1.XXZFJE) + lInvAmountTaxStati.AmountTax_2.XXZFJE) + lInvAmountTaxStati.AmountTax_3.XXZFJE) + lInvAmountTaxStati.AmountTax_4.XXZFJE) + lInvAmountTaxStati.TaxClass9.XXZFJE)
										+ lInvAmountTaxStati.TaxClass6.XXZFJE) + lInvAmountTaxStati.TaxClass5.XXZFJE) + lInvAmountTaxStati.TaxClass4.XXZFJE) + lInvAmountTaxStati.TaxClass3.XXZFJE) + lInvAmountTaxStati.TaxClass0.XXZFJE) + lInvAmountTaxStati.TaxClassOther.XXZFJE);

								lInvAmountTaxStati.Total.XXZFSE = (((((((((((lInvAmountTaxStati.AmountTax_0.XXZFSE + lInvAmountTaxStati.AmountTax_1.XXZFSE) + lInvAmountTaxStati.AmountTax_2.XXZFSE) + lInvAmountTaxStati.AmountTax_3.XXZFSE) + lInvAmountTaxStati.AmountTax_4.XXZFSE) + lInvAmountTaxStati.TaxClass9.XXZFSE)
										+ lInvAmountTaxStati.TaxClass6.XXZFSE) + lInvAmountTaxStati.TaxClass5.XXZFSE) + lInvAmountTaxStati.TaxClass4.XXZFSE) + lInvAmountTaxStati.TaxClass3.XXZFSE) + lInvAmountTaxStati.TaxClass0.XXZFSE) + lInvAmountTaxStati.TaxClassOther.XXZFSE);

								lInvAmountTaxStati.Total.XXZSJE = (((((((((((lInvAmountTaxStati.AmountTax_0.XXZSJE + lInvAmountTaxStati.AmountTax_1.XXZSJE) + lInvAmountTaxStati.AmountTax_2.XXZSJE) + lInvAmountTaxStati.AmountTax_3.XXZSJE) + lInvAmountTaxStati.AmountTax_4.XXZSJE) + lInvAmountTaxStati.TaxClass9.XXZSJE)
										+ lInvAmountTaxStati.TaxClass6.XXZSJE) + lInvAmountTaxStati.TaxClass5.XXZSJE) + lInvAmountTaxStati.TaxClass4.XXZSJE) + lInvAmountTaxStati.TaxClass3.XXZSJE) + lInvAmountTaxStati.TaxClass0.XXZSJE) + lInvAmountTaxStati.TaxClassOther.XXZSJE);

								lInvAmountTaxStati.Total.XXZSSE = (((((((((((lInvAmountTaxStati.AmountTax_0.XXZSSE + lInvAmountTaxStati.AmountTax_1.XXZSSE) + lInvAmountTaxStati.AmountTax_2.XXZSSE) + lInvAmountTaxStati.AmountTax_3.XXZSSE) + lInvAmountTaxStati.AmountTax_4.XXZSSE) + lInvAmountTaxStati.TaxClass9.XXZSSE)
										+ lInvAmountTaxStati.TaxClass6.XXZSSE) + lInvAmountTaxStati.TaxClass5.XXZSSE) + lInvAmountTaxStati.TaxClass4.XXZSSE) + lInvAmountTaxStati.TaxClass3.XXZSSE) + lInvAmountTaxStati.TaxClass0.XXZSSE) + lInvAmountTaxStati.TaxClassOther.XXZSSE);
							

							}
							else
							{
								// Records with fewer than three lines contribute only to the
								// invoice counters.
								AppLogger.TraceLog.Info("无效发票详细");
							}
						}
					}

					// Dumped once after all records, at Info level, with each bucket's eight split
					// fields followed by SJXSJE and SJXXSE.
					for (int k = 0; k < lTaxStatisData.Count; k++)
					{
						InvAmountTaxStati lInvATS = lTaxStatisData[k];

						AppLogger.TraceLog.Info("发票类型：" + lInvATS.InvTypeStr + "\r\n");
						AmountTax lAmountTax = lInvATS.AmountTax_0;
						AppLogger.TraceLog.Info(string.Format("17%\tPlus1:{0} {1} {2} {3}\tPlus2:{4} {5} {6} {7}\tje:{8} {9}", new object[] { lAmountTax.XXZSJE, lAmountTax.XXZFJE, lAmountTax.XXFSJE, lAmountTax.XXFFJE, lAmountTax.XXZSSE, lAmountTax.XXZFSE, lAmountTax.XXFSSE, lAmountTax.XXFFSE, lAmountTax.SJXSJE, lAmountTax.SJXXSE }));
						lAmountTax = lInvATS.AmountTax_1;
						AppLogger.TraceLog.Info(string.Format("13%\tPlus1:{0} {1} {2} {3}\tPlus2:{4} {5} {6} {7}\tje:{8} {9}", new object[] { lAmountTax.XXZSJE, lAmountTax.XXZFJE, lAmountTax.XXFSJE, lAmountTax.XXFFJE, lAmountTax.XXZSSE, lAmountTax.XXZFSE, lAmountTax.XXFSSE, lAmountTax.XXFFSE, lAmountTax.SJXSJE, lAmountTax.SJXXSE }));
						lAmountTax = lInvATS.AmountTax_2;
						AppLogger.TraceLog.Info(string.Format("11%\tPlus1:{0} {1} {2} {3}\tPlus2:{4} {5} {6} {7}\tje:{8} {9}", new object[] { lAmountTax.XXZSJE, lAmountTax.XXZFJE, lAmountTax.XXFSJE, lAmountTax.XXFFJE, lAmountTax.XXZSSE, lAmountTax.XXZFSE, lAmountTax.XXFSSE, lAmountTax.XXFFSE, lAmountTax.SJXSJE, lAmountTax.SJXXSE }));
						lAmountTax = lInvATS.AmountTax_3;
						AppLogger.TraceLog.Info(string.Format("16%\tPlus1:{0} {1} {2} {3}\tPlus2:{4} {5} {6} {7}\tje:{8} {9}", new object[] { lAmountTax.XXZSJE, lAmountTax.XXZFJE, lAmountTax.XXFSJE, lAmountTax.XXFFJE, lAmountTax.XXZSSE, lAmountTax.XXZFSE, lAmountTax.XXFSSE, lAmountTax.XXFFSE, lAmountTax.SJXSJE, lAmountTax.SJXXSE }));
						lAmountTax = lInvATS.AmountTax_4;
						AppLogger.TraceLog.Info(string.Format("10%\tPlus1:{0} {1} {2} {3}\tPlus2:{4} {5} {6} {7}\tje:{8} {9}", new object[] { lAmountTax.XXZSJE, lAmountTax.XXZFJE, lAmountTax.XXFSJE, lAmountTax.XXFFJE, lAmountTax.XXZSSE, lAmountTax.XXZFSE, lAmountTax.XXFSSE, lAmountTax.XXFFSE, lAmountTax.SJXSJE, lAmountTax.SJXXSE }));
						lAmountTax = lInvATS.TaxClass9;
						AppLogger.TraceLog.Info(string.Format("9%\tPlus1:{0} {1} {2} {3}\tPlus2:{4} {5} {6} {7}\tje:{8} {9}", new object[] { lAmountTax.XXZSJE, lAmountTax.XXZFJE, lAmountTax.XXFSJE, lAmountTax.XXFFJE, lAmountTax.XXZSSE, lAmountTax.XXZFSE, lAmountTax.XXFSSE, lAmountTax.XXFFSE, lAmountTax.SJXSJE, lAmountTax.SJXXSE }));
						lAmountTax = lInvATS.TaxClass6;
						AppLogger.TraceLog.Info(string.Format("6%\tPlus1:{0} {1} {2} {3}\tPlus2:{4} {5} {6} {7}\tje:{8} {9}", new object[] { lAmountTax.XXZSJE, lAmountTax.XXZFJE, lAmountTax.XXFSJE, lAmountTax.XXFFJE, lAmountTax.XXZSSE, lAmountTax.XXZFSE, lAmountTax.XXFSSE, lAmountTax.XXFFSE, lAmountTax.SJXSJE, lAmountTax.SJXXSE }));
						lAmountTax = lInvATS.TaxClass5;
						AppLogger.TraceLog.Info(string.Format("5%\tPlus1:{0} {1} {2} {3}\tPlus2:{4} {5} {6} {7}\tje:{8} {9}", new object[] { lAmountTax.XXZSJE, lAmountTax.XXZFJE, lAmountTax.XXFSJE, lAmountTax.XXFFJE, lAmountTax.XXZSSE, lAmountTax.XXZFSE, lAmountTax.XXFSSE, lAmountTax.XXFFSE, lAmountTax.SJXSJE, lAmountTax.SJXXSE }));
						lAmountTax = lInvATS.TaxClass4;
						AppLogger.TraceLog.Info(string.Format("4%\tPlus1:{0} {1} {2} {3}\tPlus2:{4} {5} {6} {7}\tje:{8} {9}", new object[] { lAmountTax.XXZSJE, lAmountTax.XXZFJE, lAmountTax.XXFSJE, lAmountTax.XXFFJE, lAmountTax.XXZSSE, lAmountTax.XXZFSE, lAmountTax.XXFSSE, lAmountTax.XXFFSE, lAmountTax.SJXSJE, lAmountTax.SJXXSE }));
						lAmountTax = lInvATS.TaxClass3;
						AppLogger.TraceLog.Info(string.Format("3%\tPlus1:{0} {1} {2} {3}\tPlus2:{4} {5} {6} {7}\tje:{8} {9}", new object[] { lAmountTax.XXZSJE, lAmountTax.XXZFJE, lAmountTax.XXFSJE, lAmountTax.XXFFJE, lAmountTax.XXZSSE, lAmountTax.XXZFSE, lAmountTax.XXFSSE, lAmountTax.XXFFSE, lAmountTax.SJXSJE, lAmountTax.SJXXSE }));
						lAmountTax = lInvATS.TaxClass0;
						AppLogger.TraceLog.Info(string.Format("0%\tPlus1:{0} {1} {2} {3}\tPlus2:{4} {5} {6} {7}\tje:{8} {9}", new object[] { lAmountTax.XXZSJE, lAmountTax.XXZFJE, lAmountTax.XXFSJE, lAmountTax.XXFFJE, lAmountTax.XXZSSE, lAmountTax.XXZFSE, lAmountTax.XXFSSE, lAmountTax.XXFFSE, lAmountTax.SJXSJE, lAmountTax.SJXXSE }));
						lAmountTax = lInvATS.TaxClassOther;
						AppLogger.TraceLog.Info(string.Format("其它\tPlus1:{0} {1} {2} {3}\tPlus2:{4} {5} {6} {7}\tje:{8} {9}", new object[] { lAmountTax.XXZSJE, lAmountTax.XXZFJE, lAmountTax.XXFSJE, lAmountTax.XXFFJE, lAmountTax.XXZSSE, lAmountTax.XXZFSE, lAmountTax.XXFSSE, lAmountTax.XXFFSE, lAmountTax.SJXSJE, lAmountTax.SJXXSE }));
					}
				}

                // Note the argument order, month before invType, which is the reverse of the card
                // count calls above.
                TaxStatisData lHistStatisData = AcqTaxHistStaticsInfo(month, invType);
				// Merged by position: entry i of the history must describe the same invoice type
				// as entry i here. The history must also hold at least as many entries.
				for (int i = 0; i < lTaxStatisData.Count; i++)
				{
					// Opening stock, purchases and closing stock are overwritten by the history
					// values. The next three fields are instead added to whatever the current
					// entry already holds.
					lTaxStatisData[i].PeriodEarlyStockNum = lHistStatisData[i].PeriodEarlyStockNum;
					lTaxStatisData[i].BuyNum = lHistStatisData[i].BuyNum;
					lTaxStatisData[i].ReturnInvNum += lHistStatisData[i].ReturnInvNum;
					lTaxStatisData[i].AllotInvNum += lHistStatisData[i].AllotInvNum;
					lTaxStatisData[i].ReclaimStockNum += lHistStatisData[i].ReclaimStockNum;
					lTaxStatisData[i].PeriodEndStockNum = lHistStatisData[i].PeriodEndStockNum;
				}

				AppLogger.TraceLog.Debug("[任务Tax完成.]");
				// Reached by both branches. The result contains the per-type counters, per-rate
				// amounts, Total and the merged stock figures.
				return lTaxStatisData;
			}
			catch (Exception ex)
			{
				AppLogger.TraceLog.Error(ex.ToString());
				// Rethrowing with a bare throw keeps the original stack trace, so callers see the
				// first failure, such as the invalid-month ArgumentException.
				throw;
			}
		}

		#endregion
	}
}
