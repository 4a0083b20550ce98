/*
 * Wraps the native tax-device library in static helpers. The static constructor authorizes and
 * initializes the library once, before any method runs, and a failure there only shows a message
 * box, so later calls still reach the native code. GetCertDetail logs into device 1 with a PIN and
 * fills a TCCertInfo through InfBytes lookups; ReSignCertData turns such a TCCertInfo into a query
 * string, packs it and signs it with an access-token key; WriteCard stores client credentials on
 * the device. Native failures come back as nonzero codes or empty results, not as exceptions.
 */
using Alritec.FrameWork.MainForm.Wsbg;
using Alritec.Framework.Plugin.Core.Util;
using log4net;
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows.Forms;
using TaxChange;

namespace TaxChange
{
     public class TaxCgUtils
    {
         #region 成员变量

         private static ILog logger;

         #endregion

         /// <summary>
         /// Runs once on first use of the class; RSH_DllInitialize comes after authorization and
         /// after the native log directory is set.
         /// </summary>
         static TaxCgUtils()
         {
             
             logger = LogUtil.GetLogger<WsbgClientAndServer>();
             
             string strDllCode = "E175E7F4BC6103F151E7F6F45A9216B9819CCDA37F8B89C1A9E9F106A4466E54";
             uint ret = TaxCgAPI.RSH_DllAppAuth(strDllCode);
             // A nonzero code is shown to the user but does not stop the constructor, so
             // initialization is still attempted.
             if (ret != 0)
             {
                 MessageBox.Show("接口应用未授权使用：" + ret);
             }

             string messageDir = Application.StartupPath;
             TaxCgAPI.RSH_InitLogFile(messageDir);

             string strModulePath = @"C:\WINDOWS\System32\";
             ret = TaxCgAPI.RSH_DllInitialize(strModulePath);
             if (ret != 0)
             {
                 MessageBox.Show("DLL初始化失败：" + ret);
             }
         }

         #region 公共方法

         /// <summary>
         /// On a nonzero login result it returns the new TCCertInfo without setting any field, and
         /// the native code is not passed back.
         /// </summary>
         public static TCCertInfo GetCertDetail(string iPIN, string iClientID, string iClientSecret)
         {
             TCCertInfo cert = new TCCertInfo();
             
             uint certdatalen = 6000;
             byte[] certdata = new byte[6000];
             uint deviceIDLen = 1000;
             byte[] deviceID = new byte[1000];
             uint nsrldm = 0;

             uint ret = TaxCgAPI.RSH_AppLoginVerify(1, iPIN, certdata, ref certdatalen, deviceID, ref deviceIDLen, ref nsrldm);
             if (ret == 0)
             {
                 cert.ClientID = iClientID;
                 cert.ClientSecret = iClientSecret;
                 // Each field is a separate RSH_GetCertInfo lookup by attribute number; a failed
                 // lookup gives an empty string instead of an error.
                 cert.UserName = InfBytes(certdata, certdatalen, 27).ToString();
                 cert.StartDate = InfBytes(certdata, certdatalen, 21).ToString();
                 // Only the first eight characters are kept, so a 14-character value becomes 8; a
                 // shorter value, including the empty string from a failed lookup, makes Substring
                 // throw ArgumentOutOfRangeException.
                 cert.EndDate = InfBytes(certdata, certdatalen, 22).ToString().Substring(0, 8);
                 cert.SwCode = InfBytes(certdata, certdatalen, 83).ToString();
                 cert.SwName = InfBytes(certdata, certdatalen, 25).ToString();
                 cert.UserID = InfBytes(certdata, certdatalen, 84).ToString();
                 cert.Nsrsbh = InfBytes(certdata, certdatalen, 71).ToString();

                 cert.SN = InfBytes(certdata, certdatalen, 1).ToString();
                 cert.PK = InfBytes(certdata, certdatalen, 65575).ToString();

                 cert.DeviceID = Encoding.GetEncoding("gb2312").GetString(deviceID, 0, (int)deviceIDLen);
                 cert.FullSymmAlgID = 11111;
             }

             return cert;
         }

         /// <summary>
         /// Percent-encodes one character at a time and upper-cases the escapes: "a/b" gives
         /// "a%2Fb". A character HttpUtility leaves as one character passes through, and so does a
         /// space, because its encoding "+" is one character long. A null input throws in the
         /// foreach.
         /// </summary>
         public static string UrlEncode(string paramData)
         {
             StringBuilder sb = new StringBuilder();

             foreach (char ch in paramData)
             {
                 if (HttpUtility.UrlEncode(ch.ToString()).Length > 1)
                 {
                     sb.Append(HttpUtility.UrlEncode(ch.ToString()).ToUpper());
                 }
                 else
                 {
                     sb.Append(ch);
                 }
             }

             return sb.ToString();
         }

         /// <summary>
         /// inum 1 builds the full parameter string and 2 a short one; any other value leaves it
         /// empty, and the empty string is still packed and signed. Values are joined without URL
         /// encoding. Returns 0 with both out strings set, or the first nonzero native code with
         /// them left empty.
         /// </summary>
         public static int ReSignCertData(string iPIN, int inum, TCCertInfo cert, string iAccessToken, string iUrl, string accessTokenKey, out string parametersString, out string signString)
         {
             parametersString = "";
             signString = "";
             string paramdata = "";
             if (inum == 1)
             {
                 paramdata = "client_id=" + cert.ClientID + "&" + "client_ecert_sn=" + cert.SN + "&" + "nsrsbh=" +
                               cert.Nsrsbh + "&" + "user_name=" + cert.UserName + "&" + "end_date=" + cert.EndDate + "&" +
                               "sw_jgdm=" + cert.SwCode + "&" + "sw_jgmc=" + cert.SwName + "&" + "user_id=" + cert.UserID + "&" +
                               "deviceid=" + cert.Nsrsbh +"&"+"pk="+ cert.PK + "&" + "algid=" + cert.FullSymmAlgID + "&" + "access_token=" + iAccessToken +
                               "&" + "url=" + iUrl;
             }
             else
             {
                 if (inum == 2)
                 {
                     paramdata = "client_id=" + cert.ClientID + "&" + "client_ecert_sn=" + cert.SN + "&" + "deviceid=" + cert.Nsrsbh +
                               "&" + "algid=" + cert.FullSymmAlgID + "&" + "access_token=" + iAccessToken + "&" + "url=" + iUrl;
                 }
             }

             // The token is masked before logging; the IsNullOrEmpty check is needed because
             // string.Replace throws on an empty search value.
             logger.Debug("要签名的字符串:" + (string.IsNullOrEmpty(iAccessToken) ? paramdata : paramdata.Replace(iAccessToken, "******")));

             byte[] signDataBytes = Encoding.UTF8.GetBytes(paramdata);
             uint SrcDataLen = (uint)signDataBytes.Length;

             uint ParametersStringLen = 2000;
             byte[] ParametersString = new byte[2000];

             uint ret = TaxCgAPI.RSH_AppPackData(signDataBytes, SrcDataLen, ParametersString, ref ParametersStringLen);

             logger.Debug("parametersString:" + ret);

             if (ret != 0)
             {
                 return (int)ret;
             }

             // What is signed differs from what was packed: accessTokenKey is appended with no
             // separator and the result goes through CertDataFormat before being signed as UTF-8
             // bytes.
             string enCertPackData = paramdata + accessTokenKey;
             enCertPackData = TaxCgAPI.CertDataFormat(Encoding.UTF8.GetBytes(enCertPackData));
             byte[] enCertPackData_Bytes = Encoding.UTF8.GetBytes(enCertPackData);

             uint enCertPackData_BytesLen = (uint)enCertPackData_Bytes.Length;
             uint ikeyAlgCategory = 1;
             uint SignDataLen = 1000;
             byte[] SignData = new byte[1000];

             ret = TaxCgAPI.RSH_AppSignData(ikeyAlgCategory, iPIN, enCertPackData_Bytes,
                 enCertPackData_BytesLen, SignData, ref SignDataLen);

             if (ret != 0)
             {
                 return (int)ret;
             }

             string signData = Encoding.UTF8.GetString(SignData, 0, (int)SignDataLen);
             // Only '+' is escaped, as %2B, so it is not read as a space once the signature is put
             // into a query string.
             signString = signData.Replace("+", "%2B");

             parametersString = Encoding.UTF8.GetString(ParametersString, 0, (int)ParametersStringLen);
             return 0;
         }

         /// <summary>
         /// Each string is sent as UTF-8 with its byte length; a null argument throws in GetBytes.
         /// The uint status is cast to int, so codes above int.MaxValue come back negative.
         /// </summary>
         public static int WriteCard(string strPin, string iClientID, string inClientSecret, 
                string iEndDate,string iSwjgDm, string iUser)
         {
             //写访问令牌到税控盘

             byte[] ClientIDs = Encoding.UTF8.GetBytes(iClientID);
             byte[] ClientSecrets = Encoding.UTF8.GetBytes(inClientSecret);

             byte[] sEndDate = Encoding.UTF8.GetBytes(iEndDate);
             byte[] sSwjgDm = Encoding.UTF8.GetBytes(iSwjgDm);
             byte[] sUser = Encoding.UTF8.GetBytes(iUser);

             int ret = (int)TaxCgAPI.RSH_AppWriteCard(1, strPin, ClientIDs, (uint)ClientIDs.Length, ClientSecrets, (uint)ClientSecrets.Length,
                 sEndDate, (uint)sEndDate.Length, sSwjgDm, (uint)sSwjgDm.Length, sUser, (uint)sUser.Length);
             return ret;
         }

         #endregion

         #region 私有方法

         // 函数说明：用TaxCgAPI.RSH_GetCertInfo获取数字证书的关键信息
         // 参数：  byte [] iFormatCertData 用TaxCgAPI.RSH_AppLoginVerify得到的数字证书完整内容
         //        uint iFormatCertDataLen 用TaxCgAPI.RSH_AppLoginVerify得到的数字证书长度
         //        uint inum  证书中信息属性编号
        // 返回    OK  String型证书信息
        //        Fail ""
        private static String InfBytes(byte[] iFormatCertData, uint iFormatCertDataLen, uint inum)
        {
            // l goes in as the 1000-byte capacity of o and comes back as the length of the
            // attribute.
            uint l = 1000;
            byte[] o = new byte[1000];

            uint ret = TaxCgAPI.RSH_GetCertInfo(iFormatCertData, iFormatCertDataLen, inum, o, ref l);
            if (ret != 0)
            {
                return "";
            }

            return Encoding.GetEncoding("gb2312").GetString(o, 0, (int)l);
        }

        #endregion

        }
    }
