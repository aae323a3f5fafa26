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
            // BatchView sends Date as MM/dd/yyyy; the date-time format comes from the string-literal decoder
            JournalEntryAdd operation = new JournalEntryAdd();
            Assert.Equal("2024-03-15", operation.FormatIsoDate("03/15/2024"));
            Assert.Equal("2024-03-15", operation.FormatIsoDate("2024-03-15"));
            Assert.Equal("2024-03-15T13:45:00", operation.FormatDateTime("03/15/2024 13:45:00"));
            Assert.Equal("", operation.FormatIsoDate(""));
            Assert.Throws<FileReadException>(() => operation.FormatIsoDate("15/03/2024"));
        }

        [Fact]
        public void QbxmlDateValuesConvertToDateTime()
        {
            DateTime local = (DateTime)DataHelper.ConvertValue("2024-03-15T13:45:00-05:00", typeof(DateTime), null, false);
            DateTime utc = (DateTime)DataHelper.ConvertValue("2024-03-15T13:45:00-05:00", typeof(DateTime), null, true);
            Assert.Equal(new DateTime(2024, 3, 15, 18, 45, 0, DateTimeKind.Utc), local.ToUniversalTime());
            Assert.Equal(DateTimeKind.Utc, utc.Kind);
            Assert.Equal(new DateTime(2024, 3, 15, 18, 45, 0), utc);
            Assert.Equal(new DateTime(2024, 3, 15), (DateTime)DataHelper.ConvertValue("2024-03-15", typeof(DateTime), null, false));
        }

        [Fact]
        public void SessionHelperReadsTheQbxmlVersionSetting()
        {
            DataServiceAdapter input = new DataServiceAdapter(new DataRow2());
            input.Po("qbxmlversion", "13.0");
            ItemRecordWrapper request = new ItemRecordWrapper();
            new QbRequestWriter().ConfigureEstimateAddSession(new ProviderBridge(null, input, null, null, null), request);
            Assert.Equal("13.0", request.GetQbxmlVersion());
        }
    }
}
