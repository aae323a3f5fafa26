/*
 * Each test opens its own adapter session on a fresh copy of the sample company. InSession builds
 * the processor and gets a ticket from FormatText, then passes that ticket to Send and afterwards
 * to SetCommandText, before ClearCommand. Send wraps a single request in a qbXML 13.0 envelope and
 * returns the one response element, so assertions read the reply's name, requestID and statusCode
 * directly. The third test goes through JournalEntryTxn instead, to check how a company file that
 * cannot be opened surfaces as an error.
 */
using System.Linq;
using System.Xml.Linq;
using QuickBooksRequests;
using Xunit;

namespace BackEnd.Tests
{
    // qbXML requests sent through the QuickBooks SDK request processor adapter as QbSyncSession drives it (open the
    // connection, begin a session on the company file, process requests, end the session, close), answered from the
    // company file by the QuickBooks stand-in.
    public class RequestProcessorAdapterTests
    {
        private static XElement Send(RequestProcessorAdapter processor, string ticket, string request)
        {
            // onError="stopOnError" is set on the message set here, so callers pass only the inner
            // request element.
            string response = processor.ReplaceText(ticket, "<?xml version=\"1.0\"?><?qbxml version=\"13.0\"?><QBXML>"
                + "<QBXMLMsgsRq onError=\"stopOnError\">" + request + "</QBXMLMsgsRq></QBXML>");
            Assert.Equal(0, processor.GetTimeoutValue());
            // Single() fails the test if the reply holds no message or more than one, so each
            // request must be one lone element.
            return XElement.Parse(response).Element("QBXMLMsgsRs").Elements().Single();
        }

        private static XElement InSession(string companyFile, string request)
        {
            // A new processor per call means the two calls in the account test share nothing but
            // the company file on disk.
            RequestProcessorAdapter processor = new RequestProcessorAdapter();
            processor.SetCommandPair("", "BackEndTests");
            string ticket = processor.FormatText(companyFile, 0);
            Assert.Equal(0, processor.GetTimeoutValue());
            XElement rs = Send(processor, ticket, request);
            processor.SetCommandText(ticket);
            processor.ClearCommand();
            return rs;
        }

        [Fact]
        public void CustomerQueryIsAnsweredWithTheCompanysCustomers()
        {
            using (SampleCompany company = new SampleCompany())
            {
                XElement rs = InSession(company.FilePath, "<CustomerQueryRq requestID=\"7\"/>");

                Assert.Equal("CustomerQueryRs", rs.Name.LocalName);
                Assert.Equal("7", (string)rs.Attribute("requestID"));
                Assert.Equal("0", (string)rs.Attribute("statusCode"));
                // Assert.Equal on the two sequences also compares order, so the customers must
                // come back in exactly this order.
                Assert.Equal(new[] { "Abercrombie, Kristy", "Baker, Chris", "Cook, Brian" },
                    rs.Elements("CustomerRet").Select(c => (string)c.Element("FullName")));
            }
        }

        [Fact]
        public void AddedAccountIsStoredInTheCompanyFileAndQueriedBack()
        {
            using (SampleCompany company = new SampleCompany())
            {
                XElement added = InSession(company.FilePath, "<AccountAddRq requestID=\"1\"><AccountAdd><Name>Office Supplies</Name>"
                    + "<AccountType>Expense</AccountType></AccountAdd></AccountAddRq>").Element("AccountRet");
                // The query runs in a separate session, so finding the account shows the add was
                // written to the file, which Load then reads directly.
                XElement found = InSession(company.FilePath, "<AccountQueryRq requestID=\"2\"><FullName>Office Supplies</FullName>"
                    + "</AccountQueryRq>").Elements("AccountRet").Single();

                Assert.False(string.IsNullOrEmpty((string)added.Element("ListID")));
                Assert.Equal((string)added.Element("ListID"), (string)found.Element("ListID"));
                Assert.Equal("Expense", (string)found.Element("AccountType"));
                Assert.Single(company.Load().Elements("AccountRet"), a => (string)a.Element("Name") == "Office Supplies");
            }
        }

        [Fact]
        public void CompanyFileThatCannotBeOpenedFailsTheRequestWithTheProcessorError()
        {
            using (SampleCompany company = new SampleCompany())
            {
                JournalEntryTxn entry = new JournalEntryTxn(null, null);
                // The ".missing" suffix names a file that does not exist beside the copied
                // company.
                entry.SetConnectionString("CompanyFile=\"" + company.FilePath + ".missing\" ApplicationName=BackEndTests");
                entry.SetQbxmlVersion("13.0");

                QuickBooksException error = Assert.Throws<QuickBooksException>(() => entry.GetRequest("80000001-1"));
                Assert.Equal(602, error.ErrorCode());    // 0x80040403: could not open the company file
            }
        }
    }
}
