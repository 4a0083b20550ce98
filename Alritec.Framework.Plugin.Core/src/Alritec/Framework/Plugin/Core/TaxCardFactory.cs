using Alritec.Framework.Plugin.Core.Util;
using Alritec.FTaxBase;

namespace Alritec.Framework.Plugin.Core
{
    /// <summary>
    /// Hands out the program's one TaxCard (TaxCard.CreateInstance keeps a single instance),
    /// opened through TaxCardOpen on the sign server of the settings (SignServerAddress)
    /// whenever its driver is closed: at first use, after TaxCardClose, or after a failed open.
    /// The card is a tax disk (the type Alritec's callers name), so TaxCard sends the invoice type
    /// with each invoice command.
    /// </summary>
    public static class TaxCardFactory
    {
        private static readonly object openLock = new object();

        public static TaxCard CreateTaxCard()
        {
            TaxCard card = TaxCard.CreateInstance(CTaxCardType.TaxDisk);
            lock (openLock)
            {
                if (card.GetDriverState() == DrvState.dsClose)
                {
                    card.TaxCardOpen(PropertyUtil.GetValue("SignServerAddress", "127.0.0.1"));
                }
            }
            return card;
        }
    }
}
