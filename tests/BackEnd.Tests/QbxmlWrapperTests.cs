/*
 * Runs each search operation against a sample company whose connection points at a local listener.
 * The test captures the qbXML query that the operation posts and checks which filter elements its
 * inputs produce and in what order they appear.
 */
using System.Linq;
using System.Xml.Linq;
using QuickBooksRequests;
using Xunit;

namespace BackEnd.Tests
{
    // Query jobs as the operations run them (JournalEntrySearch, CustomerSearch over the ItemProxy / SessionProxy
    // wrappers, their components, QueryRequest and the QbRequestWriter helpers): the qbXML they send to a Remote
    // Connector on 127.0.0.1.
    public class QbxmlWrapperTests
    {
        // The qbXML query that an operation sends with the inputs.
        private static XElement Sent(ISessionContext operation, string query, params string[] inputs)
        {
            using (SampleCompany company = new SampleCompany())
            {
                // The inputs follow "conn" as name/value pairs. The listener answers with an HTTP
                // error, so the run stops after sending. The request is parsed from its XML
                // declaration on, and the query element under QBXMLMsgsRq is returned.
                string request = RemoteConnectorTests.Sent(url => company.Run(operation, new[] { "conn", "URL=\"" + url + "\" Timeout=20" }.Concat(inputs).ToArray()));
                return XDocument.Parse(request.Substring(request.IndexOf("<?xml"))).Root.Element("QBXMLMsgsRq").Element(query);
            }
        }

        [Fact]
        public void JournalEntrySearchSendsTheCriteriaAsQbxmlFilters()
        {
            XElement query = Sent(new JournalEntrySearch(), "JournalEntryQueryRq",
                "referencenumber", "JE", "referencenumbermatchtype", "STARTSWITH", "lineentityname", "Baker, Chris",
                "lineaccountid", "80000004-1400000000", "maxresults", "5");
            // Order matters here, not just presence: MaxReturned comes first, then the entity,
            // account and reference filters, and IncludeLineItems last, although no input asked
            // for it.
            Assert.Equal(new[] { "MaxReturned", "EntityFilter", "AccountFilter", "RefNumberFilter", "IncludeLineItems" },
                query.Elements().Select(e => e.Name.LocalName));
            Assert.Equal("5", (string)query.Element("MaxReturned"));
            Assert.Equal("Baker, Chris", (string)query.Element("EntityFilter").Element("FullName"));
            Assert.Equal("80000004-1400000000", (string)query.Element("AccountFilter").Element("ListID"));
            Assert.Equal("StartsWith", (string)query.Element("RefNumberFilter").Element("MatchCriterion"));
            Assert.Equal("JE", (string)query.Element("RefNumberFilter").Element("RefNumber"));
        }

        [Fact]
        public void CustomerSearchSendsTheListFilters()
        {
            // The inputs use upper-case words, while the query carries QuickBooks' own spellings:
            // STARTSWITH is sent as StartsWith, ACTIVE as ActiveOnly, and maxresults 10 as
            // MaxReturned.
            XElement query = Sent(new CustomerSearch(), "CustomerQueryRq", "outputitem", "entity", "name", "Ba",
                "namematchtype", "STARTSWITH", "activestatus", "ACTIVE", "maxresults", "10");
            Assert.Equal(new[] { "MaxReturned", "ActiveStatus", "NameFilter" },
                query.Elements().Select(e => e.Name.LocalName));
            Assert.Equal("ActiveOnly", (string)query.Element("ActiveStatus"));
            Assert.Equal("StartsWith", (string)query.Element("NameFilter").Element("MatchCriterion"));
            Assert.Equal("Ba", (string)query.Element("NameFilter").Element("Name"));
        }
    }
}
