// Stand-in for the tax-control device itself: a small in-memory device (taxpayer, machine number,
// clock, invoice stock, issued invoices, limits) loaded from device.json, answering the command
// packets TaxCard sends through CardDriverApi.CardDriver in the byte layout TaxCard's parsers read.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Stubs.Device
{
    public class StockVolume
    {
        public int InvType;
        public string InvCode;
        public uint StartNo;
        public uint Count;
        public uint Used;
    }

    public class IssuedInvoice
    {
        public int InvType;
        public string InvCode;
        public uint InvNo;
        public byte[] Record;
        public bool Confirmed;
    }

    public class DeviceData
    {
        public string DeviceCode;
        public string TaxCode;
        public string CompanyName;
        public int Machine;
        public string Clock;
        public string Password;
        public string CertStart;
        public string CertEnd;
        public string RegionCode;
        public double InvLimit;
        public List<StockVolume> Stock = new List<StockVolume>();
    }

    public partial class TaxDevice
    {
        /// <summary>Environment variable naming the device file; without it, stubs/Device/device.json is
        /// looked for from Stubs.dll's folder upwards.</summary>
        public const string FileVariable = "TAXDEVICE_FILE";

        private static TaxDevice current;

        public DeviceData Data { get; private set; }

        public DateTime Clock;

        public readonly List<IssuedInvoice> Issued = new List<IssuedInvoice>();

        public static TaxDevice Current
        {
            get
            {
                if (current == null)
                {
                    current = Load(Environment.GetEnvironmentVariable(FileVariable));
                }
                return current;
            }
        }

        /// <summary>Reloads the device from its file (or the given file), dropping what was issued.</summary>
        public static TaxDevice Load(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                path = FindDefaultFile();
            }
            TaxDevice device = new TaxDevice();
            device.Data = JsonConvert.DeserializeObject<DeviceData>(File.ReadAllText(path));
            device.Clock = DateTime.Parse(device.Data.Clock);
            current = device;
            return device;
        }

        private static string FindDefaultFile()
        {
            for (DirectoryInfo dir = new DirectoryInfo(Path.GetDirectoryName(typeof(TaxDevice).Assembly.Location)); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "stubs", "Device", "device.json");
                if (File.Exists(candidate))
                {
                    return candidate;
                }
            }
            throw new FileNotFoundException("device.json not found; set " + FileVariable);
        }

        public bool Attach(string deviceCode)
        {
            return string.IsNullOrEmpty(deviceCode) || deviceCode == Data.DeviceCode;
        }

        public int Execute(byte[] packet, byte[] reply)
        {
            return 1;
        }

        public int Allot(int function, short slot, string deviceCode, byte[] inData, ushort inLength, byte[] outData, ref ushort outLength)
        {
            outLength = 0;
            return 1;
        }
    }
}
