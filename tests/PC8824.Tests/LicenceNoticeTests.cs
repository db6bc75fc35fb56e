using System;
using PC8824.Utils;
using Xunit;

namespace PC8824.Tests
{
    public class LicenceNoticeTests
    {
        [Fact]
        public void LicenceTextSplitsIntoTheEntriesTheWindowLists()
        {
            string[] entries = StringUtils.ProcessAndReturnArray("2024/01/01--2025/01/01:201;2024/06/01--2025/06/01:202;");

            Assert.Equal(new[] { "2024/01/01--2025/01/01:201", "2024/06/01--2025/06/01:202", "" }, entries);
            Assert.Empty(StringUtils.ProcessAndReturnArray(""));
        }

        /// <summary>
        /// The window saves GetFutureTimestamp(now, minutes); the phone window later asks
        /// IsTimestampInPast with the wall-clock time of UTC+8, where the program is used.
        /// </summary>
        [Fact]
        public void AReminderIsDueOnlyOnceItsTimeHasPassed()
        {
            DateTime utcNow = DateTime.UtcNow;
            DateTime wallClock = TimeZoneInfo.ConvertTimeFromUtc(utcNow, TimeZoneInfo.FindSystemTimeZoneById("China Standard Time"));

            Assert.False(StringUtils.IsTimestampInPast(wallClock, StringUtils.GetFutureTimestamp(utcNow, 30)));
            Assert.True(StringUtils.IsTimestampInPast(wallClock, StringUtils.GetFutureTimestamp(utcNow, -1)));
        }
    }
}
