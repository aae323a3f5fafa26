/*
 * Moves price level data between a document model and a DepositRequest. ReadInputFields copies
 * header inputs into the request, and ApplyPerItemLines merges numbered per-item inputs into its
 * lines, matching existing lines by list id or full name. On the way back, WriteResponseFiltered
 * chooses between per-line and combined output, and WriteHeaderFields and WriteLineItems emit the
 * values. GetQbXmlMode, overridable by subclasses, steers item counting, merge behavior and log
 * wording.
 */
using System.Runtime;
using System;
namespace QuickBooksRequests {
	internal class PriceLevelRequestBase : QbRequestWriter {
        #region Inserts
		/// <summary>
		/// Copies optional header inputs onto the request, skipping any input whose value is null.
		/// Any exception, including the one for an unrecognized type, leaves as a QbxmlException.
		/// </summary>
		protected internal void ReadInputFields(
		     IDocumentModel doc, DepositRequest request) {
			try{
				if (doc.Yh("name") != null) 
            		request.SetStatus(doc.Yh("name"));
				if (doc.Yh("priceleveltype") != null) {
					// Matching ignores case, so 'PerItem' lowers to 'peritem' and sets priority 2,
					// and 'FixedPercentage' sets 1. Any other text throws. WriteHeaderFields maps
					// these two numbers back to the same names.
					string priceLevelType = doc.Yh("priceleveltype").ToLower();
                    if (priceLevelType.Equals("fixedpercentage"))
                        request.SetPriority(1);
                    else if (priceLevelType.Equals("peritem"))
                        request.SetPriority(2);
                    else
                        throw new FileReadException("QuickBooks error", StringUtil.kt("Unrecognized PriceLevelType: {0}", priceLevelType));
				}
            	if(!StringUtil.wG(doc.Yh("isactive")))
               		request.SetEnabled(BoolParser.I(doc.Yh("isactive")));
            	if(doc.Yh("pricelevelfixedpercentage") != null)
               		request.SetName(doc.Yh("pricelevelfixedpercentage"));
            	// Currency values are stored under the keys CurrencyName and CurrencyId, the same
            	// keys WriteHeaderFields reads back through t.
            	if(doc.Yh("pricelevelperitemret_currencyref_fullname") != null)
               		request.t("CurrencyName=" + doc.Yh("pricelevelperitemret_currencyref_fullname"));
            	if(doc.Yh("pricelevelperitemret_currencyref_listid") != null)
               		request.t("CurrencyId=" + doc.Yh("pricelevelperitemret_currencyref_listid"));
			} catch(Exception ex) {
				throw new QbxmlException(ex);
			}
		}
		/// <summary>
		/// Merges each numbered input line into the request. A line either updates an existing line
		/// whose list id or full name matches, or is added as a new line.
		/// </summary>
		protected internal void ApplyPerItemLines(
		     IDocumentModel doc, DepositRequest request) {
            int itemCount = 0;
			// Mode 1 takes the line count from item_behavior. Mode 0 scans every property key
			// matching the item-reference pattern and keeps the largest Pk value, so keys
			// reporting 3 and 5 give 5 lines. Any other mode leaves the count at 0 and touches no
			// lines.
			if (GetQbXmlMode() == 1)
				itemCount = doc.Yd("item_behavior");
			else if (GetQbXmlMode() == 0) {
				IPropertyMap props = doc.Pg();
				string[] keys =  props.Pg("pricelevelperitemret_itemref*");
				itemCount = 0;
				for (int i = 0; i < keys.Length; i++)
					if (props.Pk(keys[i]) > itemCount)
						itemCount = props.Pk(keys[i]);
			}
            for (int i = 0; i < itemCount; i++) {
				string listId = doc.Ym("pricelevelperitemret_itemref_listId", i);
	            string fullName = doc.Ym("pricelevelperitemret_itemref_fullname", i);
	            string customPrice = doc.Ym("pricelevelperitemret_customprice", i);
	            string customPricePercent = doc.Ym("pricelevelperitemret_custompricepercent", i);
	            // Defaults to adding. The index is the line count read before AddNode runs, so
	            // with two existing lines a new item targets index 2.
	            string action = "ADD";
				int index = request.D();
	            // Both sides are lowercased, so list id 'ABC' matches an existing 'abc'. The first
	            // matching line wins.
	            for (int j = 0; j < request.D(); j++)
	               if ((listId != null && request.M(j).ToLower().Equals(listId.ToLower())) ||
	                  (fullName != null && request.l(j).ToLower().Equals(fullName.ToLower()))) {
	                  index = j;
	                  action = "UPDATE";
	                  break;
	               }
				if (GetQbXmlMode() == 1) {
					if (action.ToUpper().Equals("ADD"))
						request.AddNode();
					else if (action.ToUpper().Equals("UPDATE")) {
						// On an update, a missing full name or list id is taken from the matched
						// line, so the writes below reapply the existing values.
						if (fullName == null)
		               	   fullName = request.l(index);
		            	if (listId == null)
		               	   listId = request.M(index);
					}
				} else if (GetQbXmlMode() == 0)
					request.AddNode();
	            // A list id of -1 is never written to the line.
	            if (listId != null && listId != "-1")
	               request.SetNodeValue(index, listId);
	            if (fullName != null)
	               request.SetNodeIcon(index, fullName);
	            if (!StringUtil.wG(customPrice))
	               request.SetNodeTitle(index, customPrice);
	            if (!StringUtil.wG(customPricePercent))
	               request.SetNodeLabel(index, customPricePercent);
			}
		}
		/// <summary>
		/// Passes an empty field set, which WriteHeaderFields treats as writing every filtered
		/// header field.
		/// </summary>
		protected internal void WriteResponse(
		     IDocumentModel doc, DepositRequest request, string
		     prefix) {
			 WriteResponseFiltered(doc, request, prefix, new FieldSet<string>());
        }
		protected internal void WriteResponseFiltered(
		     IDocumentModel doc, DepositRequest request, string
		     prefix, FieldSet<string> fields) {
            // Only the exact, case-sensitive value 'lineitem' selects per-line output, where each
            // line is followed by the header fields and a Ps call; nothing is written when there
            // are no lines. Otherwise all lines and the header are written once, followed by a
            // single Ps call.
            LogResponse(doc, request);
            string outputItem = doc.Yh("outputitem");
            if (!StringUtil.wG(outputItem) && outputItem.Equals("lineitem")) {
               if (request.D() > 0)
                  WriteLineItems(doc, request, true, prefix, fields);
            } else {
               WriteLineItems(doc, request, false, "", fields);
               WriteHeaderFields(doc, request, fields);
               doc.Ps();
            }
        }
		private void WriteHeaderFields(
		     IDocumentModel doc, DepositRequest request, FieldSet<string>
		     fields) {
            // A count of 0 selects every filtered field. Otherwise only names in the set are
            // written, so a set holding just Name writes name plus any time stamps and the type.
            int fieldCount = fields.B();
            if (fieldCount == 0 || fields.Contains("ListID"))
               doc.Yw("id", request.GetSubtitle());
            if (fieldCount == 0 || fields.Contains("Name"))
               doc.Yw("name", request.GetStatus());
            if (fieldCount == 0 || fields.Contains("IsActive"))
               doc.Yw("isactive", request.HasValue() + "");
            if (fieldCount == 0 || fields.Contains("EditSequence"))
               doc.Yw("editsequence", request.t("EditSequence"));
            if (fieldCount == 0 || fields.Contains("PriceLevelFixedPercentage"))
               doc.Yw("pricelevelfixedpercentage", request.GetName());
            if (fieldCount == 0 || fields.Contains("CurrencyRef"))
               doc.Yw("pricelevelperitemret_currencyref_fullname", request.t("CurrencyName"));
            if (fieldCount == 0 || fields.Contains("Currency.ListId"))
               doc.Yw("pricelevelperitemret_currencyref_listid", request.t("CurrencyId"));
            // The time stamps and price level type ignore the field filter.
            if(!StringUtil.wG(request.t("TimeCreated")))
               doc.Yw("timecreated", request.t("TimeCreated"));
            if (!StringUtil.wG(request.t("TimeModified")))
               doc.Yw("timemodified", request.t("TimeModified"));
            // Priority 1 and 2 map back to the type names ReadInputFields accepts. Any other value
            // writes no type at all.
            int type = request.GetPriority();
            if (type == 1)
               doc.Yw("priceleveltype", "FixedPercentage");
            else if (type == 2)
               doc.Yw("priceleveltype", "PerItem");
        }
		private void WriteLineItems(
		     IDocumentModel doc, DepositRequest request, bool
		     perLine, string prefix, FieldSet<string>
		     fields) {
			 // Output names end in #, matching the per-line names in OutputSpec. With perLine
			 // true, each line is followed by the header fields and a Ps call.
			 for (int index = 0; index < request.D(); index++) {
			     doc.Yw("pricelevelperitemret_itemref_listId#", request.M(index));
			     doc.Yw("pricelevelperitemret_itemref_fullname#", request.l(index));
			     doc.Yw("pricelevelperitemret_customprice#", request.GetNodeTitle(index));
			     doc.Yw("pricelevelperitemret_custompricepercent#", request.GetNodeLabel(index));
			     if (perLine) {
			     	WriteHeaderFields(doc, request, fields);
			     	doc.Ps();
			     }
			 }
		}
		protected internal void LogRequest(
		     IDocumentModel doc, DepositRequest request) {
			// Nothing is logged unless a log file is given. Mode 1 logs the request as an update
			// and mode 0 as an add; any other mode logs only a line built from mL applied to this
			// object.
			string logFile = doc.Yh("logfile");
			if(!StringUtil.wG(logFile)) {
				string message = "";
				if (GetQbXmlMode() == 1)
					message = message + "Update request:\r\n" 
					+ request.N() + "\r\n";
				else if (GetQbXmlMode() == 0)
					message = message	+ "Add request:\r\n" + request.N() + "\r\n";
				else
					message = message + StringUtil.mL(this)
					+ " request sent\r\n";
				Logger.I(logFile).e(3, "\r\n" + message);
			}
		}
		protected internal void LogResponse(
		     IDocumentModel doc, DepositRequest request) {
		   // Logs the request's notes under a Response heading, only when a log file is given.
		   string logFile = doc.Yh("logfile");
		   if(!StringUtil.wG(logFile))
				Logger.I(logFile).e(3, "\r\nResponse:\r\n" + request.GetNotes());
		}
        #endregion
		/// <summary>
		/// Lists the accepted inputs that GetSessionId embeds. Names ending in # are the per-item
		/// line fields.
		/// </summary>
		public static string InputSpec = "<input name=name           \t\t                          desc='The name of the PriceLevel.'/><input name=priceleveltype                              desc='The type of the PriceLevel.  Either FixedPercentage or PerItem.'/><input name=isactive                                    desc='This property indicates whether the object is currently enabled for use by QuickBooks.'/><input name=pricelevelfixedpercentage                   desc='A fixed discount percentage for the price level.'/><input name=pricelevelperitemret_itemref_listId#        desc='A fixed discount percentage for the price level.'/><input name=pricelevelperitemret_itemref_fullname#      desc='A reference to the Id of the item. Either the Id or FullName property of the item is required on insertion.'/><input name=pricelevelperitemret_customprice#           desc='A reference to the name of the item. Either the Id or FullName property of the item is required on insertion.'/><input name=pricelevelperitemret_custompricepercent#    desc='A fixed amount for the price.'/><input name=pricelevelperitemret_currencyref_listid     desc='A reference to the list id of the currency.'/><input name=pricelevelperitemret_currencyref_fullname   desc='A reference to the FullName of the currency.'/>";
		/// <summary>
		/// Lists the outputs written by WriteHeaderFields and WriteLineItems. The # names are
		/// written once per line.
		/// </summary>
		public static string OutputSpec = "<output name=id           \t\t                           desc='The id of the PriceLevel.'/><output name=name           \t\t                         desc='The name of the PriceLevel.'/><output name=priceleveltype                              desc='The type of the PriceLevel.  Either FixedPercentage or PerItem.'/><output name=isactive                                    desc='This property indicates whether the object is currently enabled for use by QuickBooks.'/><output name=pricelevelfixedpercentage                   desc='A fixed discount percentage for the price level.'/><output name=pricelevelperitemret_itemref_listId#        desc='A reference to the Id of the item. Either the Id or FullName property of the item is required on insertion.'/><output name=pricelevelperitemret_itemref_fullname#      desc='A reference to the name of the item. Either the Id or FullName property of the item is required on insertion.'/><output name=pricelevelperitemret_customprice#           desc='A fixed amount for the price.'/><output name=pricelevelperitemret_custompricepercent#    desc='A fixed discount percentage.'/><output name=pricelevelperitemret_currencyref_fullname   desc='A reference to the FullName of the currency.'/><output name=pricelevelperitemret_currencyref_listid     desc='A reference to the list id of the currency.'/><output name=editsequence                                desc='An identifier for this copy of the object, used for versioning.'/><output name=timecreated                                 desc='The time the PriceLevel was created.'/><output name=timemodified                                desc='The time the PriceLevel was modified.'/>";
	}
}
