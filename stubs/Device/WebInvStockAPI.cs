// Stand-in for the invoice-stock service library (WebInvStockAPI.jsk_operate_r): allotting
// invoice volumes between a main and a sub device (functions 34/35) and the device
// authentication handshake (functions 32/33). Authentication always refuses.
namespace Alritec.FTaxBase
{
    public static class WebInvStockAPI
    {
        /// <summary>Result code of a refused authentication.</summary>
        public const int Refused = 9001;

        public static int jsk_operate_r(int function, int sub, short slot, string deviceCode, byte[] inData, ushort inLength, byte[] outData, ref ushort outLength)
        {
            if (function == 32 || function == 33)
            {
                outLength = 0;
                return Refused;
            }
            return Stubs.Device.TaxDevice.Current.Allot(function, slot, deviceCode, inData, inLength, outData, ref outLength);
        }
    }
}
