using Xunit;

namespace Tests.Build
{
    public class HiddenStringsTests
    {
        [Fact]
        public void TablesAnswerPlaceholdersAndSetFlags()
        {
            Assert.Equal("S39978", StringLookup.StringTable.GetString(0x9C2A));
            Assert.Equal(StringLookup.StringTable.Get(39978), AppResources.Strings.tPlKJsqhDr(39978));
            Assert.True(StringResources.MessageTable.IsFlagSet(292));
            Assert.False(AppResources.ResourceStrings.IsDisabled(292));
        }
    }
}
