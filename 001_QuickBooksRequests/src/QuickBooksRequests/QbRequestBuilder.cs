/*
 * Turns document inputs into request parameters and writes result rows back onto the document
 * model. Initialize must run first: it binds Context, builds OutputParams and checks the entity
 * name and line key, and every later method reads those fields. WriteQueryProperties and
 * LoadChildTables run a table-columns command and read ResultRows as column descriptions. They
 * turn matching inputs into numbered property, type and value entries, or into child-table
 * entries, in OutputParams. ApplyRenamedOutputs, BuildXmlRows, ResolveNextPage and WriteRowValues
 * then walk ResultRows as data rows. For each record they copy SourceParams onto Context, set id
 * values and call Context.Ps once per record.
 */
using System;
using QuickBooksRequests;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Transactions;

namespace QuickBooksRequests {
	internal class QbRequestBuilder {
		/// <summary>
		/// Set only by Initialize; every other method dereferences it, so Initialize has to come
		/// first.
		/// </summary>
		protected internal IDocumentModel Context = null;
		/// <summary>
		/// Every request parameter built here lands in this map, which Initialize takes from
		/// document.Pi().
		/// </summary>
		protected internal IPropertyMap OutputParams = null;
		protected internal string EntityName = "";
		protected internal string ObjectType = "";
		/// <summary>
		/// Stays empty until SetIdentifier gets a second "|" part. ResolveNextPage and
		/// WriteRowValues filter rows by it only when it is non-empty.
		/// </summary>
		protected internal string LineKeyValue = "";
		protected internal string LineKeyName = "";
		private DateFormatHelper dateHelper = new DateFormatHelper();
		protected internal static IKeyReference ColumnMap = new IKeyReference();
		protected internal static string[] ReservedKeys = new string[] {"OpeningBalance", "OpeningDate", "ActiveStatus", "StartModifiedDate", "EndModifiedDate", "StartTxnDate", "EndTxnDate"};
		protected internal static OperationResolver SharedState = new OperationResolver();
		/// <summary>
		/// Shared by both phases. The columns command leaves column descriptions here, and the
		/// output methods read it as data rows. Only WriteQueryProperties and LoadChildTables clear
		/// it, each before its command.
		/// </summary>
		protected internal LineItemList ResultRows = new LineItemList();
		/// <summary>
		/// Appended by LoadChildTables with one entry per child table, and never cleared here, so
		/// repeated calls add more entries. BuildXmlRows reads the entries in this order.
		/// </summary>
		protected internal LineItemList ChildTables = new LineItemList();
		/// <summary>
		/// The output methods call SourceParams.PA() at entry, so it must be assigned before any of
		/// them runs. Its names and values are copied onto Context before each record.
		/// </summary>
		protected internal IPropertyMap SourceParams;
		/// <summary>
		/// Binds the document and creates OutputParams. It then passes document.Pg() together with
		/// OutputParams to StringUtil.fw and ConnectionHelper.ApplyConnectionSettings before
		/// reading and checking the entity name, object type and line key.
		/// </summary>
		protected internal void Initialize(IDocumentModel document) {
			Context = document;
			this.OutputParams = document.Pi();
			StringUtil.fw(document.Pg(), this.OutputParams, false);
			ConnectionHelper.ApplyConnectionSettings(document, this.OutputParams);
			EntityName = document.Yh("entityname");
			// The entity name is required for every object type. When StringUtil.wG(EntityName)
			// holds, a QbxmlException is thrown and the object type is never read.
			if (StringUtil.wG(EntityName)) {
				throw new QbxmlException("The name of the entity must be specified to perform a delete.");
			}
			ObjectType = document.Yh("objecttype");
			LineKeyName = document.Yh("linekey");
			// The line key is required only when ObjectType is exactly "LineItem". The comparison
			// is case-sensitive, so "lineitem" passes without a line key.
			if (StringUtil.wG(LineKeyName) && ObjectType.Equals("LineItem")) {
				throw new QbxmlException("The line key must be specified if the object type is LineItem.");
			}
		}
		/// <summary>
		/// Writes behavior under behaviorKey#1 through behaviorKey#N, where N is the largest
		/// inputs.Pk value over all input names. Example: with LineKeyName "ExpenseLineId",
		/// behavior "DELETE" and a largest Pk of 3, it writes expensebehavior#1, #2 and #3.
		/// </summary>
		protected internal void SetLineBehaviorKeys(IDocumentModel document, string behavior) {
			IPropertyMap inputs = document.Pg();
			string[] names = inputs.PA();
			int maxCount = 0;
			int index = 0;
			while (index < names.Length) {
				if (inputs.Pk(names[index]) > maxCount) {
					maxCount = inputs.Pk(names[index]);
				}
				index++;
			}
			string behaviorKey = "item_behavior";
			// LineKeyName is lowercased before matching. Unknown names keep the item_behavior
			// default, whereas ConnectionNameKey returns "" for them.
			if (LineKeyName.ToLower().Equals("itemlineid") || LineKeyName.ToLower().Equals("lineitemid")) {
				behaviorKey = "item_behavior";
			} else if (LineKeyName.ToLower().Equals("expenselineid")) {
				behaviorKey = "expensebehavior";
			} else if (LineKeyName.ToLower().Equals("appliedtorefid")) {
				behaviorKey = "appliedto_behavior";
			} else if (LineKeyName.ToLower().Equals("earningsid")) {
				behaviorKey = "earningsbehavior";
			} else if (LineKeyName.ToLower().Equals("lineid")) {
				behaviorKey = "linebehavior";
			} else if (LineKeyName.ToLower().Equals("shiptoname")) {
				behaviorKey = "shiptobehavior";
			} else if (LineKeyName.ToLower().Equals("noteid")) {
				behaviorKey = "notebehavior";
			}
			// When maxCount stays 0, as with no inputs, no behavior entries are written.
			index = 0;
			while (index < maxCount) {
				this.OutputParams.Po(behaviorKey + "#" + (index + 1), behavior);
				index++;
			}
		}
		/// <summary>
		/// parts[0] always goes to "id". Only a second part sets LineKeyValue and is written under
		/// LineKeyName, and parts after the second are ignored.
		/// </summary>
		protected internal void SetIdentifier(string identifier) {
			string[] parts = StringUtil.kS(identifier, "|");
			this.OutputParams.Po("id", parts[0]);
			if (1 < parts.Length) {
				LineKeyValue = parts[1];
				this.OutputParams.Po(LineKeyName, LineKeyValue);
			}
		}
		protected internal void WriteQueryProperties(IDocumentModel document, IRecordConsumer consumer) {
			// The objecttype choice runs in this order: a non-empty listtype input wins, then
			// ObjectType "List", and anything else becomes "Txn".
			if (!StringUtil.wG(Context.Yh("listtype"))) {
				this.OutputParams.Po("objecttype", Context.Yh("listtype"));
			} else if (ObjectType.Equals("List")) {
				this.OutputParams.Po("objecttype", "List");
			} else {
				this.OutputParams.Po("objecttype", "Txn");
			}
			this.OutputParams.Po("objectname", EntityName);
			// The table whose columns are requested comes from the "_query" map of the language
			// service, not from EntityName.
			QueryService service = (QueryService)document.Yq("language.service");
			IPropertyMap queryInfo = service.Yg("_query");
			string table = queryInfo.PX("table");
			// Cleared so the loop below reads only the column rows produced by this command.
			ResultRows.Clear();
			IPropertyMap columnsRequest = document.Pi();
			columnsRequest.Po("query:table", table);
			columnsRequest.Po("connectionobject", ConnectionHelper.GetConnectionObject(Context));
			((ProviderBridge)(object)Context).A(new TableColumnsCommand(), columnsRequest, consumer);
			IPropertyMap inputs = document.Pg();
			LineItemList collections = new LineItemList();
			int index = 0;
			while (index < inputs.Pk("qbcollections")) {
				collections.Add((object)inputs.Pg("qbcollections", index));
				index++;
			}
			// The default is one empty name, so the aggregate loop still runs once and matches no
			// real column.
			string[] aggregates = new string[] {""};
			if (!StringUtil.wG(document.Yh("aggregatecolumns"))) {
				aggregates = StringUtil.kS(document.Yh("aggregatecolumns"), ",");
			}
			int rowIndex = 0;
			while (rowIndex < ResultRows.U()) {
				DataRow2 column = (DataRow2)ResultRows.t(rowIndex);
				string columnName = column.S("columnname");
				string readOnly = column.S("isreadonly");
				string dataType = column.S("datatype");
				// "#" is stripped from the column name so it can be compared with input names and
				// collection prefixes.
				columnName = ReplaceSubstring(columnName, "#", "");
				// Only columns whose isreadonly text is "false" in any case and which have a
				// non-zero input count produce entries. Read-only or unknown columns are skipped.
				if (inputs.Pk(columnName) != 0 && !StringUtil.wG(readOnly) && readOnly.ToLower().Equals("false")) {
					int valueIndex = 0;
					// Each input value of the column yields one property, type and value triple.
					while (valueIndex < inputs.Pk(columnName)) {
						string propertyName = columnName;
						index = 0;
						while (index < aggregates.Length) {
							// A column listed in aggregatecolumns is typed "aggregate". A name
							// ending in "Aggregate" is passed through ReplaceSubstring to "Ret"
							// for the property name. dataType keeps that value for the column's
							// later values.
							if (aggregates[index].Equals(columnName)) {
								dataType = "aggregate";
								if (columnName.EndsWith("Aggregate")) {
									propertyName = ReplaceSubstring(columnName, "Aggregate", "Ret");
								}
							}
							index++;
						}
						index = 0;
						while (index < collections.U()) {
							string collection = (string)collections.t(index);
							// Only the first matching collection prefix is rewritten. For the
							// second value of a column starting with collection C, C is replaced
							// by C#2.
							if (columnName.StartsWith(collection)) {
								propertyName = ReplaceSubstring(columnName, collection, collection + "#" + (valueIndex + 1));
								break;
							}
							index++;
						}
						string value = inputs.Pg(columnName, valueIndex);
						// The three "#" entries are always written together in this order, so
						// property, type and value stay aligned entry by entry.
						this.OutputParams.Po("property#", propertyName);
						this.OutputParams.Po("propertytype#", dataType);
						// Date values are written as yyyy-MM-dd. Datetime values go through
						// FormatDateTime, and any other type is written unchanged.
						if (dataType.Equals("date")) {
							this.OutputParams.Po("propertyvalue#", FormatDate(value));
						} else if (dataType.Equals("datetime")) {
							this.OutputParams.Po("propertyvalue#", FormatDateTime(value));
						} else {
							this.OutputParams.Po("propertyvalue#", value);
						}
						valueIndex++;
					}
				}
				rowIndex++;
			}
		}
		/// <summary>
		/// For each result row, builds an output row and copies SourceParams onto Context. It then
		/// writes custom fields, sets qb:id from listid or txnid and applies renames before calling
		/// Context.Ps.
		/// </summary>
		public void ApplyRenamedOutputs() {
			string[] sourceNames = SourceParams.PA();
			string[] renames = new string[0];
			if (!StringUtil.wG(Context.Yh("renameoutputs"))) {
				// Rename entries are taken in pairs: the second name of each pair receives
				// Context.Po().PX of the first name. The loop reads renames[i + 1] for every even
				// i.
				renames = StringUtil.kA(Context.Yh("renameoutputs"), ',');
			}
			IQueryTarget target = (IQueryTarget)Context.Yq("language.service");
			IPropertyMap connection = target.Yg("_connection");
			// When the connection gives no custom field mode, ConnectionHelper.ContactInfoFormat
			// is used.
			string customFieldMode = connection.PX(ConnectionHelper.CustomFieldMode);
			if (StringUtil.wG(customFieldMode)) {
				customFieldMode = ConnectionHelper.ContactInfoFormat;
			}
			int rowIndex = 0;
			while (rowIndex < ResultRows.U()) {
				DataRow2 row = (DataRow2)ResultRows.t(rowIndex);
				DataRow2 output = ((DataServiceAdapter)(object)Context.Po()).x();
				output.U(row.F());
				int index = 0;
				while (index < sourceNames.Length) {
					Context.Yw(sourceNames[index], SourceParams.PX(sourceNames[index]));
					index++;
				}
				// Custom fields are written only when the first customfield_name occurrence of the
				// output row is non-empty.
				if (!StringUtil.wG(output.l("customfield_name", 1))) {
					this.WriteCustomFields(output, "customfield_name", customFieldMode);
				}
				// Only ObjectType "List" or "Transaction" sets qb:id, and an empty listid or txnid
				// leaves it unset.
				if (ObjectType.Equals("List")) {
					string listId = output.S("listid");
					if (!StringUtil.wG(listId)) {
						Context.Yw("qb:id", listId);
					}
				} else if (ObjectType.Equals("Transaction")) {
					string txnId = output.S("txnid");
					if (!StringUtil.wG(txnId)) {
						Context.Yw("qb:id", txnId);
					}
				}
				int renameIndex = 0;
				while (renameIndex < renames.Length) {
					Context.Yw(renames[renameIndex + 1], Context.Po().PX(renames[renameIndex]));
					renameIndex += 2;
				}
				Context.Ps();
				rowIndex++;
			}
		}
		/// <summary>
		/// Writes each result row as one record. Scalar qb: fields are written directly, and
		/// child-table list columns are regrouped into XML.
		/// </summary>
		public void BuildXmlRows() {
			string[] sourceNames = SourceParams.PA();
			FieldSet<string> listColumns = new FieldSet<string>();
			int tableCount = ChildTables.U();
			int tableIndex = 0;
			// listColumns gathers every child table's list column key with "qb:" prepended, so the
			// field loop can skip them.
			while (tableIndex < tableCount) {
				ChildTable table = (ChildTable)ChildTables.t(tableIndex);
				KeyIterator keys = table.ChildColumns.G();
				while (keys.Pr()) {
					listColumns.Add("qb:" + (string)keys.Ph());
				}
				tableIndex++;
			}
			int rowIndex = 0;
			while (rowIndex < ResultRows.U()) {
				DataRow2 row = (DataRow2)ResultRows.t(rowIndex);
				IQueryTarget target = (IQueryTarget)Context.Yq("language.service");
				IPropertyMap connection = target.Yg("_connection");
				string customFieldMode = connection.PX(ConnectionHelper.CustomFieldMode);
				if (StringUtil.wG(customFieldMode)) {
					customFieldMode = ConnectionHelper.ContactInfoFormat;
				}
				LineItemList fields = row.y("qb:*");
				// maxCount is the highest row.e value among the row's fields and bounds the
				// occurrence loop below.
				int maxCount = 0;
				int index = 0;
				while (index < fields.U()) {
					if (row.e((string)fields.J(index)) > maxCount) {
						maxCount = row.e((string)fields.J(index));
					}
					index++;
				}
				index = 0;
				while (index < sourceNames.Length) {
					Context.Yw(sourceNames[index], SourceParams.PX(sourceNames[index]));
					index++;
				}
				int fieldCount = fields.U();
				index = 0;
				while (index < fieldCount) {
					string field = (string)fields.J(index);
					if (listColumns.Contains((object)field)) {
						index++;
						continue;
					}
					if (ObjectType.Equals("List")) {
						if (field.Equals("qb:listid")) {
							Context.Yw("id", row.S(field));
						}
					} else if (ObjectType.Equals("Transaction")) {
						if (field.Equals("qb:txnid")) {
							Context.Yw("id", row.S(field));
						}
					}
					// 3 is the length of "qb:", and TextHelper.t is given it to derive the output
					// name.
					int prefixLength = 3;
					// qb:customfield_name is expanded through WriteCustomFields. Every other
					// non-list field writes only its first occurrence.
					if (field.Equals("qb:customfield_name")) {
						this.WriteCustomFields(row, field, customFieldMode);
					} else {
						Context.Yw(TextHelper.t(field, prefixLength), row.l(field, 1));
					}
					index++;
				}
				int listColumnCount = listColumns.B();
				int occurrence = 1;
				while (occurrence <= maxCount) {
					index = 0;
					while (index < listColumnCount) {
						string field = listColumns.t(index);
						int prefixLength = 3;
						// Occurrence k of a list column goes to the first child table whose
						// ChildColumns holds that key. Its element name uses the original spelling
						// stored in ChildColumns, and empty values are dropped.
						if (row.e(field) >= occurrence) {
							string value = row.l(field, occurrence);
							if (!StringUtil.wG(value)) {
								string columnName = TextHelper.t(field, prefixLength);
								tableIndex = 0;
								while (tableIndex < tableCount) {
									ChildTable table = (ChildTable)ChildTables.t(tableIndex);
									if (table.ChildColumns.ContainsKey((object)columnName)) {
										columnName = (string)table.ChildColumns.a(columnName);
										this.AppendElement(table.RowXml, columnName, value);
										break;
									}
									tableIndex++;
								}
							}
						}
						index++;
					}
					tableIndex = 0;
					while (tableIndex < tableCount) {
						ChildTable table = (ChildTable)ChildTables.t(tableIndex);
						// A <Row> block is added only for tables that received elements at this
						// occurrence. RowXml.I(0) then runs so the next occurrence starts again.
						if (table.RowXml.K() > 0) {
							table.ChildXml.PL("  <Row>\r\n" + table.RowXml + "  </Row>\r\n");
							table.RowXml.I(0);
						}
						tableIndex++;
					}
					occurrence++;
				}
				tableIndex = 0;
				while (tableIndex < tableCount) {
					ChildTable table = (ChildTable)ChildTables.t(tableIndex);
					if (table.ChildXml.K() > 0) {
						// Example for table InvoiceLine: "<InvoiceLine>\r\n  <Row>\r\n
						// <Amount>…</Amount>\r\n  </Row>\r\n</InvoiceLine>" is written under the
						// table's AggregateColumn. Tables that got no rows write nothing.
						Context.Yw(table.AggregateColumn, "<" + table.TableName + ">\r\n" + table.ChildXml.ToString() + "</" + table.TableName + ">");
						table.ChildXml.I(0);
					}
					tableIndex++;
				}
				Context.Ps();
				rowIndex++;
			}
		}
		/// <summary>
		/// Writes records for rows that carry an id and returns the paging marker. It returns ""
		/// once any row is written, and otherwise the rows@next of the last id-less row visited.
		/// </summary>
		public string ResolveNextPage(string lineKey, bool lastOnly) {
			IQueryTarget target = (IQueryTarget)Context.Yq("language.service");
			IPropertyMap connection = target.Yg("_connection");
			string customFieldMode = connection.PX(ConnectionHelper.CustomFieldMode);
			if (StringUtil.wG(customFieldMode)) {
				customFieldMode = ConnectionHelper.ContactInfoFormat;
			}
			string nextPage = "";
			bool written = false;
			string[] sourceNames = SourceParams.PA();
			int rowIndex = 0;
			// With lastOnly, only the final row is visited, and an empty ResultRows returns "".
			if (lastOnly && ResultRows.U() > 0) {
				rowIndex = ResultRows.U() - 1;
			}
			while (rowIndex < ResultRows.U()) {
				DataRow2 row = (DataRow2)ResultRows.t(rowIndex);
				// When LineKeyValue is set, rows whose lineKey value differs are skipped.
				if (!LineKeyValue.Equals("") && !row.S(lineKey).Equals(LineKeyValue)) {
					rowIndex++;
					continue;
				}
				DataRow2 output = ((DataServiceAdapter)(object)Context.Po()).x();
				output.U(row.F());
				int index = 0;
				while (index < sourceNames.Length) {
					Context.Yw(sourceNames[index], SourceParams.PX(sourceNames[index]));
					index++;
				}
				// The id column is chosen in this order: id, then txnid, then listid. When none is
				// filled, idColumn stays "" and the row only feeds nextPage.
				string idColumn = "";
				if (!StringUtil.wG(output.S("id"))) {
					idColumn = "id";
				} else if (!StringUtil.wG(output.S("txnid"))) {
					idColumn = "txnid";
				} else if (!StringUtil.wG(output.S("listid"))) {
					idColumn = "listid";
				}
				// The composite qb:id "id|line" is written only when both the id and the line key
				// are present. It uses the entity prefix for the plain id name.
				if (!StringUtil.wG(idColumn) && !StringUtil.wG(lineKey) && !StringUtil.wG(output.S(lineKey))) {
					string prefix = GetEntityPrefix();
					Context.Yw(prefix + "id", output.S(idColumn));
					Context.Yw("qb:id", output.S(idColumn) + "|" + output.S(lineKey));
				}
				if (!StringUtil.wG(output.l("customfield_name", 1))) {
					this.WriteCustomFields(row, "customfield_name", customFieldMode);
				}
				// Emitting a row resets nextPage to "" and sets written. After that, later id-less
				// rows cannot set the marker again.
				if (!StringUtil.wG(output.S(idColumn))) {
					Context.Ps();
					nextPage = "";
					written = true;
				} else if (!written) {
					nextPage = output.S("rows@next");
				}
				rowIndex++;
			}
			string result = nextPage;
			return result;
		}
		/// <summary>
		/// Emits one record per occurrence of lineKey in each row. Example: a row with lineKey
		/// three times yields three records that share the single-valued fields.
		/// </summary>
		public void WriteRowValues(string lineKey) {
			string[] sourceNames = SourceParams.PA();
			int rowIndex = 0;
			while (rowIndex < ResultRows.U()) {
				DataRow2 row = (DataRow2)ResultRows.t(rowIndex);
				LineItemList fields = row.y("qb:*");
				int occurrence = 1;
				while (occurrence <= row.e(lineKey)) {
					int index;
					// Occurrences whose line value differs from a non-empty LineKeyValue are
					// skipped.
					if (!LineKeyValue.Equals("") && !row.l(lineKey, occurrence).Equals(LineKeyValue)) {
						occurrence++;
						continue;
					}
					index = 0;
					while (index < sourceNames.Length) {
						Context.Yw(sourceNames[index], SourceParams.PX(sourceNames[index]));
						index++;
					}
					index = 0;
					while (index < fields.U()) {
						string field = (string)fields.J(index);
						// Any of qb:id, qb:txnid or qb:listid writes both the prefixed id and an
						// "id" of the form "id|line" for this occurrence.
						if (field.Equals("qb:id") || field.Equals("qb:txnid") || field.Equals("qb:listid")) {
							string prefix = GetEntityPrefix();
							Context.Yw(prefix + "id", row.S(field));
							Context.Yw("id", row.S(field) + "|" + row.l(lineKey, occurrence));
						} else if (row.e(field) == 1) {
							Context.Yw(TextHelper.t(field, 3), row.S(field));
						} else {
							Context.Yw(TextHelper.t(field, 3), row.l(field, occurrence));
						}
						index++;
					}
					Context.Ps();
					occurrence++;
				}
				rowIndex++;
			}
		}
		/// <summary>
		/// Writes one element indented four spaces on its own line. The value goes through
		/// StringUtil.wK, and the name is inserted as given.
		/// </summary>
		private void AppendElement(TextBuilder builder, string name, string value) {
			builder.PL("    <" + name + ">" + StringUtil.wK(value) + "</" + name + ">\r\n");
		}
		/// <summary>
		/// startdate and enddate become starttxndate and endtxndate in yyyy-MM-dd. An empty input
		/// leaves its parameter untouched.
		/// </summary>
		public void SetDateRange(IPropertyMap parameters) {
			if (!StringUtil.wG(Context.Yh("startdate"))) {
				parameters.Po("starttxndate", DateFormatHelper.R(Context.Yh("startdate")).Rg("yyyy-MM-dd"));
			}
			if (!StringUtil.wG(Context.Yh("enddate"))) {
				parameters.Po("endtxndate", DateFormatHelper.R(Context.Yh("enddate")).Rg("yyyy-MM-dd"));
			}
		}
		/// <summary>
		/// Child tables are built only when at least one name is given and the aggregate and table
		/// lists have equal length. The i-th aggregate column pairs with the i-th table, and
		/// childlinekeys may be shorter.
		/// </summary>
		public void LoadChildTables(IRecordConsumer consumer) {
			if (!StringUtil.wG(Context.Yh("aggregatecolumns")) || !StringUtil.wG(Context.Yh("childtables"))) {
				string absentLines = "";
				string[] aggregates = StringUtil.kS(Context.Yh("aggregatecolumns"), ",");
				string[] tableNames = StringUtil.kS(Context.Yh("childtables"), ",");
				string[] lineKeys = StringUtil.kS(Context.Yh("childlinekeys"), ",");
				if (aggregates.Length >= 1 && aggregates.Length == tableNames.Length) {
					int tableIndex = 0;
					while (tableIndex < tableNames.Length) {
						ChildTable table = new ChildTable();
						table.TableName = tableNames[tableIndex];
						table.AggregateColumn = aggregates[tableIndex];
						table.LineKey = tableIndex < lineKeys.Length ? lineKeys[tableIndex] : "";
						// Cleared so the loop reads only this table's columns. ResultRows is left
						// holding column rows afterwards, so data-row output must come after this
						// call.
						ResultRows.Clear();
						IPropertyMap columnsRequest = Context.Pi();
						columnsRequest.Po("query:table", table.TableName);
						columnsRequest.Po("connectionobject", ConnectionHelper.GetConnectionObject(Context));
						((ProviderBridge)(object)Context).A(new TableColumnsCommand(), columnsRequest, consumer);
						int rowIndex = 0;
						while (rowIndex < ResultRows.U()) {
							DataRow2 column = (DataRow2)ResultRows.t(rowIndex);
							string columnName = column.S("columnname");
							string isList = column.S("islist");
							// Only columns whose islist is exactly "true" are recorded, keyed by
							// the lowercased name with the original spelling as value.
							if (!StringUtil.wG(isList) && isList.Equals("true")) {
								table.ChildColumns.l((object)columnName.ToLower(), (object)columnName);
							}
							rowIndex++;
						}
						string childInput = Context.Yh(table.AggregateColumn);
						// A table with input is parsed into OutputParams, and its aggregate entry
						// is removed there. Its name is added with a trailing comma, for example
						// "InvoiceLine,".
						if (!StringUtil.wG(childInput)) {
							absentLines = absentLines + table.TableName + ",";
							this.ParseChildRows(table.TableName, table.AggregateColumn, childInput, table.LineKey);
							this.OutputParams.Remove(table.AggregateColumn);
						}
						ChildTables.Add((object)table);
						tableIndex++;
					}
				}
				// Written whenever the outer condition holds, even as "" when no table had input
				// or the list lengths differed.
				this.OutputParams.Po("deleteabsentlines", absentLines);
			}
		}
		/// <summary>
		/// Builds the "customfields" value from occurrences 1 through row.e(nameColumn). In JSON
		/// mode it joins StringUtil.wL(name):StringUtil.wL(value) pairs with ", " inside braces.
		/// Otherwise it concatenates &lt;CustomField&gt; elements in which only the value goes
		/// through wK.
		/// </summary>
		private void WriteCustomFields(DataRow2 row, string nameColumn, string format) {
			TextBuilder builder = new TextBuilder();
			int index;
			for (index = 1; index <= row.e(nameColumn); index++) {
				string name = row.l(nameColumn, index);
				string value = row.l("customfield_value", index);
				if (TextHelper.W(format, "JSON")) {
					if (index > 1) {
						builder.PL(", ");
					}
					builder.PL(string.Format("{0}:{1}", (object)StringUtil.wL(name), (object)StringUtil.wL(value)));
				} else {
					builder.PL("<CustomField><Name>" + name + "</Name><Value>" + StringUtil.wK(value) + "</Value></CustomField>");
				}
			}
			if (TextHelper.W(format, "JSON")) {
				Context.Yw("customfields", "{" + builder.ToString() + "}");
			} else {
				Context.Yw("customfields", builder.ToString());
			}
		}
		/// <summary>
		/// Reverses WriteCustomFields, appending nameKey# and valueKey# entries to target. An empty
		/// value still writes "", so values stay aligned with the names written before them.
		/// </summary>
		protected internal void ParseCustomFieldList(IPropertyMap target, IDocumentModel document, string inputName, string elementName, string nameKey, string valueKey, string format) {
			if (!StringUtil.wG(document.Yh(inputName))) {
				string input = document.Yh(inputName);
				if (TextHelper.W(format, "JSON")) {
					JsonElementNode json = new JsonElementNode();
					json.mf(input);
					json.mw("/json/");
					int count = json.v();
					int index;
					for (index = 1; index < count + 1; index++) {
						json.mw("/json/[" + index + "]");
						string name = json.B();
						if (!StringUtil.wG(name)) {
							target.Po(nameKey + "#", this.TrimQuotes(StringUtil.wZ(name)));
						}
						string value = json.N();
						if (StringUtil.wG(value)) {
							target.Po(valueKey + "#", "");
						} else {
							target.Po(valueKey + "#", this.TrimQuotes(StringUtil.wZ(value)));
						}
					}
				} else {
					XmlElementNode xml = new XmlElementNode();
					// The input is wrapped in <Item> so that several top-level custom field
					// elements share one root for path lookups.
					xml.Q("<Item>" + input + "</Item>");
					xml.S("/");
					int count = xml.v();
					try {
						int index;
						for (index = 1; index < count + 1; index++) {
							xml.S("/Item/" + elementName + "[" + index + "]/Name");
							string name = xml.O();
							// An entry with an empty Name is skipped whole, so no value is written
							// for it and name and value entries stay paired.
							if (!StringUtil.wG(name)) {
								target.Po(nameKey + "#", StringUtil.wO(name));
							} else {
								continue;
							}
							xml.S("/Item/" + elementName + "[" + index + "]/Value");
							string value = xml.O();
							if (StringUtil.wG(value)) {
								target.Po(valueKey + "#", "");
							} else {
								target.Po(valueKey + "#", StringUtil.wO(value));
							}
						}
					} catch (System.Exception) {
						throw new QbxmlException("The custom fields have an invalid format.");
					}
				}
			}
		}
		private string TrimQuotes(string text) {
			string result;
			// Quotes are removed only when the text starts with a double quote and its last double
			// quote is the final character. Any other text is returned as is.
			if (!StringUtil.wG(text) && text.IndexOf('"') == 0 && text.LastIndexOf('"') == text.Length - 1) {
				text = TextHelper.K(text, 1, text.Length - 1);
			}
			result = text;
			return result;
		}
		/// <summary>
		/// Puts each element of every Row under /tableName into OutputParams at zero-based position
		/// rowIndex - 1. Example with line key ItemLineID: a first row containing ItemLineID gets
		/// item_behavior UPDATE at 0, and a second row without it gets ADD at 1.
		/// </summary>
		protected internal void ParseChildRows(string tableName, string inputName, string xml, string lineKey) {
			XmlElementNode reader = new XmlElementNode();
			reader.Q(xml);
			lineKey = lineKey.ToLower();
			string behaviorKey = ConnectionNameKey(lineKey);
			try {
				string rootPath = "/" + tableName;
				reader.S(rootPath);
				int rowLimit = reader.v() + 1;
				int rowIndex;
				for (rowIndex = 1; rowIndex < rowLimit; rowIndex++) {
					reader.S(rootPath + "/Row[" + rowIndex + "]");
					int columnLimit = reader.v() + 1;
					bool hasLineKey = false;
					int columnIndex;
					for (columnIndex = 1; columnIndex < columnLimit; columnIndex++) {
						reader.S(rootPath + "/Row[" + rowIndex + "]/[" + columnIndex + "]");
						this.OutputParams.T(reader.M(), StringUtil.wO(reader.O()), rowIndex - 1);
						// Element names are lowercased for this check because lineKey was
						// lowercased above.
						if (reader.M().ToLower().Equals(lineKey)) {
							hasLineKey = true;
						}
					}
					// An unknown line key maps to "", and then no ADD or UPDATE entries are
					// written.
					if (!behaviorKey.Equals("")) {
						if (hasLineKey) {
							this.OutputParams.T(behaviorKey, "UPDATE", rowIndex - 1);
						} else {
							this.OutputParams.T(behaviorKey, "ADD", rowIndex - 1);
						}
					}
				}
			} catch (System.Exception) {
				throw new QbxmlException("The input for " + inputName + " could not be parsed.");
			}
		}
		/// <summary>
		/// Matches the lowercased line key against the same table as SetLineBehaviorKeys but
		/// returns "" for unknown names. ParseChildRows relies on that "" to skip behavior entries.
		/// </summary>
		protected internal string ConnectionNameKey(string lineKey) {
			string behaviorKey = "";
			string result;
			if (lineKey.ToLower().Equals("itemlineid") || lineKey.ToLower().Equals("lineitemid")) {
				behaviorKey = "item_behavior";
			} else if (lineKey.ToLower().Equals("expenselineid")) {
				behaviorKey = "expensebehavior";
			} else if (lineKey.ToLower().Equals("appliedtorefid")) {
				behaviorKey = "appliedto_behavior";
			} else if (lineKey.ToLower().Equals("earningsid")) {
				behaviorKey = "earningsbehavior";
			} else if (lineKey.ToLower().Equals("lineid")) {
				behaviorKey = "linebehavior";
			} else if (lineKey.ToLower().Equals("shiptoname")) {
				behaviorKey = "shiptobehavior";
			} else if (lineKey.ToLower().Equals("noteid")) {
				behaviorKey = "notebehavior";
			}
			result = behaviorKey;
			return result;
		}
		/// <summary>
		/// Exact, case-sensitive matches shorten some entity names, so CreditCardCharge ids are
		/// written as CCChargeid. Every other name is used unchanged.
		/// </summary>
		protected internal string GetEntityPrefix() {
			string prefix = EntityName;
			string result;
			if (EntityName.Equals("BillPaymentCheck") || EntityName.Equals("BillPaymentCreditCard")) {
				prefix = "BillPayment";
			} else if (EntityName.Equals("CreditCardCredit")) {
				prefix = "CCCredit";
			} else if (EntityName.Equals("CreditCardCharge")) {
				prefix = "CCCharge";
			}
			result = prefix;
			return result;
		}
		public string ReplaceSubstring(string text, string oldValue, string newValue) {
			string result;
			// When StringUtil.wG(oldValue) holds, the text is returned unchanged without calling
			// StringUtil.D.
			if (StringUtil.wG(oldValue)) {
				result = text;
			} else {
				text = StringUtil.D(text, oldValue, newValue);
				result = text;
			}
			return result;
		}
		/// <summary>
		/// The text is parsed by the instance DateFormatHelper and written back as yyyy-MM-dd.
		/// </summary>
		protected internal string FormatDate(string value) {
			string result = dateHelper.Q(value).Rg("yyyy-MM-dd");
			return result;
		}
		protected internal string FormatDateTime(string value) {
			// This uses the same parse as FormatDate but passes an empty format string to Rg.
			string result = dateHelper.Q(value).Rg("");
			return result;
		}
		/// <summary>
		/// Holds per-table state for LoadChildTables and BuildXmlRows. ChildColumns maps lowercased
		/// list column names to their original spelling, RowXml collects one occurrence's elements,
		/// and ChildXml collects the finished &lt;Row&gt; blocks for the current result row.
		/// </summary>
		protected internal sealed class ChildTable {
			public string TableName = "";
			public string AggregateColumn = "";
			public IKeyReference ChildColumns = new IKeyReference();
			public TextBuilder RowXml = new TextBuilder(512);
			public TextBuilder ChildXml = new TextBuilder(512);
			public string LineKey = "";
		}
	}
}
