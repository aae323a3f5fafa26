using System;

namespace QuickBooksRequests
{
	/// <summary>
	///   Summary description for Employee.
	/// </summary>
	internal sealed class Employee : ListQueryBase
	{
		#region Define field definition objects
		/// <summary>Identifies the employee (assigned by QuickBooks).</summary>
		internal TextField Id;

		/// <summary>Determines if the employee is active.</summary>
		internal BoolField IsActive;

		/// <summary>Combines the name fields of the employee.</summary>
		internal StreetAddress NameParts;

		/// <summary>The employee's address.</summary>
		internal Address Address;

		internal TextField Phone;
		internal TextField Mobile;
		internal TextField Pager;
		internal TextField PagerPin;
		internal TextField AltPhone;
		internal TextField Fax;
		internal TextField Email;
		internal TextField Ssn;
		internal EnumField EmployeeType;
		internal EnumField Gender;
		internal DateField HiredDate;
		internal DateField ReleasedDate;
		internal DateField BirthDate;
		internal TextField AccountNumber;
		internal TextField TimeCreated;
		internal TextField TimeModified;
		internal TextField EditSequence;
		internal TextField EmployeeName;
		internal TextField Salutation;
		internal TextField FirstName;
		internal TextField MiddleName;
		internal TextField LastName;
		internal TextField PrintAs;
		internal TextField Notes;
		internal TextField JobTitle;
		internal PayrollInfo PayrollInfo;
		internal ListReferenceField BillingRate;
		#endregion


		/// <summary>Returns the the object name.</summary>
		/// <returns>The object name.</returns>
		internal override string ElementName()
		{
			string result = "Employee";
			return result;
		}

		/// <summary>Initializes the fields of this object.</summary>
		/// <returns />
		protected internal override void ClearFields()
		{
			// The array length and FieldCount must both equal the number of Fields assignments
			// below (0 through 29). Adding a field means raising both and assigning the new slot.
			Fields = new FieldBase[30];
			FieldCount = 30;

			Id						= new TextField((object)this ,"", "Id", "ListID", 2, 0, 2);
			TimeCreated				= new TextField((object)this ,"", "TimeCreated", "TimeCreated", 2, 2, 0);
			TimeModified			= new TextField((object)this ,"", "TimeModified", "TimeModified", 2, 2, 0);
			EditSequence			= new TextField((object)this ,"", "EditSequence", "EditSequence", 2, 0, 2, 16);
			EmployeeName			= new TextField((object)this ,"", "EmployeeName", "Name", 2, 2, 0, 41);
			IsActive				= new BoolField(this ,true,  "IsActive", "IsActive", 1, 1, 2);
			Salutation				= new TextField((object)this ,"", "Salutation", "Salutation", 1, 1, 2, 15);
			FirstName				= new TextField((object)this ,"", "FirstName", "FirstName", 1, 1, 2, 25);
			MiddleName				= new TextField((object)this ,"", "MiddleInitial", "MiddleName", 1, 1, 2, 5);
			LastName				= new TextField((object)this ,"", "LastName", "LastName", 1, 1, 2, 25);
			JobTitle				= new TextField((object)this ,"", "JobTitle", "JobTitle", 1, 1, 2);
			Address					= new Address((object)this ,"", "Address", "EmployeeAddress", 1, 1, 2);
			PrintAs					= new TextField((object)this ,"", "PrintAs", "PrintAs", 1, 1, 2, 41);
			Phone					= new TextField((object)this ,"", "Phone", "Phone", 1, 1, 2, 21);
			Mobile					= new TextField((object)this ,"", "Mobile", "Mobile", 1, 1, 2, 21);
			Pager					= new TextField((object)this ,"", "Pager", "Pager", 1, 1, 2, 21);
			PagerPin				= new TextField((object)this ,"", "PagerPIN", "PagerPIN", 1, 1, 2, 10);
			AltPhone				= new TextField((object)this ,"", "AltPhone", "AltPhone", 1, 1, 2, 21);
			Fax						= new TextField((object)this ,"", "Fax", "Fax", 1, 1, 2, 21);
			Ssn						= new TextField((object)this ,"", "SSN", "SSN", 1, 2, 2, 15);
			Email					= new TextField((object)this ,"", "Email", "Email", 1, 1, 2, 99);
			EmployeeType			= new EnumField(this ,0, "EmployeeType", "EmployeeType", 1, 2, 2, 4);
			Gender					= new EnumField(this ,0, "Gender", "Gender", 1, 2, 2, 2);
			HiredDate				= new DateField((object)this ,"", "HiredDate", "HiredDate", 1, 1, 2);
			ReleasedDate			= new DateField((object)this ,"", "ReleasedDate", "ReleasedDate", 1, 2, 2);
			BirthDate				= new DateField((object)this ,"", "BirthDate", "BirthDate", 1, 1, 2);
			AccountNumber			= new TextField((object)this ,"", "AccountNumber", "AccountNumber", 1, 1, 2, 99);
			// NameParts wraps the five name fields created above, so it must be built after them.
			// Reordering would pass it null fields.
			NameParts = new StreetAddress(EmployeeName, Salutation, FirstName, MiddleName, LastName);
			Notes					= new TextField((object)this ,"", "Notes", "Notes", 1, 1, 2);
			PayrollInfo				= new PayrollInfo(this, "PayrollInfo", "EmployeePayrollInfo", 1, 1, 2);
			BillingRate				= new ListReferenceField(this, "", "BillingRate", "BillingRateRef", 1, 1, 2);

			// These version limits are applied after construction, so they take effect only once
			// every field already exists.
			IsActive.SetAltVersion("3.0");
			HiredDate.SetAltVersion("5.0");
			HiredDate.SetForceOutput(false);
			Address.SetIsEmployee(true);
			Mobile.SetMinVersion("2.1");
			Pager.SetMinVersion("2.1");
			PagerPin.SetMinVersion("2.1");
			Fax.SetMinVersion("2.1");
			BirthDate.SetMinVersion("2.0");
			BillingRate.SetMinVersion("6.0");
			JobTitle.SetMinVersion("12.0");

			Ssn.SetExcludeMode("SIN");
			Ssn.SetOverrideName("NiNumber");
			Gender.SetOverrideName("Sex");

			// EmployeeType registers only 1 to 4 and Gender only 1 and 2. No name is registered
			// for 0, the initial value of both.
			EmployeeType.SetOption("Regular", 1);
			EmployeeType.SetOption("Officer", 2);
			EmployeeType.SetOption("Statutory", 3);
			EmployeeType.SetOption("Owner", 4);

			Gender.SetOption("Male", 1);
			Gender.SetOption("Female", 2);

			// The index order here is the order the fields are stored in. Every slot up to
			// FieldCount must be filled, or a null entry is left in the array.
			Fields[0]					= Id;
			Fields[1]					= TimeCreated;
			Fields[2]					= TimeModified;
			Fields[3]					= EditSequence;
			Fields[4]					= EmployeeName;
			Fields[5]					= IsActive;
			Fields[6]					= Salutation;
			Fields[7]					= FirstName;
			Fields[8]					= MiddleName;
			Fields[9]					= LastName;
			Fields[10]					= JobTitle;
			Fields[11]					= Address;
			Fields[12]					= PrintAs;
			Fields[13]					= Phone;
			Fields[14]					= Mobile;
			Fields[15]					= Pager;
			Fields[16]					= PagerPin;
			Fields[17]					= AltPhone;
			Fields[18]					= Fax;
			Fields[19]					= Ssn;
			Fields[20]					= Email;
			Fields[21]					= EmployeeType;
			Fields[22]					= Gender;
			Fields[23]					= HiredDate;
			Fields[24]					= ReleasedDate;
			Fields[25]					= BirthDate;
			Fields[26]					= AccountNumber;
			Fields[27]					= Notes;
			Fields[28]					= BillingRate;
			Fields[29]					= PayrollInfo;
		}

		/// <summary>Constructor that takes parent and root objects</summary>
		/// <param name="objParent">the parent object.</param>
		/// <param name="objRoot">the root object.</param>
		public Employee(object objParent, object objRoot) : base(objRoot)
		{
			// Notifier is set only when the parent is an EmployeeData; any other parent leaves it
			// as the base constructor set it.
			if (objParent is EmployeeData)
			{
				Notifier = (EmployeeData)objParent;
			}
	
			// The fields are null until this runs, so nothing may touch them before this call.
			ClearFields();
		}
		#region Getter methods for Properties

		/// <summary>Get the ListID part of the Employee value.</summary>
		/// <returns>ListID value</returns>
		public string GetMessageFooter()
		{
			string strReturn = Id.GetValue();
			return strReturn;
		}

		/// <summary>Get the IsActive flag of the Employee value</summary>
		/// <returns>IsActive value</returns>
		public bool GetIsActive()
		{
			bool strReturn = IsActive.GetValue();
			return strReturn;
		}

		/// <summary>Set the IsActive flag of the Employee value</summary>
		/// <param name="boIn">IsActive value</param>
		/// <returns />
		public void SetDebugTrace(bool boIn)
		{
			IsActive.SetValue(boIn);
		}

		/// <summary>Get the Notes value</summary>
		/// <returns>Notes value</returns>
		public string AddRequestOpenTag()
		{
			string strReturn = Notes.GetValue();
			return strReturn;
		}

		/// <summary>Get the concatenated name part of the Employee value.</summary>
		/// <returns>Employee.EmployeeName value</returns>
		public string GetConnectionMode()
		{
			// The name is read from the combined name parts, not from EmployeeName alone.
			string strReturn = (this.NameParts.GetFormattedAddress());
			return strReturn;
		}

		/// <summary>Get the JobTitle value</summary>
		/// <returns>JobTitle value</returns>
		public string GetRootElementName()
		{
			string strReturn = JobTitle.GetValue();
			return strReturn;
		}

		/// <summary>Get the Address value</summary>
		/// <returns>Address value</returns>
		public string IsInternationalCountry()
		{
			string strReturn = Address.GetXmlString();
			return strReturn;
		}

		/// <summary>Get the Phone value</summary>
		/// <returns>Phone value</returns>
		public string GetQbxmlVersion()
		{
			string strReturn = Phone.GetValue();
			return strReturn;
		}

		/// <summary>Get the AltPhone value</summary>
		/// <returns>AltPhone value</returns>
		public string GetMessageSetId()
		{
			string strReturn = AltPhone.GetValue();
			return strReturn;
		}

		/// <summary>Get the SSN value</summary>
		/// <returns>SSN value</returns>
		public string HasQboeCredentials()
		{
			string strReturn = Ssn.GetValue();
			return strReturn;
		}

		/// <summary>Get the Email value</summary>
		/// <returns>Email value</returns>
		public string RejectWebExport()
		{
			string strReturn = Email.GetValue();
			return strReturn;
		}

		/// <summary>Get the EmployeeType value</summary>
		/// <returns>EmployeeType value</returns>
		public int GetEmployeeType()
		{
			int intReturn = EmployeeType.uY();
			return intReturn;
		}

		/// <summary>Get the Gender value</summary>
		/// <returns>Gender value</returns>
		public int GetGender()
		{
			int intReturn = Gender.uY();
			return intReturn;
		}

		/// <summary>Get the HiredDate value</summary>
		/// <returns>HiredDate value</returns>
		public string GetHiredDate()
		{
			string strReturn = HiredDate.GetValue();
			return strReturn;
		}

		/// <summary>Get the ReleasedDate value</summary>
		/// <returns>ReleasedDate value</returns>
		public string GetReleasedDate()
		{
			string strReturn = ReleasedDate.GetValue();
			return strReturn;
		}

		/// <summary>Get the AccountNumber value</summary>
		/// <returns>AccountNumber value</returns>
		public string GetAccountNumber()
		{
			string strReturn = AccountNumber.GetValue();
			return strReturn;
		}
		#endregion

		#region Setter methods for Properties or Collections

		/// <summary>Set the Notes value</summary>
		/// <param name="strIn">Notes value</param>
		/// <returns />
		public void FindFieldIndex(string strIn)
		{
			Notes.SetValue3(strIn);
		}

		/// <summary>Set the EmployeeName value</summary>
		/// <param name="strIn">EmployeeName value</param>
		/// <returns />
		public void SetName(string strIn)
		{
			// The raw string is split across the name parts rather than stored whole in
			// EmployeeName.
			this.NameParts.ParseRaw(strIn);
		}

		/// <summary>Set the JobTitle value</summary>
		/// <param name="strIn">JobTitle value</param>
		/// <returns />
		public void LoadCertificateFile(string strIn)
		{
			JobTitle.AssignValue(strIn);
		}

		/// <summary>Set the Address value</summary>
		/// <param name="strIn">Address value</param>
		/// <returns />
		public void SetAddress(string strIn)
		{
			Address.SetXmlValue(strIn);
		}

		/// <summary>Set the Phone value</summary>
		/// <param name="strIn">Phone value</param>
		/// <returns />
		public void IsVersionAtLeast(string strIn)
		{
			Phone.AssignValue(strIn);
		}

		/// <summary>Set the AltPhone value</summary>
		/// <param name="strIn">AltPhone value</param>
		/// <returns />
		public void SetAltPhone(string strIn)
		{
			AltPhone.AssignValue(strIn);
		}

		/// <summary>Set the SSN value</summary>
		/// <param name="strIn">SSN value</param>
		/// <returns />
		public void ParseDataExt(string strIn)
		{
			Ssn.AssignValue(strIn);
		}

		/// <summary>Set the Email value</summary>
		/// <param name="strIn">Email value</param>
		/// <returns />
		public void SetEmail(string strIn)
		{
			Email.AssignValue(strIn);
		}

		/// <summary>Set the EmployeeType value</summary>
		/// <param name="iEmployeeType">EmployeeType value</param>
		/// <returns />
		public void SetEmployeeType(int iEmployeeType)
		{
			EmployeeType.SetIntValue(iEmployeeType);
		}

		/// <summary>Set the Gender value</summary>
		/// <param name="iGender">Gender value</param>
		/// <returns />
		public void SetGender(int iGender)
		{
			Gender.SetIntValue(iGender);
		}

		/// <summary>Set the HiredDate value</summary>
		/// <param name="strIn">HiredDate value</param>
		/// <returns />
		public void SetHiredDate(string strIn)
		{
			HiredDate.AssignValue(strIn);
		}

		/// <summary>Set the ReleasedDate value</summary>
		/// <param name="strIn">ReleasedDate value</param>
		/// <returns />
		public void SetReleasedDate(string strIn)
		{
			ReleasedDate.AssignValue(strIn);
		}

		/// <summary>Set the AccountNumber value</summary>
		/// <param name="strIn">AccountNumber value</param>
		/// <returns />
		public void SetAccountNumber(string strIn)
		{
			AccountNumber.AssignValue(strIn);
		}
		#endregion

		#region Restricted Methods
		/// <summary>Get the PayPeriod value</summary>
		/// <returns></returns>
		public int GetPayPeriod()
		{
			int intReturn = PayrollInfo.GetPayPeriod();
			return intReturn;
		}


		/// <summary>Get the PayrollClass ListId</summary>
		/// <returns></returns>
		public string GetPayrollClassId()
		{
			string strReturn = PayrollInfo.GetClassId();
			return strReturn;
		}

		/// <summary>Get the PayrollClass FullName</summary>
		/// <returns></returns>
		public string GetPayrollClassName()
		{
			string strReturn = PayrollInfo.GetFlags();
			return strReturn;
		}

		/// <summary>Get the UseTimeDataToCreatePaychecks value</summary>
		/// <returns></returns>
		public int GetUseTimeData()
		{
			int intReturn = PayrollInfo.IsLocked();
			return intReturn;
		}

		/// <summary>Set the PayPeriod value</summary>
		/// <param name="intIn">The pay period.</param>
		public void SetPayPeriod(int intIn)
		{
			PayrollInfo.SetPayPeriod(intIn);
		}

		/// <summary>Set the ClassRef's ListId value</summary>
		/// <param name="strIn">The List Id.</param>
		public void SetPayrollClassId(string strIn)
		{
			PayrollInfo.SetClassId(strIn);
		}

		/// <summary>Set the ClassRef's FullName value</summary>
		/// <param name="strIn">The full name.</param>
		public void SetPayrollClassName(string strIn)
		{
			PayrollInfo.SetClassName(strIn);
		}

		/// <summary>Set the UseTimeDataToCreatePaychecks flag value</summary>
		/// <param name="intIn">0-NotSet, 1-UseTimeData, 2-DoNotUseTimeData</param>
		public void SetUseTimeData(int intIn)
		{
			PayrollInfo.SetUseTimeData(intIn);
		}

		/// <summary>Get the lines collection (A/R)</summary>
		/// <returns>the lines</returns>
		public ConnectionList GetEarnings()
		{
			ConnectionList tempColl = PayrollInfo.Lock();
			return tempColl;
		}

		/// <summary>Get the HoursBased Sick collection</summary>
		/// <returns>Sick</returns>
		public HoursBalance GetSickHours()
		{
			HoursBalance tempSick = PayrollInfo.SickHours;
			return tempSick;
		}

		/// <summary>Get the HoursBased Vacation collection</summary>
		/// <returns>Vacation</returns>
		public HoursBalance GetVacationHours()
		{
			HoursBalance tempVac = PayrollInfo.VacationHours;
			return tempVac;
		}


		/// <summary>Method called by Filter class and XML generation routines when they check whether a field value should be ignored there.</summary>
		/// <param name="objQBXMLFilter">QBXML Filter.</param>
		/// <returns>Result of the value converting operation.</returns>
		protected internal override string GetContextValue(QueryRequest2 objQBXMLFilter)
		{
			// When D() is false the filter carries a value to set, and the method returns an empty
			// string. Otherwise it reads the current value back as "True" or "False".
			if (objQBXMLFilter.v("ClearEarningsFlag"))
			{
				if (!objQBXMLFilter.D())
				{
					PayrollInfo.ClearEarningsItems(objQBXMLFilter.K());
					return "";
				}
				else
				{
					return (PayrollInfo.ParentHasUpdate()? "True" : "False");
				}
			}
			else if (objQBXMLFilter.v("JobTitle"))
			{
				// JobTitle is handled here as well as through its own setter, so the filter path
				// and the setter write the same field.
				if (!objQBXMLFilter.D())
				{
					LoadCertificateFile(objQBXMLFilter.W());
					return "";
				}
				else
				{
					return GetRootElementName();
				}
			}
			else
			{
				return base.GetContextValue(objQBXMLFilter);
			}
		}

		/// <summary>Checks that an employee name has been given.</summary>
		/// <param name="intIndex">The index passed by the caller; the check runs for 0 only.</param>
		protected internal override void OnBeforeFieldPass(int intIndex)
		{
			// The check runs only for index 0. An employee name counts as given if EmployeeName or
			// any one of the four name parts has a value. For example, only a LastName passes,
			// while nothing at all throws error 201.
			if (intIndex == 0)
			{
				if (!EmployeeName.HasValue())
				{
					if (!(Salutation.HasValue() || FirstName.HasValue() || MiddleName.HasValue() || LastName.HasValue()))
					{
						throw new QuickBooksException(201, "You must specify an employee name.");
					}
				}
			}
		}

		/// <summary>This is an internal virtual method that we need due to differences between Multi-Name-Val components.
		/// This method is called when we need to insert a new element to the collection.  The SparseCount and TotalElementCount
		/// are updated after this is called to reflect the new sparse and total counts of the collection.
		/// </summary>
		/// <param name="intIndex"> -1 by default.</param>
		/// <param name="intInternalIndex">The index in the sparse array.</param>
		protected internal override void SetFieldByIndex(int intIndex, int intInternalIndex)
		{
			// Only -1 is accepted here; it forwards the internal index to the name parts. Any
			// other index throws error 902.
			if (intIndex == -1)
			{
				NameParts.SetAll(intInternalIndex);
			}
			else
			{
				throw new QuickBooksException(902, "Invalid field index " + intIndex);
			}
		}

		/// <summary>This is an internal method that we need due to differences between Multi-Name-Val components</summary>
		/// <param name="intFieldIndex">The index of the field.</param>
		/// <returns>Result of the error convert operation.</returns>
		protected internal override string GetFieldByIndex(int intFieldIndex)
		{
			// Only -1 has a field name. Every other index, including 0, gives "Unknown" rather
			// than throwing.
			switch (intFieldIndex)
			{
				case -1:
				{
					return "Name";
				}
			}
			return "Unknown";
		}

		/// <summary>This is an internal method that we need due to differences between Multi-Name-Val components</summary>
		/// <param name="strFieldName">Name of the field.</param>
		/// <returns>Result of the field name validation.</returns>
		internal override string NormalizeName(string strFieldName)
		{
			string strReturnValue = strFieldName;
			return strReturnValue;
		}

		/// <summary>This is an internal virtual method to return the value of an element at particular element index</summary>
		/// <param name="intIndex">Index of the field</param>
		/// <returns>The value of the object at the specified index.</returns>
		protected internal override string BuildRequestBody(int intIndex)
		{
			// The short-form flag is reset from the credentials on every call, before the base
			// builds the body, so each body uses the current mode.
			Address.SetIsShortForm(base.HasQboeCredentials());
			string strReturnValue = base.BuildRequestBody(intIndex);

			return strReturnValue;
		}
		#endregion
	}
	/// <summary>
	/// Clone uses MemberwiseClone, a shallow copy. A clone shares the same PayrollItemWageRef, Rate
	/// and RatePercent objects as the original, so setting a value on one changes both.
	/// </summary>
	internal sealed class Earnings: AddModField, System.ICloneable
	{
		#region Define field definition objects

        /// <summary>Identifies the Payroll earnings item (assigned by Earnings).</summary>
		internal ListReferenceField PayrollItemWageRef;

		/// <summary>The hourly rate.</summary>
		internal FloatField Rate;

		/// <summary>The percentage of wages.</summary>
		internal FloatField RatePercent;

		#endregion

		/// <summary>Flag indicator.</summary>
		internal bool IsModified = false;

		#region Public Methods

		/// <summary>Default constructor.</summary>
		public Earnings()
		{
			Initialize("Earnings", 1, 1, 2);
		}

		/// <summary>Constructor that assigns a value.</summary>
		/// <param name="strIn">A value.</param>
		public Earnings(string strIn)
		{
			// Initialize must run before SetValue, so the value is parsed into an object that has
			// already been set up.
			Initialize("Earnings", 1, 1, 2);
			SetValue(strIn);
		}

		/// <summary>Clones the object.</summary>
		/// <returns>The result of the clone operation.</returns>
		public object Clone()
		{
			object result = MemberwiseClone();
			return result;
		}

		/// <summary>Returns the tag.</summary>
		/// <returns>A tag.</returns>
		public override string GetElementPrefix()
		{
			string result = "Earnings";
			return result;
		}

		/// <summary>Returns the beginning tag.</summary>
		/// <returns>A beginning tag.</returns>
		public override string OpenTag()
		{
			string result = "<Earnings>";
			return result;
		}

		/// <summary>Returns the ending tag.</summary>
		/// <returns>An ending tag.</returns>
		public override string CloseTag()
		{
			string result = "</Earnings>";
			return result;
		}

		/// <summary>Returns the beginning tag.</summary>
		/// <returns>A beginning tag.</returns>
		public override string ModOpenTag()
		{
			string result = OpenTag();
			return result;
		}

		/// <summary>Returns an ending tag.</summary>
		/// <returns>An ending tag.</returns>
		public override string ModCloseTag()
		{
			string result = CloseTag();
			return result;
		}

		#endregion
		#region Setter methods

		/// <summary>
		/// Sets the FullName part of the Payroll Item Wage reference.
		/// </summary>
		/// <param name="strIn">The new FullName value.</param>
		public void SetPayrollItemWageId(string strIn)
		{
			PayrollItemWageRef.SetFullName(strIn);
		}

		/// <summary>
		/// Sets the ListID part of the Payroll Item Wage reference.
		/// </summary>
		/// <param name="strIn">The new ListID value.</param>
		public void SetAltVersion(string strIn)
		{
			PayrollItemWageRef.SetListId(strIn);
		}

		/// <summary>Sets the Rate value.</summary>
		/// <param name="strIn">The new Rate value.</param>
		public void SetExcludeMode(string strIn)
		{
			// Rate and RatePercent exclude each other: setting one clears the other to "". For
			// example, SetRatePercent("10") after a rate was set leaves only RatePercent holding a
			// value.
			RatePercent.SetValue4("");
			Rate.SetValue4(strIn);
		}

		/// <summary>Sets the RatePercent value.</summary>
		/// <param name="strIn">The new RatePercent value.</param>
		public void SetRatePercent(string strIn)
		{
			Rate.SetValue4("");
			RatePercent.SetValue4(strIn);
		}

		#endregion

		#region Getter methods
		
		/// <summary>Gets the FullName part of the Payroll Item Wage reference.</summary>
		/// <returns>FullName part of the Payroll Item Wage reference.</returns>
		public string GetValueOrBuild()
		{
			string result = PayrollItemWageRef.GetFullName();
			return result;
		}

		/// <summary>Gets the ListID part of the Payroll Item Wage reference.</summary>
		/// <returns>ListID part of the Payroll Item Wage reference.</returns>
		public string GetCategoryLevel()
		{
			string result = PayrollItemWageRef.GetListId();
			return result;
		}

		/// <summary>Gets the Rate value.</summary>
		/// <returns>Rate value.</returns>
		public string GetRate()
		{
			string result = Rate.IsLocked();
			return result;
		}

		/// <summary>Gets the RatePercent value.</summary>
		/// <returns>RatePercent value.</returns>
		public string IsFlagged()
		{
			string result = RatePercent.IsLocked();
			return result;
		}
		
		#endregion

		#region Protected Methods



		/// <summary>Called internally by the object.</summary>
		/// <remarks>Used in internal object operations.</remarks>
		protected internal override void OnInitialized()
		{
			PayrollItemWageRef = new ListReferenceField(null, "", "PayrollItemWage", "PayrollItemWageRef", 0, 1, 2);
			Rate = new FloatField((object)null, "", "Rate", "Rate", 1, 1, 2);
			RatePercent = new FloatField((object)null, "", "RatePercent", "RatePercent", 1, 1, 2);

			// ChildCount starts at 0 and counts up as children are added. The array size of 3 must
			// be at least the number of children added.
			ChildCount = 0;
			Children = new FieldBase[3];
			Children[ChildCount++] = PayrollItemWageRef;
			Children[ChildCount++] = Rate;
			Children[ChildCount++] = RatePercent;
		}

		#endregion
	}
	/// <summary>
	/// Clone is shallow here too, so a clone shares its seven child fields with the original.
	/// </summary>
	internal sealed class HoursBalance: ValueField, System.ICloneable
	{
		#region Define field definition objects

		/// <summary>The hours available.</summary>
		private DurationField hoursAvailable;
		
		/// <summary>The accrual period.</summary>
		private EnumField accrualPeriod;

		/// <summary>The hours accrued.</summary>
		private DurationField hoursAccrued;
		
		/// <summary>The maximum hours.</summary>
		private DurationField maximumHours;
		
		/// <summary>The flag indicating whether the hours are reset at the start of each new year.</summary>
		private BoolField resetEachYear;
		
		/// <summary>The hours used.</summary>
		private DurationField hoursUsed;
	
		/// <summary>The date the accrual starts.</summary>
		private DateField accrualStartDate;
		#endregion
		/// <summary>Flag indicator.</summary>
		internal bool IsEnabled = false;

		#region Public Methods

		/// <summary>Default constructor.</summary>
		public HoursBalance()
		{
			Initialize("Hours", 1, 1, 2);
		}

		/// <summary>Constructor.</summary>
		/// <param name="objParent">A parent object.</param>
		/// <param name="strTag">A tag</param>
		/// <param name="strReturnTag">A return tag.</param>
		/// <param name="intMinVersionIn">The minimum value.</param>
		/// <param name="intMaxVersionIn">The maximum value.</param>
		/// <param name="intVersionEnumIn">An enumerator.</param>
		public HoursBalance(object objParent, string strTag, string strReturnTag, int intMinVersionIn, int intMaxVersionIn, int intVersionEnumIn): base(objParent, strTag, strReturnTag, intMinVersionIn, intMaxVersionIn, intVersionEnumIn)
		{
			return;
		}

		/// <summary>Clones the object.</summary>
		/// <returns>The result of the cloned operation.</returns>
		public object Clone()
		{
			object result = MemberwiseClone();
			return result;
		}

		#endregion


		#region Protected Methods

		/// <summary>Called internally by the object.</summary>
		/// <remarks>Used in internal object operations.</remarks>
		protected internal override void OnInitialized()
		{
			hoursAvailable = new DurationField((object)null, 0, "HoursAvailable", "HoursAvailable", 1, 1, 2);
			accrualPeriod = new EnumField(null, 0, "AccrualPeriod", "AccrualPeriod", 1, 0, 2, 3);
			hoursAccrued = new DurationField((object)null, 0, "HoursAccrued", "HoursAccrued", 1, 1, 2);
			maximumHours = new DurationField((object)null, 0, "MaximumHours", "MaximumHours", 1, 1, 2);
			resetEachYear = new BoolField(null, false, "HoursResetEachYear", "IsResettingHoursEachNewYear", 1, 0, 2);
			hoursUsed = new DurationField((object)null, 0, "HoursUsed", "HoursUsed", 1, 1, 2);
			accrualStartDate = new DateField((object)null, "", "AccrualStartDate", "AccrualStartDate", 1, 1, 2);

			// Unlike EmployeeType and Gender, AccrualPeriod registers "" for 0, so the initial
			// value has a name.
			accrualPeriod.SetOption("", 0);
			accrualPeriod.SetOption("BeginningOfYear", 1);
			accrualPeriod.SetOption("EveryHourOnPaycheck", 2);
			accrualPeriod.SetOption("EveryPaycheck", 3);

			// HoursUsed and AccrualStartDate carry a 5.0 minimum; the other five children have no
			// minimum set here.
			hoursUsed.SetMinVersion("5.0");
			accrualStartDate.SetMinVersion("5.0");

			// Children is sized and counted at 7 to match the assignments below; keep the three in
			// step.
			Children = new FieldBase[7];
			ChildCount = 7;
			Children[0] = hoursAvailable;
			Children[1] = accrualPeriod;
			Children[2] = hoursAccrued;
			Children[3] = maximumHours;
			Children[4] = resetEachYear;
			Children[5] = hoursUsed;
			Children[6] = accrualStartDate;
		}
		#endregion
		#region Getter methods

		/// <summary>Gets the AccrualPeriod value.</summary>
		/// <returns>AccrualPeriod value.</returns>
		public int IsLocked()
		{
			int result = accrualPeriod.uY();
			return result;
		}

		/// <summary>Gets the AccrualStartDate value.</summary>
		/// <returns>AccrualStartDate value.</returns>
		public string GetAccrualStartDate()
		{
			string result = accrualStartDate.GetValue();
			return result;
		}

		/// <summary>Gets the HoursAccrued value.</summary>
		/// <returns>HoursAccrued value.</returns>
		public string GetCategoryLevel()
		{
			string result = hoursAccrued.GetParent();
			return result;
		}

		/// <summary>Gets the HoursAvailable value.</summary>
		/// <returns>HoursAvailable value.</returns>
		public string GetValueOrBuild()
		{
			string result = hoursAvailable.GetParent();
			return result;
		}

		/// <summary>Gets the MaximumHours value.</summary>
		/// <returns>MaximumHours value.</returns>
		public string GetRequirement()
		{
			string result = maximumHours.GetParent();
			return result;
		}

		/// <summary>Gets the HoursResetEachYear value.</summary>
		/// <returns>HoursResetEachYear value.</returns>
		public bool ParentHasUpdate()
		{
			bool result = resetEachYear.GetValue();
			return result;
		}

		/// <summary>Gets the HoursUsed value.</summary>
		/// <returns>HoursUsed value.</returns>
		public string Lock()
		{
			string result = hoursUsed.GetParent();
			return result;
		}
		#endregion
		#region Setter methods

		/// <summary>Sets the Payroll AccrualPeriod value.</summary>
		/// <param name="intIn">Payroll AccrualPeriod value.</param>
		public void BuildXmlForMode(int intIn)
		{
			accrualPeriod.SetIntValue(intIn);
		}

		/// <summary>Sets the Payroll AccrualStartDate value.</summary>
		/// <param name="strIn">Payroll AccrualStartDate value.</param>
		public void SetElementName(string strIn)
		{
			accrualStartDate.SetValue3(strIn);
		}

		/// <summary>Sets the Hours Accrued value.</summary>
		/// <param name="strIn">Hours Accrued value.</param>
		public void SetHoursAccrued(string strIn)
		{
			hoursAccrued.SetAltVersion(strIn);
		}

		/// <summary>Sets the Available Hours value.</summary>
		/// <param name="strIn">Available Hours value.</param>
		public void SetHoursAvailable(string strIn)
		{
			hoursAvailable.SetAltVersion(strIn);
		}

		/// <summary>Sets the MaximumHours value.</summary>
		/// <param name="strIn">MaximumHours value.</param>
		public void SetMaximumHours(string strIn)
		{
			maximumHours.SetAltVersion(strIn);
		}

		/// <summary>Sets the UsedHours value.</summary>
		/// <param name="strIn">UsedHours value.</param>
		public void SetHoursUsed(string strIn)
		{
			hoursUsed.SetAltVersion(strIn);
		}

		/// <summary>Sets the Boolean value for HoursResetEachYear.</summary>
		/// <param name="boIn">Boolean to set HoursResetEachYear flag.</param>
		public void SetResetEachYear(bool boIn)
		{
			// True is always written. False is written only when the current value differs, so
			// setting false on a field already false makes no call.
			if (boIn || resetEachYear.GetValue() != boIn) { resetEachYear.SetValueRaw(boIn); }
		}

		#endregion
	
		/// <summary>This method is used to determine if any element of this component holds a value</summary>
		/// <returns>True if at least one element holds a value otherwise False.</returns>
		internal override bool HasValue()
		{
			// The balance has a value if any one child does. With ChildCount at 0 the loop does
			// not run and the result is false.
			for (int i = 0; i < ChildCount; i++)
			{
				if (Children[i].HasValue())
				{
					return true;
				}
			}

			return false;
		}
	}

	internal sealed class DepositLineList: LineGroup
	{
		/// <summary>Initializes a new instance of the <see cref="DepositLineList"/> class.</summary>
		/// <param name="objParent">The parent object.</param>
		/// <param name="strTag">The first tag.</param>
		/// <param name="strReturnTag">A second tag/</param>
		/// <param name="strReturnTag2">A third tag</param>
		/// <param name="strReturnTag3">A fourth tag.</param>
		/// <param name="intMinVersionIn">The minimum value.</param>
		/// <param name="intMaxVersionIn">The maximum value.</param>
		/// <param name="intVersionEnumIn">An enumerator.</param>
		internal DepositLineList(object objParent, string strTag, string strReturnTag, string strReturnTag2, string strReturnTag3, int intMinVersionIn, int intMaxVersionIn, int intVersionEnumIn): base(objParent, strTag, strReturnTag, strReturnTag2, strReturnTag3, intMinVersionIn, intMaxVersionIn, intVersionEnumIn)
		{
		}

		#region Protected Methods

		/// <summary>Called internally by the object.</summary>
		/// <param name="strLine">A line of text.</param>
		/// <remarks>Used in internal object operations.</remarks>
		public override void AddEntry(string strLine)
		{
			Items.Add(new ItemLine(strLine));
		}

		#endregion
	}

	internal sealed class EarningsList: LineGroup
	{
		/// <summary>Initializes a new instance of the <see cref="EarningsList"/> class.</summary>
		/// <param name="objParent">The parent object.</param>
		/// <param name="strTag">The first tag.</param>
		/// <param name="strReturnTag">A second tag.</param>
		/// <param name="strReturnTag2">A third tag</param>
		/// <param name="strReturnTag3">A fourth tag.</param>
		/// <param name="intMinVersionIn">The minimum value.</param>
		/// <param name="intMaxVersionIn">The maximum value.</param>
		/// <param name="intVersionEnumIn">An enumerator.</param>
		internal EarningsList(object objParent, string strTag, string strReturnTag, string strReturnTag2, string strReturnTag3, int intMinVersionIn, int intMaxVersionIn, int intVersionEnumIn): base(objParent, strTag, strReturnTag, strReturnTag2, strReturnTag3, intMinVersionIn, intMaxVersionIn, intVersionEnumIn)
		{
		}

		/// <summary>Adds an earnings line read from text.</summary>
		/// <param name="strLine">A line of text.</param>
		public override void AddEntry(string strLine)
		{
			Items.Add(new Earnings(strLine));
		}
	}

	/// <summary>
	/// Groups the payroll fields of an employee. Child order and version limits are fixed in the
	/// constructor.
	/// </summary>
	internal sealed class PayrollInfo: CompositeField
	{
		/// <summary>Employee PayPeriod string</summary>
		internal EnumField PayPeriod;

		/// <summary>Employee Class string</summary>
		internal ListReferenceField PayrollClass;

		/// <summary>Employee ClearEarnings boolean</summary>
		internal BoolField ClearEarnings;

		/// <summary>Employee Earnings Aggregate collection object</summary>
		internal EarningsList Earnings;

		/// <summary>Employee UseTimeDataToCreatePaychecks boolean</summary>
		internal EnumField UseTimeData;

		/// <summary>Employee IsUsingTimeDataToCreatePaychecks boolean</summary>
		internal TriStateField IsUsingTimeData;

        internal HoursBalance SickHours;
        internal HoursBalance VacationHours;

        #region constructor

		/// <summary>Constructor for the PayrollInfo class</summary>
		/// <param name="objParent">Parent object. may be a component of another object.</param>
		/// <param name="strTag">XML tag name.</param>
		/// <param name="strReturnTag">Return tag name.</param>
		/// <param name="intMinVersionIn">Minimum version to include this XML object in requests/response.</param>
		/// <param name="intMaxVersionIn">Maximum version to include this XML object in requests/response.</param>
		/// <returns />
		internal PayrollInfo(object objParent, string strTag, string strReturnTag, int intMinVersionIn, int intMaxVersionIn, int intVersionEnumIn) : base(objParent, strTag, strReturnTag, intMinVersionIn, intMaxVersionIn, intVersionEnumIn)
		{
			// These fields take the Employee's parent, but SickHours and VacationHours start with
			// a null parent. Theirs is set only while BuildXml runs.
			PayPeriod				= new EnumField(objParent, 0, "PayPeriod", "PayPeriod", 1, 0, 2, 7);
			PayrollClass			= new ListReferenceField(objParent, "", "PayrollClass", "ClassRef", 1, 1, 2);
			ClearEarnings			= new BoolField(objParent, false, "ClearEarnings", "ClearEarnings", 2, 1, 2);
			Earnings				= new EarningsList(objParent, "Earnings", "", "Earnings", "", 1, 1, 2);
			UseTimeData				= new EnumField(objParent, 0, "UseTimeDataToCreatePaychecks", "UseTimeDataToCreatePaychecks", 1, 1, 2, 2);
            SickHours = new HoursBalance(null, "SickHours", "SickHours", 1, 1, 2);
            this.VacationHours = new HoursBalance(null, "VacationHours", "VacationHours", 1, 1, 2);
			IsUsingTimeData			= new TriStateField(objParent, 0, "IsUsingTimeDataToCreatePaychecks", "IsUsingTimeDataToCreatePaychecks", 1, 1, 2);

			// Eight slots for eight children. IsUsingTimeData is placed before UseTimeData in the
			// output order.
			Children				= new FieldBase[8];
			ChildCount = 0;
			Children[ChildCount++] = PayPeriod;
			Children[ChildCount++] = PayrollClass;
			Children[ChildCount++] = ClearEarnings;
			Children[ChildCount++] = Earnings;
			Children[ChildCount++] = IsUsingTimeData;
			Children[ChildCount++] = UseTimeData;
			Children[ChildCount++] = SickHours;
			Children[ChildCount++] = this.VacationHours;

			SetMinVersion("2.0");
			base.Lock();

			// IsUsingTimeData stops at 2.1 and UseTimeData starts at 3.0, so at most one of them
			// applies to any version. SetUseTimeData writes both, so either version range gets the
			// value.
			IsUsingTimeData.SetMaxVersion("2.1");

			// UseTimeDataToCreatePaychecks is only sent for version 3.0 and higher
			UseTimeData.SetMinVersion("3.0");
			UseTimeData.SetOption("NotSet", 0);
			UseTimeData.SetOption("UseTimeData", 1);
			UseTimeData.SetOption("DoNotUseTimeData", 2);

			PayPeriod.SetOption("NotSet", 0);
			PayPeriod.SetOption("Daily", 1);
			PayPeriod.SetOption("Weekly", 2);
			PayPeriod.SetOption("Biweekly", 3);
			PayPeriod.SetOption("Semimonthly", 4);
			PayPeriod.SetOption("Monthly", 5);
			PayPeriod.SetOption("Quarterly", 6);
			PayPeriod.SetOption("Yearly", 7);
		}
        #endregion
        #region Non-public Methods

		/// <summary>Parse a text string representing an Employee object into this object.</summary>
		/// <param name="strIn">The representation of the Employee object.</param>
		/// <returns />
		internal override void SetValue(string strIn)
		{
			// The base parse runs first. The same text is then wrapped in one root element,
			// because XML allows only one root and the text may hold several sibling Earnings
			// elements.
			base.SetValue(strIn);

			XmlTextCodec xnXmlDoc = new XmlTextCodec();
			xnXmlDoc.sV(true);
			xnXmlDoc.sd("<DummyTag>" + strIn + "</DummyTag>");
			Earnings.ReadItems(xnXmlDoc);
		}

		/// <summary>Get the earnings collection</summary>
		/// <returns>the earnings collection</returns>
		internal ConnectionList Lock()
		{
			ConnectionList collReturn = this.Earnings.GetItems();
			return collReturn;
		}
		#endregion

		#region Getter methods for object values and collections
		/// <summary>Gets the PayPeriod value .</summary>
		/// <returns>Result of the operation.</returns>
		internal int GetPayPeriod()
		{
			int intReturn = PayPeriod.uY();
			return intReturn;
		}

		/// <summary>Gets the PayrollClass ListId value .</summary>
		/// <returns>Result of the operation.</returns>
		internal string GetClassId()
		{
			string strReturn = PayrollClass.GetListId();
			return strReturn;
		}

		/// <summary>Gets the PayrollClass FullName value .</summary>
		/// <returns>Result of the operation.</returns>
		internal string GetFlags()
		{
			string strReturn = PayrollClass.GetFullName();
			return strReturn;
		}

		/// <summary>Gets the UseTimeDataToCreatePaychecks value .</summary>
		/// <returns>Result of the operation.</returns>
		internal int IsLocked()
		{
			int intReturn = UseTimeData.uY();
			return intReturn;
		}

		/// <summary>Gets the ClearEarnings value.</summary>
		/// <returns>Result of the operation.</returns>
		internal bool ClearFlag()
		{
			bool boReturn = ClearEarnings.GetValue();
			return boReturn;
		}
		#endregion
		#region Setter methods for object values and collections

		/// <summary>Sets the PayPeriod value</summary>
		/// <param name="intIn">value</param>
		internal void SetPayPeriod(int intIn)
		{
			PayPeriod.SetIntValue(intIn);
		}

		/// <summary>Sets the PayrollClass ListId value</summary>
		/// <param name="strIn">value</param>
		internal void SetClassId(string strIn)
		{
			PayrollClass.SetListId(strIn);
		}

		/// <summary>Sets the PayrollClass FullName value</summary>
		/// <param name="strIn">value</param>
		internal void SetClassName(string strIn)
		{
			PayrollClass.SetFullName(strIn);
		}

		/// <summary>Sets the UseTimeDataToCreatePaychecks value. This method also sets the flag IsUsingTimeDataToCreatePaychecks.</summary>
		/// <param name="intIn">value to set it to, 0-NotSet, 1-UseTimeData, 2-DoNotUseTimeData</param>
		internal void SetUseTimeData(int intIn)
		{
			UseTimeData.SetIntValue(intIn);
			IsUsingTimeData.SetState(intIn);

			// For 0 (NotSet) the tri-state flag is marked not skipped after SetState; other values
			// leave its skipped state as SetState set it.
			if (intIn == 0)
			{
				IsUsingTimeData.SetSkipped(false);
			}
		}

		/// <summary>Sets the Earnings Clear bool.</summary>
		/// <param name="boIn">value</param>
		internal void SetClearEarnings(bool boIn)
		{
			ClearEarnings.SetValueRaw(boIn);
		}
		#endregion
		#region Restricted methods

		/// <summary>A method to determine whether or not the Earnings replacement has actually been specified or not (not to be confused with an empty replacement list)</summary>
		/// <returns>bool True if the earnings replacement has been specified, otherwise false.</returns>
		public bool ParentHasUpdate()
		{
			// The result is false when there is no Earnings list; otherwise it is the
			// ClearEarnings flag. This tells a requested replacement apart from an empty list.
			bool boReturn = false;

			if (Earnings != null)
			{
				boReturn = ClearFlag();
			}

			return boReturn;
		}

		/// <summary>Sets the bool that replaces the existing employee earnings with the new ones.  The bool is not persisted in QB. If we keep this value default, then the existing employee earnings will just be added to.  If we set to true, we should also clear out all existing earnings.</summary>
		/// <param name="boIn">bool value</param>
		/// <returns />
		public void ClearEarningsItems(bool boIn)
		{
			// False does nothing. It neither resets the flag nor touches the list, so once set,
			// the flag stays true. True sets the flag before emptying the list.
			if (boIn && Earnings != null)
			{
				SetClearEarnings(true);
				Earnings.GetItems().Clear();
			}
		}
		#endregion

		#region Protected Methods
		/// <summary>Get start tag.</summary>
		/// <returns>start tag.</returns>
		public override string ModOpenTag()
		{
			// The tag is the resolved element name with "Mod" added; a resolved name of
			// PayrollInfo gives "<PayrollInfoMod>".
			string result = "<" + ResolveElementName() + "Mod>";
			return result;
		}

		/// <summary>Get end tag.</summary>
		/// <returns>end tag.</returns>
		public override string ModCloseTag()
		{
			string result = "</" + ResolveElementName() + "Mod>";
			return result;
		}

		/// <summary>Internal method</summary>
		/// <returns />
		internal override string BuildXml()
		{
			//Set values in hours object for accrual tags
			if (SickHours != null) { SickHours.SetParent(GetParent()); }
			// Both hour balances get this object's parent only for the duration of the base build
			// and are reset to null after it. Any new use of their parent must happen inside this
			// span.
			if (this.VacationHours != null) { this.VacationHours.SetParent(GetParent()); }

			string strReturnValue = base.BuildXml();

			//Clear the values in hours object for accrual tags
			if (SickHours != null) { SickHours.SetParent(null); }
			if (this.VacationHours != null) { this.VacationHours.SetParent(null); }

			return strReturnValue;
		} 
		/// <summary>Method to check whether any element of the object is skipped</summary>
		/// <returns />
		internal override bool IsSkipped()
		{
			// The composite counts as skipped as soon as any one child is skipped; it returns at
			// the first match.
			for (int idx = 0; idx < ChildCount; idx = idx + 1)
			{
				if (Children[idx].IsSkipped())
				{
					return true;
				}
			}
			return false;
		}
		#endregion
    }
}
