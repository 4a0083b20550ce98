using System.Collections.Generic;
using DataSyncJobs;
using TaxDeviceConfig;
using Xunit;

namespace Tests.Services
{
    public class SyncTasksTests : BackEndFixture
    {
        [Fact]
        public void RemarksOfProcessedRecordsAreStampedAndStayQueuedUntilTheDatabaseTakesThem()
        {
            // The remark key, the stamp and the update statement are hidden strings: the job runs
            // up to the update, which the database refuses.
            var remark = StringLookup.StringTable.GetString(26778);
            RuntimeSettings.ProcessedRecords.Add(new Dictionary<string, object> { { remark, "note" }, { StringLookup.StringTable.GetString(26754), 1 } });
            RuntimeSettings.ProcessedRecords.Add(new Dictionary<string, object> { { "other", "x" } });

            SyncTasks.TrimPendingRemarksByType();

            Assert.Equal(2, RuntimeSettings.ProcessedRecords.Count);
            Assert.StartsWith(StringLookup.StringTable.GetString(34390), RuntimeSettings.ProcessedRecords[0][remark].ToString());
            Assert.EndsWith("note", RuntimeSettings.ProcessedRecords[0][remark].ToString());
        }
    }
}
