// Stands in for the QuickBooks SDK request processor and QuickBooks Desktop: QuickBooks itself, reduced to a
// company of qbXML ...Ret elements and the qbXML requests answered from it by element name. The company file is
// loaded when the session begins and written back when it ends; with no file named, the session works on the
// company that this process keeps in memory. Not a rebuilt QuickBooks: no totals, no business rules.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace QuickBooksRequests
{
    internal sealed class QuickBooksDesktop
    {
        public const short MajorVersion = 13;
        public const short MinorVersion = 0;

        // HRESULTs of the request processor.
        private const int ParseError = unchecked((int)0x80040400);
        private const int UnexpectedError = unchecked((int)0x80040402);
        private const int CannotOpenFile = unchecked((int)0x80040403);

        // The qbXML transaction types (TxnDelType): they get a TxnID, every other object a ListID.
        private static readonly HashSet<string> TransactionTypes = new HashSet<string>(("ARRefundCreditCard Bill BillPaymentCheck "
            + "BillPaymentCreditCard BuildAssembly Charge Check CreditCardCharge CreditCardCredit CreditMemo Deposit Estimate "
            + "InventoryAdjustment Invoice ItemReceipt JournalEntry PayrollLiabilityAdjustment PayrollPriorPayment "
            + "PayrollYearToDateAdjustment PurchaseOrder ReceivePayment SalesOrder SalesReceipt SalesTaxPaymentCheck "
            + "StatementCharge TimeTracking Transfer TransferInventory VehicleMileage VendorCredit").Split(' '));

        // The company open in QuickBooks when a session names no company file.
        private static readonly XElement MemoryCompany = new XElement("QuickBooksCompany");

        // Queries begun with iterator="Start": the objects still to return, by iteratorID.
        private static readonly ConcurrentDictionary<string, List<XElement>> Iterators = new ConcurrentDictionary<string, List<XElement>>();

        private bool connected;
        private string ticket = "";
        private string companyFile = "";
        private XElement company;
        private long lastId;

        public void OpenConnection(string appId, string appName)
        {
            this.connected = true;
        }

        public void CloseConnection()
        {
            this.connected = false;
        }

        public string BeginSession(string file)
        {
            if (!this.connected || this.ticket.Length > 0)
                throw new COMException("A session can only be begun on an open connection without a session.", UnexpectedError);
            this.companyFile = file ?? "";
            try
            {
                this.company = this.companyFile.Length == 0 ? MemoryCompany : XElement.Load(this.companyFile);
            }
            catch (Exception)
            {
                throw new COMException("Could not open the specified QuickBooks company data file.", CannotOpenFile);
            }
            this.ticket = Guid.NewGuid().ToString("B").ToUpperInvariant();
            return this.ticket;
        }

        public void EndSession(string ticket)
        {
            this.CheckTicket(ticket);
            if (this.companyFile.Length > 0)
                this.company.Save(this.companyFile);
            this.ticket = "";
            this.company = null;
        }

        public string CompanyFileName(string ticket)
        {
            this.CheckTicket(ticket);
            return this.companyFile;
        }

        // The qbXML versions that the company's HostRet lists.
        public string[] QbxmlVersions(string ticket)
        {
            this.CheckTicket(ticket);
            lock (this.company)
                return this.company.Elements("HostRet").Elements("SupportedQBXMLVersion").Select(v => v.Value).ToArray();
        }

        private void CheckTicket(string ticket)
        {
            if (this.ticket.Length == 0 || ticket != this.ticket)
                throw new COMException("The ticket parameter is invalid.", UnexpectedError);
        }

        // Answers the requests of a qbXML message in turn; an error stops the rest unless onError="continueOnError".
        public string ProcessRequest(string ticket, string request)
        {
            this.CheckTicket(ticket);
            XElement root, messages;
            try
            {
                root = XDocument.Parse(request).Root;
                messages = root.Elements().First(e => e.Name.LocalName.EndsWith("XMLMsgsRq"));
            }
            catch (Exception)
            {
                throw new COMException("QuickBooks found an error when parsing the provided XML text stream.", ParseError);
            }
            string messagesName = messages.Name.LocalName;
            XElement responses = new XElement(messagesName.Substring(0, messagesName.Length - 2) + "Rs");
            lock (this.company)
            {
                this.lastId = this.company.Descendants().Where(e => e.Name == "ListID" || e.Name == "TxnID" || e.Name == "TxnLineID")
                    .Select(e => long.TryParse(e.Value.Split('-')[0], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out long id) ? id : 0)
                    .DefaultIfEmpty(0x80000000L).Max();
                foreach (XElement rq in messages.Elements())
                {
                    XElement rs = this.Answer(rq);
                    responses.Add(rs);
                    if ((string)rs.Attribute("statusSeverity") == "Error" && (string)messages.Attribute("onError") != "continueOnError")
                        break;
                }
            }
            return "<?xml version=\"1.0\" ?>\n" + new XElement(root.Name, responses);
        }

        private XElement Answer(XElement rq)
        {
            string name = rq.Name.LocalName;
            string kind = name.EndsWith("Rq") ? name.Substring(0, name.Length - 2) : name;
            XElement rs = new XElement(kind + "Rs", rq.Attribute("requestID"));
            if (kind == "ListDel" || kind == "TxnDel")
                return this.Delete(kind.Substring(0, kind.Length - 3), rq, rs);
            if (kind.EndsWith("Add"))
                return this.Add(kind.Substring(0, kind.Length - 3), rq, rs);
            if (kind.EndsWith("Mod"))
                return this.Modify(kind.Substring(0, kind.Length - 3), rq, rs);
            if (kind.EndsWith("Query"))
                return this.Query(kind.Substring(0, kind.Length - 5), rq, rs);
            return Status(rs, 3250, "This feature is not enabled or not available in this version of QuickBooks.");
        }

        private XElement Add(string type, XElement rq, XElement rs)
        {
            XElement add = Required(rq, type + "Add");
            string now = Now();
            XElement ret = new XElement(type + "Ret", new XElement(TransactionTypes.Contains(type) ? "TxnID" : "ListID", this.NewId()),
                new XElement("TimeCreated", now), new XElement("TimeModified", now), new XElement("EditSequence", Sequence(null)),
                this.ToRet(add).Elements());
            this.Complete(ret);
            this.company.Add(ret);
            rs.Add(Shown(rq, ret, true));
            return Status(rs, 0, "Status OK");
        }

        private XElement Modify(string type, XElement rq, XElement rs)
        {
            XElement mod = Required(rq, type + "Mod");
            XElement id = mod.Element("ListID") ?? Required(mod, "TxnID");
            XElement ret = this.Find(type + "Ret", id.Name.LocalName, id.Value);
            if (ret == null)
                return NotFound(rs, id.Value);
            string sequence = (string)mod.Element("EditSequence");
            if (sequence != (string)ret.Element("EditSequence"))
                return Status(rs, 3200, "The provided edit sequence \"" + sequence + "\" is out-of-date.");
            Merge(ret, this.ToRet(mod).Elements().Where(e => e.Name != id.Name && e.Name != "EditSequence"));
            ret.SetElementValue("TimeModified", Now());
            ret.SetElementValue("EditSequence", Sequence(ret));
            this.Complete(ret);
            rs.Add(Shown(rq, ret, true));
            return Status(rs, 0, "Status OK");
        }

        // ListDelRq / TxnDelRq (kind "List" / "Txn").
        private XElement Delete(string kind, XElement rq, XElement rs)
        {
            string type = Required(rq, kind + "DelType").Value, id = Required(rq, kind + "ID").Value;
            XElement ret = this.Find(type + "Ret", kind + "ID", id);
            if (ret == null)
                return NotFound(rs, id);
            ret.Remove();
            rs.Add(new XElement(kind + "DelType", type), new XElement(kind + "ID", id), new XElement("TimeDeleted", Now()),
                kind == "List" ? new XElement("FullName", FullName(ret)) : ret.Element("RefNumber"));
            return Status(rs, 0, "Status OK");
        }

        // The stored objects of the type, filtered by the ListID/TxnID/FullName/RefNumber values the request names,
        // at most MaxReturned of them; iterator="Start" keeps the rest for iterator="Continue".
        private XElement Query(string type, XElement rq, XElement rs)
        {
            string iterator = (string)rq.Attribute("iterator");
            string iteratorId = iterator == "Start" ? Guid.NewGuid().ToString("B").ToUpperInvariant() : (string)rq.Attribute("iteratorID") ?? "";
            List<XElement> found;
            if (iterator == null || iterator == "Start")
            {
                IEnumerable<XElement> rets = this.company.Elements().Where(r => IsOfType(r, type));
                foreach (string filter in new[] { "ListID", "TxnID", "FullName", "RefNumber" })
                {
                    List<string> values = rq.Elements(filter).Select(v => v.Value).ToList();
                    if (values.Count > 0)
                        rets = rets.Where(r => values.Contains(filter == "FullName" ? FullName(r) : (string)r.Element(filter), StringComparer.OrdinalIgnoreCase));
                }
                found = rets.ToList();
            }
            else if (!Iterators.TryRemove(iteratorId, out found) || iterator == "Stop")
                found = new List<XElement>();
            int max = (int?)rq.Element("MaxReturned") ?? int.MaxValue;
            rs.Add(found.Take(max).Select(r => Shown(rq, r, (string)rq.Element("IncludeLineItems") == "true")));
            if (found.Count == 0)
                Status(rs, 1, "A query request did not find a matching object in QuickBooks");
            else
                Status(rs, 0, "Status OK");
            if (iterator != null)
            {
                List<XElement> rest = found.Skip(max).ToList();
                if (rest.Count > 0)
                    Iterators[iteratorId] = rest;
                rs.Add(new XAttribute("iteratorRemainingCount", rest.Count), new XAttribute("iteratorID", iteratorId));
            }
            return rs;
        }

        // The ...Ret form of an ...Add/...Mod element: ...Add/...Mod children become ...Ret, and their lines keep
        // their TxnLineID or get a fresh one (new lines, TxnLineID -1). Journal lines keep their names
        // (JournalDebitLine, JournalCreditLine); a JournalLineMod becomes the one its JournalLineType names.
        private XElement ToRet(XElement element)
        {
            string name = element.Name.LocalName;
            bool renamed = name.EndsWith("Add") || name.EndsWith("Mod"), journalMod = name == "JournalLineMod";
            XElement ret = new XElement(journalMod ? "Journal" + (string)element.Element("JournalLineType") + "Line"
                : renamed ? name.Substring(0, name.Length - 3) + "Ret" : name,
                element.Nodes().Where(n => !journalMod || (n as XElement)?.Name != "JournalLineType")
                    .Select(n => n is XElement child ? this.ToRet(child) : n));
            XElement lineId = ret.Element("TxnLineID");
            if ((renamed || name.EndsWith("Line")) && name.Contains("Line") && (lineId == null || lineId.Value == "-1"))
            {
                lineId?.Remove();
                ret.AddFirst(new XElement("TxnLineID", this.NewId()));
            }
            return ret;
        }

        // Puts the changed fields in place of the stored ones; a line naming the TxnLineID of a stored line changes
        // that line, and stored lines of a kind the change names but leaves out are dropped.
        private static void Merge(XElement ret, IEnumerable<XElement> changes)
        {
            foreach (IGrouping<XName, XElement> group in changes.GroupBy(e => e.Name).ToList())
            {
                List<XElement> old = ret.Elements(group.Key).ToList();
                List<XElement> merged = group.Select(change =>
                {
                    string lineId = (string)change.Element("TxnLineID");
                    XElement line = lineId == null ? null : old.FirstOrDefault(o => (string)o.Element("TxnLineID") == lineId);
                    if (line != null)
                        Merge(line, change.Elements());
                    return line ?? change;
                }).ToList();
                if (old.Count > 0)
                    old[0].AddBeforeSelf(merged);
                else
                    ret.Add(merged);
                old.ForEach(o => o.Remove());
            }
        }

        // What QuickBooks fills in on a stored object: the missing ListID or FullName of each reference, and the
        // FullName of a list object (its parent's FullName, a colon, its Name).
        private void Complete(XElement ret)
        {
            foreach (XElement reference in ret.Descendants().Where(e => e.Name.LocalName.EndsWith("Ref")).ToList())
            {
                XElement target = this.Referenced(reference, TypeOf(ret));
                if (target != null && reference.Element("ListID") == null)
                    reference.AddFirst(new XElement(target.Element("ListID")));
                if (target != null && reference.Element("FullName") == null)
                    reference.Add(new XElement("FullName", FullName(target)));
            }
            XElement name = ret.Element("Name");
            if (ret.Element("ListID") == null || name == null)
                return;
            string parent = (string)ret.Element("ParentRef")?.Element("FullName");
            string fullName = parent == null ? name.Value : parent + ":" + name.Value;
            if (ret.Element("FullName") == null)
                name.AddAfterSelf(new XElement("FullName", fullName));
            else
                ret.Element("FullName").Value = fullName;
        }

        // The stored list object that a reference names by ListID or FullName, preferring the type that the
        // reference's name ends with (IncomeAccountRef: an AccountRet; ItemRef: an Item...Ret; ParentRef: the own type).
        private XElement Referenced(XElement reference, string ownType)
        {
            string listId = (string)reference.Element("ListID"), fullName = (string)reference.Element("FullName");
            if (listId == null && fullName == null)
                return null;
            string refName = reference.Name.LocalName;
            string refType = refName == "ParentRef" ? ownType : refName.Substring(0, refName.Length - 3);
            List<XElement> matches = this.company.Elements().Where(r => r.Element("ListID") != null && (listId != null
                ? (string)r.Element("ListID") == listId : string.Equals(FullName(r), fullName, StringComparison.OrdinalIgnoreCase))).ToList();
            return matches.FirstOrDefault(r => IsOfType(r, refType) || refType.EndsWith(TypeOf(r))) ?? matches.FirstOrDefault();
        }

        // The copy of a stored object that a response shows: only the IncludeRetElement fields when the request
        // names some, and its lines only when asked for (always for Add and Mod).
        private static XElement Shown(XElement rq, XElement ret, bool withLines)
        {
            XElement copy = new XElement(ret);
            List<string> included = rq.Elements("IncludeRetElement").Select(e => e.Value).ToList();
            copy.Elements().Where(e => included.Count > 0 && !included.Contains(e.Name.LocalName)
                || !withLines && e.Name.LocalName.Contains("Line") && e.Name.LocalName.EndsWith("Ret")).Remove();
            return copy;
        }

        private XElement Find(string retName, string idName, string id)
        {
            return this.company.Elements(retName).FirstOrDefault(r => (string)r.Element(idName) == id);
        }

        // ItemQueryRq and ItemRef cover every Item...Ret list type.
        private static bool IsOfType(XElement ret, string type)
        {
            string retType = TypeOf(ret);
            return retType == type || type == "Item" && retType.StartsWith("Item") && !TransactionTypes.Contains(retType);
        }

        private static string TypeOf(XElement ret)
        {
            string name = ret.Name.LocalName;
            return name.EndsWith("Ret") ? name.Substring(0, name.Length - 3) : name;
        }

        private static string FullName(XElement ret)
        {
            return (string)(ret.Element("FullName") ?? ret.Element("Name"));
        }

        private static XElement Required(XElement parent, string name)
        {
            return parent.Element(name) ?? throw new COMException("QuickBooks found an error when parsing the provided XML text stream.", ParseError);
        }

        private static XElement Status(XElement rs, int code, string message)
        {
            rs.Add(new XAttribute("statusCode", code), new XAttribute("statusSeverity", code > 1 ? "Error" : "Info"), new XAttribute("statusMessage", message));
            return rs;
        }

        private static XElement NotFound(XElement rs, string id)
        {
            return Status(rs, 3120, "Object \"" + id + "\" specified in the request cannot be found.");
        }

        private string NewId()
        {
            return (++this.lastId).ToString("X", CultureInfo.InvariantCulture) + "-" + DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        // A fresh EditSequence: the time in seconds, past the stored one.
        private static string Sequence(XElement ret)
        {
            long.TryParse((string)ret?.Element("EditSequence"), out long previous);
            return Math.Max(DateTimeOffset.UtcNow.ToUnixTimeSeconds(), previous + 1).ToString(CultureInfo.InvariantCulture);
        }

        private static string Now()
        {
            return DateTimeOffset.Now.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture);
        }
    }
}
