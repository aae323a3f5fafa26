/*
 * Checks small helpers from QuickBooksRequests one rule at a time: journal entry date formatting,
 * qbXML date conversion, cloning of list lines and tax items, record equality, and HTML escaping
 * in generated form fields. Each test builds its own objects, so no test depends on another's
 * state.
 */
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
            // A month-first date is rewritten as yyyy-MM-dd, and a date already in that form
            // passes through unchanged.
            Assert.Equal("2024-03-15", operation.FormatIsoDate("03/15/2024"));
            Assert.Equal("2024-03-15", operation.FormatIsoDate("2024-03-15"));
            Assert.Equal("", operation.FormatIsoDate(""));
            // Read month-first, 15/03/2024 would need month 15, so it is rejected rather than
            // swapped to day-first.
            Assert.Throws<FileReadException>(() => operation.FormatIsoDate("15/03/2024"));
        }

        [Fact]
        public void QbxmlDateValuesConvertToDateTime()
        {
            DateTime local = (DateTime)DataHelper.ConvertValue("2024-03-15T13:45:00-05:00", typeof(DateTime), null, false);
            DateTime utc = (DateTime)DataHelper.ConvertValue("2024-03-15T13:45:00-05:00", typeof(DateTime), null, true);
            // 13:45 at -05:00 is 18:45 UTC, so the local result must convert back to that instant,
            // while the UTC result carries that time directly with Kind set to Utc.
            Assert.Equal(new DateTime(2024, 3, 15, 18, 45, 0, DateTimeKind.Utc), local.ToUniversalTime());
            Assert.Equal(DateTimeKind.Utc, utc.Kind);
            Assert.Equal(new DateTime(2024, 3, 15, 18, 45, 0), utc);
            // A date with no time and no offset becomes midnight of that day.
            Assert.Equal(new DateTime(2024, 3, 15), (DateTime)DataHelper.ConvertValue("2024-03-15", typeof(DateTime), null, false));
        }

        [Fact]
        public void ClonedLinesAreSetApartFromTheirOriginals()
        {
            ItemGroupLine line = new ItemGroupLine();
            line.SetItemName("Widget");
            line.SetMaxVersion("2");
            ItemGroupLine copy = (ItemGroupLine)line.Clone();
            copy.SetItemName("Gadget");
            copy.SetMaxVersion("5");
            // memoField.IsLocked() reads back the value given to SetMaxVersion, so each pair holds
            // an item name and that value; changing the copy must leave the original's pair as it
            // was.
            Assert.Equal(new[] { "Widget", "2" }, new[] { line.GetItemName(), line.memoField.IsLocked() });
            Assert.Equal(new[] { "Gadget", "5" }, new[] { copy.GetItemName(), copy.memoField.IsLocked() });
            ItemSalesTax tax = new ItemSalesTax();
            tax.SetItemSalesTaxName("State");
            ((ItemSalesTax)tax.Clone()).SetItemSalesTaxName("County");
            Assert.Equal("State", tax.GetItemSalesTaxName());
        }

        [Fact]
        public void RequestRecordEqualsItselfAndItsKey()
        {
            RequestRecord record = new RequestRecord("conn1", 4);
            Assert.True(record.Equals(record));
            // A record equals the string it was built from, not only itself.
            Assert.True(record.Equals("conn1"));
        }

        [Fact]
        public void PhonePageEscapesTheValuesItWrites()
        {
            // Double quotes in a text field's value become &quot;, and angle brackets in a
            // multiline field's text become &lt; and &gt;.
            Assert.Contains("value=\"say &quot;hi&quot;\" />", PhonePageWriter.BuildFormField("greeting", "g", "text", "say \"hi\"", "", null));
            Assert.Contains(">a &lt;b&gt;</textarea>", PhonePageWriter.BuildFormField("note", "n", "multiline", "a <b>", "", null));
        }
    }
}
