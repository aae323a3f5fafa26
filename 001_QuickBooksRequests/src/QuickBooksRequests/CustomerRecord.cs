/*
 * Holds a customer list entry as a flat set of typed field objects, which ClearFields builds,
 * configures and places in the base class's field array; the constructor runs ClearFields before
 * anything else. The public getters and setters forward to those fields and read or write list
 * references by list ID or by full name. GetContextValue serves named properties that need more
 * than a plain field lookup, such as the ship-to, note and contact lists, the delivery method and
 * the class reference, and passes everything else to the base class. After parsing,
 * OnDocumentParsed lets the three list fields read their own items from the codec.
 */
using System.Data;
namespace QuickBooksRequests
{
	internal sealed class CustomerRecord: ListQueryBase
	{
		internal TextField Id;

		internal TextField TimeCreated;

		internal TextField TimeModified;

		internal TextField EditSequence;

		internal TextField CustomerName;

		internal ListReferenceField Parent;

		internal TextField FullName;

		internal BoolField IsActive;

		internal ListReferenceField Class;

		internal IntegerField Sublevel;

		internal TextField CompanyName;

		internal TextField Salutation;

		internal TextField FirstName;

		internal TextField MiddleInitial;

		internal TextField LastName;

		internal Address BillingAddress;

		internal Address ShippingAddress;

		internal TextField PrintAs;

		internal TextField Phone;

		internal TextField AltPhone;

		internal TextField Fax;

		internal TextField Email;

		internal TextField Cc;

		internal TextField SeparateContact;

		internal TextField AltContactName;

		internal AdditionalContactList AdditionalContactRef;

		internal ListReferenceField CustomerType;

		internal ListReferenceField Terms;

		internal ListReferenceField SalesRep;

		/// <summary>
		/// Mapped to the Balance element, while the Balance field below is mapped to TotalBalance;
		/// GetTotalBalance reads the latter.
		/// </summary>
		internal DollarAmount NonInclusiveBalance;

		internal DollarAmount OpeningBalance;

		internal DateField OpeningBalanceDate;

		internal DollarAmount Balance;

		internal ListReferenceField TaxCode;

		internal ListReferenceField TaxItem;

		internal TextField ResaleNumber;

		internal TextField AccountNumber;

		internal DollarAmount CreditLimit;

		internal ListReferenceField PriceLevel;

		internal EnumField JobStatus;

		internal TextField Notes;

		internal ListReferenceField PreferredPaymentMethod;

		internal DateField JobStartDate;

		internal DateField JobProjectedEndDate;

		internal DateField JobEndDate;

		internal TextField JobDescription;

		internal ListReferenceField JobType;

		/// <summary>
		/// Block forms of the ship and bill addresses, created with the mode triple 2, 2, 2, unlike
		/// ShippingAddress and BillingAddress, which use 1, 1, 2.
		/// </summary>
		internal Address ShippingAddressBlock;

		internal Address BillingAddressBlock;

		internal TextField SalesTaxCountry;

		internal ListReferenceField Currency;

		internal TextField ExternalGUID;

		internal EnumField PreferredDeliveryMethod;

		internal ShipToAddressList ShipToAddress;

		internal AdditionalNoteList AdditionalNotes;

		/// <summary>
		/// Has no slot in the field array; it is built over SeparateContact, Salutation, FirstName,
		/// MiddleInitial and LastName and is reached through field index -1.
		/// </summary>
		internal StreetAddress NameComposite;

		/// <summary>
		/// Created without an owner, unlike the other fields; GetConnectionMode returns it.
		/// </summary>
		internal CreditCardInfo ExtraData;

		/// <summary>
		/// Paired with the flag on PreferredDeliveryMethod: false while the field is flagged, true
		/// once SetIncludeDeliveryMethod clears the flag.
		/// </summary>
		internal bool IncludeDeliveryMethod;
		internal override string ElementName()
		{
			string name = "Customer";
			return name;
		}
		/// <summary>
		/// Rebuilds every field from scratch, so any value set before a call is discarded. The
		/// steps run in order: create the fields, register enum options, apply version, lock, flag
		/// and exclude settings, then place each field in its fixed slot of the 56-entry array.
		/// </summary>
		protected internal override void ClearFields()
		{
			// FieldCount and the array length must cover the highest slot used below (55); each
			// slot from 0 through 55 is assigned exactly once, though not in numeric order.
			FieldCount = 56;
			base.Fields = new FieldBase[56];
			Id = new TextField(this, "", "Id", "ListID", 2, 0, 2);
			TimeCreated = new TextField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
			TimeModified = new TextField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
			EditSequence = new TextField(this, "", "EditSequence", "EditSequence", 2, 0, 2, 16);
			CustomerName = new TextField(this, "", "CustomerName", "Name", 0, 1, 2, 41);
			Parent = new ListReferenceField(this, "", "Parent", "ParentRef", 1, 1, 2);
			FullName = new TextField(this, "", "FullName", "FullName", 2, 2, 0, 209);
			IsActive = new BoolField(this, true, "IsActive", "IsActive", 1, 1, 2);
			Class = new ListReferenceField(this, "", "Class", "ClassRef", 1, 1, 2);
			Sublevel = new IntegerField(this, 0, "Sublevel", "Sublevel", 2, 2, 0);
			CompanyName = new TextField(this, "", "CompanyName", "CompanyName", 1, 1, 2, 41);
			Salutation = new TextField(this, "", "Salutation", "Salutation", 1, 1, 2, 15);
			FirstName = new TextField(this, "", "FirstName", "FirstName", 1, 1, 2, 41);
			MiddleInitial = new TextField(this, "", "MiddleInitial", "MiddleName", 1, 1, 2, 41);
			LastName = new TextField(this, "", "LastName", "LastName", 1, 1, 2, 41);
			BillingAddress = new Address(this, "", "BillingAddress", "BillAddress", 1, 1, 2);
			ShippingAddress = new Address(this, "", "ShippingAddress", "ShipAddress", 1, 1, 2);
			PrintAs = new TextField(this, "", "PrintAs", "PrintAs", 1, 1, 2, 110);
			Phone = new TextField(this, "", "Phone", "Phone", 1, 1, 2, 21);
			AltPhone = new TextField(this, "", "AltPhone", "AltPhone", 1, 1, 2, 21);
			Fax = new TextField(this, "", "Fax", "Fax", 1, 1, 2, 21);
			Email = new TextField(this, "", "Email", "Email", 1, 1, 2, 99);
			Cc = new TextField(this, "", "Cc", "Cc", 1, 1, 2, 1023);
			SeparateContact = new TextField(this, "", "SeparateContact", "Contact", 1, 1, 2, 41);
			AltContactName = new TextField(this, "", "AltContactName", "AltContact", 1, 1, 2, 41);
			AdditionalContactRef = new AdditionalContactList(this, "AdditionalContactRef", "", "AdditionalContactRef", "", 1, 1, 2);
			CustomerType = new ListReferenceField(this, "", "CustomerType", "CustomerTypeRef", 1, 1, 2);
			Terms = new ListReferenceField(this, "", "Terms", "TermsRef", 1, 1, 2);
			SalesRep = new ListReferenceField(this, "", "SalesRep", "SalesRepRef", 1, 1, 2);
			NonInclusiveBalance = new DollarAmount(this, "", "NonInclusiveBalance", "Balance", 2, 2, 2);
			OpeningBalance = new DollarAmount(this, "", "OpeningBalance", "OpenBalance", 1, 2, 2);
			OpeningBalanceDate = new DateField(this, "", "OpeningBalanceDate", "OpenBalanceDate", 1, 2, 2);
			Balance = new DollarAmount(this, "", "Balance", "TotalBalance", 2, 2, 2);
			TaxCode = new ListReferenceField(this, "", "TaxCode", "SalesTaxCodeRef", 1, 1, 2);
			TaxItem = new ListReferenceField(this, "", "TaxItem", "ItemSalesTaxRef", 1, 1, 2);
			ResaleNumber = new TextField(this, "", "ResaleNumber", "ResaleNumber", 1, 1, 2, 15);
			AccountNumber = new TextField(this, "", "AccountNumber", "AccountNumber", 1, 1, 2, 99);
			CreditLimit = new DollarAmount(this, "", "CreditLimit", "CreditLimit", 1, 1, 2);
			PriceLevel = new ListReferenceField(this, "", "PriceLevel", "PriceLevelRef", 1, 1, 2);
			JobStatus = new EnumField(this, 0, "JobStatus", "JobStatus", 1, 1, 2, 6);
			Notes = new TextField(this, "", "Notes", "Notes", 1, 1, 2);
			// Takes no owner or tag arguments; after construction, the only settings applied to it
			// here are SetMinVersion and Lock.
			ExtraData = new CreditCardInfo();
			PreferredPaymentMethod = new ListReferenceField(this, "", "PreferredPaymentMethod", "PreferredPaymentMethodRef", 1, 1, 2);
			JobStartDate = new DateField(this, "", "JobStartDate", "JobStartDate", 1, 1, 2);
			JobProjectedEndDate = new DateField(this, "", "JobProjectedEndDate", "JobProjectedEndDate", 1, 1, 2);
			JobEndDate = new DateField(this, "", "JobEndDate", "JobEndDate", 1, 1, 2);
			JobDescription = new TextField(this, "", "JobDescription", "JobDesc", 1, 1, 2, 99);
			JobType = new ListReferenceField(this, "", "JobType", "JobTypeRef", 1, 1, 2);
			// Must come after the five name fields it receives are created; moving it earlier
			// would pass it null references.
			NameComposite = new StreetAddress(SeparateContact, Salutation, FirstName, MiddleInitial, LastName);
			ShippingAddressBlock = new Address(this, "", "ShippingAddressBlock", "ShipAddressBlock", 2, 2, 2);
			BillingAddressBlock = new Address(this, "", "BillingAddressBlock", "BillAddressBlock", 2, 2, 2);
			SalesTaxCountry = new TextField(this, "", "SalesTaxCountry", "SalesTaxCountry", 1, 1, 2);
			Currency = new ListReferenceField(this, "", "Currency", "CurrencyRef", 1, 1, 2);
			ExternalGUID = new TextField(this, "", "ExternalGUID", "ExternalGUID", 1, 2, 2);
			PreferredDeliveryMethod = new EnumField(this, 0, "PreferredDeliveryMethod", "PreferredDeliveryMethod", 1, 1, 2, 4);
			ShipToAddress = new ShipToAddressList(this, "", "ShipToAddress", "ShipToAddress", "ShipToAddress", 1, 1, 2);
			AdditionalNotes = new AdditionalNoteList(this, "", "AdditionalNotes", "AdditionalNotesRet", "AdditionalNotesRet", 1, 1, 2);
			// Options are numbered from 1; JobStatus gets six and PreferredDeliveryMethod four,
			// matching the last constructor argument of each EnumField.
			JobStatus.SetOption("None", 1);
			JobStatus.SetOption("Pending", 2);
			JobStatus.SetOption("Awarded", 3);
			JobStatus.SetOption("InProgress", 4);
			JobStatus.SetOption("Closed", 5);
			JobStatus.SetOption("NotAwarded", 6);
			PreferredDeliveryMethod.SetOption("None", 1);
			PreferredDeliveryMethod.SetOption("Email", 2);
			PreferredDeliveryMethod.SetOption("Fax", 3);
			PreferredDeliveryMethod.SetOption("Mail", 4);
			// Minimum version strings range from 3.0 to 12.0; Cc, PreferredDeliveryMethod,
			// ShipToAddress, Class and AdditionalContactRef get 12.0 here and again through
			// SetAltVersion below.
			PriceLevel.SetMinVersion("4.0");
			Notes.SetMinVersion("3.0");
			PreferredPaymentMethod.SetMinVersion("3.0");
			ExtraData.SetMinVersion("3.0");
			SalesTaxCountry.SetMinVersion("6.0");
			Currency.SetMinVersion("8.0");
			ExternalGUID.SetMinVersion("8.0");
			Cc.SetMinVersion("12.0");
			PreferredDeliveryMethod.SetMinVersion("12.0");
			ShipToAddress.SetMinVersion("12.0");
			AdditionalNotes.SetMinVersion("12.0");
			Class.SetMinVersion("12.0");
			AdditionalContactRef.SetMinVersion("12.0");
			PriceLevel.Lock();
			Notes.Lock();
			ExtraData.Lock();
			JobStatus.Lock();
			JobStartDate.Lock();
			JobProjectedEndDate.Lock();
			JobEndDate.Lock();
			JobDescription.Lock();
			JobType.Lock();
			AccountNumber.Lock();
			PreferredPaymentMethod.Lock();
			CreditLimit.Lock();
			SalesTaxCountry.Lock();
			TaxItem.Lock();
			TaxCode.Lock();
			SalesRep.Lock();
			CustomerType.Lock();
			SeparateContact.Lock();
			AltContactName.Lock();
			IsActive.Lock();
			Currency.Lock();
			ExternalGUID.Lock();
			PreferredDeliveryMethod.Lock();
			// Starting flagged matches IncludeDeliveryMethod being false after construction;
			// later, SetIncludeDeliveryMethod toggles this flag.
			PreferredDeliveryMethod.Flag();
			Parent.MarkReady();
			PrintAs.Flag();
			// TaxCode gets its own exclude mode string, while TaxItem and PriceLevel share
			// EXCLUDEOLD.
			TaxCode.SetExcludeMode("TaxCodeRef");
			TaxItem.SetExcludeMode("EXCLUDEOLD");
			PriceLevel.SetExcludeMode("EXCLUDEOLD");
			Parent.SetAltVersion("3.0");
			IsActive.SetAltVersion("3.0");
			CustomerType.SetAltVersion("3.0");
			Terms.SetAltVersion("3.0");
			SalesRep.SetAltVersion("3.0");
			TaxCode.SetAltVersion("3.0");
			TaxItem.SetAltVersion("3.0");
			ResaleNumber.SetAltVersion("3.0");
			JobStatus.SetAltVersion("3.0");
			JobStartDate.SetAltVersion("3.0");
			JobProjectedEndDate.SetAltVersion("3.0");
			JobEndDate.SetAltVersion("3.0");
			JobDescription.SetAltVersion("3.0");
			JobType.SetAltVersion("3.0");
			Cc.SetAltVersion("12.0");
			PreferredDeliveryMethod.SetAltVersion("12.0");
			((FieldBase)ShipToAddress).SetAltVersion("12.0");
			Class.SetAltVersion("12.0");
			((FieldBase)AdditionalContactRef).SetAltVersion("12.0");
			// Each field's slot is set by its index, not by the order of these statements; for
			// example, Parent lands in slot 8 and PriceLevel in slot 51.
			base.Fields[0] = Id;
			base.Fields[1] = TimeCreated;
			base.Fields[2] = TimeModified;
			base.Fields[3] = EditSequence;
			base.Fields[4] = CustomerName;
			base.Fields[8] = Parent;
			base.Fields[5] = FullName;
			base.Fields[6] = IsActive;
			base.Fields[7] = Class;
			base.Fields[9] = Sublevel;
			base.Fields[10] = CompanyName;
			base.Fields[11] = Salutation;
			base.Fields[12] = FirstName;
			base.Fields[13] = MiddleInitial;
			base.Fields[14] = LastName;
			base.Fields[15] = BillingAddress;
			base.Fields[16] = ShippingAddress;
			base.Fields[18] = PrintAs;
			base.Fields[19] = Phone;
			base.Fields[20] = AltPhone;
			base.Fields[21] = Fax;
			base.Fields[22] = Email;
			base.Fields[23] = Cc;
			base.Fields[24] = SeparateContact;
			base.Fields[25] = AltContactName;
			base.Fields[26] = AdditionalContactRef;
			base.Fields[27] = CustomerType;
			base.Fields[28] = Terms;
			base.Fields[29] = SalesRep;
			base.Fields[30] = NonInclusiveBalance;
			base.Fields[31] = OpeningBalance;
			base.Fields[32] = OpeningBalanceDate;
			base.Fields[33] = Balance;
			base.Fields[34] = TaxCode;
			base.Fields[35] = TaxItem;
			base.Fields[37] = ResaleNumber;
			base.Fields[38] = AccountNumber;
			base.Fields[39] = CreditLimit;
			base.Fields[51] = PriceLevel;
			base.Fields[43] = JobStartDate;
			base.Fields[42] = JobStatus;
			base.Fields[44] = JobProjectedEndDate;
			base.Fields[45] = JobEndDate;
			base.Fields[46] = JobDescription;
			base.Fields[47] = JobType;
			base.Fields[48] = Notes;
			base.Fields[40] = PreferredPaymentMethod;
			base.Fields[41] = ExtraData;
			base.Fields[54] = ShippingAddressBlock;
			base.Fields[55] = BillingAddressBlock;
			base.Fields[36] = SalesTaxCountry;
			base.Fields[52] = ExternalGUID;
			base.Fields[53] = Currency;
			base.Fields[17] = ShipToAddress;
			base.Fields[49] = AdditionalNotes;
			base.Fields[50] = PreferredDeliveryMethod;
		}
		/// <summary>
		/// Only a session that implements ISessionClient becomes the notifier; any other object,
		/// including null, is ignored without error.
		/// </summary>
		public CustomerRecord(object session, object owner): base(owner)
		{
			if (session is ISessionClient)
			{
				base.Notifier = (ISessionClient) session;
			}
			// ClearFields leaves PreferredDeliveryMethod flagged, and setting
			// IncludeDeliveryMethod to false afterwards gives the same pairing that
			// SetIncludeDeliveryMethod(false) would produce.
			ClearFields();
			IncludeDeliveryMethod = false;
		}
		public CreditCardInfo GetConnectionMode()
		{
			CreditCardInfo value = ExtraData;
			return value;
		}
		public string GetId()
		{
			string value = Id.GetValue();
			return value;
		}
		public string GetCustomerName()
		{
			string value = CustomerName.GetValue();
			return value;
		}
		public bool CheckActive()
		{
			bool value = IsActive.GetValue();
			return value;
		}
		/// <summary>
		/// GetParentId and SetParentId work on the reference's full name, and GetParentName and
		/// SetParentName on its list ID, so each pair round-trips. The same pairing holds for
		/// TaxCode, TaxItem, CustomerType, Terms and SalesRep below.
		/// </summary>
		public string GetParentId()
		{
			string value = Parent.GetFullName();
			return value;
		}
		public string GetParentName()
		{
			string value = Parent.GetListId();
			return value;
		}
		public string GetCompanyName()
		{
			string value = CompanyName.GetValue();
			return value;
		}
		/// <summary>
		/// Returns the Class reference's list ID; the ClassId read in GetContextValue goes through
		/// here, and IsDebugTrace below returns the full name for ClassName.
		/// </summary>
		public string ParseConnectionString()
		{
			string value = Class.GetListId();
			return value;
		}
		public string IsDebugTrace()
		{
			string value = Class.GetFullName();
			return value;
		}
		public void SetCustomerName(string value)
		{
			CustomerName.AssignValue(value);
		}
		public void SetActive(bool value)
		{
			IsActive.SetValue(value);
		}
		public void SetParentId(string value)
		{
			Parent.SetFullName(value);
		}
		public void SetParentName(string value)
		{
			Parent.SetListId(value);
		}
		public void IsCurrentVersionNewer(string value)
		{
			CompanyName.AssignValue(value);
		}
		/// <summary>
		/// BuildGetRequest writes the Class list ID and GetCustomField writes the Class full name;
		/// GetContextValue routes ClassId and ClassName writes to them.
		/// </summary>
		public void BuildGetRequest(string value)
		{
			Class.SetListId(value);
		}
		public void GetCustomField(string value)
		{
			Class.SetFullName(value);
		}
		/// <summary>
		/// Formats the combined contact name from NameComposite. FindFieldIndex below is the
		/// matching write, which passes a raw string to the same composite's ParseRaw.
		/// </summary>
		public string GetConnectionString()
		{
			string value = NameComposite.GetFormattedAddress();
			return value;
		}
		public string GetRootElementName()
		{
			string value = AltContactName.GetValue();
			return value;
		}
		public void FindFieldIndex(string value)
		{
			NameComposite.ParseRaw(value);
		}
		public void SetAltContactName(string value)
		{
			AltContactName.AssignValue(value);
		}
		/// <summary>
		/// Billing and shipping addresses go in and out as XML text; HasXPathResult below is the
		/// billing setter.
		/// </summary>
		public string GetBillingAddressText()
		{
			string value = BillingAddress.GetXmlString();
			return value;
		}
		public string GetShippingAddressText()
		{
			string value = ShippingAddress.GetXmlString();
			return value;
		}
		/// <summary>
		/// ModRequestCloseTag, IsEnforceMaxLength and RejectWebExport return the Phone, AltPhone
		/// and Fax values, respectively.
		/// </summary>
		public string ModRequestCloseTag()
		{
			string value = Phone.GetValue();
			return value;
		}
		public string IsEnforceMaxLength()
		{
			string value = AltPhone.GetValue();
			return value;
		}
		public string RejectWebExport()
		{
			string value = Fax.GetValue();
			return value;
		}
		public string GetEmail()
		{
			string value = Email.GetValue();
			return value;
		}
		public string GetCc()
		{
			string value = Cc.GetValue();
			return value;
		}
		public string GetTaxCodeId()
		{
			string value = TaxCode.GetFullName();
			return value;
		}
		public string GetTaxCodeName()
		{
			string value = TaxCode.GetListId();
			return value;
		}
		public string GetTaxItemId()
		{
			string value = TaxItem.GetFullName();
			return value;
		}
		public string GetTaxItemName()
		{
			string value = TaxItem.GetListId();
			return value;
		}
		public string GetResaleNumber()
		{
			string value = ResaleNumber.GetValue();
			return value;
		}
		/// <summary>
		/// Reads the field mapped to the TotalBalance element, not the one mapped to Balance.
		/// </summary>
		public string GetTotalBalance()
		{
			string value = Balance.GetValue();
			return value;
		}
		public string GetCreditLimit()
		{
			string value = CreditLimit.GetValue();
			return value;
		}
		public string GetAccountNumber()
		{
			string value = AccountNumber.GetValue();
			return value;
		}
		public string GetCustomerTypeId()
		{
			string value = CustomerType.GetFullName();
			return value;
		}
		public string GetCustomerTypeName()
		{
			string value = CustomerType.GetListId();
			return value;
		}
		public string GetTermsId()
		{
			string value = Terms.GetFullName();
			return value;
		}
		public string GetTermsName()
		{
			string value = Terms.GetListId();
			return value;
		}
		public string GetSalesRepId()
		{
			string value = SalesRep.GetFullName();
			return value;
		}
		public string GetSalesRepName()
		{
			string value = SalesRep.GetListId();
			return value;
		}
		public string GetNotes()
		{
			string value = Notes.GetValue();
			return value;
		}
		public string GetPreferredDeliveryMethod()
		{
			string value = PreferredDeliveryMethod.GetValueSafe();
			return value;
		}
		public int GetShipToAddressCount()
		{
			int value = ShipToAddress.GetCount();
			return value;
		}
		/// <summary>
		/// The index is checked before the cast, so -1, or an index one past the last item, returns
		/// an empty string instead of throwing. Otherwise the text is the string returned by
		/// IsReady on the stored Address.
		/// </summary>
		public string GetShipToAddress(int index)
		{
			Address address;
			string value;
			if ((index >= 0) && (index < ShipToAddress.GetItems().ig()))
			{
				address = (Address) ShipToAddress.GetItems().F(index);
				value = address.IsReady();
			}
			else
			{
				value = "";
			}
			return value;
		}
		public int GetAdditionalNotesCount()
		{
			int value = AdditionalNotes.GetCount();
			return value;
		}
		/// <summary>
		/// Follows the same bounds rule as GetShipToAddress: an out-of-range index yields an empty
		/// string.
		/// </summary>
		public string GetAdditionalNote(int index)
		{
			AdditionalNote note;
			string value;
			if ((index >= 0) && (index < AdditionalNotes.GetItems().ig()))
			{
				note = (AdditionalNote) AdditionalNotes.GetItems().F(index);
				value = note.GetText();
			}
			else
			{
				value = "";
			}
			return value;
		}
		public int GetAdditionalContactRefCount()
		{
			int value = AdditionalContactRef.GetItems();
			return value;
		}
		/// <summary>
		/// These getters pass the index through with no range check of their own; the contact
		/// branches of GetContextValue check that 0 &lt;= index &lt; count before calling them.
		/// </summary>
		public string GetAdditionalContactRefName(int index)
		{
			string value = AdditionalContactRef.GetContactNameAt(index);
			return value;
		}
		public string GetAdditionalContactRefValue(int index)
		{
			string value = AdditionalContactRef.GetContactValueAt(index);
			return value;
		}
		public void HasXPathResult(string value)
		{
			BillingAddress.SetXmlValue(value);
		}
		public void SetShippingAddress(string value)
		{
			ShippingAddress.SetXmlValue(value);
		}
		public void SetPhone(string value)
		{
			Phone.AssignValue(value);
		}
		public void SetAltPhone(string value)
		{
			AltPhone.AssignValue(value);
		}
		public void SetFax(string value)
		{
			Fax.AssignValue(value);
		}
		public void SetEmail(string value)
		{
			Email.AssignValue(value);
		}
		public void SetCc(string value)
		{
			Cc.AssignValue(value);
		}
		public void SetTaxCodeId(string value)
		{
			TaxCode.SetFullName(value);
		}
		public void SetTaxCodeName(string value)
		{
			TaxCode.SetListId(value);
		}
		public void SetTaxItemId(string value)
		{
			TaxItem.SetFullName(value);
		}
		public void SetTaxItemName(string value)
		{
			TaxItem.SetListId(value);
		}
		public void SetResaleNumber(string value)
		{
			ResaleNumber.AssignValue(value);
		}
		public void SetCreditLimit(string value)
		{
			CreditLimit.SetAmount(value);
		}
		public void SetAccountNumber(string value)
		{
			AccountNumber.AssignValue(value);
		}
		public void SetCustomerTypeId(string value)
		{
			CustomerType.SetFullName(value);
		}
		public void SetCustomerTypeName(string value)
		{
			CustomerType.SetListId(value);
		}
		public void SetTermsId(string value)
		{
			Terms.SetFullName(value);
		}
		public void SetTermsName(string value)
		{
			Terms.SetListId(value);
		}
		public void SetSalesRepId(string value)
		{
			SalesRep.SetFullName(value);
		}
		public void SetSalesRepName(string value)
		{
			SalesRep.SetListId(value);
		}
		public void SetNotes(string value)
		{
			Notes.AssignValue(value);
		}
		public void SetPreferredDeliveryMethod(string value)
		{
			PreferredDeliveryMethod.SetValue(value);
		}
		/// <summary>
		/// When writing entries, set the count first, because SetShipToAddress ignores any index
		/// that is not below the current count.
		/// </summary>
		public void SetShipToAddressCount(int count)
		{
			ShipToAddress.SetCount(count);
		}
		/// <summary>
		/// An out-of-range index is ignored silently; with a count of 2, index 2 loads nothing. For
		/// a valid index, the existing Address is reloaded through LoadFromXml.
		/// </summary>
		public void SetShipToAddress(int index, string value)
		{
			Address address;
			if ((index >= 0) && (index < ShipToAddress.GetCount()))
			{
				address = (Address) ShipToAddress.GetItems().F(index);
				address.LoadFromXml(value);
			}
		}
		public void SetAdditionalNotesCount(int count)
		{
			AdditionalNotes.SetCount(count);
		}
		/// <summary>
		/// Ignores an out-of-range index; for a valid one it stores the text with SetCachedValue,
		/// then calls SetSkipped(true) on the same note.
		/// </summary>
		public void SetAdditionalNote(int index, string value)
		{
			AdditionalNote note;
			if ((index >= 0) && (index < AdditionalNotes.GetCount()))
			{
				note = (AdditionalNote) AdditionalNotes.GetItems().F(index);
				note.SetCachedValue(value);
				note.SetSkipped(true);
			}
		}
		public void SetAdditionalContactRefCount(int count)
		{
			AdditionalContactRef.SetCount(count);
		}
		public void NotifyWarning(int index, string value)
		{
			AdditionalContactRef.SetContactNameAt(index, value);
		}
		public void SetAdditionalContactRefValue(int index, string value)
		{
			AdditionalContactRef.SetContactValueAt(index, value);
		}
		/// <summary>
		/// Passing true clears the flag on PreferredDeliveryMethod and passing false sets it; this
		/// method is what keeps the bool and the flag in step.
		/// </summary>
		public void SetIncludeDeliveryMethod(bool value)
		{
			IncludeDeliveryMethod = value;
			if (IncludeDeliveryMethod)
			{
				PreferredDeliveryMethod.ClearFlag();
			}
			else
			{
				PreferredDeliveryMethod.Flag();
			}
		}
		public bool GetIncludeDeliveryMethod()
		{
			bool value = IncludeDeliveryMethod;
			return value;
		}
		/// <summary>
		/// Only index -1 is defined, and it applies mode to NameComposite through SetAll. Any other
		/// index throws QuickBooksException 902 with the index in the message; for example, index 3
		/// gives "Invalid field index 3".
		/// </summary>
		protected internal override void SetFieldByIndex(int index, int mode)
		{
			if (index == -1)
			{
				NameComposite.SetAll(mode);
			}
			else
			{
				throw new QuickBooksException(902, "Invalid field index " + index);
			}
		}
		/// <summary>
		/// Runs after a document has been parsed, letting each list field read its items from the
		/// same codec in this order: ship-to addresses, notes, then contact references.
		/// </summary>
		protected internal override void OnDocumentParsed(XmlTextCodec codec)
		{
			ShipToAddress.ReadItems(codec);
			AdditionalNotes.ReadItems(codec);
			AdditionalContactRef.ReadItems(codec);
		}
		/// <summary>
		/// Counterpart of SetFieldByIndex: -1 gives the name ContactName, and any other index
		/// returns Unknown instead of throwing.
		/// </summary>
		protected internal override string GetFieldByIndex(int index)
		{
			string name;
			if (index == -1)
			{
				name = "ContactName";
			}
			else
			{
				name = "Unknown";
			}
			return name;
		}
		/// <summary>
		/// Each branch is entered when request.v accepts its name, and the first match wins. Within
		/// a branch, if request.D() is true the current value is returned as a string; otherwise
		/// the value from the request is stored and an empty string is returned.
		/// </summary>
		protected internal override string GetContextValue(QueryRequest2 request)
		{
			int index;
			string value;
			if (request.v("PrintAs"))
			{
				if (request.D())
				{
					value = PrintAs.GetValue();
				}
				else
				{
					PrintAs.AssignValue(request.W());
					value = "";
				}
			}
			else if (request.v("PreferredDeliveryMethod"))
			{
				if (request.D())
				{
					value = GetPreferredDeliveryMethod();
				}
				else
				{
					SetPreferredDeliveryMethod(request.W());
					value = "";
				}
			}
			else if (request.v("ShipToAddressCount"))
			{
				if (request.D())
				{
					// Counts are turned into strings by concatenation, so a count of 3 returns
					// "3"; writes take their value from request.R().
					value = "" + GetShipToAddressCount();
				}
				else
				{
					SetShipToAddressCount(request.R());
					value = "";
				}
			}
			else if (request.v("ShipToAddressAggregate"))
			{
				// The index is read before the D() test, so a read and a write both address the
				// same entry.
				index = request.a();
				if (request.D())
				{
					value = GetShipToAddress(index);
				}
				else
				{
					SetShipToAddress(index, request.W());
					value = "";
				}
			}
			else if (request.v("AdditionalNotesCount"))
			{
				if (request.D())
				{
					value = "" + GetAdditionalNotesCount();
				}
				else
				{
					SetAdditionalNotesCount(request.R());
					value = "";
				}
			}
			else if (request.v("AdditionalNotesAggregate"))
			{
				index = request.a();
				if (request.D())
				{
					value = GetAdditionalNote(index);
				}
				else
				{
					SetAdditionalNote(index, request.W());
					value = "";
				}
			}
			else if (request.v("Cc"))
			{
				if (request.D())
				{
					value = GetCc();
				}
				else
				{
					SetCc(request.W());
					value = "";
				}
			}
			else if (request.v("IncludePreferredDeliveryMethod"))
			{
				if (request.D())
				{
					// Concatenating a bool gives "True" or "False" with a capital first letter;
					// writes take request.K() and also toggle the field flag through
					// SetIncludeDeliveryMethod.
					value = "" + GetIncludeDeliveryMethod();
				}
				else
				{
					SetIncludeDeliveryMethod(request.K());
					value = "";
				}
			}
			else if (request.v("ClassId"))
			{
				if (request.D())
				{
					value = ParseConnectionString();
				}
				else
				{
					BuildGetRequest(request.W());
					value = "";
				}
			}
			else if (request.v("ClassName"))
			{
				if (request.D())
				{
					value = IsDebugTrace();
				}
				else
				{
					GetCustomField(request.W());
					value = "";
				}
			}
			else if (request.v("AdditionalContactRefCount"))
			{
				if (request.D())
				{
					value = "" + GetAdditionalContactRefCount();
				}
				else
				{
					SetAdditionalContactRefCount(request.R());
					value = "";
				}
			}
			else if (request.v("AdditionalContactRefContactName"))
			{
				// The contact branches check the index here, before reading or writing; an
				// out-of-range index returns an empty string, and a write at that index is
				// dropped.
				index = request.a();
				if ((index >= 0) && (index < GetAdditionalContactRefCount()))
				{
					if (request.D())
					{
						value = GetAdditionalContactRefName(index);
					}
					else
					{
						NotifyWarning(index, request.W());
						value = "";
					}
				}
				else
				{
					value = "";
				}
			}
			else if (request.v("AdditionalContactRefContactValue"))
			{
				index = request.a();
				if ((index >= 0) && (index < GetAdditionalContactRefCount()))
				{
					if (request.D())
					{
						value = GetAdditionalContactRefValue(index);
					}
					else
					{
						SetAdditionalContactRefValue(index, request.W());
						value = "";
					}
				}
				else
				{
					value = "";
				}
			}
			else
			{
				// Any property name not matched above is passed to the base class.
				value = base.GetContextValue(request);
			}
			return value;
		}
	}
}
