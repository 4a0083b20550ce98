using System;
using System.Collections.Generic;
using System.IO;
using MileNia;
using Xunit;

namespace Tests.Pieces
{
    public class ConfigHelperTests
    {
        [Fact]
        public void SettingsFileGetsDefaultsAndKeepsWrittenValues()
        {
            // The file sits beside the test binaries and is deleted first, so the first read
            // returns the built-in default.
            string file = AppDomain.CurrentDomain.BaseDirectory + TELTETORConstants.NNPPRINTERPROPERTYFILENAME;
            File.Delete(file);
            try
            {
                Assert.Equal("800", ConfigHelper.GetAppSettingValue("PrintPaperWidth"));
                // The result is pinned per key: 0 for PrintPaperWidth, 1 for PrintNoTop. Both
                // values are read back below either way.
                Assert.Equal(0, ConfigHelper.SetAppSettingValue("PrintPaperWidth", "900"));
                Assert.Equal(1, ConfigHelper.SetAppSettingValue("PrintNoTop", "9"));
                Assert.True(ConfigHelper.SetConfigValue(new Dictionary<string, string> { { "PrintPosTop", "12" }, { "PrintAirLeft", "60" } }));

                Assert.Equal("900", ConfigHelper.GetAppSettingValue("PrintPaperWidth"));
                Assert.Equal("9", ConfigHelper.GetAppSettingValue("PrintNoTop"));
                Assert.Equal("12", ConfigHelper.GetAppSettingValue("PrintPosTop"));
                Assert.Equal("60", ConfigHelper.GetAppSettingValue("PrintAirLeft"));
                Assert.Contains("PrintAirLeft", File.ReadAllText(file));
            }
            finally
            {
                // The file is removed even on failure, so later runs start from the defaults
                // again.
                File.Delete(file);
            }
        }
    }
}
