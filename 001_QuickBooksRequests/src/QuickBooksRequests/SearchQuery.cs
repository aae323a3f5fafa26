/*
 * Builds qbXML query requests for one record type, passes them to SendMessage, and turns the reply
 * into a list of (id, name, raw record XML) entries. A caller sets queryType and the values held
 * in searchCriteria, then calls ExecuteSearch, which validates with CheckCriteria, assembles the
 * request in BuildRequestXml from one of the per-kind body builders, and hands the reply to
 * ProcessResponse. ProcessResponse runs the nested ResponseParser, which first reads status codes
 * near the start of the reply and then streams the XML, cutting out each matching Ret element. The
 * iterator id and remaining count it reads stay in fields so that ExecuteIteratorSearch can ask
 * for further pages, and GetContextValue exposes most settings as named get/set properties.
 */
using System;
using System.Text;




namespace QuickBooksRequests
{
 	/// <summary>
 	/// Holds one query's settings together with its last request, response and results; fields
 	/// persist between calls, so ResetState is how a caller returns to defaults before a new
 	/// search.
 	/// </summary>
 	internal sealed class SearchQuery : QbConnection
	{
		private int requestMode;	// 0 = send the request and parse the response, 1 = only build the request

		// misc vars
		internal int queryType = 0;
		/// <summary>
		/// Zero means no MaxReturned element in the initial request; a positive value is also one
		/// of the conditions SearchIsAggregate needs before it adds iterator="Start".
		/// </summary>
		private int m_MaxReturned = 0;

		// Summary search criteria variables
		private bool m_RefNumberCaseSensitive = false;
		/// <summary>
		/// Set through SetDebugTrace and read through GetMessageSetId; when true, transaction
		/// queries other than type 42 ask for line items unless HasQboeCredentials is true.
		/// </summary>
		private bool m_IncludeLineItems = true;
		/// <summary>
		/// Set by SetSuppressLinkedTxns; only when this is true can ShouldSkipLinkedTxns return
		/// true and add IncludeLinkedTxns to the request.
		/// </summary>
		private bool m_IncludeLinkedTxns = false;
		private bool m_IterateResults = true;
		/// <summary>
		/// Remaining-result count copied from the last parsed response; ExecuteIteratorSearch reads
		/// it through IsQbpos() and refuses to run when it is zero or less.
		/// </summary>
		private int m_Iterator = 0;
		/// <summary>
		/// Used as the type name for query types GetTypeName does not map (such as 100 and 101) and
		/// for item types above 11.
		/// </summary>
		private string m_CustomTypeName = "";
		/// <summary>
		/// iteratorID attribute from the last parsed response; it is echoed back in Continue or
		/// Stop iterator requests.
		/// </summary>
		private string m_IteratorId = "";
		/// <summary>
		/// Raw text of the last response, stored only after ProcessResponse returns without
		/// throwing.
		/// </summary>
		private string m_resXML = "";
		/// <summary>
		/// When non-empty, inserted verbatim as the whole request body, so no generated filters,
		/// IncludeRetElement or OwnerID elements are added.
		/// </summary>
		private string m_reqXML = "";
		/// <summary>
		/// One TextTriple per returned record; a new list replaces it on every parsed response.
		/// </summary>
		protected internal ConnectionList resultItems;
		/// <summary>
		/// When true, list queries ask only for ListID, FullName and Name, and both
		/// BuildIncludeRetElements and the OwnerID element are skipped.
		/// </summary>
		private bool m_RetrieveNamesOnly = false;
		private bool m_IncludeComponentLineItems = true;
		/// <summary>
		/// Switches the transaction entity filter from FullName/ListID to the
		/// FullNameWithChildren/ListIDWithChildren variants.
		/// </summary>
		private bool m_FindWithChildren = false;
		/// <summary>
		/// Tag names wrapping the date-range filters; they can be changed through GetContextValue
		/// and ResetState does not restore them.
		/// </summary>
		private string m_TxnDateRangeFilterName = "TxnDateRangeFilter";
		private string m_ModifiedDateRangeFilterName = "ModifiedDateRangeFilter";
		/// <summary>
		/// Chooses iterator="Stop" instead of "Continue" in the next ExecuteIteratorSearch request.
		/// </summary>
		private bool m_StopIterator = false;
		/// <summary>
		/// When false, requests contain only the query element, without the base message header and
		/// the footer.
		/// </summary>
		private bool m_FullRequest = true;
		/// <summary>
		/// 1 adds metaData="MetaDataOnly", 2 adds metaData="MetaDataAndResponseData"; any other
		/// value adds no attribute.
		/// </summary>
		private int m_MetaDataType = 0;
		/// <summary>
		/// retCount attribute from the last response, readable as the ResultCount property.
		/// </summary>
		private int m_ResultCount = 0;
		private string m_LastRequest = "";
		/// <summary>
		/// Comma-separated element names for IncludeRetElement; ResetState leaves it unchanged.
		/// </summary>
		private string m_IncludeRetElements = "";
		/// <summary>
		/// Its getters and setters are reused as search fields; the body builders below show which
		/// getter feeds which XML element.
		/// </summary>
		internal Account searchCriteria = new Account();

		/// <summary>
		/// LogController goes to the base constructor; Controller is assigned to Notifier only when
		/// it is a SettingsBase, and no exception is raised for any other object.
		/// </summary>
		public SearchQuery(Object Controller, Object LogController) : base(LogController)
		{
			if (Controller is SettingsBase)
			{
				Notifier = (SettingsBase)Controller;
			}

			ResetState();
		}

		/// <summary>
		/// Restores defaults and creates empty results and criteria; m_IncludeRetElements and the
		/// two date-range filter tag names are not touched, so they carry over to the next search.
		/// </summary>
		internal void ResetState()
		{
			requestMode = 0;
			m_LastRequest = "";
			m_resXML = "";
			m_IterateResults = true;
			m_IteratorId = "";
			m_reqXML = "";
			m_Iterator = 0;
			m_RefNumberCaseSensitive = false;
			m_IncludeLinkedTxns = false;
			m_IncludeLineItems = true;
			queryType = 0;
			m_MaxReturned = 0;
			m_CustomTypeName = "";
			m_FindWithChildren = false;
			resultItems = new ConnectionList();
			searchCriteria = new Account();
			m_RetrieveNamesOnly = false;
			m_IncludeComponentLineItems = true;
			m_StopIterator = false;
			m_FullRequest = true;
			m_MetaDataType = 0;
			m_ResultCount = 0;
		}

		public void SetIteratorId(string b)
		{
			m_IteratorId = b;
		}

		public void SetRemainingResults(int b)
		{
			m_Iterator = b;
		}

		public void SetSuppressLinkedTxns(bool b)
		{
			m_IncludeLinkedTxns = b;
		}

		/// <summary>
		/// Hides the base member of this name; here it only sets m_IncludeLineItems, which controls
		/// the IncludeLineItems element in transaction queries.
		/// </summary>
		public new void SetDebugTrace(bool b)
		{
			m_IncludeLineItems = b;
		}

		public void SetQueryType(int b)
		{
			queryType = b;
		}

		/// <summary>
		/// Sets MaxReturned; because it hides the base overload, request builders call
		/// base.BuildRequestMessage(3) explicitly to get the message header.
		/// </summary>
		public new void BuildRequestMessage(int b)
		{
			m_MaxReturned = b;
		}

		public void SetIterateResultsFlag(bool b)
		{
			m_IterateResults = b;
		}

		public void SetCustomTypeName(string b)
		{
			m_CustomTypeName = b;
		}

		public void SetRetrieveNamesOnly(bool b)
		{
			m_RetrieveNamesOnly = b;
		}

		/// <summary>
		/// Only 0 (send and parse) and 1 (build only) are accepted; any other value throws 832 and
		/// the previous mode stays in effect.
		/// </summary>
		public void SetRequestMode(int b)
		{
			if (b != 1 && b != 0)
			{
				throw new QuickBooksException(832, "Invalid request mode.");
			}
			requestMode = b;
		}

		/// <summary>
		/// Returns the iterator id, which is what ExecuteIteratorSearch places in iteratorID.
		/// </summary>
		public new string GetConnectionMode()
		{
			return m_IteratorId;
		}

		/// <summary>
		/// This int version hides the inherited boolean one; unqualified calls reach the remaining
		/// count, while SearchIsAggregate and ExecuteIteratorSearch write base.IsQbpos() to reach
		/// the inherited check.
		/// </summary>
		public new int IsQbpos()
		{
			return m_Iterator;
		}

		public new bool GetMessageSetId()
		{
			return m_IncludeLineItems;
		}

		public int GetMaxReturned()
		{
			return m_MaxReturned;
		}

		public ConnectionList GetResultItems()
		{
			return resultItems;
		}

		public bool IsIterateResults()
		{
			return m_IterateResults;
		}

		public new Account ParseConnectionString()
		{
			return searchCriteria;
		}

		public new bool IsEnforceMaxLength()
		{
			return m_RetrieveNamesOnly;
		}

		public bool IsIncludeComponentLineItems()
		{
			return m_IncludeComponentLineItems;
		}

		/// <summary>
		/// Rejects an unset queryType with 201 and throws 752 when a listed type needs a newer
		/// version, for example type 14 throws when IsCurrentVersionNewer("2.1") is false; types
		/// not listed, including 100 and 101, pass unchecked.
		/// </summary>
		private void CheckCriteria()
		{
			switch (queryType)
			{
				case 0:
					throw new QuickBooksException(201, "QueryType must be specified prior to search.");
				case 20:
				case 21:
				case 32:
				case 34:
				case 36:
				case 37:
				case 38:
				case 40:
				case 41:
				case 42:
					if (!IsCurrentVersionNewer("2.0"))
					{
						throw new QuickBooksException(752, "QBXMLVersion must be 2.0 or greater for this QueryType.");
					}
					break;
				case 33:
					if (!IsCurrentVersionNewer("5.0"))
					{
						throw new QuickBooksException(752, "QBXMLVersion must be 5.0 or greater for an Item Assemblies Can Build search.");
					}
					break;		
				case 14:
					if (!IsCurrentVersionNewer("2.1"))
					{
						throw new QuickBooksException(752, "QBXMLVersion must be 2.1 or greater for a Sales Order search.");
					}
					break;
				case 22:
					if (!IsCurrentVersionNewer("4.0"))
					{
						throw new QuickBooksException(752, "QBXMLVersion must be 4.0 or greater for a Price Level search.");
					}
					break;

				case 16:
				case 35:
					if (!IsCurrentVersionNewer("1.1"))
					{
						throw new QuickBooksException(752, "QBXMLVersion must be 1.1 or greater for this QueryType.");
					}
					break;
				case 39:
					if (!IsCurrentVersionNewer("3.0"))
					{
						throw new QuickBooksException(752, "QBXMLVersion must be 3.0 or greater for this QueryType.");
					}
					break;
				case 43:
					if (!IsCurrentVersionNewer("6.0"))
					{
						throw new QuickBooksException(752, "QBXMLVersion must be 6.0 or greater for this QueryType.");
					}
					break;
			}
		}

		/// <summary>
		/// Decides whether the first request opens an iterator. Example: queryType 4,
		/// IsCurrentVersionNewer("5.0") true, IterateResults true, MaxReturned 50 and no reference
		/// number gives true; the same settings with queryType 19 give false, and a reference
		/// number or MaxReturned 0 always gives false.
		/// </summary>
		private bool SearchIsAggregate()
		{
			// When base.IsQbpos() is true, the type list below is not consulted, so every query
			// type can start an iterator.
			if (base.IsQbpos()
				&& IsIterateResults()
				&& GetMaxReturned() > 0
				&& searchCriteria.GetCurrencyName().Equals(""))
			{
				return true;
			}

			if (IsCurrentVersionNewer("5.0")
				&& m_IterateResults
				&& GetMaxReturned() > 0
				&& searchCriteria.GetCurrencyName().Equals(""))
			{
				switch (queryType)
				{
					case 2:
					case 19:
					case 22:
					case 23:
					case 24:
					case 25:
					case 26:
					case 27:
					case 28:
					case 29:
					case 30:
					case 31:
					case 32:
					case 33:
					case 34:
					case 35:
					case 36:
					case 38:
						return false;
					default:
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// CheckCriteria runs first so nothing is built for an invalid type. Clearing the iterator
		/// id and remaining count means ExecuteIteratorSearch will refuse to run until a response
		/// to this request sets them again.
		/// </summary>
		public string BuildRequestXml()
		{
			// make sure necessary information is set, and arent going to cause errors...
			CheckCriteria();

			// clear variables just in case....
			m_IteratorId = "";
			m_Iterator = 0;

			// base.BuildRequestMessage is called explicitly because this class hides that name
			// with its MaxReturned setter.
			string QBXMLString = (m_FullRequest ? base.BuildRequestMessage(3) : "");

			// this is the begining of the tags...
			// <qbqueryrq>
			QBXMLString += "<" + GetQueryString();
			// Example: a request for queryType 4 that qualifies opens as <InvoiceQueryRq
			// iterator="Start">.
			if (SearchIsAggregate())
			{
				QBXMLString += " iterator=\"Start\"";
			}
			if (m_MetaDataType == 1)
			{
				QBXMLString += " metaData=\"MetaDataOnly\"";
			}
			else if (m_MetaDataType == 2)
			{
				QBXMLString += " metaData=\"MetaDataAndResponseData\"";
			}
			QBXMLString += ">";

			// Body dispatch order matters: types 15 and 43 are checked before the list and
			// transaction tests, and anything that is neither list nor transaction goes to
			// BuildDeletionFilter.
			if (m_reqXML.Length == 0)
			{
				if (queryType == 15)
				{
					QBXMLString += ParseTimeTrackingQuery();
				}
				else if (queryType == 43)
				{
					QBXMLString += ParseVehicleMileageQuery();
				}
				else if (IsListQuery())
				{
					QBXMLString += ParseListQuery();
				}
				else if (IsTxnQuery())
				{
					QBXMLString += ParseEntityTxnQuery();
				}
				else
				{
					// Types 32, 33, 34 and 38 get their bodies here; other types such as 35 get an
					// empty body.
					QBXMLString += BuildDeletionFilter();
				}

				QBXMLString += BuildIncludeRetElements();

				// Add OwnerID
				if (IsCurrentVersionNewer("2.0") && !HasQboeCredentials() && !IsEnforceMaxLength())
				{
					if (!(queryType == 15 || queryType == 100 || queryType == 101 || queryType == 22
						|| queryType == 23 || queryType == 24 || queryType == 25 || queryType == 26
						|| queryType == 27 || queryType == 28 || queryType == 29 || queryType == 30
						|| queryType == 31 || queryType == 34 || queryType == 38 || queryType == 32
						|| queryType == 33 || queryType == 35 || queryType == 36 || queryType == 43))
					{
						QBXMLString += "<OwnerID>0</OwnerID>";
					}
				}
			}
			else
			{
				QBXMLString += m_reqXML;
			}

			// Add rquest end tag
			// </qbqueryrq>
			QBXMLString += "</" + GetQueryString() + ">";

			// GetMessageFooter is paired with the header, so both are omitted together when
			// m_FullRequest is false.
			QBXMLString += (m_FullRequest ? GetMessageFooter() : "");

			return QBXMLString;
		}

		/// <summary>
		/// Types 1 through 43 qualify except 33; 100 and 101 qualify only with a custom type name
		/// that is not in the excluded list; every other type, including 0, does not.
		/// </summary>
		private bool SupportsIncludeRetElements()
		{
			if (queryType == 0)
			{
				return false;
			}
			if (queryType >= 1 && queryType <= 43 && queryType != 33)
			{
				return true;
			}
			if (queryType != 100 && queryType != 101)
			{
				return false;
			}
			if (m_CustomTypeName.Length <= 0)
			{
				return false;
			}
			switch (m_CustomTypeName)
			{
				case "AgingReport":
				case "BarCode":
				case "BudgetSummaryReport":
				case "CustomDetailReport":
				case "CustomSummaryReport":
				case "DataEventRecoveryInfo":
				case "Form1099CategoryAccountMapping":
				case "GeneralSummaryReport":
				case "ItemAssembliesCanBuild":
				case "JobReport":
				case "PayrollDetailReport":
				case "PayrollSummaryReport":
				case "TimeReport":
					return false;
			}
			return true;
		}

		/// <summary>
		/// In build-only mode the request is kept in m_LastRequest and nothing is sent, so result
		/// items and the iterator fields keep their earlier values (apart from those
		/// BuildRequestXml clears).
		/// </summary>
		public void ExecuteSearch()
		{
			if (searchCriteria == null)
			{
				throw new QuickBooksException(201, "You must set the SearchCriteria.");
			}

			m_LastRequest = BuildRequestXml();
			if (requestMode != 1)
			{
				// ProcessResponse runs before m_resXML is assigned, so when it throws for a status
				// error, m_resXML still holds the previous response.
				string response = SendMessage(m_LastRequest);
				NotifyMessage("Parsing XML Response.");
				ProcessResponse(response);
				m_resXML = response;
			}
		}

		/// <summary>
		/// Maps queryType to the qbXML type prefix; for example 4 gives "Invoice", hence
		/// InvoiceQueryRq, and unmapped values fall back to m_CustomTypeName.
		/// </summary>
		private string GetTypeName()
		{
			switch (queryType)
			{
				case 12:
					return "Customer";
				case 1:
					return "Vendor";
				case 2:
					return "Employee";
				case 3:
					return "Bill";
				case 4:
					return "Invoice";
				case 7:
					return "SalesReceipt";
				case 8:
					return "PurchaseOrder";
				case 5:
					return "CreditMemo";
				case 6:
					return "VendorCredit";
				case 9:
					return "Check";
				case 10:
					return "CreditCardCredit";
				case 11:
					return "CreditCardCharge";
				case 13:
					return "Estimate";
				case 14:
					return "SalesOrder";
				case 15:
					return "TimeTracking";
				case 16:
					return "ReceivePayment";
				case 17:
					return "JournalEntry";
				case 19:
					return "Account";
				case 20:
					return "Deposit";
				case 21:
					return "InventoryAdjustment";
				case 22:
					return "PriceLevel";
				case 18:
					// Item searches use the criteria's item type; for example item type 2 yields
					// "ItemInventory" and so an ItemInventoryQueryRq request, while values above
					// 11 use the custom type name.
					switch (searchCriteria.GetItemType())
					{
						case 0:
							return "Item";
						case 1:
							return "ItemService";
						case 2:
							return "ItemInventory";
						case 3:
							return "ItemNonInventory";
						case 4:
							return "ItemPayment";
						case 5:
							return "ItemDiscount";
						case 6:
							return "ItemSalesTax";
						case 7:
							return "ItemSubtotal";
						case 8:
							return "ItemOtherCharge";
						case 9:
							return "ItemInventoryAssembly";
						case 10:
							return "ItemGroup";
						case 11:
							return "ItemSalesTaxGroup";
						default:
							return m_CustomTypeName;
					}
				case 23:
					return "Class";
				case 24:
					return "CustomerType";
				case 25:
					return "JobType";
				case 26:
					return "PaymentMethod";
				case 27:
					return "PayrollItemWage";
				case 28:
					return "SalesTaxCode";
				case 29:
					return "ShipMethod";
				case 30:
					return "SalesRep";
				case 31:
					return "VendorType";
				case 32:
					return "BillToPay";
				case 33:
					return "ItemAssembliesCanBuild";
				case 34:
					return "ListDeleted";
				case 35:
					return "Preferences";
				case 36:
					return "ReceivePaymentToDeposit";
				case 37:
					return "SalesTaxPaymentCheck";
				case 38:
					return "TxnDeleted";
				case 39:
					return "ItemReceipt";
				case 40:
					return "BillPaymentCheck";
				case 41:
					return "BillPaymentCreditCard";
				case 42:
					return "Charge";
				case 43:
					return "VehicleMileage";
				default:
					return m_CustomTypeName;
			}
		}

		/// <summary>
		/// Item searches use the wildcard "Item*Ret" because the specific item type returned can
		/// vary; ResponseParser.IsMatchingElement expands it.
		/// </summary>
		private string GetRetElementName()
		{
			if (queryType == 18)
			{
				return "Item*Ret";
			}
			return GetTypeName() + "Ret";
		}

		private string GetQueryString()
		{
			return GetTypeName() + "QueryRq";
		}

		/// <summary>
		/// Type 101 counts as a list query and type 100 as a transaction query, both taking their
		/// type name from m_CustomTypeName.
		/// </summary>
		internal bool IsListQuery()
		{
			return queryType == 12 || queryType == 1 
				|| queryType == 2 || queryType == 101 
				|| queryType == 18 || queryType == 22
				|| queryType == 23 || queryType == 24
				|| queryType == 25 || queryType == 26
				|| queryType == 27 || queryType == 28
				|| queryType == 29 || queryType == 30
				|| queryType == 31 || queryType == 19;
		}

		internal bool IsTxnQuery()
		{
			switch (queryType)
			{
				case 3:
				case 4:
				case 5:
				case 6:
				case 7:
				case 8:
				case 9:
				case 10:
				case 11:
				case 13:
				case 14:
				case 16:
				case 17:
				case 20:
				case 21:
				case 37:
				case 39:
				case 40:
				case 41:
				case 42:
				case 100:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Emits the wrapper only when at least one bound is set. Example: CreateTime set and
		/// ModifyTime empty gives
		/// &lt;ModifiedDateRangeFilter&gt;&lt;FromModifiedDate&gt;…&lt;/FromModifiedDate&gt;&lt;/ModifiedDateRangeFilter&gt;
		/// with the configured tag name; values are inserted without escaping.
		/// </summary>
		private string ParseModifiedDateFilter()
		{
			string QBXMLString = "";
			if (!(searchCriteria.GetCreateTime().Equals("") && searchCriteria.GetModifyTime().Equals("")))
			{
				QBXMLString += "<" + m_ModifiedDateRangeFilterName + ">";
				if (!searchCriteria.GetCreateTime().Equals(""))
				{
					QBXMLString += "<FromModifiedDate>" + searchCriteria.GetCreateTime() + "</FromModifiedDate>";
				}
				if (!searchCriteria.GetModifyTime().Equals(""))
				{
					QBXMLString += "<ToModifiedDate>" + searchCriteria.GetModifyTime() + "</ToModifiedDate>";
				}
				QBXMLString += "</" + m_ModifiedDateRangeFilterName + ">";
			}
			return QBXMLString;
		}

		/// <summary>
		/// Same shape as the modified-date filter: BalanceDate becomes FromTxnDate and OriginDate
		/// becomes ToTxnDate inside the configurable wrapper.
		/// </summary>
		private string ParseTxnDateFilter()
		{
			string QBXMLString = "";
			if (!(searchCriteria.GetBalanceDate().Equals("") && searchCriteria.GetOriginDate().Equals("")))
			{
				QBXMLString += "<" + m_TxnDateRangeFilterName + ">";
				if (!searchCriteria.GetBalanceDate().Equals(""))
				{
					QBXMLString += "<FromTxnDate>" + searchCriteria.GetBalanceDate() + "</FromTxnDate>";
				}
				if (!searchCriteria.GetOriginDate().Equals(""))
				{
					QBXMLString += "<ToTxnDate>" + searchCriteria.GetOriginDate() + "</ToTxnDate>";
				}
				QBXMLString += "</" + m_TxnDateRangeFilterName + ">";
			}
			return QBXMLString;
		}

		/// <summary>
		/// The entity filter by name and the one by ListID are emitted independently, so setting
		/// both criteria produces two TimeTrackingEntityFilter elements.
		/// </summary>
		private string ParseTimeTrackingQuery()
		{
			string QBXMLString = "";
			if (m_MaxReturned != 0)
			{
				QBXMLString += "<MaxReturned>" + m_MaxReturned + "</MaxReturned>";
			}
			QBXMLString += ParseModifiedDateFilter();
			QBXMLString += ParseTxnDateFilter();
			if (!searchCriteria.GetBalanceAmount().Equals(""))
			{
				QBXMLString += "<TimeTrackingEntityFilter><FullName>" + XmlTextCodec.EscapeXml(searchCriteria.GetBalanceAmount()) + "</FullName></TimeTrackingEntityFilter>";
			}
			if (!searchCriteria.GetBalanceRef().Equals(""))
			{
				QBXMLString += "<TimeTrackingEntityFilter><ListID>" + XmlTextCodec.EscapeXml(searchCriteria.GetBalanceRef()) + "</ListID></TimeTrackingEntityFilter>";
			}
			return QBXMLString;
		}

		private string ParseVehicleMileageQuery()
		{
			string QBXMLString = "";
			if (m_MaxReturned != 0)
			{
				QBXMLString += "<MaxReturned>" + m_MaxReturned + "</MaxReturned>";
			}
			QBXMLString += ParseModifiedDateFilter();
			QBXMLString += ParseTxnDateFilter();
			return QBXMLString;
		}

		/// <summary>
		/// Builds the body for list queries from MaxReturned, active status, modified dates, one
		/// name filter, account type, currency, balance and names-only settings, in that order.
		/// </summary>
		private string ParseListQuery()
		{
			string QBXMLString = "";
			if (m_MaxReturned != 0)
			{
				QBXMLString += "<MaxReturned>" + m_MaxReturned + "</MaxReturned>";
			}

			// Active status 1, 2 and 3 map to ActiveOnly, InactiveOnly and All; any other value
			// omits the element.
			if (searchCriteria.GetActiveStatus() == 1)
			{
				QBXMLString += "<ActiveStatus>ActiveOnly</ActiveStatus>";
			}
			if (searchCriteria.GetActiveStatus() == 2)
			{
				QBXMLString += "<ActiveStatus>InactiveOnly</ActiveStatus>";
			}
			if (searchCriteria.GetActiveStatus() == 3)
			{
				QBXMLString += "<ActiveStatus>All</ActiveStatus>";
			}

			// List queries put the modified-date bounds directly in the body rather than inside a
			// range-filter wrapper.
			if (!searchCriteria.GetCreateTime().Equals(""))
			{
				QBXMLString += "<FromModifiedDate>" + searchCriteria.GetCreateTime() + "</FromModifiedDate>";
			}
			if (!searchCriteria.GetModifyTime().Equals(""))
			{
				QBXMLString += "<ToModifiedDate>" + searchCriteria.GetModifyTime() + "</ToModifiedDate>";
			}

			// Only one name filter is emitted, chosen in this precedence: AccountNumber as
			// Contains, then ParentRef as StartsWith, then ParentFullName as EndsWith, then a
			// range from FullName to Description.
			if (!searchCriteria.GetAccountNumber().Equals(""))
			{
				QBXMLString += "<NameFilter><MatchCriterion>Contains</MatchCriterion><Name>" + XmlTextCodec.EscapeXml(searchCriteria.GetAccountNumber()) + "</Name></NameFilter>";
			}
			else if (!searchCriteria.GetParentRef().Equals(""))
			{
				QBXMLString += "<NameFilter><MatchCriterion>StartsWith</MatchCriterion><Name>" + XmlTextCodec.EscapeXml(searchCriteria.GetParentRef()) + "</Name></NameFilter>";
			}
			else if (!searchCriteria.GetParentFullName().Equals(""))
			{
				QBXMLString += "<NameFilter><MatchCriterion>EndsWith</MatchCriterion><Name>" + XmlTextCodec.EscapeXml(searchCriteria.GetParentFullName()) + "</Name></NameFilter>";
			}
			else if (!(searchCriteria.GetFullName().Equals("") && searchCriteria.GetDescription().Equals("")))
			{
				QBXMLString += "<NameRangeFilter>";
				if (!searchCriteria.GetFullName().Equals(""))
				{
					QBXMLString += "<FromName>" + XmlTextCodec.EscapeXml(searchCriteria.GetFullName()) + "</FromName>";
				}
				if (!searchCriteria.GetDescription().Equals(""))
				{
					QBXMLString += "<ToName>" + XmlTextCodec.EscapeXml(searchCriteria.GetDescription()) + "</ToName>";
				}
				QBXMLString += "</NameRangeFilter>";
			}

			// AccountType is emitted only for type 19 and only when the criteria's account type is
			// non-zero.
			if (queryType == 19 && searchCriteria.GetAccountType() != 0)
			{
				QBXMLString += "<AccountType>" + searchCriteria.GetAccountTypeName() + "</AccountType>";
			}

			// With IsCurrentVersionNewer("8.0") true, a TaxLineId value takes precedence over a
			// TaxLineName value for the currency filter.
			if (IsCurrentVersionNewer("8.0"))
			{
				if (searchCriteria.GetTaxLineId().Length > 0)
				{
					QBXMLString += "<CurrencyFilter><ListID>" + searchCriteria.GetTaxLineId() + "</ListID></CurrencyFilter>";
				}
				else if (searchCriteria.GetTaxLineName().Length > 0)
				{
					QBXMLString += "<CurrencyFilter><FullName>" + searchCriteria.GetTaxLineName() + "</FullName></CurrencyFilter>";
				}
			}

			// For types 12 and 1, BankNumber, RoutingNumber and PhoneNumber give minimum, maximum
			// and exact TotalBalanceFilter elements; exception 501 is raised when all three are
			// set.
			if (queryType == 12 || queryType == 1)
			{
				if (searchCriteria.GetBankNumber().Length > 0 && searchCriteria.GetRoutingNumber().Length > 0 && searchCriteria.GetPhoneNumber().Length > 0)
				{
					throw new QuickBooksException(501, "Only one of TotalBalanceMinimum, TotalBalanceMaximum and TotalBalance may be specified");
				}
				if (searchCriteria.GetBankNumber().Length > 0)
				{
					QBXMLString += "<TotalBalanceFilter><Operator>GreaterThanEqual</Operator><Amount>" + searchCriteria.GetBankNumber() + "</Amount></TotalBalanceFilter>";
				}
				if (searchCriteria.GetRoutingNumber().Length > 0)
				{
					QBXMLString += "<TotalBalanceFilter><Operator>LessThanEqual</Operator><Amount>" + searchCriteria.GetRoutingNumber() + "</Amount></TotalBalanceFilter>";
				}
				if (searchCriteria.GetPhoneNumber().Length > 0)
				{
					QBXMLString += "<TotalBalanceFilter><Operator>Equal</Operator><Amount>" + searchCriteria.GetPhoneNumber() + "</Amount></TotalBalanceFilter>";
				}
			}

			// Requires IsCurrentVersionNewer("4.0"); on older versions names-only retrieval adds
			// nothing here.
			if (m_RetrieveNamesOnly && IsCurrentVersionNewer("4.0"))
			{
				QBXMLString += "<IncludeRetElement>ListID</IncludeRetElement>";
				QBXMLString += "<IncludeRetElement>FullName</IncludeRetElement>";
				QBXMLString += "<IncludeRetElement>Name</IncludeRetElement>";
			}
			return QBXMLString;
		}

		/// <summary>
		/// A non-empty CurrencyName value is sent as the reference number and excludes every other
		/// filter in this method; otherwise MaxReturned, date, entity, account, reference-number
		/// and paid-status filters are built.
		/// </summary>
		private string ParseEntityTxnQuery()
		{
			string QBXMLString = "";
			if (!searchCriteria.GetCurrencyName().Equals(""))
			{
				// Case-sensitive reference numbers need IsCurrentVersionNewer("4.0"); otherwise
				// 752 is thrown before anything is appended.
				if (m_RefNumberCaseSensitive && !IsCurrentVersionNewer("4.0"))
				{
					throw new QuickBooksException(752, "QBXMLVersion must be 4.0 or greater to use case-sensitive reference numbers.");
				}
				QBXMLString += m_RefNumberCaseSensitive ? "<RefNumberCaseSensitive>" : "<RefNumber>";
				QBXMLString += XmlTextCodec.EscapeXml(searchCriteria.GetCurrencyName());
				QBXMLString += m_RefNumberCaseSensitive ? "</RefNumberCaseSensitive>" : "</RefNumber>";
			}
			else
			{
				if (m_MaxReturned != 0)
				{
					QBXMLString += "<MaxReturned>" + m_MaxReturned + "</MaxReturned>";
				}
				QBXMLString += ParseModifiedDateFilter();
				QBXMLString += ParseTxnDateFilter();

				if (!searchCriteria.GetBalanceAmount().Equals(""))
				{
					if (m_FindWithChildren)
					{
						QBXMLString += "<EntityFilter><FullNameWithChildren>" + XmlTextCodec.EscapeXml(searchCriteria.GetBalanceAmount()) + "</FullNameWithChildren></EntityFilter>";
					}
					else
					{
						QBXMLString += "<EntityFilter><FullName>" + XmlTextCodec.EscapeXml(searchCriteria.GetBalanceAmount()) + "</FullName></EntityFilter>";
					}
				}
				// Searching by entity ListID needs IsCurrentVersionNewer("2.0"), checked only when
				// a BalanceRef value is set.
				if (!searchCriteria.GetBalanceRef().Equals(""))
				{
					if (!IsCurrentVersionNewer("2.0"))
					{
						throw new QuickBooksException(752, "QBXMLVersion must be 2.0 or greater to search by EntityId.");
					}
					if (m_FindWithChildren)
					{
						QBXMLString += "<EntityFilter><ListIDWithChildren>" + XmlTextCodec.EscapeXml(searchCriteria.GetBalanceRef()) + "</ListIDWithChildren></EntityFilter>";
					}
					else
					{
						QBXMLString += "<EntityFilter><ListID>" + XmlTextCodec.EscapeXml(searchCriteria.GetBalanceRef()) + "</ListID></EntityFilter>";
					}
				}

				if (!searchCriteria.GetDebitAmount().Equals(""))
				{
					QBXMLString += "<AccountFilter><FullName>" + XmlTextCodec.EscapeXml(searchCriteria.GetDebitAmount()) + "</FullName></AccountFilter>";
				}
				if (!searchCriteria.GetCreditAmount().Equals(""))
				{
					QBXMLString += "<AccountFilter><ListID>" + XmlTextCodec.EscapeXml(searchCriteria.GetCreditAmount()) + "</ListID></AccountFilter>";
				}

				// As with names, one reference-number filter is emitted: StateName Contains, then
				// PostalCode StartsWith, then CountryName EndsWith, then a range from
				// StreetAddress to CityName.
				if (!searchCriteria.GetStateName().Equals(""))
				{
					QBXMLString += "<RefNumberFilter><MatchCriterion>Contains</MatchCriterion><RefNumber>" + XmlTextCodec.EscapeXml(searchCriteria.GetStateName()) + "</RefNumber></RefNumberFilter>";
				}
				else if (!searchCriteria.GetPostalCode().Equals(""))
				{
					QBXMLString += "<RefNumberFilter><MatchCriterion>StartsWith</MatchCriterion><RefNumber>" + XmlTextCodec.EscapeXml(searchCriteria.GetPostalCode()) + "</RefNumber></RefNumberFilter>";
				}
				else if (!searchCriteria.GetCountryName().Equals(""))
				{
					QBXMLString += "<RefNumberFilter><MatchCriterion>EndsWith</MatchCriterion><RefNumber>" + XmlTextCodec.EscapeXml(searchCriteria.GetCountryName()) + "</RefNumber></RefNumberFilter>";
				}
				else if (!(searchCriteria.GetStreetAddress().Equals("") && searchCriteria.GetCityName().Equals("")))
				{
					QBXMLString += "<RefNumberRangeFilter>";
					if (!searchCriteria.GetStreetAddress().Equals(""))
					{
						QBXMLString += "<FromRefNumber>" + XmlTextCodec.EscapeXml(searchCriteria.GetStreetAddress()) + "</FromRefNumber>";
					}
					if (!searchCriteria.GetCityName().Equals(""))
					{
						QBXMLString += "<ToRefNumber>" + XmlTextCodec.EscapeXml(searchCriteria.GetCityName()) + "</ToRefNumber>";
					}
					QBXMLString += "</RefNumberRangeFilter>";
				}

				// Paid status applies only to types 4, 3 and 42; 2 gives PaidOnly, 3 gives
				// NotPaidOnly and other values add nothing.
				if (queryType == 4 || queryType == 3 || queryType == 42)
				{
					if (searchCriteria.GetPaidStatus() == 2)
					{
						QBXMLString += "<PaidStatus>PaidOnly</PaidStatus>";
					}
					if (searchCriteria.GetPaidStatus() == 3)
					{
						QBXMLString += "<PaidStatus>NotPaidOnly</PaidStatus>";
					}
				}
			}

			// These trailing elements are added in both branches, including when a reference
			// number is searched.
			if (queryType != 42 && !HasQboeCredentials() && GetMessageSetId())
			{
				QBXMLString += "<IncludeLineItems>true</IncludeLineItems>";
			}
			// IncludeComponentLineItems is sent only when line items are off and the type is 100
			// with custom type name "BuildAssembly".
			if (!GetMessageSetId() && queryType == 100 && m_CustomTypeName.Equals("BuildAssembly"))
			{
				QBXMLString += "<IncludeComponentLineItems>" + (IsIncludeComponentLineItems() ? "true" : "false") + "</IncludeComponentLineItems>";
			}
			if (ShouldSkipLinkedTxns())
			{
				QBXMLString += "<IncludeLinkedTxns>true</IncludeLinkedTxns>";
			}
			return QBXMLString;
		}

		/// <summary>
		/// Runs ResponseParser with the signon settings and response tag, turns status codes above
		/// 1 into exceptions, then rebuilds resultItems and copies the iterator values back into
		/// this object.
		/// </summary>
		private void ProcessResponse(string response)
		{
			ResponseParser parser = new ResponseParser();
			parser.SetHasSignon(HasQboeCredentials());
			parser.singleSignon = SingleSignon;
			parser.SetResponseTag(GetRootElementName());
			int intRC = parser.ParseResponse(response, GetRetElementName());
			// Only codes above 1 reach CreateResponseException, and it throws only when the result
			// is non-null with a non-zero error code; code 1 passes through with no records
			// parsed.
			if (intRC > 1)
			{
				QuickBooksException error = CreateResponseException(intRC, parser.statusMessage, 4);
				if (error != null && error.ErrorCode() != 0)
				{
					throw error;
				}
			}

			// The three parser lists are paired by index, and missing ids or names become empty
			// strings. Example: three record blocks with two captured ids give the third
			// TextTriple an empty id and name.
			resultItems = new ConnectionList();
			for (int index = 0; index < parser.responseBlocks.Size(); index++)
			{
				string id = index < parser.valueList.Size() ? (string)parser.valueList.ElementAt(index) : "";
				string name = index < parser.textList.Size() ? (string)parser.textList.ElementAt(index) : "";
				resultItems.AddItem(new TextTriple(id, name, (string)parser.responseBlocks.ElementAt(index)));
			}
			// Overwrites the iterator id and remaining count even when the response carried none,
			// in which case the count becomes 0 and ExecuteIteratorSearch will refuse further
			// calls.
			SetIteratorId(parser.iteratorIdValue);
			SetRemainingResults(parser.remainingCountValue);
			m_ResultCount = parser.retCountValue;
		}

		/// <summary>
		/// Maps named properties to fields: a get returns the value as text, a set stores it and
		/// returns an empty string, and unrecognised names fall through to the base class.
		/// </summary>
		protected internal override string GetContextValue(QueryRequest2 request)
		{
			if (request.IsName("ParseResponse"))
			{
				// Lets a caller parse a response obtained elsewhere, filling resultItems and the
				// iterator fields exactly as ExecuteSearch would.
				ProcessResponse(request.GetStringValue());
				return "";
			}
			if (request.IsName("SearchAggregate"))
			{
				// Getting this value builds the request without sending it, but it still runs
				// CheckCriteria and clears the iterator id and remaining count.
				if (request.IsGet())
				{
					return BuildRequestXml();
				}
				return "";
			}
			if (request.IsName("RefNumberCaseSensitive"))
			{
				if (request.IsGet())
				{
					return m_RefNumberCaseSensitive ? "True" : "False";
				}
				m_RefNumberCaseSensitive = request.GetBoolValue();
				return "";
			}
			if (request.IsName("EntityID"))
			{
				if (request.IsGet())
				{
					return searchCriteria.GetBalanceRef();
				}
				searchCriteria.SetBalanceRef(request.GetStringValue());
				return "";
			}
			if (request.IsName("IterateResults"))
			{
				if (request.IsGet())
				{
					return m_IterateResults ? "True" : "False";
				}
				m_IterateResults = request.GetBoolValue();
				return "";
			}
			if (request.IsName("IteratorId"))
			{
				if (request.IsGet())
				{
					return GetConnectionMode();
				}
				SetIteratorId(request.GetStringValue());
				return "";
			}
			if (request.IsName("FindWithChildren"))
			{
				if (request.IsGet())
				{
					return m_FindWithChildren ? "True" : "False";
				}
				m_FindWithChildren = request.GetBoolValue();
				return "";
			}
			if (request.IsName("DeletionType"))
			{
				// The criteria object is recreated when null so that these properties can be set
				// before any search.
				if (searchCriteria == null)
				{
					searchCriteria = new Account();
				}
				if (request.IsGet())
				{
					return searchCriteria.GetExternalId();
				}
				searchCriteria.SetExternalId(request.GetStringValue());
				return "";
			}
			if (request.IsName("Date"))
			{
				if (searchCriteria == null)
				{
					searchCriteria = new Account();
				}
				if (request.IsGet())
				{
					return searchCriteria.GetLastSyncTime();
				}
				searchCriteria.SetLastSyncTime(request.GetStringValue());
				return "";
			}
			if (request.IsName("CurrencyId"))
			{
				if (searchCriteria == null)
				{
					searchCriteria = new Account();
				}
				if (request.IsGet())
				{
					return searchCriteria.GetTaxLineId();
				}
				searchCriteria.SetTaxLineId(request.GetStringValue());
				return "";
			}
			if (request.IsName("CurrencyName"))
			{
				if (searchCriteria == null)
				{
					searchCriteria = new Account();
				}
				if (request.IsGet())
				{
					return searchCriteria.GetTaxLineName();
				}
				searchCriteria.SetTaxLineName(request.GetStringValue());
				return "";
			}
			if (request.IsName("RetrieveNamesOnly"))
			{
				if (request.IsGet())
				{
					return m_RetrieveNamesOnly ? "True" : "False";
				}
				m_RetrieveNamesOnly = request.GetBoolValue();
				return "";
			}
			if (request.IsName("IncludeComponentLineItems"))
			{
				if (request.IsGet())
				{
					return m_IncludeComponentLineItems ? "True" : "False";
				}
				m_IncludeComponentLineItems = request.GetBoolValue();
				return "";
			}
			if (request.IsName("TxnDateRangeFilterName"))
			{
				if (request.IsGet())
				{
					return m_TxnDateRangeFilterName;
				}
				m_TxnDateRangeFilterName = request.GetStringValue();
				return "";
			}
			if (request.IsName("ModifiedDateRangeFilterName"))
			{
				if (request.IsGet())
				{
					return m_ModifiedDateRangeFilterName;
				}
				m_ModifiedDateRangeFilterName = request.GetStringValue();
				return "";
			}
			if (request.IsName("TransactionDateStart"))
			{
				if (searchCriteria == null)
				{
					searchCriteria = new Account();
				}
				if (request.IsGet())
				{
					return searchCriteria.GetBalanceDate();
				}
				searchCriteria.SetBalanceDateText(request.GetStringValue());
				return "";
			}
			if (request.IsName("TransactionDateEnd"))
			{
				if (searchCriteria == null)
				{
					searchCriteria = new Account();
				}
				if (request.IsGet())
				{
					return searchCriteria.GetOriginDate();
				}
				searchCriteria.SetOriginDateText(request.GetStringValue());
				return "";
			}
			if (request.IsName("IncludeRetElements"))
			{
				if (request.IsGet())
				{
					return m_IncludeRetElements;
				}
				m_IncludeRetElements = request.GetStringValue();
				return "";
			}
			if (request.IsName("TotalBalance"))
			{
				if (searchCriteria == null)
				{
					searchCriteria = new Account();
				}
				if (request.IsGet())
				{
					return searchCriteria.GetPhoneNumber();
				}
				searchCriteria.SetPhoneNumber(request.GetStringValue());
				return "";
			}
			if (request.IsName("RawSearchCriteriaXML"))
			{
				if (request.IsGet())
				{
					return m_reqXML;
				}
				m_reqXML = request.GetStringValue();
				return "";
			}
			if (request.IsName("StopIterator"))
			{
				if (request.IsGet())
				{
					return m_StopIterator.ToString();
				}
				m_StopIterator = request.GetBoolValue();
				return "";
			}
			if (request.IsName("FullRequest"))
			{
				if (request.IsGet())
				{
					return m_FullRequest.ToString();
				}
				m_FullRequest = request.GetBoolValue();
				return "";
			}
			if (request.IsName("MetaDataType"))
			{
				if (request.IsGet())
				{
					return m_MetaDataType.ToString();
				}
				m_MetaDataType = request.GetIntValue();
				return "";
			}
			// Read-only: setting it is accepted and ignored.
			if (request.IsName("ResultCount"))
			{
				if (request.IsGet())
				{
					return m_ResultCount.ToString();
				}
				return "";
			}
			return base.GetContextValue(request);
		}

		/// <summary>
		/// Continues or stops an iterator opened by an earlier search; it relies on m_IteratorId
		/// and m_Iterator from the previous ProcessResponse, so it must follow a search whose
		/// response carried an iterator.
		/// </summary>
		public void ExecuteIteratorSearch()
		{
			if (searchCriteria == null)
			{
				throw new QuickBooksException(201, "You must set the SearchCriteria.");
			}
			// In send mode a ticket or a URL must already exist; build-only mode skips this check.
			if (requestMode == 0 && RequestProcessor.GetTicket().Equals("") && Url.Equals(""))
			{
				throw new QuickBooksException(999, "You must open a persistant connection before calling this method.");
			}
			// Uses the remaining count from the last response; a count of 0 throws 201 before
			// anything is built.
			if (IsQbpos() <= 0)
			{
				throw new QuickBooksException(201, "No results left to retrieve.");
			}
			if (!IsCurrentVersionNewer("5.0") && !base.IsQbpos())
			{
				throw new QuickBooksException(752, "QBXMLVersion must be at least 5.0 to use this feature.");
			}
			if (!m_IterateResults)
			{
				throw new QuickBooksException(201, "You must set the IterateResults configuration setting to True to use this feature.");
			}
			if (queryType == 0)
			{
				throw new QuickBooksException(201, "QueryType must be specified prior to search.");
			}
			// Types 2, 19, 38 and 22 through 36 are refused, which matches the types
			// SearchIsAggregate never starts an iterator for.
			if (queryType == 2 || queryType == 19 || queryType == 38 || (queryType >= 22 && queryType <= 36))
			{
				throw new QuickBooksException(201, "This QueryType does not support Iterator Queries.");
			}

			string QBXMLString = (m_FullRequest ? base.BuildRequestMessage(3) : "");
			QBXMLString += "<" + GetQueryString();
			// Example: with iterator id "X" and StopIterator false the tag opens as
			// <InvoiceQueryRq iterator="Continue" iteratorID="X">.
			QBXMLString += m_StopIterator ? " iterator=\"Stop\" iteratorID=\"" : " iterator=\"Continue\" iteratorID=\"";
			QBXMLString += GetConnectionMode() + "\">";
			// MaxReturned is emitted unconditionally here, even when it is 0.
			QBXMLString += "<MaxReturned>" + GetMaxReturned() + "</MaxReturned>";

			// Iterator requests repeat only the line-item and linked-transaction flags; date, name
			// and reference filters are not sent again.
			if (IsTxnQuery())
			{
				if (queryType != 42 && !HasQboeCredentials() && GetMessageSetId())
				{
					QBXMLString += "<IncludeLineItems>true</IncludeLineItems>";
				}
				if (ShouldSkipLinkedTxns())
				{
					QBXMLString += "<IncludeLinkedTxns>true</IncludeLinkedTxns>";
				}
			}

			QBXMLString += BuildIncludeRetElements();

			// Add OwnerID
			if (!HasQboeCredentials() && !IsEnforceMaxLength())
			{
				if (!(queryType == 15 || queryType == 100 || queryType == 101 || queryType == 22
					|| queryType == 23 || queryType == 24 || queryType == 25 || queryType == 26
					|| queryType == 27 || queryType == 28 || queryType == 29 || queryType == 30
					|| queryType == 31 || queryType == 34 || queryType == 38 || queryType == 32
					|| queryType == 33 || queryType == 35 || queryType == 36 || queryType == 43))
				{
					QBXMLString += "<OwnerID>0</OwnerID>";
				}
			}

			QBXMLString += "</" + GetQueryString() + ">";
			QBXMLString += (m_FullRequest ? GetMessageFooter() : "");
			// m_LastRequest is set before sending, so it shows the request even when sending or
			// parsing throws.
			m_LastRequest = QBXMLString;

			if (requestMode != 1)
			{
				string response = SendMessage(QBXMLString);
				NotifyMessage("Parsing XML Response.");
				ProcessResponse(response);
				m_resXML = response;
			}
		}

		internal string BuildAccountRef(string tagName, string listId, string fullName)
		{
			return BuildEntityRef(tagName, listId, fullName, false);
		}

		/// <summary>
		/// Both values are escaped and each is emitted only if non-empty; with both empty the
		/// result is an empty string, or 201 is thrown when required is true.
		/// </summary>
		internal string BuildEntityRef(string tagName, string listId, string fullName, bool required)
		{
			string QBXMLString = "";
			if (listId.Length > 0 || fullName.Length > 0)
			{
				listId = XmlTextCodec.EscapeXml(listId);
				fullName = XmlTextCodec.EscapeXml(fullName);
				QBXMLString += "<" + tagName + ">";
				if (listId.Length > 0)
				{
					QBXMLString += "<ListID>" + listId + "</ListID>";
				}
				if (fullName.Length > 0)
				{
					QBXMLString += "<FullName>" + fullName + "</FullName>";
				}
				QBXMLString += "</" + tagName + ">";
			}
			else if (required)
			{
				throw new QuickBooksException(201, tagName + " must be specified for this transaction.");
			}
			return QBXMLString;
		}

		/// <summary>
		/// Builds bodies for types 32, 33, 34 and 38 from criteria fields; every other type gets an
		/// empty string.
		/// </summary>
		internal string BuildDeletionFilter()
		{
			string QBXMLString = "";
			switch (queryType)
			{
				case 32:
					QBXMLString += BuildEntityRef("PayeeEntityRef", searchCriteria.GetBalanceRef(), searchCriteria.GetBalanceAmount(), true);
					QBXMLString += BuildAccountRef("APAccountRef", searchCriteria.GetCreditAmount(), searchCriteria.GetDebitAmount());
					// DueDate is emitted for every type 32 request, so with no LastSyncTime value
					// the element is empty.
					QBXMLString += "<DueDate>" + searchCriteria.GetLastSyncTime() + "</DueDate>";
					break;
				case 33:
					QBXMLString += BuildEntityRef("ItemInventoryAssemblyRef", searchCriteria.GetBalanceRef(), searchCriteria.GetBalanceAmount(), true);
					// The entity reference is built first, so a missing item reference throws
					// before the missing date is reported.
					if (searchCriteria.GetLastSyncTime().Length == 0)
					{
						throw new QuickBooksException(201, "Date is required for ItemAssembliesCanBuild queries.");
					}
					QBXMLString += "<TxnDate>" + searchCriteria.GetLastSyncTime() + "</TxnDate>";
					break;
				case 34:
				case 38:
					if (searchCriteria.GetExternalId().Length == 0)
					{
						throw new QuickBooksException(201, queryType == 34
							? "DeletionType is required for ListDeleted queries."
							: "DeletionType is required for TxnDeleted queries.");
					}
					// Example: DeletionType "Customer,Vendor" on type 34 yields two ListDelType
					// elements, one per comma-separated entry, each inserted without escaping.
					string[] deletionTypes = TextCodec.Split(searchCriteria.GetExternalId(), ",");
					for (int index = 0; index < deletionTypes.Length; index++)
					{
						if (queryType == 34)
						{
							QBXMLString += "<ListDelType>" + deletionTypes[index] + "</ListDelType>";
						}
						else
						{
							QBXMLString += "<TxnDelType>" + deletionTypes[index] + "</TxnDelType>";
						}
					}
					// BalanceDate and OriginDate supply the deleted-date bounds; either one alone
					// is enough to emit the filter.
					if (searchCriteria.GetBalanceDate().Length > 0 || searchCriteria.GetOriginDate().Length > 0)
					{
						QBXMLString += "<DeletedDateRangeFilter>";
						if (searchCriteria.GetBalanceDate().Length > 0)
						{
							QBXMLString += "<FromDeletedDate>" + searchCriteria.GetBalanceDate() + "</FromDeletedDate>";
						}
						if (searchCriteria.GetOriginDate().Length > 0)
						{
							QBXMLString += "<ToDeletedDate>" + searchCriteria.GetOriginDate() + "</ToDeletedDate>";
						}
						QBXMLString += "</DeletedDateRangeFilter>";
					}
					break;
			}
			return QBXMLString;
		}

		/// <summary>
		/// Needs IsCurrentVersionNewer("4.0"), names-only retrieval off, a non-empty list and a
		/// supporting query type. Example: "FullName,Name" gives FullName, Name and then ListID;
		/// "listid,Name" adds no extra ListID because the check ignores case.
		/// </summary>
		internal string BuildIncludeRetElements()
		{
			string QBXMLString = "";
			if (IsCurrentVersionNewer("4.0") && !IsEnforceMaxLength() && m_IncludeRetElements.Length > 0 && SupportsIncludeRetElements())
			{
				string[] elements = TextCodec.Split(m_IncludeRetElements, ",");
				if (elements != null)
				{
					bool hasListId = false;
					for (int index = 0; index < elements.Length; index++)
					{
						if (string.Compare(elements[index], "ListID", StringComparison.OrdinalIgnoreCase) == 0)
						{
							hasListId = true;
						}
						QBXMLString += "<IncludeRetElement>" + elements[index] + "</IncludeRetElement>";
					}
					// ListID is appended when absent, which keeps the id available for
					// ResponseParser to capture.
					if (!hasListId)
					{
						QBXMLString += "<IncludeRetElement>ListID</IncludeRetElement>";
					}
				}
			}
			return QBXMLString;
		}

		/// <summary>
		/// Returns true only when m_IncludeLinkedTxns is set and the type is one of those listed;
		/// callers then add IncludeLinkedTxns true.
		/// </summary>
		internal bool ShouldSkipLinkedTxns()
		{
			if (!m_IncludeLinkedTxns)
			{
				return false;
			}
			switch (queryType)
			{
				case 3:
				case 4:
				case 5:
				case 6:
				case 8:
				case 9:
				case 10:
				case 11:
				case 13:
				case 14:
				case 39:
				case 42:
				case 100:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Event sink for the streaming XML parser: it copies each matching Ret element back into
		/// text and records its first TxnID or ListID and its name, in three parallel lists.
		/// </summary>
		internal sealed class ResponseParser : IDataSink
		{
			public string statusMessage;
			private string m_Response;
			private string m_RetElementName;
			private string m_ResponseTag;
			/// <summary>
			/// Seeking and in-record states alternate: a matching start tag switches to in-record
			/// and its end tag switches back.
			/// </summary>
			private bool m_SeekingRecord;
			private bool m_InRecord;
			private bool m_LookingForId;
			/// <summary>
			/// Set when an id element opens; the next text blob becomes the record's id, and it is
			/// cleared after that one capture.
			/// </summary>
			private bool m_CaptureId;
			private ByteBuffer m_Buffer;
			private XmlRequestBase m_Parser;
			private bool m_CapturingName;
			private bool m_LookingForName;
			/// <summary>
			/// Set after a Name is captured so that an immediately following FullName can replace
			/// it.
			/// </summary>
			private bool m_PendingFullName;
			/// <summary>
			/// Exceptions raised inside callbacks are stored here and thrown by ParseResponse after
			/// the parse finishes.
			/// </summary>
			private SdkException m_ParseError;

			public void SetHasSignon(bool b)
			{
				m_HasSignon = b;
			}

			public void SetResponseTag(string b)
			{
				m_ResponseTag = b;
			}

			public bool singleSignon = false;
			/// <summary>
			/// Holds one rebuilt XML string per record; valueList and textList are filled in step,
			/// one entry per captured id.
			/// </summary>
			public ConnectionList responseBlocks = new ConnectionList();
			public ConnectionList valueList = new ConnectionList();
			public ConnectionList textList = new ConnectionList();
			private bool m_HasSignon = false;
			private int m_ElementCount = 0;
			public string iteratorIdValue = "";
			public int retCountValue = 0;
			public int remainingCountValue = 0;
			/// <summary>
			/// Stack of open element names; its top is the parent of the element being opened,
			/// which is how a record's own name is told apart from nested ones.
			/// </summary>
			private ConnectionList m_ElementStack = new ConnectionList();
			/// <summary>
			/// These three bytes are written around element names when rebuilding record XML.
			/// </summary>
			private byte m_OpenBracket = 60;
			private byte m_CloseBracket = 62;
			private byte m_Slash = 47;

			public ResponseParser()
			{
			}

			/// <summary>
			/// Exact match, or for "Item*Ret" any name starting with "Item" and ending with "Ret";
			/// for example "ItemServiceRet" matches and "InvoiceRet" does not.
			/// </summary>
			public bool IsMatchingElement(string name)
			{
				if (m_RetElementName.Equals(name))
				{
					return true;
				}
				if (m_RetElementName.Equals("Item*Ret"))
				{
					return name.StartsWith("Item") && name.EndsWith("Ret");
				}
				return false;
			}

			public void WriteEntry(string b, string name, string ab, bool ac)
			{
				m_ElementCount++;
				// Counts every element opened since ParseResponse started; the third one supplies
				// the iterator attributes, and any exception while reading or parsing an attribute
				// leaves its default of "" or 0.
				if (m_ElementCount == 3)
				{
					try
					{
						iteratorIdValue = m_Parser.GetAttribute("iteratorID");
					}
					catch (Exception)
					{
						iteratorIdValue = "";
					}
					try
					{
						string retCount = m_Parser.GetAttribute("retCount");
						retCountValue = retCount.Length == 0 ? 0 : int.Parse(retCount);
					}
					catch (Exception)
					{
						retCountValue = 0;
					}
					try
					{
						string remaining = m_Parser.GetAttribute("iteratorRemainingCount");
						remainingCountValue = remaining.Length == 0 ? 0 : int.Parse(remaining);
					}
					catch (Exception)
					{
						remainingCountValue = 0;
					}
				}

				// A matching element starts a new buffer with its opening tag and resets every
				// capture flag for the record.
				if (m_SeekingRecord)
				{
					if (IsMatchingElement(name))
					{
						m_Buffer = new ByteBuffer();
						m_SeekingRecord = false;
						m_InRecord = true;
						m_LookingForId = true;
						m_CaptureId = false;
						m_LookingForName = true;
						m_CapturingName = false;
						m_PendingFullName = false;
						m_Buffer.Write(new byte[] { m_OpenBracket });
						m_Buffer.Append(TextCodec.GetBytes(name));
						m_Buffer.AppendByte(m_CloseBracket);
					}
				}
				else if (m_InRecord)
				{
					// Only the first TxnID or ListID in a record is captured; a TxnID also turns
					// off name lookup, so transaction records get an empty name.
					if (m_LookingForId && name != null && (name.Equals("TxnID") || name.Equals("ListID")))
					{
						m_LookingForId = false;
						m_CaptureId = true;
						if (name.Equals("TxnID"))
						{
							m_LookingForName = false;
						}
					}
					// Handled before the next check so that a FullName directly after a captured
					// Name clears the Name text and is captured instead.
					if (m_PendingFullName)
					{
						m_PendingFullName = false;
						if (name != null && name.Equals("FullName"))
						{
							m_CapturingName = true;
							textList.SetAt("", textList.Size() - 1);
						}
					}
					// The name counts only when its parent, the current stack top, is the record
					// element itself; text is appended to the last textList entry, which was
					// created when the id was captured.
					if (m_LookingForName && name != null && (name.Equals("FullName") || name.Equals("Name")))
					{
						string parent = (string)m_ElementStack.GetAt(m_ElementStack.Size() - 1);
						if (IsMatchingElement(parent))
						{
							m_LookingForName = false;
							m_CapturingName = true;
							if (name.Equals("Name"))
							{
								m_PendingFullName = true;
							}
						}
					}
					m_Buffer.AppendByte(m_OpenBracket);
					m_Buffer.Append(TextCodec.GetBytes(name));
					m_Buffer.AppendByte(m_CloseBracket);
				}
				// Pushed after the parent check so that the stack top during the check is still
				// the parent.
				m_ElementStack.Add((object)name);
			}

			/// <summary>
			/// Every text blob inside a record is copied into the buffer; the id capture adds a new
			/// entry to both lists, and name text is converted before being appended to the latest
			/// name.
			/// </summary>
			public void WriteBlob(byte[] b)
			{
				if (m_InRecord)
				{
					m_Buffer.Append(b);
				}
				if (m_CaptureId)
				{
					valueList.Add((object)TextCodec.GetString(b));
					textList.Add((object)"");
					m_CaptureId = false;
				}
				if (m_CapturingName)
				{
					int last = textList.Size() - 1;
					string text = (string)textList.ElementAt(last);
					text += TextCodec.GetString(TextCodec.ConvertEncoding(9, b));
					textList.SetAt(text, last);
				}
			}

			public void WriteText(string b)
			{
			}

			/// <summary>
			/// Writes the end tag into the buffer; closing the record stores the rebuilt XML and
			/// returns to seeking, and closing Name or FullName ends name capture.
			/// </summary>
			public void WriteRecord(string b, string name, string ab, bool ac)
			{
				if (m_InRecord)
				{
					m_Buffer.AppendByte(m_OpenBracket);
					m_Buffer.AppendByte(m_Slash);
					m_Buffer.Append(TextCodec.GetBytes(name));
					m_Buffer.AppendByte(m_CloseBracket);
					if (IsMatchingElement(name))
					{
						// An id element that opened without delivering text leaves m_CaptureId set
						// at the record's end, which is recorded as error 901.
						if (m_CaptureId)
						{
							m_ParseError = new QuickBooksException(901, "Internal Error: Failed to find ID.");
						}
						responseBlocks.Add((object)m_Buffer.GetString());
						m_SeekingRecord = true;
						m_InRecord = false;
					}
					else if (m_CapturingName && name != null && (name.Equals("Name") || name.Equals("FullName")))
					{
						m_CapturingName = false;
					}
				}
				// Popped for every end tag, in or out of records, keeping the stack aligned with
				// WriteEntry's pushes.
				m_ElementStack.RemoveAt(m_ElementStack.Size() - 1);
			}

			public void WriteKey(string b)
			{
			}

			public void WriteIndexed(int b, string d)
			{
			}

			public void WriteList(string b, string[] d)
			{
			}

			public void WriteName(string b)
			{
			}

			public void WriteTitle(string b)
			{
			}

			public void WriteSource(string b)
			{
			}

			public void WritePair(string b, string d)
			{
			}

			public void WriteMapping(string b, string d)
			{
			}

			/// <summary>
			/// Turns a -1 search result into an exception, which ParseResponse converts into
			/// QuickBooksException 901.
			/// </summary>
			public int CheckParseResult(int b)
			{
				if (b == -1)
				{
					throw new Exception("Failure to parse string.");
				}
				return b;
			}

			/// <summary>
			/// Returns true when the response does not open with a record element, meaning status
			/// codes must be read. For the wildcard it extracts the first tag's name; if no
			/// complete tag is found it also returns true.
			/// </summary>
			private bool LacksLeadingRecord(string head)
			{
				if (m_RetElementName.Contains("*"))
				{
					int start = head.IndexOf("<");
					if (start != -1)
					{
						int end = head.IndexOf(">", start);
						if (end != -1)
						{
							return !IsMatchingElement(TextCodec.SubstringRange(head, start + 1, end));
						}
					}
					return true;
				}
				return !head.StartsWith("<" + m_RetElementName);
			}

			/// <summary>
			/// Finds tagName, then the statusCode attribute after it; the offsets 12 and 15 are the
			/// lengths of the literal texts statusCode=" and statusMessage=". Example:
			/// statusCode="1" returns 1 and stores the unescaped message; "0" returns 0 without
			/// reading a message.
			/// </summary>
			private int ReadStatusCode(string head, string tagName)
			{
				int code = 0;
				int tagStart = CheckParseResult(head.IndexOf(tagName));
				int codeStart = CheckParseResult(head.IndexOf("statusCode=\"", tagStart)) + 12;
				int codeEnd = CheckParseResult(head.IndexOf("\"", codeStart));
				string codeText = TextCodec.SubstringRange(head, codeStart, codeEnd);
				if (!codeText.Equals("0"))
				{
					code = int.Parse(codeText);
					int messageStart = CheckParseResult(head.IndexOf("statusMessage=\"", tagStart)) + 15;
					int messageEnd = CheckParseResult(head.IndexOf("\"", messageStart));
					statusMessage = XmlTextCodec.UnescapeXml(TextCodec.SubstringRange(head, messageStart, messageEnd));
				}
				return code;
			}

			/// <summary>
			/// Resets the per-parse state, checks status codes in the head of the response, and
			/// only when the resulting code is 0 streams the whole response through this sink.
			/// </summary>
			public int ParseResponse(string response, string retElementName)
			{
				int intRC = 0;
				try
				{
					m_Response = response;
					m_RetElementName = retElementName;
					m_SeekingRecord = true;
					m_InRecord = false;
					m_ElementCount = 0;
					iteratorIdValue = "";
					retCountValue = 0;
					remainingCountValue = 0;
					// Status attributes are searched only within the first 1000 characters of the
					// response.
					string head = response.Length > 1000 ? TextCodec.SubstringRange(response, 0, 1000) : response;
					if (LacksLeadingRecord(head))
					{
						if (m_HasSignon)
						{
							// The signon status is read first; the response's own status is read
							// only when the signon code is 0.
							intRC = ReadStatusCode(head, "SignonMsgsRs");
						}
						if (intRC == 0)
						{
							intRC = ReadStatusCode(head, m_ResponseTag + "MsgsRs");
						}
					}
				}
				catch (Exception)
				{
					throw new QuickBooksException(901, "XML Parser Error in Search.", "");
				}

				// Code 530 is treated as success only when both signon flags are set.
				if (intRC == 530 && m_HasSignon && singleSignon)
				{
					intRC = 0;
				}

				// Records are parsed only on a zero code, so any status error leaves all three
				// lists empty.
				if (intRC == 0)
				{
					m_ParseError = null;
					m_Parser = new XmlRequestBase(this, new object());
					m_Parser.SetValidate(false);
					m_Parser.SetNotifyAll(true);
					m_Parser.Parse(response);
					// Thrown after the parse finishes, so records stored before the error remain
					// in the lists but never reach ProcessResponse.
					if (m_ParseError != null)
					{
						throw m_ParseError;
					}
				}
				return intRC;
			}
		}
	}
}
