using System;
using QuickBooksRequests;
using Xunit;

namespace BackEnd.Tests
{
    public class HelperRuleTests
    {
        [Fact]
        public void JournalEntryDatesAreWrittenInQbxmlFormats()
        {
            // BatchView sends Date as MM/dd/yyyy
            JournalEntryAdd operation = new JournalEntryAdd();
            // MM/dd/yyyy becomes yyyy-MM-dd; a value already in yyyy-MM-dd passes unchanged and ""
            // stays "". Day-first 15/03/2024 throws, as month 15 does not exist.
            Assert.Equal("2024-03-15", operation.FormatIsoDate("03/15/2024"));
            Assert.Equal("2024-03-15", operation.FormatIsoDate("2024-03-15"));
            Assert.Equal("", operation.FormatIsoDate(""));
            Assert.Throws<FileReadException>(() => operation.FormatIsoDate("15/03/2024"));
        }

        [Fact]
        public void QbxmlDateValuesConvertToDateTime()
        {
            DateTime local = (DateTime)DataHelper.ConvertValue("2024-03-15T13:45:00-05:00", typeof(DateTime), null, false);
            DateTime utc = (DateTime)DataHelper.ConvertValue("2024-03-15T13:45:00-05:00", typeof(DateTime), null, true);
            // 13:45 at -05:00 is 18:45 UTC. With false the value is local time, with true it is
            // UTC of Kind Utc.
            Assert.Equal(new DateTime(2024, 3, 15, 18, 45, 0, DateTimeKind.Utc), local.ToUniversalTime());
            Assert.Equal(DateTimeKind.Utc, utc.Kind);
            Assert.Equal(new DateTime(2024, 3, 15, 18, 45, 0), utc);
            // A date with no time gives midnight of that day.
            Assert.Equal(new DateTime(2024, 3, 15), (DateTime)DataHelper.ConvertValue("2024-03-15", typeof(DateTime), null, false));
        }
    }
}
