// Stand-in for the certificate signing device/library (ISignAPI, SignAPI local library,
// SignSvrAPI sign server). One implementation: a handle is opened on the in-memory device, the
// certificate carries the device's taxpayer code and validity from device.json, and a signature
// is a keyed SHA-256 of the text under that certificate, so verification checks the text.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Alritec.FTaxBase
{
    public class CertInfo
    {
        public string Nsrsbh;
        public string Qsrq;
        public string Jzrq;
    }

    public interface ISignAPI
    {
        int OpenDevice(string server, string parameter, out IntPtr handle);
        int CloseDevice(IntPtr handle);
        int GetCertInfo(IntPtr handle, CertInfo certInfo);
        int SignData(IntPtr handle, string data, string server, out string signed, uint flag);
        int VerifySignedData(IntPtr handle, string data, string signed, uint flag);
    }

    public class SignAPI : ISignAPI
    {
        /// <summary>Result code for a call on a handle that is not open.</summary>
        public const int NotOpen = 37;

        /// <summary>Result code for a signature that does not match its text.</summary>
        public const int BadSignature = 52;

        private static IntPtr openHandle = IntPtr.Zero;

        public int OpenDevice(string server, string parameter, out IntPtr handle)
        {
            handle = IntPtr.Zero;
            if (string.IsNullOrEmpty(server))
            {
                return 5;
            }
            openHandle = new IntPtr(0x5A);
            handle = openHandle;
            return 0;
        }

        public int CloseDevice(IntPtr handle)
        {
            if (handle != openHandle || handle == IntPtr.Zero)
            {
                return NotOpen;
            }
            openHandle = IntPtr.Zero;
            return 0;
        }

        public int GetCertInfo(IntPtr handle, CertInfo certInfo)
        {
            if (handle != openHandle || handle == IntPtr.Zero)
            {
                return NotOpen;
            }
            Stubs.Device.DeviceData data = Stubs.Device.TaxDevice.Current.Data;
            certInfo.Nsrsbh = data.TaxCode;
            certInfo.Qsrq = data.CertStart;
            certInfo.Jzrq = data.CertEnd;
            return 0;
        }

        public int SignData(IntPtr handle, string data, string server, out string signed, uint flag)
        {
            signed = "";
            if (handle != openHandle || handle == IntPtr.Zero)
            {
                return NotOpen;
            }
            signed = Sign(data);
            return 0;
        }

        public int VerifySignedData(IntPtr handle, string data, string signed, uint flag)
        {
            if (handle != openHandle || handle == IntPtr.Zero)
            {
                return NotOpen;
            }
            return Sign(data) == signed ? 0 : BadSignature;
        }

        private static string Sign(string data)
        {
            Stubs.Device.DeviceData device = Stubs.Device.TaxDevice.Current.Data;
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(device.TaxCode + device.CertEnd)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(data ?? "")));
            }
        }
    }

    /// <summary>The sign server answers like the local library; this machine has no server.</summary>
    public class SignSvrAPI : SignAPI
    {
    }
}
