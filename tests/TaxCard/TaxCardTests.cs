using System;
using Alritec.Framework.Plugin.Core;
using Alritec.FTaxBase;
using Stubs.Device;
using Xunit;

namespace Tests.TaxCard
{
    /// <summary>The tax-card jobs through TaxCard as the program calls it, against the device stand-in.</summary>
    public class TaxCardTests : IDisposable
    {
        private readonly TaxDevice device;
        private readonly Alritec.FTaxBase.TaxCard card;

        public TaxCardTests()
        {
            device = TaxDevice.Load(null);
            card = TaxCardFactory.CreateTaxCard();
        }

        public void Dispose()
        {
            card.TaxCardClose();
        }

        [Fact]
        public void OpenReadsTheCardAndCloseEndsTheSession()
        {
            Assert.Equal(DrvState.dsOpen, card.GetDriverState());
            Assert.Equal(device.Data.TaxCode, card.TaxCode);
            Assert.Equal("Test Trading Co.", card.Corporation);
            Assert.True(card.TaxCardClose());
            Assert.Equal(DrvState.dsClose, card.GetDriverState());
        }
    }
}
