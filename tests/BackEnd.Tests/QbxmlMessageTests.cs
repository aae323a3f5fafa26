/*
 * Drives the qbXML components directly against the sample company, without a provider connection.
 * One test builds a journal entry add for a given qbXML version and checks its envelope. Others
 * send customer get, add and modify requests and check that an error status becomes a
 * QuickBooksException carrying its own error code. A fed-in response with a warning status is
 * still read, and its code and message go to the owner's OnProgress.
 */
using System.Collections.Generic;
using System.Linq;
using QuickBooksRequests;
using Xunit;

namespace BackEnd.Tests
{
    // The qbXML message rules under every query and insert job: the request envelope that QbConnection builds for
    // the component's qbXML version, and how a response status becomes an exception, a warning or nothing.
    public class QbxmlMessageTests
    {
        /// <summary>
        /// A bare owner in which only OnProgress records anything, as "code message", so the
        /// warning test can see exactly what reached it; every other callback does nothing.
        /// </summary>
        private sealed class Owner : IRecordReader
        {
            public readonly List<string> Warnings = new List<string>();
            public void OnProgress(int code, string message) => Warnings.Add(code + " " + message);
            public void ReportError(int code, string message) { }
            public void OnWarning(string message) { }
            public void WriteBlobFile(byte[] data, string name, string path, string kind, bool[] flags) { }
            public void SetFileName(string name) { }
            public void OnError(int code, string description) { }
            public void OnServerAuthentication(byte[] certificate, string subject, string issuer, string status, bool[] accept) { }
            public void OnSslStatus(string message) { }
            public void OnStatus(string message) { }
            public void OnLog(int level, string message) { }
        }

        private static CustomerRecord Customer(SampleCompany company)
        {
            // Each customer component is built with no owner, gets the sample company's connection
            // string and is fixed to qbXML 13.0, whatever its default version is.
            CustomerRecord customer = new CustomerRecord(null, null);
            customer.SetConnectionString(company.Conn);
            customer.SetQbxmlVersion("13.0");
            return customer;
        }

        [Theory]
        [InlineData("6.0", false)]
        [InlineData("13.0", true)]
        public void RequestIsBuiltForTheQbxmlVersionOfTheComponent(string version, bool withCurrency)
        {
            using (SampleCompany company = new SampleCompany())
            {
                ItemProxy entry = new ItemProxy();
                entry.SetDefaultName(company.Conn);
                entry.SetDefaultBinding(version);
                entry.SetDefaultStatus("JE-1");
                for (int line = 0; line < 2; line++)
                {
                    entry.AddItem();
                    entry.SetItemPriority(line, line);
                    entry.SetItemValue(line, line == 0 ? "Rent" : "Checking");
                    entry.SetItemLabel(line, "10.00");
                }
                entry.Translate("CurrencyName=US Dollar");    // CurrencyRef exists from qbXML 8.0 on
                entry.Reset();

                string request = entry.GetDefaultTitle();
                // For "6.0" the request starts with <?qbxml version="6.0"?> and has no
                // CurrencyRef; for "13.0" it carries the currency, as the InlineData pairs give.
                Assert.StartsWith("<?xml version=\"1.0\"?><?qbxml version=\"" + version + "\"?><QBXML><QBXMLMsgsRq onError=\"stopOnError\">"
                    + "<JournalEntryAddRq><JournalEntryAdd>", request);
                Assert.EndsWith("</JournalEntryAdd></JournalEntryAddRq></QBXMLMsgsRq></QBXML>", request);
                Assert.Equal(withCurrency, request.Contains("<CurrencyRef><FullName>US Dollar</FullName></CurrencyRef>"));
                // The reference number set with SetDefaultStatus is also found in the text that
                // GetDefaultMode returns.
                Assert.Contains("<RefNumber>JE-1</RefNumber>", entry.GetDefaultMode());
            }
        }

        [Fact]
        public void NoteGivenInItsModFormIsSentOnce()
        {
            using (SampleCompany company = new SampleCompany())
            {
                CustomerRecord customer = Customer(company);
                // GetRequest first reads that customer from the sample company, so the modify
                // below carries its stored data, including the phone number checked at the end.
                customer.GetRequest("80000006-1400000000");
                customer.Config("AdditionalNotesCount=1");
                // The note is given as a raw aggregate already in its Mod form; the assertion
                // requires it to sit directly after Phone and right before the closing CustomerMod
                // tag.
                customer.Config("AdditionalNotesAggregate[0]=<AdditionalNotesMod><NoteID>1</NoteID><Note>Call first</Note></AdditionalNotesMod>");
                customer.ModifyRequest();

                Assert.Contains("<Phone>650-555-3422</Phone><AdditionalNotesMod><NoteID>1</NoteID><Note>Call first</Note></AdditionalNotesMod></CustomerMod>",
                    customer.GetOutgoingRequest());
            }
        }

        [Fact]
        public void ErrorStatusBecomesTheQuickBooksExceptionOfItsCode()
        {
            using (SampleCompany company = new SampleCompany())
            {
                CustomerRecord customer = Customer(company);
                customer.SetCustomerName("Young, Ann");
                customer.AddRequest();
                // After the add, ro-EditSequence replaces the edit sequence with "1", which does
                // not match the customer's own, so ModifyRequest must fail.
                customer.Config("ro-EditSequence=1");

                QuickBooksException error = Assert.Throws<QuickBooksException>(() => customer.ModifyRequest());
                Assert.Equal(811, error.ErrorCode());    // statusCode 3200: the edit sequence is out of date
                Assert.Contains("edit sequence \"1\" is out-of-date", error.Message);
            }
        }

        [Fact]
        public void WarningStatusReachesTheOwnerAndTheObjectIsStillRead()
        {
            Owner owner = new Owner();
            ItemProxy entry = new ItemProxy(owner);
            // The response is fed in with no session at all. Status 530 with severity Warn does
            // not throw: the JournalEntryRet is still parsed, and the owner gets one warning made
            // of the code and the message.
            entry.SetDefaultEndpoint("<?xml version=\"1.0\" ?><QBXML><QBXMLMsgsRs><JournalEntryQueryRs requestID=\"1\" statusCode=\"530\" "
                + "statusSeverity=\"Warn\" statusMessage=\"Some elements were ignored.\"><JournalEntryRet><TxnID>A-1</TxnID>"
                + "<RefNumber>JE-1</RefNumber></JournalEntryRet></JournalEntryQueryRs></QBXMLMsgsRs></QBXML>");

            Assert.Equal("A-1", entry.GetDefaultFlag());
            Assert.Equal("JE-1", entry.GetDefaultStatus());
            Assert.Equal(new[] { "530 Some elements were ignored." }, owner.Warnings);
        }

        [Fact]
        public void NothingFoundForAGetIsAnError()
        {
            using (SampleCompany company = new SampleCompany())
            {
                // Asking for an ID that the sample company does not hold fails with error code 702
                // instead of returning an empty result.
                QuickBooksException error = Assert.Throws<QuickBooksException>(() => Customer(company).GetRequest("80000099-1"));
                Assert.Equal(702, error.ErrorCode());
            }
        }
    }
}
