// Stand-in for the tax-control device's card driver (CardDriverApi): a session on the device
// named by its device code, through which TaxCard sends its command packets. The device itself
// is the in-memory TaxDevice of this folder.
namespace CardDriverApi
{
    public class CardDriver
    {
        private readonly string deviceCode;
        private bool open;

        private CardDriver(string deviceCode)
        {
            this.deviceCode = deviceCode;
        }

        public static CardDriver Create(string deviceCode)
        {
            return new CardDriver(deviceCode);
        }

        /// <summary>Opens the session; false when no device answers under this code.</summary>
        public bool Open()
        {
            open = Stubs.Device.TaxDevice.Current.Attach(deviceCode);
            return open;
        }

        /// <summary>Sends one command packet and fills the reply; returns the device's result code.</summary>
        public int Transmit(byte[] packet, byte[] reply)
        {
            if (!open)
            {
                return 11113;
            }
            return Stubs.Device.TaxDevice.Current.Execute(packet, reply);
        }

        public void Release()
        {
            open = false;
        }
    }
}
