using System.Linq;
using System.Xml.Linq;
using QuickBooksRequests;
using Xunit;

namespace BackEnd.Tests
{
    // Insert and query jobs as the operations run them (JournalEntryAdd, JournalEntrySearch, CustomerSearch over the
    // ItemProxy / SessionProxy wrappers, their components, QueryRequest and the QbRequestWriter helpers), answered
    // by the QuickBooks stand-in from a copy of the sample company.
    public class QbxmlWrapperTests
    {
        private static readonly string[] TwoLines =
        {
            "date", "2024-01-31", "referencenumber", "JE-7",
            "linetype#", "Debit", "lineaccount#", "Rent", "lineamount#", "250", "linememo#", "January rent",
            "linetype#", "Credit", "lineaccountid#2", "80000001-1400000000", "lineamount#", "250.5",
        };

        [Fact]
        public void JournalEntryInsertSendsItsDebitAndCreditLinesAndReadsTheAddedEntryBack()
        {
            using (SampleCompany company = new SampleCompany())
            {
                DataRow2 row = company.Run(new JournalEntryAdd(), TwoLines).Single();

                XElement entry = company.Load().Element("JournalEntryRet");
                Assert.Equal("JE-7", (string)entry.Element("RefNumber"));
                Assert.Equal("2024-01-31", (string)entry.Element("TxnDate"));
                XElement debit = entry.Element("JournalDebitLine"), credit = entry.Element("JournalCreditLine");
                Assert.Equal("Rent", (string)debit.Element("AccountRef").Element("FullName"));
                Assert.Equal("250.00", (string)debit.Element("Amount"));
                Assert.Equal("January rent", (string)debit.Element("Memo"));
                Assert.Equal("Checking", (string)credit.Element("AccountRef").Element("FullName"));
                Assert.Equal("250.50", (string)credit.Element("Amount"));

                Assert.Equal((string)entry.Element("TxnID"), row.GetValue("id"));
                Assert.Equal("1", row.GetValue("debitlinecount"));
                Assert.Equal("1", row.GetValue("creditlinecount"));
                Assert.Equal("Checking", row.GetValue("firstcreditaccount"));
                Assert.Equal((string)debit.Element("TxnLineID"), row.GetValue("lineid#1"));
            }
        }

        [Fact]
        public void JournalEntryInsertFromTheFirstDebitAndFirstCreditColumnsSendsOneLineEach()
        {
            using (SampleCompany company = new SampleCompany())
            {
                company.Run(new JournalEntryAdd(), "firstdebitaccount", "Rent", "firstdebitamount", "75",
                    "firstcreditaccount", "Checking", "firstcreditamount", "75", "firstcreditmemo", "Paid by check");

                XElement entry = company.Load().Element("JournalEntryRet");
                XElement debit = entry.Element("JournalDebitLine"), credit = entry.Element("JournalCreditLine");
                Assert.Equal("Rent", (string)debit.Element("AccountRef").Element("FullName"));
                Assert.Equal("75.00", (string)debit.Element("Amount"));
                Assert.Equal("Checking", (string)credit.Element("AccountRef").Element("FullName"));
                Assert.Equal("75.00", (string)credit.Element("Amount"));
                Assert.Equal("Paid by check", (string)credit.Element("Memo"));
            }
        }

        [Fact]
        public void JournalEntryUpdateChangesTheLinesItNamesByTheirIds()
        {
            using (SampleCompany company = new SampleCompany())
            {
                DataRow2 added = company.Run(new JournalEntryAdd(), TwoLines).Single();
                company.Run(new UpdateJournalEntryRequest(), "id", added.GetValue("id"), "referencenumber", "JE-8",
                    "linebehavior#", "UPDATE", "lineid#", added.GetValue("lineid#1"), "lineamount#", "300",
                    "linebehavior#", "UPDATE", "lineid#", added.GetValue("lineid#2"), "lineamount#", "300");

                XElement entry = company.Load().Element("JournalEntryRet");
                Assert.Equal("JE-8", (string)entry.Element("RefNumber"));
                Assert.Equal(new[] { "JournalDebitLine", "JournalCreditLine" },
                    entry.Elements().Where(e => e.Name.LocalName.Contains("Line")).Select(e => e.Name.LocalName));
                Assert.Equal(added.GetValue("lineid#2"), (string)entry.Element("JournalCreditLine").Element("TxnLineID"));
                Assert.Equal("300.00", (string)entry.Element("JournalCreditLine").Element("Amount"));
                Assert.Equal("Rent", (string)entry.Element("JournalDebitLine").Element("AccountRef").Element("FullName"));
            }
        }

        [Fact]
        public void JournalEntrySearchSendsTheCriteriaAsQbxmlFiltersAndReadsTheEntriesBack()
        {
            using (SampleCompany company = new SampleCompany())
            {
                company.Run(new JournalEntryAdd(), TwoLines);
                DataRow2 row = company.Run(new JournalEntrySearch(), "logfile", company.Log,
                    "referencenumber", "JE", "referencenumbermatchtype", "STARTSWITH", "lineentityname", "Baker, Chris",
                    "lineaccountid", "80000004-1400000000", "starttxndate", "2024-01-01", "endtxndate", "2024-01-31",
                    "maxresults", "5").Single();

                string request = company.LoggedRequest();
                Assert.StartsWith("<?xml version=\"1.0\"?><?qbxml version=\"13.0\"?>", request);
                XElement query = XDocument.Parse(request).Root.Element("QBXMLMsgsRq").Element("JournalEntryQueryRq");
                Assert.Equal(new[] { "MaxReturned", "TxnDateRangeFilter", "EntityFilter", "AccountFilter", "RefNumberFilter",
                    "IncludeLineItems", "OwnerID" }, query.Elements().Select(e => e.Name.LocalName));
                Assert.Equal("5", (string)query.Element("MaxReturned"));
                Assert.Equal("2024-01-01", (string)query.Element("TxnDateRangeFilter").Element("FromTxnDate"));
                Assert.Equal("2024-01-31", (string)query.Element("TxnDateRangeFilter").Element("ToTxnDate"));
                Assert.Equal("Baker, Chris", (string)query.Element("EntityFilter").Element("FullName"));
                Assert.Equal("80000004-1400000000", (string)query.Element("AccountFilter").Element("ListID"));
                Assert.Equal("StartsWith", (string)query.Element("RefNumberFilter").Element("MatchCriterion"));
                Assert.Equal("JE", (string)query.Element("RefNumberFilter").Element("RefNumber"));

                Assert.Equal("JE-7", row.GetValue("referencenumber"));
                Assert.Equal("2024-01-31", row.GetValue("date"));
                Assert.Equal(new[] { "Debit", "Credit" }, row.GetValues("linetype", true).Cast<string>());
                Assert.Equal("Rent", row.GetValue("lineaccount#1"));
                Assert.Equal("80000001-1400000000", row.GetValue("lineaccountid#2"));
                Assert.Equal("250.50", row.GetValue("lineamount#2"));
                Assert.Equal("January rent", row.GetValue("linememo#1"));
            }
        }

        [Fact]
        public void CustomerSearchSendsTheListFiltersAndReadsTheCustomersBack()
        {
            using (SampleCompany company = new SampleCompany())
            {
                DataRow2 baker = company.Run(new CustomerSearch(), "logfile", company.Log, "outputitem", "entity", "name", "Ba",
                    "namematchtype", "STARTSWITH", "activestatus", "ACTIVE", "startmodifieddate", "2014-01-01", "maxresults", "10")
                    .Single(r => r.GetValue("name") == "Baker, Chris");

                XElement query = XDocument.Parse(company.LoggedRequest()).Root.Element("QBXMLMsgsRq").Element("CustomerQueryRq");
                Assert.Equal(new[] { "MaxReturned", "ActiveStatus", "FromModifiedDate", "NameFilter", "OwnerID" },
                    query.Elements().Select(e => e.Name.LocalName));
                Assert.Equal("ActiveOnly", (string)query.Element("ActiveStatus"));
                Assert.StartsWith("2014-01-01", (string)query.Element("FromModifiedDate"));
                Assert.Equal("StartsWith", (string)query.Element("NameFilter").Element("MatchCriterion"));
                Assert.Equal("Ba", (string)query.Element("NameFilter").Element("Name"));

                Assert.Equal("80000006-1400000000", baker.GetValue("id"));
                Assert.Equal("Middlefield", baker.GetValue("billingcity"));
                Assert.Equal("94482", baker.GetValue("billingpostalcode"));
                Assert.Equal("580.50", baker.GetValue("balance"));
                Assert.Equal("true", baker.GetValue("isactive"));
            }
        }
    }
}
