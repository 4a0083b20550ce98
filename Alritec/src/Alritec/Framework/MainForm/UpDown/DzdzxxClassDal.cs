/*
 * Connects the public service layer and the VAT output tax card. It fetches a parameter dictionary
 * from the "GetDZDZXX" service, reads the card's company information as Base64, and writes
 * Base64-decoded bytes back to the card. It also turns a three-field comma-separated string into
 * the arguments of the "VAT_SET_DZSK_DISCOUNT" service. GetSQXX produces Base64 and SetTaxCardSQXX
 * consumes Base64, so one method's output matches the other's input format. Only SetTaxCardSQXX
 * writes the shared RuntimeSettings.SignatureValues and AppState.StateFlags, and it chooses their
 * values by whether the card write succeeded.
 */
using System;
using System.Collections.Generic;

using Alritec.Framework.Plugin.Core.Service;
using Alritec.FTaxBase;
using App.Logging;
using TaxCardAccess;
using TaxDeviceConfig;

namespace Alritec.Framework.MainForm.UpDown
{
    /// <summary>
    /// 电子底账
    /// </summary>
    public class DzdzxxClassDal
    {
        /// <summary>
        /// 获取电子底账接口参数
        /// </summary>
        public bool GetDzdzxx(ref Dictionary<string, object> dictionary)
        {
            object[] PubServiceArr;
            try
            {
                // The service call takes no arguments, and only the first element of its result is
                // used.
                PubServiceArr = ServiceFactory.InvokePubService("GetDZDZXX", new object[0]);

                // On a null or empty result the caller's dictionary is left as it was.
                if ((PubServiceArr == null) || (PubServiceArr.Length < 1))
                {
                    FileLogger.LogMessage("GetDZDZXX返回错误！");
                    return false;
                }
                // The "as" cast yields null if the first element is not a Dictionary<string,
                // object>, and true is still returned, so a true result alone does not guarantee a
                // non-null dictionary.
                dictionary = PubServiceArr[0] as Dictionary<string, object>;
                return true;
            }
            catch (Exception error)
            {
                // An exception is logged and reported as false, and the caller's dictionary is
                // left unchanged.
                FileLogger.LogSafe("方法GetDZDZXX" + error.ToString());
                return false;
            }
        }

        /// <summary>
        /// 获取企业信息
        /// </summary>
        public string GetSQXX()
        {
            // An empty string is returned both when the card gives no bytes and when an exception
            // is thrown, so callers cannot tell these two cases apart.
            string strSQXX = "";
            try
            {
                TaxCard instance = TaxCard.CreateInstance(CTaxCardType.EnumTaxCardVATOut);
                byte[] ret = instance.ReadCompanyInfo();
                if ((ret == null) || (ret.Length < 1))
                {
                    return "";
                }

                // Base64 lets the raw card bytes travel as a string; for example, 3 bytes become 4
                // characters.
                strSQXX = Convert.ToBase64String(ret);
            }
            catch (Exception ex)
            {
                FileLogger.LogSafe("方法GetSQXX" + ex.ToString());
            }

            return strSQXX;
        }

        /// <summary>
        /// 写入授权信息
        /// </summary>
        public bool SetTaxCardSQXX(string str)
        {
            // Null or empty input is the starting-point case with no upstream. It switches to the
            // local service settings, clears HasUpstream and returns true without touching the
            // card.
            if (string.IsNullOrEmpty(str))
            {
                // SignatureValues change only while the card is ready, but the AppState flags
                // below are set either way.
                if (RuntimeSettings.IsCardReady)
                {
                    RuntimeSettings.SignatureValues["urlKey"] = "3";
                    RuntimeSettings.SignatureValues["baseservices"] = "http://localhost:8083/BSZMainWebService.asmx";
                }
                AppState.StateFlags.HasUpstream = false;
                AppState.StateFlags.StatusMessage = "http://localhost:8083/BSZMainWebService.asmx";
                FileLogger.LogMessage("上级销项发票代码：" + "没有上级发票代码，表示是起点");
                return true;
            }

            // The instance is created outside the try, so a failure here reaches the caller
            // instead of being logged by this method.
            TaxCard instance = TaxCard.CreateInstance(CTaxCardType.EnumTaxCardVATOut);
            try
            {
                FileLogger.LogMessage("上级销项发票代码：" + str);
                // Invalid Base64 throws a FormatException that the catch below handles. A
                // whitespace-only string passes the IsNullOrEmpty check but decodes to zero bytes,
                // so the length check returns false for it.
                byte[] compressedData = Convert.FromBase64String(str);

                if ((compressedData == null) || (compressedData.Length < 1))
                {
                    return false;
                }
                FileLogger.LogMessage("上级代码完成，开始写入助手");
                // UpdateCompanyInfo reports its outcome through RetCode, which is read next, not
                // through a return value.
                instance.UpdateCompanyInfo(compressedData, Convert.ToUInt32(compressedData.Length));
                FileLogger.LogMessage("写入助手完成");

                // A RetCode of 0 means the write succeeded; the remote service settings are then
                // selected and HasUpstream is set.
                if (instance.RetCode == 0)
                {
                    FileLogger.LogMessage("写入税控盘成功");
                    if (RuntimeSettings.IsCardReady)
                    {
                        RuntimeSettings.SignatureValues["urlKey"] = "1";
                        RuntimeSettings.SignatureValues["baseservices"] = "http://invoice-service.example/BSZMainWebService.asmx";
                    }
                    AppState.StateFlags.StatusMessage = "http://invoice-service.example/BSZMainWebService.asmx";
                    AppState.StateFlags.HasUpstream = true;
                    return true;
                }
                else
                {
                    // On a non-zero RetCode, StatusMessage carries the error code and HasUpstream
                    // is still set to true, unlike in the empty-input case.
                    if (RuntimeSettings.IsCardReady)
                    {
                        RuntimeSettings.SignatureValues["urlKey"] = "BSZMainWebService";
                        RuntimeSettings.SignatureValues["baseservices"] = "http://localhost:8083/BSZMainWebService.asmx";
                    }
                    AppState.StateFlags.HasUpstream = true;
                    AppState.StateFlags.StatusMessage = "写入折扣失败，错误码:" + instance.RetCode;

                    FileLogger.LogSafe("写入折扣失败，错误码:" + instance.RetCode);
                    return false;
                }

            }
            catch (Exception ex)
            {
                FileLogger.LogSafe("解析授权信息出错" + ex.ToString());

                // After a decode or write exception, HasUpstream is true and the exception message
                // goes into StatusMessage.
                AppState.StateFlags.HasUpstream = true;
                AppState.StateFlags.StatusMessage = "解析授权信息出错" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// 采集发票时调用
        /// </summary>
        public bool SubmitCommaSeparatedRequest(string strEncode)
        {
            // The expected input is three comma-separated fields. Whether the first two fields
            // equal "0" selects one of four argument layouts.
            FileLogger.LogMessage("采集传入授权节点：" + strEncode);
            bool b1 = false;
            if (string.IsNullOrEmpty(strEncode))
            {
                return false;
            }
            TaxCardRepository repository = new TaxCardRepository();
            // The tax disk number is used here only for logging. This query runs outside the try,
            // so its exceptions reach the caller.
            string sdbh = repository.QueryStringValue().Trim();
            FileLogger.LogMessage("当前税盘编号：" + sdbh);
            try
            {
                // Split keeps empty entries, so "a,,b" gives three parts. Any count other than
                // three returns false without calling the service.
                string[] array = strEncode.Split(',');
                if (array != null && array.Length == 3)
                {
                    object[] Args;
                    // The layout is [both zero, field0 non-zero, field0, field1 non-zero, field1,
                    // field2]. For example, "5,0,x" gives false, true, "5", false, "0", "x".
                    if (array[0] == "0" && array[1] == "0")
                    {
                        Args = new object[]
                            {
                                true,
                                false,
                                array[0],
                                false,
                                array[1],
                                array[2]
                            };
                    }
                    else if (array[0] != "0" && array[1] == "0")
                    {
                        Args = new object[]
                            {
                                false,
                                true,
                                array[0],
                                false,
                                array[1],
                                array[2]
                            };
                    }
                    else if (array[0] == "0" && array[1] != "0")
                    {
                        Args = new object[]
                            {
                                false,
                                false,
                                array[0],
                                true,
                                array[1],
                                array[2]
                            };
                    }
                    else
                    {
                        // When both fields are non-zero, both per-field flags are true and the
                        // first flag is false.
                        Args = new object[]
                            {
                                false,
                                true,
                                array[0],
                                true,
                                array[1],
                                array[2]
                            };
                    }
                    object[] PubServiceArr = ServiceFactory.InvokePubService("VAT_SET_DZSK_DISCOUNT", Args);
                    if (PubServiceArr != null && PubServiceArr.Length >= 1)
                    {
                        // A null first element converts to false. A value that cannot be converted
                        // throws, and the catch below handles it.
                        return Convert.ToBoolean(PubServiceArr[0]);
                    }
                    return b1;
                }
                return b1;
            }
            catch (Exception ex)
            {
                // Parsing or service errors are logged, and the method falls through to return
                // false.
                FileLogger.LogSafe("解析授权信息出错" + ex.ToString());
            }
            return b1;
        }
    }
}
