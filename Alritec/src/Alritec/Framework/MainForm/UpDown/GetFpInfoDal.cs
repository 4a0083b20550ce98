/*
 * Looks up invoice records through the "GetSingleFpInfo" public service. It builds one argument
 * array in one of three shapes, chosen by which inputs are filled in, then unwraps the service's
 * first result as a list of records. An invoice code and number must both be present before any
 * shape is built. Missing inputs, an empty service result and exceptions all return null, so
 * callers see no difference between "not found" and "failed".
 */
using System;
using System.Collections.Generic;

using Alritec.Framework.Plugin.Core.Service;

using Alritec.Fwkp.BusinessObject;
using App.Logging;

using Fpxx = Alritec.Fwkp.BusinessObject.InvoiceRecord;
namespace Alritec.Framework.MainForm.UpDown
{
    /// <summary>
    /// 获取发票信息
    /// </summary>
    public class GetFpInfoDal
    {
        public List<Fpxx> GetFpInfo(string strFpDm, string strFpHm, UpdateTransMethod iType, string strBeginDate, string strEndDate, string strOil, string strInvNum)
        {
            // Both the code and the number are required even for the date/oil and strInvNum
            // shapes, which do not pass them on.
            if (!string.IsNullOrEmpty(strFpHm) && !string.IsNullOrEmpty(strFpDm))
            {
                try
                {
                    object[] array = new object[5];
                    // The first shape applies when strInvNum is empty and any of the begin date,
                    // end date or oil is empty. It passes the code, the number and two type
                    // strings taken from iType. For example, BSZ gives "1","1", and an unlisted
                    // value gives "0","1".
                    if ((string.IsNullOrEmpty(strBeginDate) || string.IsNullOrEmpty(strEndDate) || string.IsNullOrEmpty(strOil)) && string.IsNullOrEmpty(strInvNum))
                    {
                        string strQueryType = string.Empty;
                        string strLocationType = string.Empty;
                        if (iType == UpdateTransMethod.WBS)
                        {
                            strQueryType = "0";
                            strLocationType = "0";
                        }
                        else if (iType == UpdateTransMethod.BSZ)
                        {
                            strQueryType = "1";
                            strLocationType = "1";
                        }
                        else if (iType == UpdateTransMethod.YBS)
                        {
                            strQueryType = "2";
                            strLocationType = "2";
                        }
                        else if (iType == UpdateTransMethod.BSSB)
                        {
                            strQueryType = "3";
                            strLocationType = "3";
                        }
                        else
                        {
                            strQueryType = "0";
                            strLocationType = "1";
                        }
                        array = new object[]
                            {
                                strFpDm,
                                strFpHm,
                                strQueryType,
                                strLocationType
                            };
                    }
                    else if (string.IsNullOrEmpty(strInvNum))
                    {
                        // The second shape applies when all three date/oil inputs are present and
                        // strInvNum is empty. An unparsable begin date becomes 0, and the order is
                        // oil, end date, number, empty, "2".
                        int num = 0;
                        int.TryParse(strBeginDate, out num);
                        array = new object[]
                            {
                                strOil,
                                strEndDate,
                                num,
                                string.Empty,
                                "2"
                            };
                    }
                    else
                    {
                        // The third shape applies whenever strInvNum is non-empty, whatever the
                        // dates are. It has six elements, with "3" in the fifth place.
                        array = new object[]
                            {
                                string.Empty,
                                string.Empty,
                                string.Empty,
                                string.Empty,
                                "3",
                                strInvNum
                            };
                    }
                    // Every shape has at least four elements, so these indexes stay in range.
                    FileLogger.LogMessage("查询单张发票接口参数-发票代码:" + array[0] + "-" + array[1] + "-" + array[2] + "-" + array[3]);

                    object[] PubServiceArr = ServiceFactory.InvokePubService("GetSingleFpInfo", array);
                    if ((PubServiceArr != null) && (PubServiceArr.Length > 0))
                    {
                        // Only the second shape, with five elements and no strInvNum, expects a
                        // single record, which is wrapped into a one-item list. If the cast fails,
                        // that list holds one null. The other shapes expect a list directly.
                        if ((array.Length > 4) && (string.IsNullOrEmpty(strInvNum)))
                        {
                            List<Fpxx> lstFpxx = new List<Fpxx>();
                            lstFpxx.Add(PubServiceArr[0] as Fpxx);
                            return lstFpxx;
                        }
                        else
                        {
                            return PubServiceArr[0] as List<Fpxx>;
                        }
                    }
                }
                catch (Exception error)
                {
                    FileLogger.LogSafe("方法GetSingleFpInfo异常" + error.ToString());
                }

                return null;
            }
            else
            {
                return null;
            }
        }
    }
}
