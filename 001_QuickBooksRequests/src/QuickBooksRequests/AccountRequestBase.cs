/*
 * Turns request documents into QuickBooks account additions and generic object additions, then
 * writes the results back into the same documents. AccountRequestBase passes the values input.Yh
 * returns for lowercase keys to an AccountData, maps account type names to numeric codes and back,
 * and writes a filtered set of result fields; AccountAddRequest runs those steps in order inside
 * Attach. ObjectAddBase instead gathers numbered property/value inputs into a NodeList tree,
 * renders each top-level object as XML text for a QueueBridge, and reads the results back from it;
 * GenericAddRequest drives that path. Both request classes return 0 from GetQbXmlMode, which picks
 * the Add spelling of element names and the add wording in logs.
 */
namespace QuickBooksRequests {
	/// <summary>
	/// Reading, writing and logging here share one set of lowercase key names, and AddRequestSchema
	/// and ResponseSchema list the same names, so a key renamed in one place must be renamed in the
	/// others.
	/// </summary>
	internal class AccountRequestBase : QbRequestWriter {
		/// <summary>
		/// Each key is forwarded only when input.Yh gives a non-null value for it, so a key that is
		/// absent leaves the AccountData as it was; any exception raised on the way is rethrown
		/// wrapped in a QbxmlException.
		/// </summary>
		protected internal void ReadAccountFields(IDocumentModel input, AccountData account) {
			try {
				if(input.Yh("bankaccount") != null) {
					account.t(input.Yh("bankaccount"));
				}

				if(input.Yh("name") != null) {
					account.c(input.Yh("name"));
				}

				if(input.Yh("number") != null) {
					account.G(input.Yh("number"));
				}

				if(input.Yh("description") != null) {
					account.F(input.Yh("description"));
				}

				// isactive is gated by StringUtil.wG on its value instead of a null test, and the
				// value goes through BoolParser.I before it reaches account.M.
				if(!StringUtil.wG(input.Yh("isactive"))) {
					account.M(BoolParser.I(input.Yh("isactive")));
				}

				if(input.Yh("openingbalance") != null) {
					account.B(input.Yh("openingbalance"));
				}

				if(input.Yh("openingdate") != null) {
					// openingdate passes through FormatIsoDate before it reaches account.D; the
					// other plain keys go through unchanged.
					account.D(FormatIsoDate(input.Yh("openingdate")));
				}

				if(input.Yh("parentid") != null) {
					account.K(input.Yh("parentid"));
				}

				if(input.Yh("parentname") != null) {
					account.U(input.Yh("parentname"));
				}

				// Type names are matched after ToLower, so 'Bank', 'BANK' and 'bank' all give code
				// 3, and a name outside the list leaves account.H uncalled. The codes must match
				// the reverse switch in WriteAccountFields, where nonposting is 16 even though it
				// sits between 10 and 11.
				string type = input.Yh("type");
				if(!StringUtil.wG(type)) {
					switch(type.ToLower()) {
						case "accountspayable": account.H(1);break;
						case "accountsreceivable": account.H(2);break;
						case "bank": account.H(3);break;
						case "costofgoodssold": account.H(4);break;
						case "creditcard": account.H(5);break;
						case "equity": account.H(6);break;
						case "expense": account.H(7);break;
						case "fixedasset": account.H(8);break;
						case "income": account.H(9);break;
						case "longtermliability": account.H(10);break;
						case "nonposting": account.H(16);break;
						case "otherasset": account.H(11);break;
						case "othercurrentasset": account.H(12);break;
						case "othercurrentliability": account.H(13);break;
						case "otherexpense": account.H(14);break;
						case "otherincome": account.H(15);break;
					}

					// specialaccounttype sits inside the type branch, so it is ignored unless type
					// is supplied too.
					if(input.Yh("specialaccounttype") != null) {
						// This key, and the currency and tax line keys below, reach account.y as
						// 'Name=value' strings instead of through their own calls.
						account.y("SpecialAccountType=" + input.Yh("specialaccounttype"));
					}
				}

				if(input.Yh("currencyname") != null) {
					account.y("CurrencyName=" + input.Yh("currencyname"));
				}

				if(input.Yh("currencyid") != null) {
					account.y("CurrencyId=" + input.Yh("currencyid"));
				}

				if(input.Yh("taxlineid") != null) {
					account.y("TaxLineID=" + input.Yh("taxlineid"));
				}
			} catch(System.Exception ex) {
				throw new QbxmlException(ex);
			}
		}

		/// <summary>
		/// Writes every field: the FieldSet passed in is newly constructed, and WriteAccountFields
		/// takes its write-everything path when that set's B() is 0.
		/// </summary>
		protected internal void WriteAllAccountFields(IDocumentModel output, AccountData account) {
			WriteAccountFields(output, account, new FieldSet<string>());
		}

		/// <summary>
		/// The names tested against fields are not the output keys: TotalBalance selects balance,
		/// Balance selects accountbalance (read from NonInclusiveBalance), BankNumber selects
		/// bankaccount, and ParentRef selects both parentid and parentname.
		/// </summary>
		protected internal void WriteAccountFields(IDocumentModel output, AccountData account, FieldSet<string> fields) {
			// LogResponse runs before any field is written, and it looks up logfile in the same
			// output document.
			this.LogResponse(output, account);
			// A count of 0 means no filter, so every guarded field below is written.
			int fieldCount = fields.B();
			if(fieldCount == 0 || fields.Contains("BankNumber")) {
				output.Yw("bankaccount", account.y());
			}

			if(fieldCount == 0 || fields.Contains("ListID")) {
				output.Yw("id", account.kO());
			}

			if(fieldCount == 0 || fields.Contains("Name")) {
				output.Yw("name", account.O());
			}

			if(fieldCount == 0 || fields.Contains("FullName")) {
				output.Yw("fullname", account.y("FullName"));
			}

			if(fieldCount == 0 || fields.Contains("AccountNumber")) {
				output.Yw("number", account.D());
			}

			if(fieldCount == 0 || fields.Contains("Desc")) {
				output.Yw("description", account.x());
			}

			if(fieldCount == 0 || fields.Contains("Sublevel")) {
				output.Yw("sublevel", account.y("Sublevel"));
			}

			// editsequence is written whatever the filter holds, and so is rss:guid below.
			output.Yw("editsequence", account.y("EditSequence"));
			if(fieldCount == 0 || fields.Contains("TotalBalance")) {
				output.Yw("balance", account.S());
			}

			if(fieldCount == 0 || fields.Contains("Balance")) {
				output.Yw("accountbalance", account.y("NonInclusiveBalance"));
			}

			if(fieldCount == 0 || fields.Contains("IsActive")) {
				output.Yw("isactive", "" + account.W());
			}

			if(fieldCount == 0 || fields.Contains("ParentRef")) {
				output.Yw("parentid", account.p());
				output.Yw("parentname", account.B());
			}

			// The guid is a fixed prefix followed by account.O(), the same value that is written
			// as name.
			output.Yw("rss:guid", "QuickBoooks Account: " + account.O());
			// The two timestamps need the filter to allow them and also a value for which
			// StringUtil.wG is false; the fields above are passed to Yw without that second check.
			if((fieldCount == 0 || fields.Contains("TimeCreated")) && !StringUtil.wG(account.y("TimeCreated"))) {
				output.Yw("timecreated", account.y("TimeCreated"));
			}

			if((fieldCount == 0 || fields.Contains("TimeModified")) && !StringUtil.wG(account.y("TimeModified"))) {
				output.Yw("timemodified", account.y("TimeModified"));
			}

			if(fieldCount == 0 || fields.Contains("AccountType")) {
				// UNSPECIFIED stays when account.l() returns a code outside 1 to 16.
				string type = "UNSPECIFIED";
				switch(account.l()) {
					case 1: type = "ACCOUNTSPAYABLE";break;
					case 2: type = "ACCOUNTSRECEIVABLE";break;
					case 3: type = "BANK";break;
					case 4: type = "COSTOFGOODSSOLD";break;
					case 5: type = "CREDITCARD";break;
					case 6: type = "EQUITY";break;
					case 7: type = "EXPENSE";break;
					case 8: type = "FIXEDASSET";break;
					case 9: type = "INCOME";break;
					case 10: type = "LONGTERMLIABILITY";break;
					case 16: type = "NONPOSTING";break;
					case 11: type = "OTHERASSET";break;
					case 12: type = "OTHERCURRENTASSET";break;
					case 13: type = "OTHERCURRENTLIABILITY";break;
					case 14: type = "OTHEREXPENSE";break;
					case 15: type = "OTHERINCOME";break;
				}

				output.Yw("type", type);
			}

			if(fieldCount == 0 || fields.Contains("SpecialAccountType")) {
				output.Yw("specialaccounttype", account.y("SpecialAccountType"));
			}

			if(fieldCount == 0 || fields.Contains("CashFlowClassification")) {
				output.Yw("cashflowclassification", account.y("CashFlowClassification"));
			}

			if(fieldCount == 0 || fields.Contains("CurrencyRef")) {
				output.Yw("currencyname", account.y("CurrencyName"));
				output.Yw("currencyid", account.y("CurrencyId"));
			}

			// TaxLineInfo is searched for TaxLineID and TaxLineName elements, and each output key
			// is written only when its closing tag is present.
			if(!StringUtil.wG(account.y("TaxLineInfo")) && (fieldCount == 0 || fields.Contains("TaxLineInfoRet"))) {
				string taxLineInfo = account.y("TaxLineInfo");
				if(taxLineInfo.IndexOf("</TaxLineID>") > -1) {
					// The start index skips the 11 characters of <TaxLineID>: for
					// '<TaxLineID>42</TaxLineID>' TextHelper.K gets 11 and 13, the span that holds
					// 42.
					output.Yw("taxlineid", TextHelper.K(taxLineInfo, taxLineInfo.IndexOf("<TaxLineID>") + 11, taxLineInfo.IndexOf("</TaxLineID>")));
				}

				if(taxLineInfo.IndexOf("</TaxLineName>") > -1) {
					// Same scheme, skipping the 13 characters of <TaxLineName>.
					output.Yw("taxlinename", TextHelper.K(taxLineInfo, taxLineInfo.IndexOf("<TaxLineName>") + 13, taxLineInfo.IndexOf("</TaxLineName>")));
				}
			}

			// output.Ps() runs once, after all of this account's fields.
			output.Ps();
		}

		/// <summary>
		/// Writes nothing unless the document has a logfile value for which StringUtil.wG is false.
		/// Mode 1 logs account.t() as an update and mode 0 as an add; any other mode logs only
		/// StringUtil.mL(this) followed by ' request sent'.
		/// </summary>
		protected internal void LogRequest(IDocumentModel input, AccountData account) {
			string logFile = input.Yh("logfile");
			if(!StringUtil.wG(logFile)) {
				string message = "";
				if(GetQbXmlMode() == 1) {
					message = message + "Update request:\r\n" + account.t() + "\r\n";
				} else if(GetQbXmlMode() == 0) {
					message = message + "Add request:\r\n" + account.t() + "\r\n";
				} else {
					message = message + StringUtil.mL(this) + " request sent\r\n";
				}

				Logger.I(logFile).e(3, "\r\n" + message);
			}
		}

		/// <summary>
		/// Uses the same logfile gate as LogRequest; WriteAccountFields calls it with the output
		/// document.
		/// </summary>
		protected internal void LogResponse(IDocumentModel input, AccountData account) {
			string logFile = input.Yh("logfile");
			if(!StringUtil.wG(logFile)) {
				Logger.I(logFile).e(3, "\r\nResponse:\r\n" + account.U());
			}
		}

		public AccountRequestBase() {
		}

		/// <summary>
		/// Input descriptions for an account add; the type values listed are the names
		/// ReadAccountFields accepts, compared without regard to case.
		/// </summary>
		public static string AddRequestSchema = "<input name=name" + "           		    desc='The name of the Account.'/>" + "<input name=number" + "                 desc='The number of the account.'/>" + "<input name=bankaccount" + "            desc='The bank account number for the account (or an identifying note).'/>" + "<input name=description" + "            desc='A textual description for the account.'/>" + "<input name=isactive" + "               desc='This property indicates whether the account is currently enabled for use by QuickBooks.'/>" + "<input name=openingbalance" + "         desc='The opening balance of the account (by default zero). Note that this property is only used when adding new accounts to QuickBooks.'/>" + "<input name=openingdate" + "            desc='The opening balance date of the account. Note that this property is only used when adding new accounts to QuickBooks.'/>" + "<input name=parentid" + "               desc='This is a reference to a parent Account. If Parent is set to a nonempty string, then this Account is a sub-account or job of its Parent.'/>" + "<input name=parentname" + "             desc='This is a reference to a parent Account. If Parent is set to a nonempty string, then this Account is a sub-account of its Parent.'/>" + "<input name=currencyname" + "           desc='The name of the type of currency being used.'/>" + "<input name=currencyid" + "             desc='The unique id of the type of currency being used.'/>" + "<input name=type" + "     					      desc='The type of account. You must set this property before adding an account to QuickBooks.' values='ACCOUNTSPAYABLE,ACCOUNTSRECEIVABLE,BANK,COSTOFGOODSSOLD,CREDITCARD,EQUITY,EXPENSE,FIXEDASSET,INCOME,LONGTERMLIABILITY,OTHERASSET,OTHERCURRENTASSET,OTHERCURRENTLIABILITY,OTHEREXPENSE,OTHERINCOME,NONPOSTING' />" + "<input name=taxlineid" + "     					  desc='The id of the line on the tax form this account is associated with, if any. Check the CompanyInfo to see which tax form is associated with the company file.' />" + "<input name=specialaccounttype" + "     desc='The special account type in QuickBooks if applicable.' values='AccountsPayable, AccountsReceivable, CondenseItemAdjustmentExpenses, CostOfGoodsSold, DirectDepositLiabilities, Estimates, ExchangeGainLoss, InventoryAssets, ItemReceiptAccount, OpeningBalanceEquity, PayrollExpenses, PayrollLiabilities, PettyCash, PurchaseOrders, ReconciliationDifferences, RetainedEarnings, SalesOrders, SalesTaxPayable, UncategorizedExpenses, UncategorizedIncome, UndepositedFunds' />";
		/// <summary>
		/// Output descriptions for the keys WriteAccountFields writes, including the keys it writes
		/// without a filter check.
		/// </summary>
		public static string ResponseSchema = "<output name=name" + "           		     desc='The name of the Account.'/>" + "<output name=fullname" + "       		     desc='The full name of the Account including parents.'/>" + "<output name=number" + "                 desc='The number of the account.'/>" + "<output name=balance" + "                desc='The balance of the account, including sub-accounts.'/>" + "<output name=accountbalance" + "         desc='The balance of this account only. Does not include sub-accounts.'/>" + "<output name=bankaccount" + "            desc='The bank account number for the account (or an identifying note).'/>" + "<output name=description" + "            desc='A textual description for the account.'/>" + "<output name=isactive" + "               desc='This property indicates whether the object is currently enabled for use by QuickBooks.'/>" + "<output name=parentid" + "               desc='This is a reference to a parent Account. If parentid is set to a nonempty string, then this Account is a sub-account or job of its parent.'/>" + "<output name=parentname" + "             desc='This is a reference to a parent Account. If parentname is set to a nonempty string, then this Account is a sub-account of its Parent.'/>" + "<output name=id" + "	                  	 desc='The unique identifier for the account.'/>" + "<output name=sublevel" + "               desc='The number of ancestors this Account has.'/>" + "<output name=editsequence" + "           desc='An identifier for this copy of the object, used for versioning.'/>" + "<output name=type" + "     				       desc='The type of account.'/>" + "<output name=specialaccounttype" + "     desc='The special account type associated with this account, if applicable.'/>" + "<output name=currencyname" + "           desc='The name of the type of currency being used.'/>" + "<output name=currencyid" + "             desc='The unique id of the type of currency being used.'/>" + "<output name=cashflowclassification" + "  desc='Indicates how the account is classified for cash flow reporting.' value='None, Operating, Investing, Financing, NotApplicable.'/>" + "<output name=taxlineid" + "              desc='The id of the line on the tax form this account is associated with, if any. Check the CompanyInfo to see which tax form is associated with the company file.'/>" + "<output name=taxlinename" + "            desc='The name of the line on the tax form this account is associated with, if any. Check the CompanyInfo to see which tax form is associated with the company file.'/>" + "<output name=timecreated" + "            desc='The time the customer was created.'/>" + "<output name=timemodified" + "           desc='The time the customer was modified.'/>";
	}

	/// <summary>
	/// Builds generic add or modify requests from numbered property, propertyvalue and propertytype
	/// inputs. Every method reads the Request field, so SetRequest must run before any of them.
	/// </summary>
	internal class ObjectAddBase : QbRequestWriter {
		/// <summary>
		/// objectname and objecttype go to the bridge whether or not raw XML is used. Returns true
		/// only when rawxml is neither null nor empty, after handing it to bridge.Lookup; the
		/// caller then skips BuildProperties.
		/// </summary>
		protected internal bool TryUseRawXml(QueueBridge bridge) {
			bool useRawXml = false;
			bridge.SetLeft(Request.Yh("objectname"));
			bridge.SetRight(Request.Yh("objecttype"));
			string rawXml = Request.Yh("rawxml");
			if(!(rawXml == null || rawXml.Equals(""))) {
				bridge.Lookup(rawXml);
				useRawXml = true;
			}

			return useRawXml;
		}

		/// <summary>
		/// Gathers all properties into one NodeList tree and then renders it with BuildXml. Each
		/// property name is split by StringUtil.kS on '_' into a path, so
		/// 'CustomerAdd_BillAddress_City' with value 'X' puts City under BillAddress under
		/// CustomerAdd.
		/// </summary>
		protected internal void BuildProperties(QueueBridge bridge) {
			int propertyCount = Request.Yd("property");
			int valueCount = Request.Yd("propertyvalue");
			int typeCount = Request.Yd("propertytype");
			// The property and propertyvalue totals must be equal; propertytype may have fewer
			// entries, and properties beyond its end keep their value without conversion.
			if(propertyCount != valueCount) {
				throw new QbxmlException("The count of property and propertyvalue doesn't match!");
			}

			// Every NodeList holds its element name first, then either child NodeLists or, for a
			// leaf, the value string; FindChildIndex and BuildXml depend on that layout. The
			// root's own name is never rendered.
			NodeList root = new NodeList();
			root.Add("Root");
			for(int index = 0; index < propertyCount; index++) {
				string name = Request.Ym("property", index);
				// Conversion sees the name before the Ret rewrite below, so aggregate values are
				// matched against the original tag name.
				string value = StringUtil.wK(Request.Ym("propertyvalue", index));
				if(index < typeCount) {
					value = ConvertPropertyValue(name, value, Request.Ym("propertytype", index));
				}

				// Mode 0 renames Ret elements to Add: 'CustomerRet_Name' becomes
				// 'CustomerAdd_Name', and a trailing 'Ret' becomes 'Add'. Names that start with
				// PriceLevelPerItem drop Ret before '#' instead, so 'PriceLevelPerItemRet#2_x'
				// becomes 'PriceLevelPerItem#2_x'.
				if(GetQbXmlMode() == 0) {
					if(name.StartsWith("PriceLevelPerItem")) {
						name = name.Replace("Ret_", "Add_").Replace("Ret#", "#");
					} else {
						name = name.Replace("Ret_", "Add_").Replace("Ret#", "Add#");
					}

					if(name.EndsWith("Ret")) {
						name = TextHelper.K(name, 0, name.Length - 3) + "Add";
					}
				} else if(GetQbXmlMode() == 1) {
					if(name.StartsWith("PriceLevelPerItem")) {
						name = name.Replace("Ret_", "Add_").Replace("Ret#", "#");
					} else {
						name = name.Replace("Ret_", "Mod_").Replace("Ret#", "Mod#");
					}

					if(name.EndsWith("Ret")) {
						// TextHelper.K is given 0 and Length - 3, the bounds of the name without
						// its trailing Ret.
						name = TextHelper.K(name, 0, name.Length - 3) + "Mod";
					}
				}

				string[] path = StringUtil.kS(name, "_");
				InsertPath(root, path, 0, value);
			}

			// The return value of BuildXml is not used here; its output reaches the bridge through
			// SetPair.
			BuildXml(bridge, root, 0);
		}

		/// <summary>
		/// Type names are compared without regard to case; types other than date, double and
		/// aggregate, such as string, integer or datetime, return the value unchanged.
		/// </summary>
		protected internal string ConvertPropertyValue(string name, string value, string type) {
			if(type.ToUpper().Equals("DATE")) {
				// A date that makes DateFormatHelper.R or Rg throw is kept as given.
				try {
					value = DateFormatHelper.R(value).Rg("yyyy-MM-dd");
				} catch(System.Exception) {
				}
			} else if(type.ToUpper().Equals("DOUBLE")) {
				// Normalises to two decimals after a dot: '12' gives '12.00', '12.' gives '12.00'
				// and '1,5' gives '1.50'. For '12.345' the dot is at 2, so TextHelper.K gets the
				// bound 5.
				value = value.Replace(",", ".");
				int dot = value.IndexOf('.');
				if(dot < 0) {
					value += ".00";
				} else if(value.Length == dot + 1) {
					value += "00";
				} else if(value.Length == dot + 2) {
					value += "0";
				} else if(value.Length > dot + 3) {
					value = TextHelper.K(value, 0, dot + 3);
				}
			} else if(type.ToUpper().Equals("AGGREGATE")) {
				// Any '#...' suffix is cut from the name so that '<name>' can match the element
				// inside value.
				int hash = name.IndexOf("#");
				if(hash > -1) {
					name = TextHelper.K(name, 0, hash);
				}

				int start = value.IndexOf("<" + name + ">");
				int end = value.IndexOf("</" + name + ">");
				if(start > -1 && end > -1) {
					// start + name.Length + 2 skips '<', the name and '>': for 'BillAddress' (11
					// characters) found at 0, the inner text starts at 13 and runs to the closing
					// tag.
					value = TextHelper.K(value, start + name.Length + 2, end);
				}

				// Inner tags ending in Ret>, opening or closing, are renamed to Add> or Mod> to
				// match the mode; this runs even when the outer tags were not found.
				if(GetQbXmlMode() == 0) {
					value = value.Replace("Ret>", "Add>");
				} else if(GetQbXmlMode() == 1) {
					value = value.Replace("Ret>", "Mod>");
				}
			}

			return value;
		}

		/// <summary>
		/// Renders one NodeList. Depth 0 is the root and depth 1 holds the top-level objects; only
		/// depth 2 and below are wrapped in tags, with any '#...' suffix after position 0 dropped.
		/// At depth 0 each child is rendered into a fresh TextBuilder and handed to bridge.SetPair
		/// under its own suffix-free name, so for Root, CustomerAdd, Name, 'Acme' the bridge gets
		/// CustomerAdd paired with '&lt;Name&gt;Acme&lt;/Name&gt;'.
		/// </summary>
		private string BuildXml(QueueBridge bridge, NodeList node, int depth) {
			TextBuilder builder = new TextBuilder();
			string tag = (string)node.R(0);
			int hash = tag.IndexOf("#");
			if(hash > 0) {
				tag = TextHelper.K(tag, 0, hash);
			}

			if(depth > 1) {
				builder.PL("<");
				builder.PL(tag);
				builder.PL(">");
			}

			for(int index = 1; index < node.y(); index++) {
				if(depth == 0) {
					builder = new TextBuilder();
				}

				if(node.R(index) is NodeList) {
					builder.PL(BuildXml(bridge, (NodeList)node.R(index), depth + 1));
				} else {
					// Leaf values are passed to PL as they are, which lets aggregate values carry
					// XML markup through.
					builder.PL(node.R(index));
				}

				if(depth == 0) {
					// At depth 0 every child is cast to NodeList; that holds for trees built by
					// InsertPath, which adds only NodeLists to the root after its name.
					string childName = (string)((NodeList)node.R(index)).R(0);
					int childHash = childName.IndexOf("#");
					if(childHash > 0) {
						childName = TextHelper.K(childName, 0, childHash);
					}

					bridge.SetPair(childName, builder.ToString());
				}
			}

			if(depth > 1) {
				builder.PL("</");
				builder.PL(tag);
				builder.PL(">");
			}

			return builder.ToString();
		}

		/// <summary>
		/// Walks or creates one node for each path segment from level onward, and attaches value to
		/// the node for the last segment. A new segment with '#' after its first character is
		/// placed right after the last sibling whose name starts with the same prefix and '#': with
		/// Line#1 at index 3, Line#2 goes to parent.e at position 4, which keeps numbered siblings
		/// together. With no such sibling the position comes out as 1 and the node is added at the
		/// end.
		/// </summary>
		private void InsertPath(NodeList parent, string[] path, int level, string value) {
			string segment = path[level];
			NodeList child;
			int position = FindChildIndex(parent, segment);
			// Index 0 holds the parent's name, so only a result above 0 means an existing child
			// was found and is reused.
			if(position > 0) {
				child = (NodeList)parent.R(position);
			} else {
				child = new NodeList();
				child.Add(segment);
				int hash = segment.IndexOf("#");
				if(hash > 0) {
					string prefix = TextHelper.K(segment, 0, hash);
					position = FindChildIndex(parent, prefix + "#") + 1;
				}

				if(level == path.Length - 1) {
					child.Add(value);
					if(position > 1) {
						parent.e(position, child);
					} else {
						parent.Add(child);
					}

					return;
				}

				if(position > 1) {
					parent.e(position, child);
				} else {
					parent.Add(child);
				}
			}

			InsertPath(child, path, level + 1, value);
		}

		/// <summary>
		/// Scans from the last entry back to 1, so the last match wins, and skips entries that are
		/// not NodeLists (leaf values). A name ending in '#' matches any child name that starts
		/// with it; any other name must match exactly. Returns 0 when nothing matches, and callers
		/// read that as not found because index 0 is the parent's own name.
		/// </summary>
		private int FindChildIndex(NodeList parent, string name) {
			for(int index = parent.y() - 1; index > 0; index--) {
				if(parent.R(index) is NodeList) {
					NodeList child = (NodeList)parent.R(index);
					if(child.y() > 0) {
						string childName = (string)child.R(0);
						if((name.EndsWith("#") && childName.StartsWith(name)) || childName.Equals(name)) {
							return index;
						}
					}
				}
			}

			return 0;
		}

		/// <summary>
		/// Nothing is logged unless a logfile is given. Modes 0 and 1 both log bridge.GetLeft();
		/// any other mode logs only StringUtil.mL(this) followed by ' request sent.'.
		/// </summary>
		protected internal void LogRequestXml(IDocumentModel input, QueueBridge bridge) {
			string logFile = input.Yh("logfile");
			if(!StringUtil.wG(logFile)) {
				if(GetQbXmlMode() == 1) {
					Logger.I(logFile).e(2, "[Request]\r\n" + bridge.GetLeft());
				} else if(GetQbXmlMode() == 0) {
					Logger.I(logFile).e(2, "[Request]\r\n" + bridge.GetLeft());
				} else {
					string message = StringUtil.mL(this) + " request sent.\r\n";
					Logger.I(logFile).e(2, "[Request]\r\n" + message);
				}
			}
		}

		/// <summary>
		/// With rawResponse, bridge.GetRight() is written unparsed as RawXMLResponse. Otherwise,
		/// for each bridge item, node.Q gets the item's name and node.S gets '/',
		/// CollectXmlFieldsRecursive fills Request from node under '/' plus node.M(), and
		/// Request.Ps() follows, once per item.
		/// </summary>
		protected internal void WriteResponse(string message, QueueBridge bridge, bool rawResponse) {
			if(rawResponse) {
				Request.Yw("RawXMLResponse", bridge.GetRight());
				Request.Ps();
			} else {
				XmlElementNode node = new XmlElementNode();
				node.SetBuildDom(true);
				node.v("CacheContent=true");
				for(int index = 0; index < bridge.GetCount(); index++) {
					node.Q(bridge.GetItemName(index));
					node.S("/");
					CollectXmlFieldsRecursive(Request, node, "/" + node.M());
					Request.Ps();
				}
			}
		}

		protected internal void SetRequest(IDocumentModel request) {
			Request = request;
		}

		/// <summary>
		/// Null until SetRequest runs; GenericAddRequest.Attach sets it before anything else.
		/// </summary>
		protected internal IDocumentModel Request = null;
		public ObjectAddBase() {
		}
	}

	/// <summary>
	/// Generic add for any object named by objectname; GetQbXmlMode returns 0, so property names
	/// and aggregate values take the Add spelling.
	/// </summary>
	internal class GenericAddRequest : ObjectAddBase, ISessionContext {
		/// <summary>
		/// Raw XML short-circuits everything: properties are neither built nor logged, and the
		/// unparsed response is written. Otherwise, when StringUtil.wG is true for writetofile,
		/// bridge.Flush() runs and then WriteResponse; if not, FullRequest=True goes to
		/// TransformText and bridge.GetLeft() is passed to SaveRequestToFile.
		/// </summary>
		public void Attach(IDocumentModel request) {
			this.SetRequest(request);
			QueueBridge bridge = new QueueBridge();
			Ur(Request, bridge);
			if(!this.TryUseRawXml(bridge)) {
				this.BuildProperties(bridge);
				this.LogRequestXml(Request, bridge);
				if(StringUtil.wG(Request.Yh("writetofile"))) {
					bridge.Flush();
					WriteResponse("Object added successfully.", bridge, false);
				} else {
					bridge.TransformText("FullRequest=True");
					SaveRequestToFile(Request, bridge.GetLeft());
				}
			} else {
				WriteResponse("Object added successfully.", bridge, true);
			}
		}

		/// <summary>
		/// Returns markup that describes this request's inputs and outputs; the numbered property#,
		/// propertyvalue# and propertytype# inputs are the ones BuildProperties reads by index.
		/// </summary>
		public string GetSessionId() {
			TextBuilder builder = new TextBuilder();
			builder.PL("<mirorel:info" + "                          desc='Generic add, applicable to all objects in your Quickbooks account.'>");
			builder.PL(QbRequestWriter.NamespaceDeclaration);
			builder.PL(QbRequestWriter.ConnectionInputSpecs);
			builder.PL(QbRequestWriter.WriteToFileInputSpec);
			builder.PL("<mirorel:input name=objectname" + "    desc='The name of the object being added. It must be exactly as found in the QuickBooks SDK documentation. For instance: Customer, ItemService etc.'/>" + "<mirorel:input name=objecttype" + "    desc='The type of the object being added. List for list items, or Txn for transaction items. Note that the name of the object&apos;s Id property determines the object type: List items have a ListID property, and transaction items have a TxnID property.' Values='List, Txn' def='List'/>");
			builder.PL("<mirorel:input " + " name=property#" + "         desc='The name of the property to be added.' />");
			builder.PL("<mirorel:input " + " name=propertyvalue#" + "    desc='The value of the property to be added.' />");
			builder.PL("<mirorel:input " + " name=propertytype#" + "     desc='The type of the property to update.' values='string,date,datetime,double,integer,boolean,aggregate' " + "default='string'/>");
			builder.PL("<mirorel:input " + " name=rawxml" + "            desc='The raw xml to send to Quickbooks processor. " + "If the rawxml is set, the other properties will be ignored and the output will be the unparsed response xml. ' />");
			builder.PL("<mirorel:output name=output:*" + "          desc='The output properties.'/>");
			builder.PL("</mirorel:info>");
			return builder.ToString();
		}

		/// <summary>
		/// 0 selects the Add naming in BuildProperties and ConvertPropertyValue and the add branch
		/// in LogRequestXml.
		/// </summary>
		protected internal override int GetQbXmlMode() {
			return 0;
		}

		public GenericAddRequest() {
		}
	}

	/// <summary>
	/// Adds a single account by chaining the helpers of AccountRequestBase.
	/// </summary>
	internal class AccountAddRequest : AccountRequestBase, ISessionContext {
		/// <summary>
		/// UL runs first, then the name check rejects the request before any field is read. Any
		/// exception, including the one for a missing name, is rethrown wrapped in a new
		/// QbxmlException. When StringUtil.wG is true for writetofile, account.kD() runs and every
		/// field is written back into the request document; otherwise FullRequest=True goes to
		/// account.y and account.t() is saved to file.
		/// </summary>
		public void Attach(IDocumentModel request) {
			AccountData account = new AccountData();
			try {
				UL(request, account);
				if(StringUtil.wG(request.Yh("name"))) {
					throw new QbxmlException("Account name is missing.");
				}

				ReadAccountFields(request, account);
				this.LogRequest(request, account);
				if(StringUtil.wG(request.Yh("writetofile"))) {
					account.kD();
					WriteAllAccountFields(request, account);
				} else {
					account.y("FullRequest=True");
					SaveRequestToFile(request, account.t());
				}
			} catch(System.Exception ex) {
				throw new QbxmlException(ex);
			}
		}

		public string GetSessionId() {
			TextBuilder builder = new TextBuilder();
			builder.PL("<mirorel:info" + "                   desc='Adds an Account in QuickBooks.'>");
			builder.PL(QbRequestWriter.NamespaceDeclaration);
			builder.PL(QbRequestWriter.ConnectionInputSpecs);
			builder.PL(QbRequestWriter.WriteToFileInputSpec);
			builder.PL(AccountRequestBase.AddRequestSchema);
			builder.PL(AccountRequestBase.ResponseSchema);
			builder.PL("</mirorel:info>");
			return builder.ToString();
		}

		/// <summary>
		/// 0 makes LogRequest label the entry as an add.
		/// </summary>
		protected internal override int GetQbXmlMode() {
			return 0;
		}

		public AccountAddRequest() {
		}
	}
}
