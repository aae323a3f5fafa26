/*
 * Converts QuickBooks customer data in both directions between a keyed document model (read with
 * Get, GetItem and Count, written with Set and closed row by row with Next) and a SessionProxy
 * request. On the request side, MapRequestToRecord copies the flat customer fields onto the proxy.
 * ApplyNoteAggregates, ApplyShipToAddresses, ApplyCustomFields and ApplyAdditionalContacts then
 * write the repeating parts as a count plus indexed aggregate entries; req.Query with a bare key
 * reads a value, and with "Key=value" it sets one. Several steps branch on GetQbXmlMode(), where
 * LogRequest logs mode 0 as an add and mode 1 as an update. On the response side, QueryCustomers
 * enters ProcessResponse, which emits either one row per ship-to address or note, or one customer
 * row with its aggregates flattened into it. StringForTag is the small tag extractor that both the
 * update path and the read path use on aggregate XML fragments.
 */
using System;

namespace QuickBooksRequests
{
    /// <summary>
    /// Request writer for customer records: one half fills a SessionProxy from document fields
    /// before sending, the other half copies a returned customer back into document rows.
    /// </summary>
    internal class CustomerQbxmlConverter : QbRequestWriter
    {
        /// <summary>
        /// Assigned once by the static constructor at the end of the class. It holds the
        /// &lt;output&gt; tags that name and describe the fields the read path can place on the
        /// document.
        /// </summary>
        public static string OutputFieldsXml;

        #region AddCustomer
        /// <summary>
        /// Returns the concatenated &lt;input&gt; spec. Names ending in '#' mark the repeated
        /// per-address ship-to fields that ApplyShipToAddresses and BuildShipToAddressXml read by
        /// index. The shiptobehavior entry is appended only when GetQbXmlMode() returns 1, the mode
        /// LogRequest logs as an update; in any other mode an empty string is added in its place.
        /// The method is virtual, so a derived class can replace the whole list.
        /// </summary>
        protected internal virtual string GetInputFieldsXml()
        {
            // Most entries are literal tags. CreditCardInputSpec and JobInputSpec are spliced in
            // as ready-made fragments, and BuildAddressInputTags is called once with the "billing"
            // prefix and once with the "shipping" prefix to add the two address field groups.
            return "<input name=accountnumber             desc='The account number of the customer.'/>" +
            "<input name=firstname                 desc='The first name of the customer.'/>" +
            "<input name=lastname                  desc='The last name of the customer.'/>" +
            "<input name=salutation                desc='A salutation, such as Mr., Mrs., etc.'/>" +
            "<input name=middleinitial             desc='A middle initial.'/>" +
            "<input name=company                   desc='The name of the company.'/>" +
            "<input name=contact                   desc='The name of the main contact person for the customer.'/>" +
            "<input name=alternatecontact          desc='The name of an alternate contact person for the customer.'/>" +
            "<input name=printas                   desc='The name print on check. This field only works for QuickBooks Online.'/>" +
            "<input name=phone                     desc='The main telephone number for the customer.'/>" +
            "<input name=fax                       desc='The Fax number number for the customer.'/>" +
            "<input name=alternatephone            desc='The alternate telephone number for the customer.'/>" +
            "<input name=cc                        desc='The email address for communicating with the customer.'/>" +
            "<input name=classname                 desc='A reference to the class of a customer.'/>" +
            "<input name=classid                   desc='A reference to the class of a customer.'/>" +
            "<input name=email                     desc='A cc email associated witht he customer.'/>" +
            "<input name=isactive                  desc='Boolean indicating whether or not entity is active.'/>" +
            "<input name=resalenumber              desc='The resale number of the Customer, if he/she has one.'/>" +
            "<input name=salesrep              desc='A reference to a sales rep for the Customer.'/>" +
            "<input name=salesrepid                desc='A reference to a sales rep for the Customer.'/>" +
            "<input name=parentname                desc='This is a reference to a parent Customer.'/>" +
            "<input name=parentid                  desc='This is a reference to a parent Customer.'/>" +
            "<input name=currencyname              desc='The name of the type of currency being used.'/>" +
            "<input name=currencyid                desc='The unique id of the type of currency being used.'/>" +
            "<input name=terms                     desc='A reference to terms of payment for this Customer. A typical example might be \"2% 10 Net 60\", i.e.'/>" +
            "<input name=termsid                   desc='A reference to terms of payment for this Customer.'/>" +
            "<input name=taxcode                   desc='This is a reference to a sales tax code predefined within QuickBooks.'/>" +
            "<input name=taxcodeid                 desc='This is a reference to a sales tax code predefined within QuickBooks.'/>" +
            "<input name=taxitem                   desc='A sales tax item refers to a single sales tax that is collected at a specified rate and paid to a single agency.'/>" +
            "<input name=taxitemid                 desc='A sales tax item refers to a single sales tax that is collected at a specified rate and paid to a single agency.'/>" +
            "<input name=salestaxcountry           desc='Identifies the country collecting applicable sales taxes. Only available in international editons of QuickBooks.'/>" +
            "<input name=pricelevel                desc='Reference to a price level for the customer.'/>" +
            "<input name=pricelevelid              desc='Reference to a price level for the customer.'/>" +
            "<input name=creditlimit               desc='The credit limit for this customer. If it is equal to 0, there is no credit limit.'/>" +
            "<input name=type                      desc='CustomerType refers to a predefined customer type within QuickBooks. Typical customer types, if defined, might be \"Commercial\", \"Residential\", etc.'/>" +
            "<input name=typeid                    desc='CustomerType refers to a predefined customer type within QuickBooks.'/>" +
            "<input name=notes                     desc='Notes on this customer.'/>" +
            "<input name=notesaggregate            desc='AdditionalNotesAggregate for this customer.'/>" +
            "<input name=preferreddeliverymethod   desc='The customers preferred delivery method. Enter Email, Fax, or None.'/>" +
            "<input name=preferredpaymentmethodname desc='This is a reference to the preferred payment method for the Customer.'/>" +
            "<input name=preferredpaymentmethodid   desc='This is a reference to the preferred payment method for the Customer.'/>" +
            CreditCardInputSpec +
            JobInputSpec +
            BuildAddressInputTags("billing", "Customer", "billing ") +
            BuildAddressInputTags("shipping", "Customer", "shipping ") +
            "<input name=shiptoname#               desc='Name of the shipping address in QuickBooks.'/>" +
            "<input name=shiptoaddr1#              desc='First line of the shipping address.'/>" +
            "<input name=shiptoaddr2#              desc='Second line of the shipping address.'/>" +
            "<input name=shiptoaddr3#              desc='Third line of the shipping address.'/>" +
            "<input name=shiptoaddr4#              desc='Forth line of the shipping address.'/>" +
            "<input name=shiptoaddr5#              desc='Fifth line of the shipping address.'/>" +
            "<input name=shiptocity#               desc='City name for the shipping address of the customer.'/>" +
            "<input name=shiptostate#              desc='State name for the shipping address of the customer.'/>" +
            "<input name=shiptopostalcode#         desc='Postal code for the shipping address of the customer.'/>" +
            "<input name=shiptocountry#            desc='Country for the shipping address of the customer.'/>" +
            "<input name=shiptonote#               desc='Note for the shipping address of the customer.'/>" +
            "<input name=shiptodefaultshipto#      desc='Boolean indicating if this shipping address is the default shipping address for the customer.'/>" +
            ((GetQbXmlMode() == 1) ? "<input name=shiptobehavior#  desc='The behavior for the item. This is required for updating items. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>" : "");
        }

        /// <summary>
        /// Copies the customer's flat document fields onto the proxy before a send. Most fields are
        /// checked against null only, so an empty string is still passed through, while an absent
        /// key leaves the proxy untouched. Fields that need parsing (isactive, creditcardexpmonth,
        /// creditcardexpyear) are skipped when blank, so their parsers only see non-blank text. Any
        /// exception raised here is rewrapped by the catch at the end, including the one this
        /// method throws itself for notes and the FileReadException from ApplyAdditionalContacts.
        /// </summary>
        protected internal void MapRequestToRecord(IDocumentModel p, SessionProxy req)
        {
            try
            {
                bool useAggregates = true;

                if (!StringUtil.IsNullOrWhiteSpace(p.Get("simplifyaggregates")))
                    useAggregates = StringUtil.ToBoolean(p.Get("simplifyaggregates"), false);

                // Each field goes either to a dedicated setter on the proxy or, when it has none,
                // through Query as a "Key=value" string. The value is concatenated as given, so a
                // value of Acme for firstname becomes "FirstName=Acme".
                if (p.Get("accountnumber") != null)
                    req.SetHost(p.Get("accountnumber"));
                if (p.Get("name") != null)
                    req.SetCipher(p.Get("name"));
                if (p.Get("company") != null)
                    req.SetAddress(p.Get("company"));
                if (p.Get("contact") != null)
                    req.SetAlias(p.Get("contact"));
                if (p.Get("firstname") != null)
                    req.Query("FirstName=" + p.Get("firstname"));
                if (p.Get("lastname") != null)
                    req.Query("LastName=" + p.Get("lastname"));
                if (p.Get("salutation") != null)
                    req.Query("Salutation=" + p.Get("salutation"));
                if (p.Get("middleinitial") != null)
                    req.Query("MiddleInitial=" + p.Get("middleinitial"));
                if (p.Get("alternatecontact") != null)
                    req.SetUser(p.Get("alternatecontact"));
                if (p.Get("printas") != null)
                    req.Query("PrintAs=" + p.Get("printas"));
                if (p.Get("phone") != null)
                    req.SetLocale(p.Get("phone"));
                if (p.Get("alternatephone") != null)
                    req.SetPassword(p.Get("alternatephone"));
                if (p.Get("fax") != null)
                    req.SetToken(p.Get("fax"));
                if (p.Get("email") != null)
                    req.SetNonce(p.Get("email"));
                if (p.Get("cc") != null)
                    req.Query("Cc=" + p.Get("cc"));
                if (p.Get("classid") != null)
                    req.Query("ClassId=" + p.Get("classid"));
                if (p.Get("classname") != null)
                    req.Query("ClassName=" + p.Get("classname"));
                if (p.Get("creditlimit") != null)
                    req.SetCertificate(p.Get("creditlimit"));
                if (p.Get("type") != null)
                    req.SetRealm(p.Get("type"));
                if (p.Get("typeid") != null)
                    req.SetProtocol(p.Get("typeid"));
                if (p.Get("resalenumber") != null)
                    req.SetFlags(p.Get("resalenumber"));
                if (p.Get("salesrep") != null)
                    req.SetOwner(p.Get("salesrep"));
                if (p.Get("salesrepid") != null)
                    req.SetTag(p.Get("salesrepid"));
                if (p.Get("parentname") != null)
                    req.SetEncoding(p.Get("parentname"));
                if (p.Get("parentid") != null)
                    req.SetCharset(p.Get("parentid"));
                if (p.Get("taxcode") != null)
                    req.SetIdentity(p.Get("taxcode"));
                if (p.Get("taxcodeid") != null)
                    req.SetBase(p.Get("taxcodeid"));
                if (p.Get("taxitem") != null)
                    req.SetSecret(p.Get("taxitem"));
                if (p.Get("taxitemid") != null)
                    req.SetKey(p.Get("taxitemid"));
                if (p.Get("salestaxcountry") != null)
                    req.Query("SalesTaxCountry=" + p.Get("salestaxcountry"));
                if (p.Get("pricelevel") != null)
                    req.Query("PriceLevelName=" + p.Get("pricelevel"));
                if (p.Get("pricelevelid") != null)
                    req.Query("PriceLevelId=" + p.Get("pricelevelid"));
                if (p.Get("terms") != null)
                    req.SetStatus(p.Get("terms"));
                if (p.Get("termsid") != null)
                    req.SetVersion(p.Get("termsid"));
                if (p.Get("currencyname") != null)
                    req.Query("CurrencyName=" + p.Get("currencyname"));
                if (p.Get("currencyid") != null)
                    req.Query("CurrencyId=" + p.Get("currencyid"));
                // Runs in the middle of the flat fields. With more than 8 contactinfo_name entries
                // it throws, and the remaining fields below are then not applied.
                ApplyAdditionalContacts(p, req);
                // BoolParser.I turns the non-blank isactive text into the argument passed to
                // SetSecure; WriteCustomerFields reads it back through IsSecure and
                // StringUtil.ConvertBoolean.
                if (!StringUtil.IsNullOrWhiteSpace(p.Get("isactive")))
                    req.SetSecure(BoolParser.I(p.Get("isactive")));
                if (p.Get("creditcardaddress") != null)
                    req.SetSessionName(p.Get("creditcardaddress"));
                // The expiry month and year are converted with BoolParser.R before being set, and
                // WriteCustomerFields turns them back into text with "" + value.
                if (!StringUtil.IsNullOrWhiteSpace(p.Get("creditcardexpmonth")))
                    req.SetBufferSize(BoolParser.R(p.Get("creditcardexpmonth")));
                if (!StringUtil.IsNullOrWhiteSpace(p.Get("creditcardexpyear")))
                    req.SetRetryCount(BoolParser.R(p.Get("creditcardexpyear")));
                if (p.Get("creditcardnameoncard") != null)
                    req.SetProxyHost(p.Get("creditcardnameoncard"));
                if (p.Get("creditcardnumber") != null)
                    req.SetProxyUser(p.Get("creditcardnumber"));
                if (p.Get("creditcardpostalcode") != null)
                    req.SetProxyPassword(p.Get("creditcardpostalcode"));
                if (p.Get("jobstatus") != null)
                    req.Query("JobStatus=" + p.Get("jobstatus"));
                // The three job dates go through FormatIsoDate before they are queued. Job status,
                // description and type are passed through as given.
                if (p.Get("jobstartdate") != null)
                    req.Query("JobStartDate=" + FormatIsoDate(p.Get("jobstartdate")));
                if (p.Get("jobprojectedenddate") != null)
                    req.Query("JobProjectedEndDate=" + FormatIsoDate(p.Get("jobprojectedenddate")));
                if (p.Get("jobenddate") != null)
                    req.Query("JobEndDate=" + FormatIsoDate(p.Get("jobenddate")));
                if (p.Get("jobdescription") != null)
                    req.Query("JobDescription=" + p.Get("jobdescription"));
                if (p.Get("jobtype") != null)
                    req.Query("JobType=" + p.Get("jobtype"));
                if (p.Get("jobtypeid") != null)
                    req.Query("JobTypeId=" + p.Get("jobtypeid"));
                if (p.Get("notes") != null)
                {
                    // The notes field depends on the version string from req.GetFormat(), parsed
                    // as a double with 8.0 as the fallback. For example, "11.0" gives 11 < 12, so
                    // the text is set with SetLabel; "13.0" throws a QbxmlException, which the
                    // outer catch then wraps in another one.
                    if (StringUtil.ToDouble(req.GetFormat(), 8.0) < 12.0)
                        req.SetLabel(p.Get("notes"));
                    else
                        throw new QbxmlException("This Notes field may not be updated in QBXMLVersion 12.0 or higher. Please use the NotesAggregate field instead.");
                }
                if (p.Get("preferreddeliverymethod") != null)
                {
                    // The comparison ignores case, and the canonical spelling is what gets sent,
                    // so "EMAIL" becomes "PreferredDeliveryMethod=Email". Any value other than
                    // fax, email or none is dropped and sends nothing.
                    string prefDeliv = p.Get("preferreddeliverymethod").ToLower();
                    if (prefDeliv.Equals("fax"))
                        req.Query("PreferredDeliveryMethod=Fax");
                    else if (prefDeliv.Equals("email"))
                        req.Query("PreferredDeliveryMethod=Email");
                    else if (prefDeliv.Equals("none"))
                        req.Query("PreferredDeliveryMethod=None");
                }
                if (p.Get("preferredpaymentmethodname") != null)
                    req.Query("PreferredPaymentMethodName=" + p.Get("preferredpaymentmethodname"));
                if (p.Get("preferredpaymentmethodid") != null)
                    req.Query("PreferredPaymentMethodId=" + p.Get("preferredpaymentmethodid"));
            }
            catch (Exception e)
            {
                // Every failure in the mapping reaches the caller as a QbxmlException built from
                // the original exception.
                throw new QbxmlException(e);
            }
        }
        /// <summary>
        /// Writes the note entries as AdditionalNotesAggregate[i] fragments, with the note text
        /// escaped by StringUtil.XmlEscape. In mode 0, note x lands at index x and the count is
        /// rewritten on each pass, so it ends at the number of notes. In mode 1, notes are merged
        /// into the notes already on the proxy: ADD appends after them and UPDATE rewrites one in
        /// place. Any other behavior with a valid id writes nothing.
        /// </summary>
        protected internal void ApplyNoteAggregates(IDocumentModel p, SessionProxy req)
        {
            try
            {
                int notesNum = p.Count("note");
                // The existing note count is read once, before the loop. New notes are placed at
                // startCount + addCount, so appends stay contiguous no matter how the ADD and
                // UPDATE entries are interleaved.
                int startCount = StringUtil.ToInt(req.Query("AdditionalNotesCount"), 0);
                int addCount = 0;
                for (int x = 0; x < notesNum; x++)
                {
                    if (GetQbXmlMode() == 0)
                    {
                        req.Query("AdditionalNotesCount=" + (x + 1));
                        req.Query("AdditionalNotesAggregate[" + x + "]=<Note>" + StringUtil.XmlEscape(p.GetItem("note", x)) + "</Note>");
                    }
                    else if (GetQbXmlMode() == 1)
                    {
                        string noteBehavior = p.GetItem("notebehavior", x);
                        string id = p.GetItem("noteid", x);

                        // An id counts as valid only if it parses to a value from 0 to startCount
                        // - 1; ToInt's fallback of -1 makes a missing or non-numeric id fail. Any
                        // note without a valid id becomes an ADD, whatever its notebehavior says.
                        // For example, with startCount 3, ids "1", "" and "7" give an in-place
                        // entry, an append and an append.
                        if (!(StringUtil.ToInt(id, -1) >= 0 && StringUtil.ToInt(id, -1) <= startCount - 1))
                        {
                            noteBehavior = "ADD";
                        }

                        // The behaviors are compared exactly, so only upper-case ADD and UPDATE
                        // act here.
                        if (noteBehavior == "ADD")
                        {
                            // Continuing the example with startCount 3: the first append uses
                            // count 3, so it sets AdditionalNotesCount=4 and writes index 3 with
                            // NoteID 3. The next append uses 4 and sets the count to 5.
                            int count = startCount + addCount;
                            addCount++;
                            req.Query("AdditionalNotesCount=" + (count + 1));
                            req.Query("AdditionalNotesAggregate[" + count + "]=<NoteID>" + count + "</NoteID><Note>" + StringUtil.XmlEscape(p.GetItem("note", x)) + "</Note>");
                        }
                        else if (noteBehavior == "UPDATE")
                        {
                            // The raw id text is used both as the index and as the NoteID, and the
                            // count is left unchanged because the slot already exists.
                            req.Query("AdditionalNotesAggregate[" + id + "]=<NoteID>" + id + "</NoteID><Note>" + StringUtil.XmlEscape(p.GetItem("note", x)) + "</Note>");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new QbxmlException(e);
            }
        }
        /// <summary>
        /// Writes the ship-to address aggregates. In mode 0 it writes one entry per shiptoname and
        /// sets the count to match. In mode 1 it loads the addresses already on the proxy into a
        /// list. It then applies either the flat shipping fields to the first address or the
        /// per-entry DELETE, UPDATE and ADD behaviors, and can drop addresses that were not named.
        /// Finally it rewrites the count and every remaining entry from the list.
        /// </summary>
        protected internal void ApplyShipToAddresses(IDocumentModel p, SessionProxy req)
        {
            try
            {
                // Collects the comma-joined names of ADD entries and of UPDATE entries that
                // matched an existing address. Only the deleteabsentlines pass reads it.
                string currShiptoNames = "";
                if (GetQbXmlMode() == 0)
                {
                    int saNum = p.Count("shiptoname");
                    req.Query("ShipToAddressCount=" + saNum);
                    for (int x = 0; x < saNum; x++)
                    {
                        string shipToAddress = BuildShipToAddressXml(p, x);
                        req.Query("ShipToAddressAggregate[" + x + "]=" + shipToAddress);
                    }
                }
                else if (GetQbXmlMode() == 1)
                {
                    // Each existing aggregate string is loaded into an AddressBuilder, so that
                    // matching, editing and removal all work on the list rather than on the proxy
                    // entries.
                    int numCServerAddrs = StringUtil.ToInt(req.Query("ShipToAddressCount"));
                    LineItemList customerServerAddresses = new LineItemList();
                    for (int x = 0; x < numCServerAddrs; x++)
                    {
                        AddressBuilder address = new AddressBuilder();
                        address.SetData(req.Query("ShipToAddressAggregate[" + x + "]"));
                        customerServerAddresses.Add(address);
                    }
                    int shiptoBehavior = p.Count("shiptobehavior");
                    // The flat shippingline1..5, city, state, postal code, country and note fields
                    // are applied only when no shiptobehavior entries were given and at least one
                    // address already exists. In that case they overlay the first address, and
                    // blank values keep its current parts.
                    if (shiptoBehavior == 0 && numCServerAddrs > 0)
                    {
                        AddressBuilder first = (AddressBuilder)customerServerAddresses.ItemAt(0);
                        if (!StringUtil.IsNullOrWhiteSpace(p.Get("shippingline1")))
                            first.SetAddr1(p.Get("shippingline1"));
                        if (!StringUtil.IsNullOrWhiteSpace(p.Get("shippingline2")))
                            first.SetAddr2(p.Get("shippingline2"));
                        if (!StringUtil.IsNullOrWhiteSpace(p.Get("shippingline3")))
                            first.SetAddr3(p.Get("shippingline3"));
                        if (!StringUtil.IsNullOrWhiteSpace(p.Get("shippingline4")))
                            first.SetAddr4(p.Get("shippingline4"));
                        if (!StringUtil.IsNullOrWhiteSpace(p.Get("shippingline5")))
                            first.SetAddr5(p.Get("shippingline5"));
                        if (!StringUtil.IsNullOrWhiteSpace(p.Get("shippingcity")))
                            first.SetCity(p.Get("shippingcity"));
                        if (!StringUtil.IsNullOrWhiteSpace(p.Get("shippingstate")))
                            first.SetState(p.Get("shippingstate"));
                        if (!StringUtil.IsNullOrWhiteSpace(p.Get("shippingpostalcode")))
                            first.SetPostalCode(p.Get("shippingpostalcode"));
                        if (!StringUtil.IsNullOrWhiteSpace(p.Get("shippingcountry")))
                            first.SetCountry(p.Get("shippingcountry"));
                        if (!StringUtil.IsNullOrWhiteSpace(p.Get("shippingnote")))
                            first.SetNote(p.Get("shippingnote"));
                        // The edited first address is written back to index 0 right away, before
                        // the final rewrite of all entries.
                        req.Query("ShipToAddressAggregate[0]=" + first.GetData());
                    }

                    for (int x = 0; x < shiptoBehavior; x++)
                    {
                        string behavior = p.GetItem("shiptobehavior", x);
                        // The behavior text is compared exactly, so a lower-case "delete" matches
                        // none of the three branches and that entry is ignored.
                        if (behavior.Equals("DELETE"))
                        {
                            //delete if we find a match
                            string shiptoname = p.GetItem("shiptoname", x);
                            // Only the first address whose Name tag equals the given shiptoname is
                            // removed. The break stops the scan right after RemoveAt, so the
                            // shifted indices are never used.
                            for (int y = 0; y < customerServerAddresses.Count(); y++)
                            {
                                AddressBuilder aggregate = (AddressBuilder)customerServerAddresses.Get(y);
                                string ag = aggregate.GetData();
                                // Addresses are matched by comparing the Name tag extracted with
                                // StringForTag against the entry's shiptoname.
                                if (shiptoname.Equals(StringForTag(ag, "Name")))
                                {
                                    customerServerAddresses.RemoveAt(y);
                                    break;
                                }
                            }
                        }
                        else if (behavior.Equals("UPDATE"))
                        {
                            string shiptoname = p.GetItem("shiptoname", x);
                            bool found = false;
                            for (int y = 0; y < customerServerAddresses.Count(); y++)
                            {
                                AddressBuilder aggregate = (AddressBuilder)customerServerAddresses.Get(y);
                                string ag = aggregate.GetData();
                                if (shiptoname.Equals(StringForTag(ag, "Name")))
                                {
                                    // On a match, only the non-blank per-entry fields overwrite
                                    // parts of the existing address; blank ones keep what the
                                    // server had.
                                    if (!StringUtil.IsNullOrWhiteSpace(p.GetItem("shiptoaddr1", x)))
                                        aggregate.SetAddr1(p.GetItem("shiptoaddr1", x));
                                    if (!StringUtil.IsNullOrWhiteSpace(p.GetItem("shiptoaddr2", x)))
                                        aggregate.SetAddr2(p.GetItem("shiptoaddr2", x));
                                    if (!StringUtil.IsNullOrWhiteSpace(p.GetItem("shiptoaddr3", x)))
                                        aggregate.SetAddr3(p.GetItem("shiptoaddr3", x));
                                    if (!StringUtil.IsNullOrWhiteSpace(p.GetItem("shiptoaddr4", x)))
                                        aggregate.SetAddr4(p.GetItem("shiptoaddr4", x));
                                    if (!StringUtil.IsNullOrWhiteSpace(p.GetItem("shiptoaddr5", x)))
                                        aggregate.SetAddr5(p.GetItem("shiptoaddr5", x));
                                    if (!StringUtil.IsNullOrWhiteSpace(p.GetItem("shiptocity", x)))
                                        aggregate.SetCity(p.GetItem("shiptocity", x));
                                    if (!StringUtil.IsNullOrWhiteSpace(p.GetItem("shiptostate", x)))
                                        aggregate.SetState(p.GetItem("shiptostate", x));
                                    if (!StringUtil.IsNullOrWhiteSpace(p.GetItem("shiptocountry", x)))
                                        aggregate.SetCountry(p.GetItem("shiptocountry", x));
                                    if (!StringUtil.IsNullOrWhiteSpace(p.GetItem("shiptopostalcode", x)))
                                        aggregate.SetPostalCode(p.GetItem("shiptopostalcode", x));
                                    if (!StringUtil.IsNullOrWhiteSpace(p.GetItem("shiptonote", x)))
                                        aggregate.SetNote(p.GetItem("shiptonote", x));
                                    // Unlike BuildShipToAddressXml, this path passes the
                                    // DefaultShipTo text through as given rather than normalizing
                                    // it to true or false.
                                    if (!StringUtil.IsNullOrWhiteSpace(p.GetItem("shiptodefaultshipto", x)))
                                        aggregate.Query("DefaultShipTo=" + p.GetItem("shiptodefaultshipto", x));

                                    //we found a match so can exit out
                                    found = true;
                                    currShiptoNames += shiptoname + ",";
                                    break;
                                }
                            }

                            // An UPDATE whose name matches no existing address is turned into an
                            // append of a new address built from the same entry.
                            if (!found) //add if not found
                            {
                                AddressBuilder shipTo = new AddressBuilder();
                                shipTo.SetData(BuildShipToAddressXml(p, x));
                                customerServerAddresses.Add(shipTo);
                            }
                        }
                        else if (behavior.Equals("ADD"))
                        {
                            //add a shipto address
                            AddressBuilder shipTo = new AddressBuilder();
                            // The new address is built from the x-th set of shipto* fields, and
                            // its name is recorded so that the deleteabsentlines pass keeps it.
                            shipTo.SetData(BuildShipToAddressXml(p, x));
                            currShiptoNames += p.GetItem("shiptoname", x) + ",";
                            customerServerAddresses.Add(shipTo);
                        }
                    }

                    // Runs only when deleteabsentlines, lower-cased, contains
                    // "customershippingaddresses" as a substring. The option text can therefore
                    // list other keywords alongside it.
                    if (GetQbXmlMode() == 1 && !StringUtil.IsNullOrWhiteSpace(p.Get("deleteabsentlines")))
                    {
                        string deleteAbsent = p.Get("deleteabsentlines").ToLower();
                        if (deleteAbsent.Contains("customershippingaddresses"))
                        {
                            for (int x = 0; x < customerServerAddresses.Count(); x++)
                            {
                                AddressBuilder aggregate = (AddressBuilder)customerServerAddresses.Get(x);
                                // A listed address is kept when its Name appears anywhere in
                                // currShiptoNames. Otherwise it is removed from the list, and the
                                // first proxy entry with the same Name is set to an empty value.
                                string shiptoname = aggregate.Query("Name");
                                if (currShiptoNames.IndexOf(shiptoname) == -1)
                                {
                                    // The scan runs over the proxy's current ShipToAddressCount,
                                    // which int.Parse reads again on each iteration.
                                    for (int y = 0; y < int.Parse(req.Query("ShipToAddressCount")); y++)
                                    {
                                        string compare = req.Query("ShipToAddressAggregate[" + y + "]");
                                        if (shiptoname.Equals(StringForTag(compare, "Name")))
                                        {
                                            req.Query("ShipToAddressAggregate[" + y + "]=");
                                            break;
                                        }
                                    }
                                    // Stepping x back after RemoveAt makes the element that slid
                                    // into slot x get checked next. For example, removing index 1
                                    // of [A, B, C] moves C to index 1, and x-- makes the loop
                                    // check it instead of skipping it.
                                    customerServerAddresses.RemoveAt(x);
                                    x--;
                                }
                            }
                        }
                    }

                    // The final rewrite sets the count to the list size and writes entries 0 to
                    // n-1 in list order, so removals close up the indices.
                    req.Query("ShipToAddressCount=" + customerServerAddresses.Count());
                    for (int x = 0; x < customerServerAddresses.Count(); x++)
                    {
                        AddressBuilder aggregate = (AddressBuilder)customerServerAddresses.Get(x);
                        req.Query("ShipToAddressAggregate[" + x + "]=" + aggregate.GetData());
                    }
                }
            }
            catch (Exception e)
            {
                throw new QbxmlException(e);
            }
        }
        /// <summary>
        /// Builds the child elements of the n-th ship-to address as one XML fragment, with no
        /// wrapping element. Blank fields are left out and values are escaped with
        /// StringUtil.XmlEscape. For example, name Main and city Austin give
        /// "&lt;Name&gt;Main&lt;/Name&gt;&lt;City&gt;Austin&lt;/City&gt;", and an entry with every
        /// field blank gives "".
        /// </summary>
        protected internal string BuildShipToAddressXml(IDocumentModel p, int n)
        {
            string rtn = "";
            if (!StringUtil.IsNullOrWhiteSpace(p.GetItem("shiptoname", n)))
                rtn += "<Name>" + StringUtil.XmlEscape(p.GetItem("shiptoname", n)) + "</Name>";
            if (!StringUtil.IsNullOrWhiteSpace(p.GetItem("shiptoaddr1", n)))
                rtn += "<Addr1>" + StringUtil.XmlEscape(p.GetItem("shiptoaddr1", n)) + "</Addr1>";
            if (!StringUtil.IsNullOrWhiteSpace(p.GetItem("shiptoaddr2", n)))
                rtn += "<Addr2>" + StringUtil.XmlEscape(p.GetItem("shiptoaddr2", n)) + "</Addr2>";
            if (!StringUtil.IsNullOrWhiteSpace(p.GetItem("shiptoaddr3", n)))
                rtn += "<Addr3>" + StringUtil.XmlEscape(p.GetItem("shiptoaddr3", n)) + "</Addr3>";
            if (!StringUtil.IsNullOrWhiteSpace(p.GetItem("shiptoaddr4", n)))
                rtn += "<Addr4>" + StringUtil.XmlEscape(p.GetItem("shiptoaddr4", n)) + "</Addr4>";
            if (!StringUtil.IsNullOrWhiteSpace(p.GetItem("shiptoaddr5", n)))
                rtn += "<Addr5>" + StringUtil.XmlEscape(p.GetItem("shiptoaddr5", n)) + "</Addr5>";
            if (!StringUtil.IsNullOrWhiteSpace(p.GetItem("shiptocity", n)))
                rtn += "<City>" + StringUtil.XmlEscape(p.GetItem("shiptocity", n)) + "</City>";
            if (!StringUtil.IsNullOrWhiteSpace(p.GetItem("shiptostate", n)))
                rtn += "<State>" + StringUtil.XmlEscape(p.GetItem("shiptostate", n)) + "</State>";
            if (!StringUtil.IsNullOrWhiteSpace(p.GetItem("shiptopostalcode", n)))
                rtn += "<PostalCode>" + StringUtil.XmlEscape(p.GetItem("shiptopostalcode", n)) + "</PostalCode>";
            if (!StringUtil.IsNullOrWhiteSpace(p.GetItem("shiptocountry", n)))
                rtn += "<Country>" + StringUtil.XmlEscape(p.GetItem("shiptocountry", n)) + "</Country>";
            if (!StringUtil.IsNullOrWhiteSpace(p.GetItem("shiptonote", n)))
                rtn += "<Note>" + StringUtil.XmlEscape(p.GetItem("shiptonote", n)) + "</Note>";
            // A non-blank shiptodefaultshipto is normalized through StringUtil.ToBoolean, with
            // false as the fallback argument, into a literal true or false element.
            if (!StringUtil.IsNullOrWhiteSpace(p.GetItem("shiptodefaultshipto", n)))
            {
                if (StringUtil.ToBoolean(p.GetItem("shiptodefaultshipto", n), false))
                {
                    rtn += "<DefaultShipTo>true</DefaultShipTo>";
                }
                else
                {
                    rtn += "<DefaultShipTo>false</DefaultShipTo>";
                }
            }
            return rtn;
        }

        /// <summary>
        /// Always asks for only ListID, EditSequence and DataExtRet in the returned elements. When
        /// any customfield_name entries exist, it calls req.Open(req.GetMode()) before submitting
        /// them and calls it again if at least one was submitted. Entries with a blank name are
        /// skipped, and a null value is sent as "". This method has no try/catch, so its exceptions
        /// reach the caller unwrapped.
        /// </summary>
        protected internal void ApplyCustomFields(IDocumentModel p, SessionProxy req)
        {
            int num = p.Count("customfield_name");
            bool found = false;
            req.Query("IncludeRetElements=ListID,EditSequence,DataExtRet");

            if (num > 0)
                req.Open(req.GetMode());

            for (int index = 0; index < num; index++)
            {
                string n = p.GetItem("customfield_name", index);
                if (!StringUtil.IsNullOrWhiteSpace(n))
                {
                    string v = p.GetItem("customfield_value", index);
                    v = v != null ? v : "";
                    req.Submit(n, v);
                    found = true;
                }
            }

            if (found)
                req.Open(req.GetMode());
        }
        /// <summary>
        /// Limits additional contacts to 8 and throws FileReadException with code "500" above that.
        /// The count is written only when there is at least one entry, and it equals the number of
        /// input entries. Entries with a blank name are skipped but keep their input index i: names
        /// Email, blank, Web give a count of 3, with entries written at 0 and 2. A null value is
        /// sent as "".
        /// </summary>
        protected internal void ApplyAdditionalContacts(IDocumentModel p, SessionProxy req)
        {
            int num = p.Count("contactinfo_name");
            if (num > 8)
            {
                FileReadException nanoException = new FileReadException("500", "Too much additional contact information specified. QuickBooks limits this information to no more than 8 entries.");
                throw nanoException;
            }
            if (num > 0)
                req.Query("AdditionalContactRefCount=" + num);

            for (int i = 0; i < num; i++)
            {
                string name = p.GetItem("contactinfo_name", i);
                string value = p.GetItem("contactinfo_value", i);

                if (!StringUtil.IsNullOrWhiteSpace(name))
                {
                    value = value != null ? value : "";
                    req.Query("AdditionalContactRefContactName[" + i + "]=" + name);
                    req.Query("AdditionalContactRefContactValue[" + i + "]=" + value);
                }
            }
        }
        #endregion

        #region RetrieveCustomer
        /// <summary>
        /// Reads the whole customer with no field filter: an empty FieldSet means every field is
        /// copied, and the row marker is empty.
        /// </summary>
        protected internal void QueryCustomers(IDocumentModel p, SessionProxy req)
        {
            ProcessResponse(p, req, "", new FieldSet<string>());
        }
        /// <summary>
        /// Turns a returned customer into document rows. An empty keySet means all fields;
        /// otherwise each field is gated by its QuickBooks element name. An outputitem of exactly
        /// "shipto" or "note" emits one row per address or per note. Any other value, or none,
        /// emits a single row with the customer fields, then the ship-to and note aggregates (when
        /// unfiltered or when their element is in keySet), then the contact info. Exceptions are
        /// wrapped in QbxmlException.
        /// </summary>
        protected internal void ProcessResponse(IDocumentModel p, SessionProxy req, string marker, FieldSet<string> keySet)
        {
            try
            {
                // The raw response is logged before any field is read, so it reaches the log file
                // even when the conversion below fails.
                LogResponse(p, req);
                string outputItem = p.Get("outputitem");
                if (outputItem != null && outputItem.Equals("shipto"))
                    FillRetValuesAggregate(p, req, true, marker, keySet);
                else if (outputItem != null && outputItem.Equals("note"))
                    FillRetValuesNotesAggregate(p, req, true, marker, keySet);
                else
                {
                    WriteCustomerFields(p, req, keySet);
                    // In this single-row mode the ship-to fields are set once per address on the
                    // same row, so a later address overwrites the '#' keys an earlier one set.
                    if (keySet.Size() == 0 || keySet.Contains("ShipAddress"))
                        FillRetValuesAggregate(p, req, false, marker, keySet);

                    if (keySet.Size() == 0 || keySet.Contains("AdditionalNotesRet"))
                        FillRetValuesNotesAggregate(p, req, false, marker, keySet);

                    // Contact info is not gated by keySet, so it is written even when a filter
                    // excludes everything else.
                    FillRetValuesAdditionalContactAggregate(p, req, marker, keySet);

                    // Closes the one customer row, tagging it with the caller's marker.
                    p.Set("rows@next", marker);
                    p.Next();
                }
            }
            catch (Exception e)
            {
                throw new QbxmlException(e);
            }
        }
        /// <summary>
        /// Copies each returned ship-to address into the '#' keys from its tags. In row-per-address
        /// mode (onlyAggregate), each address also gets the customer fields and its own closed row,
        /// so three addresses give three rows. With no addresses that mode emits no row at all.
        /// When keySet excludes ShipAddress, the rows still appear but carry no address keys.
        /// </summary>
        private void FillRetValuesAggregate(IDocumentModel p, SessionProxy req, bool onlyAggregate, string marker, FieldSet<string> keySet)
        {
            int filtersize = keySet.Size();
            int aggSize = StringUtil.ToInt(req.Query("ShipToAddressCount"));
            for (int x = 0; x < aggSize; x++)
            {
                if (filtersize == 0 || keySet.Contains("ShipAddress"))
                {
                    string aggregate = req.Query("ShipToAddressAggregate[" + x + "]");
                    // The '#' keys mirror the repeated shipto* input names, so a returned row can
                    // feed ApplyShipToAddresses again.
                    p.Set("shiptoname#", StringForTag(aggregate, "Name"));
                    p.Set("shiptoaddr1#", StringForTag(aggregate, "Addr1"));
                    p.Set("shiptoaddr2#", StringForTag(aggregate, "Addr2"));
                    p.Set("shiptoaddr3#", StringForTag(aggregate, "Addr3"));
                    p.Set("shiptoaddr4#", StringForTag(aggregate, "Addr4"));
                    p.Set("shiptoaddr5#", StringForTag(aggregate, "Addr5"));
                    p.Set("shiptocity#", StringForTag(aggregate, "City"));
                    p.Set("shiptostate#", StringForTag(aggregate, "State"));
                    p.Set("shiptopostalcode#", StringForTag(aggregate, "PostalCode"));
                    p.Set("shiptocountry#", StringForTag(aggregate, "Country"));
                    p.Set("shiptonote#", StringForTag(aggregate, "Note"));
                    p.Set("shiptodefaultshipto#", StringForTag(aggregate, "DefaultShipTo"));
                }

                if (onlyAggregate)
                {
                    this.WriteCustomerFields(p, req, keySet);
                    p.Set("rows@next", marker);
                    p.Next();
                }
            }
        }

        /// <summary>
        /// Copies each returned note into the noteid#, date# and note# keys. Here
        /// simplifyaggregates defaults to true and is turned off only when it parses as false. In
        /// single-row mode it also joins every note as "date: note" with a blank line between them.
        /// With notes A dated D1 and B dated D2 that gives "D1: A", a blank line, then "D2: B". In
        /// row-per-note mode each note closes its own row with the customer fields, as the ship-to
        /// filler does.
        /// </summary>
        private void FillRetValuesNotesAggregate(IDocumentModel p, SessionProxy req, bool onlyAggregate, string marker, FieldSet<string> keySet)
        {
            bool useAggregates = true;

            if (!StringUtil.IsNullOrWhiteSpace(p.Get("simplifyaggregates")))
                useAggregates = StringUtil.ToBoolean(p.Get("simplifyaggregates"), false);

            // The same GetFormat version rule as in MapRequestToRecord: text that cannot be parsed
            // counts as 8.0.
            double version = StringUtil.ToDouble(req.GetFormat(), 8.0);
            TextBuilder builder = new TextBuilder();
            int notesSize = StringUtil.ToInt(req.Query("AdditionalNotesCount"));

            for (int x = 0; x < notesSize; x++)
            {
                string aggregate = req.Query("AdditionalNotesAggregate[" + x + "]");
                string date = StringForTag(aggregate, "Date");
                string note = StringForTag(aggregate, "Note");

                if (useAggregates && !onlyAggregate)
                {
                    if (builder.Length() > 0)
                        builder.Append("\r\n\r\n");
                    builder.Append(date + ": " + note);
                }

                p.Set("noteid#", StringForTag(aggregate, "NoteID"));
                p.Set("date#", date);
                p.Set("note#", note);

                if (onlyAggregate)
                {
                    this.WriteCustomerFields(p, req, keySet);
                    p.Set("rows@next", marker);
                    p.Next();
                }
            }

            // Only from version 12 up does the joined text replace "notes". That works because
            // this runs after WriteCustomerFields has set notes from GetLabel; below 12 the
            // GetLabel value stays.
            if (useAggregates && !onlyAggregate && version >= 12)
            {
                p.Set("notes", builder.ToString());
            }
        }

        /// <summary>
        /// Flattens the returned additional contacts into the single "AdditionalContactInfo" key,
        /// which is set even when there are no entries (to the empty builder text). Unlike the
        /// notes filler, simplifyaggregates defaults to false here. When it is true the output is
        /// "name: value" lines joined by CRLF; otherwise it is a chain of
        /// &lt;ContactInfo&gt;&lt;Name&gt;…&lt;/Name&gt;&lt;Value&gt;…&lt;/Value&gt;&lt;/ContactInfo&gt;
        /// elements.
        /// </summary>
        private void FillRetValuesAdditionalContactAggregate(IDocumentModel p, SessionProxy req, string marker, FieldSet<string> keySet)
        {
            bool useAggregates = false;

            if (!StringUtil.IsNullOrWhiteSpace(p.Get("simplifyaggregates")))
                useAggregates = StringUtil.ToBoolean(p.Get("simplifyaggregates"), false);

            TextBuilder builder = new TextBuilder();
            int addrefSize = StringUtil.ToInt(req.Query("AdditionalContactRefCount"));

            for (int x = 0; x < addrefSize; x++)
            {
                string name = req.Query("AdditionalContactRefContactName[" + x + "]");
                string value = req.Query("AdditionalContactRefContactValue[" + x + "]");

                if (useAggregates)
                {
                    if (builder.Length() > 0)
                        builder.Append("\r\n");
                    builder.Append(name + ": " + value);
                }
                else
                    builder.Append("<ContactInfo><Name>" + name + "</Name><Value>" + (StringUtil.IsNullOrWhiteSpace(value) ? "" : StringUtil.XmlEscape(value)) + "</Value></ContactInfo>");
            }

            p.Set("AdditionalContactInfo", builder.ToString());
        }
        /// <summary>
        /// Extracts the text of the first &lt;tag&gt;…&lt;/tag&gt; pair from an aggregate fragment,
        /// by position search rather than by XML parsing. For "&lt;Name&gt;Main&lt;/Name&gt;",
        /// start is 0 + 6 = 6 and end is 10, and both positions go to TextHelper.Substring. For
        /// "&lt;Note&gt;&lt;/Note&gt;", start and end are both 6, so the test fails and "" goes to
        /// KeepNull. When the opening tag is absent, IndexOf returns -1, so start becomes the
        /// opening tag's length minus one.
        /// </summary>
        private string StringForTag(string aggregate, string tag)
        {
            string rtn = "";
            int start = aggregate.IndexOf("<" + tag + ">") + ("<" + tag + ">").Length;
            int end = aggregate.IndexOf("</" + tag + ">");
            if (end > start)
            {
                rtn = TextHelper.Substring(aggregate, start, end);
            }
            rtn = StringUtil.KeepNull(rtn);

            return rtn;
        }
        /// <summary>
        /// Copies the current customer from the proxy onto the document. Each output key is written
        /// when keySet is empty or when it contains the matching QuickBooks element name. Some
        /// names differ from their keys: MiddleName gates middleinitial, CompanyName gates company,
        /// and one name such as ClassRef or TermsRef can gate both the name and id keys. Values
        /// come from the proxy getters that mirror the setters in MapRequestToRecord, or from Query
        /// for the rest.
        /// </summary>
        protected internal void WriteCustomerFields(IDocumentModel p, SessionProxy req, FieldSet<string> keySet)
        {
            if (keySet.Size() == 0 || keySet.Contains("AccountNumber"))
                p.Set("accountnumber", req.GetHost());
            if (keySet.Size() == 0 || keySet.Contains("ListID"))
                p.Set("id", req.GetMode());
            if (keySet.Size() == 0 || keySet.Contains("Name"))
                p.Set("name", req.GetCipher());
            if (keySet.Size() == 0 || keySet.Contains("FullName"))
                p.Set("fullname", req.Query("FullName"));
            if (keySet.Size() == 0 || keySet.Contains("FirstName"))
                p.Set("firstname", req.Query("FirstName"));
            if (keySet.Size() == 0 || keySet.Contains("MiddleName"))
                p.Set("middleinitial", req.Query("MiddleInitial"));
            if (keySet.Size() == 0 || keySet.Contains("LastName"))
                p.Set("lastname", req.Query("LastName"));
            if (keySet.Size() == 0 || keySet.Contains("Salutation"))
                p.Set("salutation", req.Query("Salutation"));
            if (keySet.Size() == 0 || keySet.Contains("CompanyName"))
                p.Set("company", req.GetAddress());
            if (keySet.Size() == 0 || keySet.Contains("Contact"))
                p.Set("contact", req.GetAlias());
            if (keySet.Size() == 0 || keySet.Contains("AltContact"))
                p.Set("alternatecontact", req.GetUser());
            if (keySet.Size() == 0 || keySet.Contains("Phone"))
                p.Set("phone", req.GetLocale());
            if (keySet.Size() == 0 || keySet.Contains("Fax"))
                p.Set("fax", req.GetToken());
            if (keySet.Size() == 0 || keySet.Contains("AltPhone"))
                p.Set("alternatephone", req.GetPassword());
            if (keySet.Size() == 0 || keySet.Contains("Email"))
                p.Set("email", req.GetNonce());
            if (keySet.Size() == 0 || keySet.Contains("Cc"))
                p.Set("cc", req.Query("Cc"));
            if (keySet.Size() == 0 || keySet.Contains("ClassRef"))
                p.Set("classid", req.Query("ClassId"));
            if (keySet.Size() == 0 || keySet.Contains("ClassRef"))
                p.Set("classname", req.Query("ClassName"));
            if (keySet.Size() == 0 || keySet.Contains("Notes"))
                p.Set("notes", req.GetLabel());
            if (keySet.Size() == 0 || keySet.Contains("PreferredDeliveryMethod"))
                p.Set("preferreddeliverymethod", req.Query("PreferredDeliveryMethod"));
            // TotalBalance maps to "balance" and Balance maps to "customerbalance". A null from
            // the proxy becomes "", so both keys are always set when requested.
            if (keySet.Size() == 0 || keySet.Contains("TotalBalance"))
                p.Set("balance", req.GetDomain() != null ? req.GetDomain() : "");
            if (keySet.Size() == 0 || keySet.Contains("Balance"))
                p.Set("customerbalance", req.Query("NonInclusiveBalance") != null ? req.Query("NonInclusiveBalance") : "");
            if (keySet.Size() == 0 || keySet.Contains("PreferredPaymentMethodRef"))
                p.Set("preferredpaymentmethodname", req.Query("PreferredPaymentMethodName"));
            if (keySet.Size() == 0 || keySet.Contains("PreferredPaymentMethodRef"))
                p.Set("preferredpaymentmethodid", req.Query("PreferredPaymentMethodId"));

            // The billing address is extracted from GetPath() and the shipping address from
            // GetRoot(), by the shared ExtractAddressFields helper with the matching prefix.
            if (keySet.Size() == 0 || keySet.Contains("BillAddress"))
                ExtractAddressFields(p, "billing", req.GetPath());

            if (keySet.Size() == 0 || keySet.Contains("ShipAddress"))
                ExtractAddressFields(p, "shipping", req.GetRoot());

            if (keySet.Size() == 0 || keySet.Contains("Sublevel"))
                p.Set("sublevel", req.Query("Sublevel"));
            if (keySet.Size() == 0 || keySet.Contains("EditSequence"))
                p.Set("editsequence", req.Query("EditSequence"));
            // The timestamps are written only when the response has a non-blank value, so a blank
            // response never overwrites a value already on the document.
            if ((keySet.Size() == 0 || keySet.Contains("TimeCreated")) && !StringUtil.IsNullOrWhiteSpace(req.Query("TimeCreated")))
                p.Set("timecreated", req.Query("TimeCreated"));
            if ((keySet.Size() == 0 || keySet.Contains("TimeModified")) && !StringUtil.IsNullOrWhiteSpace(req.Query("TimeModified")))
                p.Set("timemodified", req.Query("TimeModified"));
            if (keySet.Size() == 0 || keySet.Contains("CreditLimit"))
                p.Set("creditlimit", req.GetCertificate());
            if (keySet.Size() == 0 || keySet.Contains("CustomerTypeRef"))
            {
                p.Set("type", req.GetRealm());
                p.Set("typeid", req.GetProtocol());
            }
            if (keySet.Size() == 0 || keySet.Contains("ResaleNumber"))
                p.Set("resalenumber", req.GetFlags());
            if (keySet.Size() == 0 || keySet.Contains("SalesRepRef"))
            {
                p.Set("salesrep", req.GetOwner());
                p.Set("salesrepid", req.GetTag());
            }
            if (keySet.Size() == 0 || keySet.Contains("ParentRef"))
            {
                p.Set("parentname", req.GetEncoding());
                p.Set("parentid", req.GetCharset());
            }
            if (keySet.Size() == 0 || keySet.Contains("SalesTaxCodeRef"))
            {
                p.Set("taxcode", req.GetIdentity());
                p.Set("taxcodeid", req.GetBase());
            }
            if (keySet.Size() == 0 || keySet.Contains("ItemSalesTaxRef"))
            {
                p.Set("taxitem", req.GetSecret());
                p.Set("taxitemid", req.GetKey());
            }
            if (keySet.Size() == 0 || keySet.Contains("SalesTaxCountry"))
                p.Set("salestaxcountry", req.Query("SalesTaxCountry"));
            if (keySet.Size() == 0 || keySet.Contains("PriceLevelRef"))
            {
                p.Set("pricelevel", req.Query("PriceLevelName"));
                p.Set("pricelevelid", req.Query("PriceLevelId"));
            }
            if (keySet.Size() == 0 || keySet.Contains("TermsRef"))
            {
                p.Set("terms", req.GetStatus());
                p.Set("termsid", req.GetVersion());
            }

            if (keySet.Size() == 0 || keySet.Contains("CurrencyRef"))
            {
                p.Set("currencyname", req.Query("CurrencyName"));
                p.Set("currencyid", req.Query("CurrencyId"));
            }
            // The flag read through IsSecure is the one MapRequestToRecord wrote from isactive,
            // and StringUtil.ConvertBoolean turns it back into text.
            if (keySet.Size() == 0 || keySet.Contains("IsActive"))
                p.Set("isactive", StringUtil.ConvertBoolean(req.IsSecure()));
            if (keySet.Size() == 0 || keySet.Contains("CreditCardInfo"))
            {
                p.Set("creditcardaddress", req.GetSessionName());
                // The month and year are turned into text by concatenating with "", so they are
                // never set as null.
                p.Set("creditcardexpmonth", "" + req.GetBufferSize());
                p.Set("creditcardexpyear", "" + req.GetRetryCount());
                p.Set("creditcardnameoncard", req.GetProxyHost());
                p.Set("creditcardnumber", req.GetProxyUser());
                p.Set("creditcardpostalcode", req.GetProxyPassword());
            }

            // Job fields are copied only when includejobs is non-blank and BoolParser.I accepts
            // it, whatever keySet contains. Inside that block the three dates again skip blank
            // responses.
            string includeJobs = p.Get("includejobs");
            if (!StringUtil.IsNullOrWhiteSpace(includeJobs) && BoolParser.I(includeJobs))
            {
                if (keySet.Size() == 0 || keySet.Contains("JobStatus"))
                    p.Set("jobstatus", req.Query("JobStatus"));
                if ((keySet.Size() == 0 || keySet.Contains("JobStartDate")) && !StringUtil.IsNullOrWhiteSpace(req.Query("JobStartDate")))
                    p.Set("jobstartdate", req.Query("JobStartDate"));
                if ((keySet.Size() == 0 || keySet.Contains("JobProjectedEndDate")) && !StringUtil.IsNullOrWhiteSpace(req.Query("JobProjectedEndDate")))
                    p.Set("jobprojectedenddate", req.Query("JobProjectedEndDate"));
                if ((keySet.Size() == 0 || keySet.Contains("JobEndDate")) && !StringUtil.IsNullOrWhiteSpace(req.Query("JobEndDate")))
                    p.Set("jobenddate", req.Query("JobEndDate"));
                if (keySet.Size() == 0 || keySet.Contains("JobDescription"))
                    p.Set("jobdescription", req.Query("JobDescription"));
                if (keySet.Size() == 0 || keySet.Contains("JobTypeName"))
                    p.Set("jobtype", req.Query("JobTypeName"));
                if (keySet.Size() == 0 || keySet.Contains("JobTypeId"))
                    p.Set("jobtypeid", req.Query("JobTypeId"));
            }
            // DataExtRet is the element that ApplyCustomFields requests in IncludeRetElements. The
            // custom fields are parsed from GetScope(), the same text LogResponse writes to the
            // log.
            if (keySet.Size() == 0 || keySet.Contains("DataExtRet"))
            {
                AddCustomFieldsFromXml(p, req.GetScope());
            }
        }
        #endregion

        /// <summary>
        /// Writes the outgoing request to the file named by "logfile", at level 3, and does nothing
        /// when that option is blank. Mode 1 is logged as an update and mode 0 as an add, both with
        /// the GetZone() text. Any other mode logs only StringUtil.GetRequestName(this) followed by
        /// " request sent", without a body.
        /// </summary>
        protected internal void LogRequest(IDocumentModel p, SessionProxy req)
        {
            string logfile = p.Get("logfile");
            if (!StringUtil.IsNullOrWhiteSpace(logfile))
            {
                string writer = "";
                if (GetQbXmlMode() == 1)
                {
                    writer = writer + "Update request:\r\n" + req.GetZone() + "\r\n";
                }
                else if (GetQbXmlMode() == 0)
                {
                    writer = writer + "Add request:\r\n" + req.GetZone() + "\r\n";
                }
                else
                {
                    writer = writer + StringUtil.GetRequestName(this) + " request sent\r\n";
                }

                Logger.GetLogger(logfile).Log(3, "\r\n" + writer);
            }
        }
        /// <summary>
        /// Logs the GetScope() response text at level 3 under a "Response:" heading, only when
        /// "logfile" is non-blank.
        /// </summary>
        protected internal void LogResponse(IDocumentModel p, SessionProxy req)
        {
            string logfile = p.Get("logfile");
            if (!StringUtil.IsNullOrWhiteSpace(logfile))
            {
                Logger.GetLogger(logfile).Log(3, "\r\nResponse:\r\n" + req.GetScope());
            }
        }

        /// <summary>
        /// Runs once, before the class is first used, and fills OutputFieldsXml. The literal tags
        /// are followed by the credit card, job, billing and shipping address, and custom field
        /// output fragments.
        /// </summary>
        static CustomerQbxmlConverter()
        {
            OutputFieldsXml = "<output name=accountnumber                 desc='The account number of the customer.'/>" +
            "<output name=id                          desc='The unique identifier for this customer.'/>" +
            "<output name=name                        desc='The name of the customer.'/>" +
            "<output name=fullname                    desc='The full name of the customer, including parents in the form Parent:Customer.'/>" +
            "<output name=firstname                   desc='The first name of the customer.'/>" +
            "<output name=middleinitial               desc='The middle initial of the customer.'/>" +
            "<output name=salutation                  desc='A salutation, such as Mr., Mrs., etc.'/>" +
            "<output name=lastname                    desc='The last name of the customer.'/>" +
            "<output name=company                     desc='The name of the company for the customer.'/>" +
            "<output name=contact                     desc='The name of the main contact person for the customer.'/>" +
            "<output name=alternatecontact            desc='The name of an alternate contact person for the customer.'/>" +
            "<output name=printas                     desc='The name print on check. This field only works for QuickBooks Online.'/>" +
            "<output name=phone                       desc='The main telephone number for the customer.'/>" +
            "<output name=fax                         desc='The Fax number for the customer.'/>" +
            "<output name=alternatephone              desc='The alternate telephone number for the customer.'/>" +
            "<output name=email                       desc='The email address for communicating with the customer.'/>" +
            "<output name=cc                          desc='A cc email associated with the customer.'/>" +
            "<output name=classid                     desc='A reference to the class of a customer.'/>" +
            "<output name=classref                    desc='A reference to the class of a customer.'/>" +
            "<output name=notes                       desc='Notes on this customer.'/>" +
            "<output name=notesaggregate              desc='AdditionalNotesAggregate for this customer.'/>" +
            "<output name=additionalcontactinfo       desc='AdditionalContactInfo for this customer.'/>" +
            "<output name=preferreddeliverymethod     desc='The preferred delivery method of the customer.'/>" +
            "<output name=sublevel                    desc='The number of ancestors this Customer has.'/>" +
            "<output name=editsequence                desc='An identifier for this copy of the object, used for versioning.'/>" +
            "<output name=balance                     desc='The balance owned by this customer including sub-customers.'/>" +
            "<output name=customerbalance             desc='The balance of the Customer, not including sub-customers.'/>" +
            "<output name=parentname                  desc='This is a reference to a parent Customer.'/>" +
            "<output name=parentid                    desc='This is a reference to a parent Customer.'/>" +
            "<output name=preferredpaymentmethodname  desc='This is a reference to the preferred payment method for the Customer.'/>" +
            "<output name=preferredpaymentmethodid    desc='This is a reference to the preferred payment method for the Customer.'/>" +
            "<output name=resalenumber                desc='The resale number of the Customer, if he/she has one.'/>" +
            "<output name=salesrep                    desc='A reference to a sales rep for the Customer.'/>" +
            "<output name=salesrepid                  desc='A reference to a sales rep for the Customer.'/>" +
            "<output name=isactive                    desc='Whether or not entity is active.'/>" +
            "<output name=currencyname                desc='The name of the type of currency being used.'/>" +
            "<output name=currencyid                  desc='The unique id of the type of currency being used.'/>" +
            "<output name=terms                       desc='A reference to terms of payment for this Customer. A typical example might be \"2% 10 Net 60\", i.e.'/>" +
            "<output name=termsid                     desc='A reference to terms of payment for this Customer.'/>" +
            "<output name=taxcode                     desc='This is a reference to a sales tax code predefined within QuickBooks.'/>" +
            "<output name=taxcodeid                   desc='This is a reference to a sales tax code predefined within QuickBooks.'/>" +
            "<output name=taxitem                     desc='A sales tax item refers to a single sales tax that is collected at a specified rate and paid to a single agency.'/>" +
            "<output name=taxitemid                   desc='A sales tax item refers to a single sales tax that is collected at a specified rate and paid to a single agency.'/>" +
            "<output name=salestaxcountry             desc='Identifies the country collecting applicable sales taxes. Only available in international editons of QuickBooks.'/>" +
            "<output name=pricelevel                  desc='Reference to a price level for the customer.'/>" +
            "<output name=pricelevelid                desc='Reference to a price level for the customer.'/>" +
            "<output name=creditlimit                 desc='The credit limit for this customer.'/>" +
            "<output name=type                        desc='CustomerType refers to a predefined customer type within QuickBooks.'/>" +
            "<output name=typeid                      desc='CustomerType refers to a predefined customer type within QuickBooks.'/>" +
            "<output name=timecreated                 desc='The time the customer was created.'/>" +
            "<output name=timemodified                desc='The time the customer was modified.'/>" +
            CreditCardOutputSpec +
            JobOutputSpec +
            BuildAddressOutputTags("billing", "Customer", "billing ") +
            BuildAddressOutputTags("shipping", "Customer", "shipping ") +
            CustomFieldOutputSpec;
        }
    }
}
