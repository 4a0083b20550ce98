/*
 * Declares the native entry points of TAPKFRSHClt.dll and one formatting call in Alritec_URI.dll
 * as static P/Invoke methods with no logic of their own. As TaxCgUtils uses them, RSH_DllAppAuth
 * and RSH_DllInitialize are called first, each call returns a uint status where 0 means success,
 * and output goes into caller-allocated byte arrays whose capacity is passed in through a ref
 * length that comes back holding the bytes written. String arguments use the DllImport default
 * marshalling, which on .NET Framework is ANSI.
 */
using System;
using System.Runtime.InteropServices;
using System.Web;
using System.Security.Cryptography.X509Certificates;
using Alritec.Framework.Plugin.Core.Util;
using Alritec.FrameWork.MainForm.Wsbg;

namespace TaxChange
{
    public class TaxCgAPI
    {
        //应用级API

        [DllImport("TAPKFRSHClt.dll")]
        public static extern uint RSH_DllAppAuth(string dllcode);

        [DllImport("TAPKFRSHClt.dll")]
        public static extern uint RSH_GetDllVersion(byte[] Version);

        [DllImport("TAPKFRSHClt.dll")]
        public static extern uint RSH_DllInitialize(string strModulePath);

        [DllImport("TAPKFRSHClt.dll")]
        public static extern uint RSH_DllFinalize();

        /// <summary>
        /// TaxCgUtils passes device number 1 here and then hands CertCode, with its returned
        /// length, to RSH_GetCertInfo.
        /// </summary>
        [DllImport("TAPKFRSHClt.dll")]
        public static extern uint RSH_AppLoginVerify(uint DevID, string PIN, byte[] CertCode, 
            ref uint lpCertLen, byte[] DeviceID, ref uint lpDeviceIDLen, ref uint Nsrldm);

        [DllImport("TAPKFRSHClt.dll")]
        public static extern uint RSH_AppSignData(uint DevID, string PIN, byte[] SrcData, 
            uint iSrcDataLen, byte[] SignedDigest, ref uint lpSignedDigestLen);

        [DllImport("TAPKFRSHClt.dll")]
        public static extern uint RSH_AppPackData(byte[] SrcData, uint iSrcDataLen, 
            byte[] StrCert, ref uint StrCertLen);

        [DllImport("TAPKFRSHClt.dll")]
        public static extern uint RSH_AppGetEquipID(byte[] lpDeviceID, byte[] pbsEquipID);

        [DllImport("TAPKFRSHClt.dll")]
        public static extern uint RSH_AppWriteCard(uint DevID, string PIN,
            byte[] pszClientID, uint iClientIDLen,
            byte[] pszClientSecret, uint iClientSecretLen,
            byte[] pszEndDate, uint iEndDateLen,
            byte[] pszSwjgDm, uint iSwjgDmLen,
            byte[] pszUser, uint iUserLen);

        [DllImport("TAPKFRSHClt.dll")]
        public static extern uint RSH_AppGetSignCert(uint DevID, byte[] lpenCertData, byte[] lpFormatCertData);

        /// <summary>
        /// inum selects one attribute of the certificate; its bytes land in lpOutData and
        /// lpOutDataLen is replaced by their count.
        /// </summary>
        [DllImport("TAPKFRSHClt.dll")]
        public static extern uint RSH_GetCertInfo(byte[] lpFormatCertData, uint iFormatCertDataLen,
            uint inum, byte[] lpOutData, ref uint lpOutDataLen);

        [DllImport("TAPKFRSHClt.dll")]
        public static extern void RSH_InitLogFile(string logDirPath);

        //接口级API

        [DllImport("TAPKFRSHClt.dll")]
        public static extern string RSH_GetErrInfo(uint nErrCode);

        //基础服务API

        [DllImport("Alritec_URI.dll")]
        public static extern string CertDataFormat(byte[] sInputData);
    }
}
