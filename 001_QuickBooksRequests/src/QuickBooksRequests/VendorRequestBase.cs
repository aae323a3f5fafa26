/*
 * Shared steps for vendor requests. LoadRecordFields copies input values from an IDocumentModel
 * into a JournalRequest, and ApplyCustomFields adds name and value pairs. WriteOutputFields copies
 * returned values back into the same IDocumentModel under output names. LogRequest and LogResponse
 * append the request and response text to a log file when one is named. AddVendorRequest calls
 * them as load, log request, custom fields, then output (which logs the response first). The
 * static constructor builds the input and output description markup once, and a subclass places it
 * inside its own description.
 */
namespace QuickBooksRequests
{
    using System;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Declares no instance fields; each method works on the IDocumentModel and JournalRequest it
    /// is given, plus the two static description strings.
    /// </summary>
    internal class VendorRequestBase : QbRequestWriter
    {
        /// <summary>
        /// Set by the static constructor; AddVendorRequest.GetSessionId inserts it after its own
        /// name and outputitem inputs and before the custom field input spec.
        /// </summary>
        public static string InputDescription;
        /// <summary>
        /// Set by the static constructor; AddVendorRequest.GetSessionId inserts it just before the
        /// closing info tag.
        /// </summary>
        public static string OutputDescription;

        /// <summary>
        /// Most inputs are copied whenever Yh returns non-null for them, so an empty value is still
        /// passed on. isactive, eligiblefor1099, currencyname and currencyid are copied only when
        /// StringUtil.wG is false for them. Some fields go to numbered SetFlagText setters; the
        /// rest go to Dk as "Key=value" text. Any exception, including one from a setter, is
        /// rethrown wrapped in QbxmlException.
        /// </summary>
        protected internal void LoadRecordFields(IDocumentModel elemIn, JournalRequest rtVendor)
        {
            try
            {
                // The name is read again here even though Attach has already checked it, so the
                // method also works for a caller that skips that check.
                bool bBool = elemIn.Yh("name") == null;
                if (!bBool)
                {
                    rtVendor.SetFlagText19(elemIn.Yh("name"));
                }
                bBool = elemIn.Yh("accountnumber") == null;
                if (!bBool)
                {
                    rtVendor.SetFlagText01(elemIn.Yh("accountnumber"));
                }
                bBool = elemIn.Yh("company") == null;
                if (!bBool)
                {
                    rtVendor.SetFlagText05(elemIn.Yh("company"));
                }
                bBool = elemIn.Yh("contact") == null;
                if (!bBool)
                {
                    rtVendor.SetFlagText06(elemIn.Yh("contact"));
                }
                bBool = elemIn.Yh("creditlimit") == null;
                if (!bBool)
                {
                    rtVendor.SetFlagText07(elemIn.Yh("creditlimit"));
                }
                bBool = elemIn.Yh("alternatecontact") == null;
                if (!bBool)
                {
                    rtVendor.SetFlagText03(elemIn.Yh("alternatecontact"));
                }
                bBool = elemIn.Yh("phone") == null;
                if (!bBool)
                {
                    rtVendor.SetFlagText12(elemIn.Yh("phone"));
                }
                bBool = elemIn.Yh("alternatephone") == null;
                if (!bBool)
                {
                    rtVendor.SetFlagText04(elemIn.Yh("alternatephone"));
                }
                bBool = elemIn.Yh("firstname") == null;
                if (!bBool)
                {
                    // The value is appended unchanged after the key and '='; for example, a
                    // firstname of "Ann" becomes the text "FirstName=Ann".
                    rtVendor.Dk("FirstName=" + elemIn.Yh("firstname") + "");
                }
                bBool = elemIn.Yh("middleinitial") == null;
                if (!bBool)
                {
                    rtVendor.Dk("MiddleInitial=" + elemIn.Yh("middleinitial") + "");
                }
                bBool = elemIn.Yh("lastname") == null;
                if (!bBool)
                {
                    rtVendor.Dk("LastName=" + elemIn.Yh("lastname") + "");
                }
                bBool = elemIn.Yh("salutation") == null;
                if (!bBool)
                {
                    rtVendor.Dk("Salutation=" + elemIn.Yh("salutation") + "");
                }
                bBool = elemIn.Yh("fax") == null;
                if (!bBool)
                {
                    rtVendor.SetFlagText09(elemIn.Yh("fax"));
                }
                // Boolean inputs use the wG test rather than a null test. The text goes through
                // BoolParser.I before SetFlag02 receives it.
                bBool = StringUtil.wG(elemIn.Yh("isactive"));
                if (!bBool)
                {
                    rtVendor.SetFlag02(BoolParser.I(elemIn.Yh("isactive")));
                }
                bBool = elemIn.Yh("email") == null;
                if (!bBool)
                {
                    rtVendor.SetFlagText08(elemIn.Yh("email"));
                }
                // The input key is read as "Cc", matching the InputDescription spelling, while
                // WriteOutputFields writes the result under "cc".
                bBool = elemIn.Yh("Cc") == null;
                if (!bBool)
                {
                    rtVendor.Dk("Cc=" + elemIn.Yh("Cc") + "");
                }
                bBool = elemIn.Yh("notes") == null;
                if (!bBool)
                {
                    rtVendor.SetFlagText11(elemIn.Yh("notes"));
                }
                // Same wG test and BoolParser.I conversion as isactive, here feeding SetFlag01.
                bBool = StringUtil.wG(elemIn.Yh("eligiblefor1099"));
                if (!bBool)
                {
                    rtVendor.SetFlag01(BoolParser.I(elemIn.Yh("eligiblefor1099")));
                }
                bBool = elemIn.Yh("type") == null;
                if (!bBool)
                {
                    rtVendor.SetFlagText21(elemIn.Yh("type"));
                }
                bBool = elemIn.Yh("typeid") == null;
                if (!bBool)
                {
                    rtVendor.SetFlagText20(elemIn.Yh("typeid"));
                }
                bBool = elemIn.Yh("taxidentity") == null;
                if (!bBool)
                {
                    rtVendor.SetFlagText16(elemIn.Yh("taxidentity"));
                }
                bBool = elemIn.Yh("salestaxcountry") == null;
                if (!bBool)
                {
                    rtVendor.Dk("SalesTaxCountry=" + elemIn.Yh("salestaxcountry") + "");
                }
                bBool = elemIn.Yh("terms") == null;
                if (!bBool)
                {
                    rtVendor.SetFlagText18(elemIn.Yh("terms"));
                }
                bBool = elemIn.Yh("termsid") == null;
                if (!bBool)
                {
                    rtVendor.SetFlagText17(elemIn.Yh("termsid"));
                }
                bBool = elemIn.Yh("nameoncheck") == null;
                if (!bBool)
                {
                    rtVendor.SetFlagText10(elemIn.Yh("nameoncheck"));
                }
                // The currency inputs need wG to be false, not just a non-null value like the
                // neighbouring fields.
                bBool = StringUtil.wG(elemIn.Yh("currencyname"));
                if (!bBool)
                {
                    rtVendor.Dk("CurrencyName=" + elemIn.Yh("currencyname") + "");
                }
                bBool = StringUtil.wG(elemIn.Yh("currencyid"));
                if (!bBool)
                {
                    rtVendor.Dk("CurrencyId=" + elemIn.Yh("currencyid") + "");
                }
                // Both addresses are set on every call, even when no address input is given.
                // ComposeAddress receives the prefix "" for the vendor address and "Shipping" for
                // the ship address, together with the value the request currently holds (from D()
                // or from Dk("ShipAddress")). Its result is then handed back to the request.
                rtVendor.SetFlagText02(this.ComposeAddress(elemIn, "", rtVendor.D()));
                rtVendor.Dk("ShipAddress=" + this.ComposeAddress(elemIn, "Shipping", rtVendor.Dk("ShipAddress")));
            }
            catch (Exception ex)
            {
                throw new QbxmlException(ex);
            }
        }

        /// <summary>
        /// Yd gives the number of customfield_name entries. Each entry whose name has wG false is
        /// paired with the customfield_value at the same index and passed to SetFlagPair. Example:
        /// with a count of 2, where wG is true for the second name and the first value is null,
        /// only one pair is added (the first name with ""). DD(kW()) runs once before the loop when
        /// the count is positive, and again after it only if a pair was added.
        /// </summary>
        protected internal void ApplyCustomFields(IDocumentModel elemIn, JournalRequest rtVendor)
        {
            int num = elemIn.Yd("customfield_name");
            bool flag = false;
            // This text goes to Dk on every call, including calls with no custom fields at all.
            rtVendor.Dk("IncludeRetElements=ListID,EditSequence,DataExtRet");
            if (num > 0)
                rtVendor.DD(rtVendor.kW());
            for (int index = 0; index < num; ++index)
            {
                string str1 = elemIn.Ym("customfield_name", index);
                bool bBool = StringUtil.wG(str1);
                if (!bBool)
                {
                    string str2 = elemIn.Ym("customfield_value", index);
                    // A null value becomes "", so SetFlagPair never receives null as the value.
                    string str3 = str2 != null ? str2 : "";
                    rtVendor.SetFlagPair(str1, str3);
                    flag = true;
                }
            }
            // flag becomes true only when the loop adds a pair, so a call whose names all have wG
            // true skips the second DD call.
            bool bBool1 = !flag;
            if (!bBool1)
                rtVendor.DD(rtVendor.kW());
        }

        /// <summary>
        /// Passes a new FieldSet&lt;string&gt; with nothing added, so none of the keys tested in
        /// WriteOutputFields are contained in it.
        /// </summary>
        protected internal void WriteOutput(IDocumentModel elemIn, JournalRequest rtVendor)
        {
            this.WriteOutputFields(elemIn, rtVendor, new FieldSet<string>());
        }

        /// <summary>
        /// Logs the response, then writes values from rtVendor into elemIn. Each guarded field is
        /// written when vKeepIfNo.B() is 0 or when the set contains that field's key. The keys
        /// differ from the output names: "ListID" controls id, and "VendorTypeRef" controls both
        /// type and typeid. Example: with B() nonzero and a set holding only "Phone" and "Name",
        /// phone and name are written but accountnumber is not. eligiblefor1099 and the custom
        /// fields are written in every case.
        /// </summary>
        protected internal void WriteOutputFields(IDocumentModel elemIn, JournalRequest rtVendor, FieldSet<string> vKeepIfNo)
        {
            bool flag;
            // The response is logged before any field is written, so it reaches the log even if a
            // later write throws.
            this.LogResponse(elemIn, rtVendor);
            int num = vKeepIfNo.B();
            // flag is false, and the field is written, when num is 0 or the set contains the key.
            flag = num != 0 && !vKeepIfNo.Contains((object)"ListID");
            if (!flag)
                elemIn.Yw("id", rtVendor.kW());
            flag = num != 0 && !vKeepIfNo.Contains((object)"AccountNumber");
            if (!flag)
                elemIn.Yw("accountnumber", rtVendor.GetFlagText01());
            flag = num != 0 && !vKeepIfNo.Contains((object)"CompanyName");
            if (!flag)
                elemIn.Yw("company", rtVendor.GetFlagText06());
            flag = num != 0 && !vKeepIfNo.Contains((object)"Contact");
            if (!flag)
                elemIn.Yw("contact", rtVendor.GetFlagText07());
            flag = num != 0 && !vKeepIfNo.Contains((object)"CreditLimit");
            if (!flag)
                elemIn.Yw("creditlimit", rtVendor.GetFlagText08());
            flag = num != 0 && !vKeepIfNo.Contains((object)"AltContact");
            if (!flag)
                elemIn.Yw("alternatecontact", rtVendor.GetFlagText03());
            flag = num != 0 && !vKeepIfNo.Contains((object)"Phone");
            if (!flag)
                elemIn.Yw("phone", rtVendor.GetFlagText13());
            flag = num != 0 && !vKeepIfNo.Contains((object)"Fax");
            if (!flag)
                elemIn.Yw("fax", rtVendor.GetFlagText10());
            flag = num != 0 && !vKeepIfNo.Contains((object)"IsActive");
            if (!flag)
                elemIn.Yw("isactive", StringUtil.we(rtVendor.IsFlagSet02()));
            flag = num != 0 && !vKeepIfNo.Contains((object)"AltPhone");
            if (!flag)
                elemIn.Yw("alternatephone", rtVendor.GetFlagText04());
            flag = num != 0 && !vKeepIfNo.Contains((object)"FirstName");
            if (!flag)
                elemIn.Yw("firstname", rtVendor.Dk("FirstName"));
            flag = num != 0 && !vKeepIfNo.Contains((object)"MiddleName");
            if (!flag)
                elemIn.Yw("middleinitial", rtVendor.Dk("MiddleInitial"));
            flag = num != 0 && !vKeepIfNo.Contains((object)"LastName");
            if (!flag)
                elemIn.Yw("lastname", rtVendor.Dk("LastName"));
            flag = num != 0 && !vKeepIfNo.Contains((object)"Salutation");
            if (!flag)
                elemIn.Yw("salutation", rtVendor.Dk("Salutation"));
            flag = num != 0 && !vKeepIfNo.Contains((object)"Note");
            if (!flag)
                elemIn.Yw("notes", rtVendor.GetFlagText12());
            flag = num != 0 && !vKeepIfNo.Contains((object)"Email");
            if (!flag)
                elemIn.Yw("email", rtVendor.GetFlagText09());
            flag = num != 0 && !vKeepIfNo.Contains((object)"Cc");
            if (!flag)
                elemIn.Yw("cc", rtVendor.Dk("Cc"));
            flag = num != 0 && !vKeepIfNo.Contains((object)"Balance");
            if (!flag)
                elemIn.Yw("balance", rtVendor.GetFlagText05() ?? "");
            flag = num != 0 && !vKeepIfNo.Contains((object)"NameOnCheck");
            if (!flag)
                elemIn.Yw("nameoncheck", rtVendor.GetFlagText11());
            flag = num != 0 && !vKeepIfNo.Contains((object)"VendorTaxIdent");
            if (!flag)
                elemIn.Yw("taxidentity", rtVendor.GetFlagText17());
            flag = num != 0 && !vKeepIfNo.Contains((object)"SalesTaxCountry");
            if (!flag)
                elemIn.Yw("salestaxcountry", rtVendor.Dk("SalesTaxCountry"));
            flag = num != 0 && !vKeepIfNo.Contains((object)"VendorAddress");
            if (!flag)
                this.ExtractAddressFields(elemIn, "", rtVendor.D());
            flag = num != 0 && !vKeepIfNo.Contains((object)"ShipAddress");
            if (!flag)
                this.ExtractAddressFields(elemIn, "Shipping", rtVendor.Dk("ShipAddress"));
            flag = num != 0 && !vKeepIfNo.Contains((object)"Name");
            if (!flag)
                elemIn.Yw("name", rtVendor.GetFlagText20());
            flag = num != 0 && !vKeepIfNo.Contains((object)"EditSequence");
            if (!flag)
                elemIn.Yw("editsequence", rtVendor.Dk("EditSequence"));
            // This field has no FieldSet check; it is written as "True" or "False" according to
            // IsFlagSet01.
            flag = !rtVendor.IsFlagSet01();
            if (!flag)
                elemIn.Yw("eligiblefor1099", "True");
            else
                elemIn.Yw("eligiblefor1099", "False");
            flag = num != 0 && !vKeepIfNo.Contains((object)"VendorTypeRef");
            // One key covers two outputs here. "TermsRef", "CurrencyRef" and "PrefillAccountRef"
            // below likewise control groups of outputs.
            if (!flag)
            {
                elemIn.Yw("type", rtVendor.GetFlagText22());
                elemIn.Yw("typeid", rtVendor.GetFlagText21());
            }
            flag = num != 0 && !vKeepIfNo.Contains((object)"TermsRef");
            if (!flag)
            {
                elemIn.Yw("terms", rtVendor.GetFlagText19());
                elemIn.Yw("termsid", rtVendor.GetFlagText18());
            }
            flag = num != 0 && !vKeepIfNo.Contains((object)"CurrencyRef");
            if (!flag)
            {
                elemIn.Yw("currencyname", rtVendor.Dk("CurrencyName"));
                elemIn.Yw("currencyid", rtVendor.Dk("CurrencyId"));
            }
            flag = num != 0 && !vKeepIfNo.Contains((object)"PrefillAccountRef");
            // The request keys are indexed [0] to [2] and the outputs are numbered 1 to 3; for
            // example, "PrefillAccountId[1]" is written as prefillaccountid2.
            if (!flag)
            {
                elemIn.Yw("prefillaccountid1", rtVendor.Dk("PrefillAccountId[0]"));
                elemIn.Yw("prefillaccountname1", rtVendor.Dk("PrefillAccountName[0]"));
                elemIn.Yw("prefillaccountid2", rtVendor.Dk("PrefillAccountId[1]"));
                elemIn.Yw("prefillaccountname2", rtVendor.Dk("PrefillAccountName[1]"));
                elemIn.Yw("prefillaccountid3", rtVendor.Dk("PrefillAccountId[2]"));
                elemIn.Yw("prefillaccountname3", rtVendor.Dk("PrefillAccountName[2]"));
            }
            // Because && binds tighter than ||, timecreated is skipped either when the FieldSet
            // check excludes it or when wG is true for the value; both must allow it for it to be
            // written.
            flag = num != 0 && !vKeepIfNo.Contains((object)"TimeCreated") || StringUtil.wG(rtVendor.Dk("TimeCreated"));
            if (!flag)
                elemIn.Yw("timecreated", rtVendor.Dk("TimeCreated"));
            flag = num != 0 && !vKeepIfNo.Contains((object)"TimeModified") || StringUtil.wG(rtVendor.Dk("TimeModified"));
            if (!flag)
                elemIn.Yw("timemodified", rtVendor.Dk("TimeModified"));
            // Custom field outputs come from the GetFlagText15 text without a FieldSet check;
            // LogResponse logs that same text.
            this.AddCustomFieldsFromXml(elemIn, rtVendor.GetFlagText15());
            // Ps is called once, after all the writes above.
            elemIn.Ps();
        }

        /// <summary>
        /// Logs only when wG is false for the logfile input. GetQbXmlMode picks the heading: 1
        /// gives "Update request:" followed by ky(), 0 gives "Add request:" followed by ky(), and
        /// any other value gives StringUtil.mL(this) plus " request sent" without the ky() text.
        /// AddVendorRequest returns 0, so its log reads "Add request:". The message starts with
        /// "\r\n" and is passed to Logger.I(logfile).e with 3.
        /// </summary>
        protected internal void LogRequest(IDocumentModel elemIn, JournalRequest rtVendor)
        {
            string str1 = elemIn.Yh("logfile");
            bool flag = StringUtil.wG(str1);
            if (!flag)
            {
                string str2 = "";
                // GetQbXmlMode is called again for each comparison, so a subclass should return
                // the same value each time.
                flag = this.GetQbXmlMode() == 1;
                if (!flag)
                {
                    flag = this.GetQbXmlMode() == 0;
                    if (!flag)
                        str2 = str2 + StringUtil.mL(this) + " request sent\r\n";
                    else
                        str2 = str2 + "Add request:\r\n" + rtVendor.ky() + "\r\n";
                }
                else
                    str2 = str2 + "Update request:\r\n" + rtVendor.ky() + "\r\n";
                string str3 = "\r\n" + str2;
                Logger.I(str1).e(3, str3);
            }
        }

        /// <summary>
        /// Uses the same logfile test as LogRequest. The logged body is "\r\nResponse:\r\n"
        /// followed by GetFlagText15(), the text WriteOutputFields later reads custom fields from.
        /// </summary>
        protected internal void LogResponse(IDocumentModel elemIn, JournalRequest rtVendor)
        {
            string str = elemIn.Yh("logfile");
            bool flag = StringUtil.wG(str);
            if (!flag)
                Logger.I(str).e(3, "\r\nResponse:\r\n" + rtVendor.GetFlagText15());
        }

        /// <summary>
        /// Runs once, before the static fields are first used. It joins literal markup with address
        /// specs from QbRequestWriter for the default prefix "" and for "Shipping".
        /// </summary>
        static VendorRequestBase()
        {
            // The order of tags here only affects the description; LoadRecordFields reads each
            // input by its name.
            VendorRequestBase.InputDescription = "<input name=accountnumber             desc='The account number for this vendor.'/><input name=company                 desc='The name of the company.'/><input name=contact                 desc='The name of the contact.'/><input name=creditlimit             desc='The credit limit for this vendor. If it is equal to 0, there is no credit limit.'/><input name=alternatecontact        desc='The name of the alternate contact.'/><input name=phone                   desc='The telephone number of the vendor.'/><input name=fax                     desc='The Fax number of the vendor.'/><input name=isactive                desc='This boolean property indicates whether this vendor is currently enabled for use by QuickBooks.'/><input name=alternatephone          desc='The alternate telephone number of the vendor.'/><input name=firstname               desc='A first name.'/><input name=middleinitial           desc='A middle initial.'/><input name=lastname                desc='A last name.'/><input name=salutation              desc='A saulutation such as Mr, Mrs.'/><input name=email                   desc='The Email address of the vendor.'/><input name=Cc                      desc='An additional email adress for a vendor.'/><input name=notes                   desc='Notes on this vendor.'/>" + QbRequestWriter.BuildAddressInputDefault("", "Vendor") + QbRequestWriter.BuildAddressInputDefault("Shipping", "Vendor") + "<input name=eligiblefor1099         desc='Boolean indicating whether this vendor is eligible for 1099.'/><input name=currencyname            desc='Name of the currency code used for this vendor. Requires QBXML Version 8.0 or higher.'/><input name=currencyid              desc='Id of the currency code used for this vendor. Requires QBXML Version 8.0 or higher.'/><input name=type                    desc='Type refers to a type of Vendor predefined within QuickBooks.'/><input name=typeid                  desc='Type refers to a type of Vendor predefined within QuickBooks.'/><input name=terms                   desc='A reference to terms of payment for this Customer or Vendor.'/><input name=taxidentity             desc='The Federal Employer Identification Number (EIN); a string that identifies a 1099 recipient to the IRS. This property must be specified for Add operations if EligibleFor1099 is set to true.'/><input name=salestaxcountry           desc='Identifies the country collecting applicable sales taxes. Only available in international editons of QuickBooks.'/><input name=nameoncheck             desc='The name to be printed on checks.'/>";
            // Built the same way: the address outputs sit between notes and balance, and
            // QbRequestWriter.CustomFieldOutputSpec is appended last.
            VendorRequestBase.OutputDescription = "<output name=accountnumber            desc='The account number for this vendor.'/><output name=id                       desc='The vendor ID.'/><output name=name                     desc='The name of the vendor.'/><output name=company                  desc='The company name of the vendor.'/><output name=contact                  desc='The name of the contact.'/><output name=creditlimit              desc='The credit limit for this vendor. If it is equal to 0, there is no credit limit.'/><output name=alternatecontact               desc='The name of the alternate contact.'/><output name=phone                    desc='The telephone number of the vendor.'/><output name=fax                      desc='The Fax number of the vendor.'/><output name=isactive                 desc='This property indicates whether this vendor is currently enabled for use by QuickBooks.'/><output name=alternatephone                 desc='The alternate telephone number of the vendor.'/><output name=firstname                desc='A first name.'/><output name=middleinitial            desc='A middle initial.'/><output name=lastname                 desc='A last name.'/><output name=salutation               desc='A saulutation such as Mr, Mrs.'/><output name=email                    desc='The Email address of the vendor.'/><output name=Cc                       desc='An additional email adress for a vendor.'/><output name=notes                    desc='Notes on this vendor.'/>" + QbRequestWriter.BuildAddressOutputDefault("", "Vendor") + QbRequestWriter.BuildAddressOutputDefault("Shipping", "Vendor") + "<output name=balance                  desc='Open balance for this vendor.'/><output name=eligiblefor1099          desc='Whether this vendor is eligible for 1099.'/><output name=currencyname             desc='Name of the currency code used for this vendor. Requires QBXML Version 8.0 or higher.'/><output name=currencyid               desc='Id of the currency code used for this vendor. Requires QBXML Version 8.0 or higher.'/><output name=vendortype               desc='VendorType refers to a type of Vendor predefined within QuickBooks.'/><output name=terms                    desc='A reference to terms of payment for this Customer or Vendor.'/><output name=taxidentity              desc='The Federal Employer Identification Number (EIN); a string that identifies a 1099 recipient to the IRS. This property must be specified for Add operations if EligibleFor1099 is set to true.'/><output name=salestaxcountry             desc='Identifies the country collecting applicable sales taxes. Only available in international editons of QuickBooks.'/><output name=nameoncheck              desc='The name to be printed on checks.'/><output name=timecreated              desc='The time the vendor was created.'/><output name=timemodified             desc='The time the vendor was modified.'/><output name=editsequence             desc='An identifier for this copy of the object, used for versioning.'/>" + QbRequestWriter.CustomFieldOutputSpec;
        }
    }
}
