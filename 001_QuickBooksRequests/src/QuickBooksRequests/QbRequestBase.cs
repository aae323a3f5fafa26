using System;


namespace QuickBooksRequests {
	/// <summary>
	/// Base class for the components that build, send and parse the qbXML requests of one object type.
	/// </summary>
	internal abstract class QbRequestBase : QbConnection {
		#region Public Properties

        /// <summary>
        /// The raw XML request.
        /// </summary>
        public string OutgoingRequest = "";

        /// <summary>
        /// The raw XML result.
        /// </summary>
        public string ResponseXml = "";

		#endregion

		#region Internal Public Properties

		#region Abstract

		#region Factory
		/// <summary>
		/// The xml element name for the main object that this component represents.
		/// </summary>
		internal abstract string ElementName();

		/// <summary>
		/// The text placed before the Id in a Get request.
		/// </summary>
		internal abstract string GetPrefix();

		#endregion

		#region Special fields

		/// <summary>
		/// The text placed after the Id in a Get request.
		/// </summary>
		internal abstract string GetSuffix();

		/// <summary>
		/// The text placed before the fields of a query request.
		/// </summary>
		internal abstract string QueryPrefix();

		/// <summary>
		/// The text placed after the fields of a query request.
		/// </summary>
		internal abstract string QuerySuffix();

		#endregion

		#endregion

		/// <summary>
		/// Attribute names of the last imported export document.
		/// </summary>
		private ConnectionList importNames;
		/// <summary>
		/// Attribute values of the last imported export document.
		/// </summary>
		private ConnectionList importValues;
		/// <summary>
		/// Names of the response elements that did not match any field.
		/// </summary>
		protected internal ConnectionList ResponseNames;
		/// <summary>
		/// Values of the response elements that did not match any field.
		/// </summary>
		protected internal ConnectionList ResponseValues;

		/// <summary>
		/// Names of the custom fields of this object.
		/// </summary>
		public ConnectionList DataExtNames;

		/// <summary>
		/// Values of the custom fields of this object.
		/// </summary>
		public ConnectionList DataExtValues;

		/// <summary>
		/// Names of the fields after which extra xml is appended.
		/// </summary>
		private ConnectionList appendAfterNames;
		/// <summary>
		/// The xml appended after each of those fields.
		/// </summary>
		private ConnectionList appendAfterValues;

		/// <summary>
		/// The list of member objects that are mapped to member variables of this
		/// object.
		/// </summary>
		protected internal FieldBase[] Fields;

		/// <summary>
		/// The number of entries of the above array in use.
		/// </summary>
        protected internal int FieldCount;

		/// <summary>
		/// Request mode: 0 sends the request and parses the result, 1 only builds the request.
		/// </summary>
        protected internal int RequestMode;

        /// <summary>
        /// Comma delimited list of elements to be returned, sent as
        /// IncludeRetElement elements for qbXML versions newer than 4.0.
        /// </summary>
        protected internal string IncludeRetNames = "";

        #endregion  // End Internal Public Properties.

        #region Internal Methods

		#region Abstract
        /// <summary>
        /// Clears the values of all fields of this object.
        /// </summary>
        protected internal abstract void ClearFields();
		#endregion

		/// <summary>
		/// Generates the beginning tag of an Add element for the main object this
		/// component handles.
		/// </summary>
		/// <returns></returns>
		internal string AddRequestOpenTag() {
			return "<" + this.ElementName() + "AddRq><" + this.ElementName() + "Add>";
		}

		/// <summary>
		/// Similar to the above method but returns a closing tag.
		/// </summary>
		internal string GetRequestMessage() {
			return "</" + this.ElementName() + "Add></" + this.ElementName() + "AddRq>";
		}

		/// <summary>
		/// Generates the beginning tag of an Mod element for the main object this
		/// component handles.
		/// </summary>
		/// <returns></returns>
		internal string IsDebugTrace() {
			return "<" + this.ElementName() + "ModRq><" + this.ElementName() + "Mod>";
		}

		/// <summary>
		/// Similar to the above method but returns a closing tag.
		/// </summary>
		internal string ModRequestCloseTag() {
			return "</" + this.ElementName() + "Mod></" + this.ElementName() + "ModRq>";
		}

		/// <summary>
		/// Returns true if the version string starts with CA, OZ, AU or UK.
		/// </summary>
		/// <returns></returns>
		public bool IsInternationalCountry() {
			return (base.QbxmlVersion.StartsWith("CA") || base.QbxmlVersion.StartsWith("OZ") || base.QbxmlVersion.StartsWith("AU") || 
				base.QbxmlVersion.StartsWith("UK"));
		}

		/// <summary>
		/// Just returns true if the current version starts with OZ/AU/UK.
		/// </summary>
		/// <returns></returns>
		public bool GetConnectionMode() {
			return (base.QbxmlVersion.StartsWith("OZ") || base.QbxmlVersion.StartsWith("AU") || base.QbxmlVersion.StartsWith("UK"));
		}

		/// <summary>
		/// Returns whether an export document is being built.
		/// </summary>
		/// <returns></returns>
		public bool IsEnforceMaxLength() {
			return this.exporting;
		}

		#endregion  // End Internal Methods.

		#region Protected Internal Members

		/// <summary>
		/// utility class.
		/// </summary>
		public XmlTextCodec Document = new XmlTextCodec();

		/// <summary>
		/// Whether to append the prolog.
		/// </summary>
		protected internal bool includeProlog = true;

		#endregion

		#region Private members

		/// <summary>
		/// Set while an export document is being built.
		/// </summary>
        private bool exporting = false;

        /// <summary>
        /// Set while an imported object is being read from xml.
        /// </summary>
        private bool importing = false;

		/// <summary>
		/// SenderName of request to be returned.
		/// </summary>
        private string senderName = "";

		/// <summary>
		/// SenderAddress of request to be returned.
		/// </summary>
        private string senderAddress = "";

		/// <summary>
		/// Whether to force append LinesAdds when updating.
		/// </summary>
        private bool forceLineItemUpdate = true;

		#endregion

		#region QBMain constructor

		/// <summary>
		/// Constructor
		/// </summary>
		internal QbRequestBase(object d):base(d) {
            importNames = new ConnectionList();
            importValues = new ConnectionList();
            ResponseNames = new ConnectionList();
            ResponseValues = new ConnectionList();
            this.appendAfterNames = new ConnectionList();
            this.appendAfterValues = new ConnectionList();
            Document.Reset();
            this.RequestMode = 0;
        }

		#endregion

		/// <summary>
		/// Finds the field for a name, also when the name ends in Name or Id.
		/// </summary>
		/// <param name="d"></param>
		private IntRange FindSpecialField(string d) {
			// An exact field name wins over stripping a suffix. For example "VendorName" with no
			// such field looks up "Vendor" as a name reference; "VendorId" looks up "Vendor" as an
			// id reference.
			int ab = this.FindFieldIndex(d);
			if (ab >= 0) {
				return new IntRange(ab, KindValue);
			}
			int ac = KindValue;
			if (d.EndsWith("Name")) {
				ac = KindName;
				ab = this.FindFieldIndex(d.Substring(0, d.Length - 4));
			} else if (d.EndsWith("Id")) {
				ac = KindId;
				ab = this.FindFieldIndex(d.Substring(0, d.Length - 2));
			}
			return new IntRange(ab, ac);
		}

		/// <summary>
		/// Returns the index of the field whose name matches the string d.
		/// </summary>
		/// <param name="d"></param>
		/// <returns></returns>
		protected internal int FindFieldIndex(string d) {
			for (int ab=0; ab<this.FieldCount; ab++) {
                string ac = this.Fields[ab].GetFieldName();
                if (TextCodec.EqualsIgnoreCase(ac,d)) {
					return ab;
				}
			}
			// Not found is -100, not -1; callers test for a negative index.
			return -100;
		}

		/// <summary>
		/// Used by MatchField.
		/// </summary>
		protected internal int FindNameIndex(string[] d, string ab, int ac) {
			// Unlike FindFieldIndex this match is case-sensitive, and the first match wins;
			// setting aj to ac ends the loop.
			int ag = -1;
			for (int aj=0; aj<ac; aj++) {
				if (d[aj].Equals(ab)) {
					ag = aj;
					aj = ac;
				}
			}
			return ag;
		}

		/// <summary>
		/// This loops through the Fields string array and looks for a match 
		/// between a FieldBase.ResolveElementName() and a Fields value.  
		/// When a match is found, the value of that field is set to the value 
		/// at the matching index.  
		/// Used by ParseMessageSet.
		/// </summary>
		/// <param name="d"></param>
		/// <param name="ab"></param>
		/// <param name="ac"></param>
		/// <param name="ag"></param>
		/// <param name="aj"></param>
		protected internal int MatchField(FieldBase d, string[] ab, string[] ac, int ag, bool aj) {
			// Each field takes the first child with its element name; later children with the same
			// name stay unmatched.
			int ak = this.FindNameIndex(ab, d.ResolveElementName(), ag);
			if (ak != -1) {
				d.SetValue(ac[ak]);
				// With aj set, an element that is present but leaves the field without a value
				// marks the field skipped.
				if (aj && !d.HasValue()) {
					d.SetSkipped(true);
				}
			}
			return ak;
		}

		#region Packaging Fields

		/// <summary>
		/// This method packages buffered data into one string.
		/// </summary>
		/// <param name="d"></param>
		protected internal virtual string BuildRequestBody(int d) {
			string ab = "";
			int ac;
			bool ag = false;
			this.OnBeforeFieldPass(d);
            for (int aj = 0; aj < this.FieldCount; aj++) {
                if (this.Fields[aj] != null) {
                    // With QuickBooks Online credentials locked fields are left out; without them
                    // flagged fields are.
                    if ((HasQboeCredentials() && this.Fields[aj].IsLocked()) || (!HasQboeCredentials() && this.Fields[aj].IsFlagged())) {
                        continue;
                    }
                    // Operation 1 is Mod; with Online credentials ready fields are not sent on a
                    // Mod.
                    if (d == 1 && HasQboeCredentials() && this.Fields[aj].IsReady()) {
                        continue;
                    }
                    // Requirement codes: 0 means required, 2 means not sent, 3 means the subclass
                    // decides through ResolveSpecialField.
                    ac = this.Fields[aj].ResolveRequirement(d);
                    ag = (ac == 3);
                    if (ag) {
						ac = this.ResolveSpecialField(aj, d);
					}
                    // A value the caller set (writes mark the field skipped) that cannot be sent
                    // on a Mod is dropped with warning 801 instead of failing.
                    if (ac == 2 && this.Fields[aj].IsSkipped() && d == 1) {
                        this.NotifyWarning(801, "User-set value of " + this.Fields[aj].GetFieldName() + ": " + this.Fields[aj].GetValueSafe() + " cannot be set for this operation. Ignoring.");
                    }
                    // Must run before the next check, which would otherwise report the same case
                    // with the generic message.
                    if (ac == 0 && !this.Fields[aj].HasValue() && ag) {
                        throw new QuickBooksException(201, "Field " + this.Fields[aj].GetFieldName() + " is required in this context.");
                    }
                    if (ac == 0 && !this.Fields[aj].HasValue()) {
                        throw new QuickBooksException(201, "Required field " + this.Fields[aj].GetFieldName() + " not specified.");
                    }
                    if (ac != 2 && this.Fields[aj].ShouldInclude(d)) {
                        ab = ab + this.Fields[aj].BuildXmlForMode(d);
                    }
                    // Xml registered through appendafter: is added after the field's position even
                    // when the field itself was not written.
                    int ak = this.appendAfterNames.IndexOf(this.Fields[aj].ResolveElementName());
                    if (ak != -1) {
                        ab = ab + (string)this.appendAfterValues.At(ak);
                    }
                }
            }
            // Operations 7 and 8 build an export, so unmatched response elements are written back
            // and survive a round trip.
            if (d == 7 || d == 8) {
                for (int aj = 0; aj < this.ResponseNames.Size(); aj++) {
                    ab = ab + "<" + ((string)this.ResponseNames.At(aj)) + ">";
                    ab = ab + (string)this.ResponseValues.At(aj);
                    ab = ab + "</" + ((string)this.ResponseNames.At(aj)) + ">";
                }
            }
            return ab;
		}

		/// <summary>
		/// This method packages data buffered for sending. Queries use QueryRq        
		/// </summary>
		/// <param name="d"></param>
		protected internal virtual string BuildFullRequest(int d, string ab, string ac) {
			// Calls the QbConnection version; this class's own GetRequestMessage returns the Add
			// closing tags instead.
			return base.GetRequestMessage() + ab + this.BuildRequestBody(d) + ac + this.GetMessageFooter();
		}
		#endregion

		private bool HasIdValue() {
            for (int d = 0; d < this.FieldCount; d++) {
                if (this.Fields[d] != null) {
                    // Matched exactly and case-sensitively, unlike FindFieldIndex.
                    if (this.Fields[d].GetFieldName().Equals("Id")) {
                        if (this.Fields[d].HasValue()) {
                            return true;
                        }
                    }
                }
            }
            return false;
		}

		/// <summary>
		/// Builds an AcctSync export document of this object, signed with a
		/// checksum of its content.
		/// </summary>
		public virtual string BuildAcctSyncExport() {

			// The flag is set only around the body build, so IsEnforceMaxLength reports true only
			// while fields are being written for export.
			this.exporting = true;
			// Operation 7 when the object already has an Id, 8 when it does not.
			string d = this.BuildRequestBody(this.HasIdValue() ? 7 : 8);
			this.exporting = false;
			string ab = "<" + this.ElementName() + ">";
			string ac = "</" + this.ElementName() + ">";
			string ag = "";
			if (!this.senderName.Equals("")) {
				ag = ag + "<SenderName>" + this.senderName + "</SenderName>";
			}
			if (!this.senderAddress.Equals("")) {
				ag = ag + "<SenderAddress>" + this.senderAddress + "</SenderAddress>";
			}
			ag = ag + ab + d + ac;
			// The checksum covers the sender elements and the object element only, not the prolog
			// or the AcctSync-Export wrapper.
			int aj = Checksum.ComputeChecksum(ag);
            string ak = "<?xml version=\"1.0\" ?>";
			ak += "<AcctSync-Export Version=\"1.0.2";
			ak += "\" MIC=\"" + aj + "\">";
			ak += ag;
			ak += "</AcctSync-Export>";
			return ak;
		}

		/// <summary>
		/// Builds the export document and fails, since no HTTP context is available.
		/// </summary>
		public void RejectWebExport() {
			// The export is built first, so field errors are reported before error 862; the result
			// is discarded.
			string d = this.BuildAcctSyncExport();
			throw new QuickBooksException(862, "There is no HTTP context.");
		}

		/// <summary>
		/// Tests whether d is this object type.
		/// </summary>
		protected internal virtual bool IsImportElement(string d) {
			return d.Equals(this.ElementName());
		}

		/// <summary>
		/// Processes a response document.
		/// </summary>
		public virtual void IsCurrentVersionNewer(string d) {
			this.ProcessResponse(d);
		}

		/// <summary>
		/// Imports an object from an AcctSync export document.
		/// </summary>
		public virtual void ImportAcctSync(string d) {
			try {
                // Fresh lists on every import, so import- reads only see the attributes of the
                // latest document.
                this.importNames = new ConnectionList();
                this.importValues = new ConnectionList();
				XmlTextCodec ab = new XmlTextCodec();
				ab.Reset();
				ab.SetBuildDom(true);
				ab.Parse(d);
				ab.SetXPath("/AcctSync-Export");
				// Attributes of the root element are kept for later import- reads.
				for (int aj = 0; aj < ab.GetAttributeCount(); aj++) {
					this.importNames.Add(ab.GetAttributeName(aj));
					this.importValues.Add(ab.GetAttributeValue(aj));
				}
				ConnectionList aq = ab.GetChildren();
				int ar = 0;
				for (int aj = 0; aj < aq.Size(); aj++) {
                    XmlNode @as = (XmlNode)aq.Get(aj);
                    string at = @as.GetName();
					if (at.Equals("SenderName")) {
						this.senderName = @as.GetText();
					} else if (at.Equals("SenderAddress")) {
						this.senderAddress = ab.ResolveSecondValue(@as);
					} else if (this.IsImportElement(at)) {
						ar++;
						// A document with two object elements fails on the second one.
						if (ar > 1) {
							throw new QuickBooksException(500, "Can't import multiple objects at once.");
						}
						string av = ab.ResolveFirstValue(@as);
						this.importing = true;
						// The flag is set only while this object's fields are read from the
						// export.
						this.ProcessResponseDocument(av, true);
						this.importing = false;
					}
					else {
						throw new QuickBooksException(500, "Import: Unrecognized element " + at + ".");
					}
				}
			}
			catch(SdkException az) {
                // The flag is cleared before rethrowing so a failed import does not leave it set;
                // other SdkExceptions become error 500.
                this.importing = false;
                if (az is QuickBooksException) {
					throw az;
				}
				throw new QuickBooksException(500, "Invalid data for import.");
			}
		}

		/// <summary>
		/// Returns true for elements that are not kept as unmatched response values.
		/// </summary>
		private bool IsUnlistedElement(string d) {
			// Substring tests, so any name containing LineRet or LineGroupRet is excluded;
			// DataExtRet must match exactly.
			if (d.IndexOf("LineRet") != -1) {
				return true;
			}
			if (d.IndexOf("LineGroupRet") != -1) {
				return true;
			}
			if (d.Equals("DataExtRet")) {
				return true;
			}
			return false;
		}
		/// <summary>
		/// Grabs the custom field name and value from a DataExtRet element and
		/// stores the name-value pair in the custom field buffers.
		/// </summary>
		public void ParseDataExt(string d) {
			int ab = d.IndexOf("<DataExtName>");
			int ac = -1;
			if (ab != -1) {
				ac = d.IndexOf("</DataExtName>", ab);
			}
			int ag = d.IndexOf("<DataExtValue>");
			int aj = -1;
			if (ag != -1) {
				aj = d.IndexOf("</DataExtValue>", ag);
			}
			if (ac != -1 && aj != -1) {
				// 13 is the length of "<DataExtName>" and 14 the length of "<DataExtValue>", so
				// only the text between the tags is taken.
				string ak = XmlTextCodec.UnescapeXml(d.Substring(ab + 13, ac - ab - 13));
				string an = XmlTextCodec.UnescapeXml(d.Substring(ag + 14, aj - ag - 14));
				this.DataExtNames.Add(ak);
				this.DataExtValues.Add(an);
			}
			else {
				// Both the name and the value element must be present, or the whole parse fails.
				throw new QuickBooksException(901, "Error in XML Parser: No elements available.");
			}
		}

		/// <summary>
		/// Buffers an element to the dynamic array.
		/// </summary>
		protected internal void ParseMessageSet(XmlTextCodec d, bool ab) {
			d.SetXPath("/[1]");
			ConnectionList ac = d.GetChildren();
            int ag = ac.Size();
			string[] aj = new string[ag];
			string[] ak = new string[ag];
			for (int an = 0; an < ag; an++) {
				XmlNode ap = (XmlNode)ac.Get(an);
				aj[an] = ap.GetName();
                // Leaf elements keep their text; elements with children go through
                // ResolveSecondValue.
                if (ap.GetChildCount() == 0) {
					ak[an] = ap.GetText();
				}
				else {
					ak[an] = d.ResolveSecondValue(ap);
				}
			}
			bool[] aq = new bool[ag];
			// All four lists are replaced on each parse, so nothing from an earlier response
			// lingers; DataExtNames must exist before ParseDataExt runs below.
			this.ResponseNames = new ConnectionList();
			this.ResponseValues = new ConnectionList();
            this.DataExtNames = new ConnectionList();
            this.DataExtValues = new ConnectionList();
            for (int an = 0; an < ag; an++) {
				aq[an] = false;
			}
            for (int an = 0; an < this.FieldCount; an++) {
                if (this.Fields[an] != null) {
                    int ar = this.MatchField(this.Fields[an], aj, ak, ag, ab);
                    if (ar != -1) {
                        aq[ar] = true;
                    }
                }
            }
            for (int an = 0; an < ag; an++) {
				// Only elements that matched no field and are not line or custom-field elements
				// are kept for config reads.
				if (!(aq[an]) && !this.IsUnlistedElement(aj[an])) {
					this.ResponseNames.Add(aj[an]);
					this.ResponseValues.Add(ak[an]);
				}
				// Every DataExtRet is parsed, so repeated custom fields are appended in order.
				if (aj[an].Equals("DataExtRet")) {
					this.ParseDataExt(ak[an]);
				}
			}
		}

		/// <summary>
		/// This method is overridden so that components can set field values that
		/// are not within the xml element that they should be in.
		/// </summary>
		protected internal virtual void OnDocumentParsed(XmlTextCodec d) {
		}

		/// <summary>
		/// Buffer data returned from QuickBooks
		/// </summary>
		protected internal virtual void ProcessResponseDocument(string d, bool ab) {
			XmlTextCodec ac = new XmlTextCodec();
			ac.SetBuildDom(true);
			ac.Parse(d);
			this.ParseMessageSet(ac, ab);
			// Runs after ParseMessageSet so overrides see the fields already set.
			this.OnDocumentParsed(ac);
		}

		/// <summary>
		/// Takes a qbXML response, checks its status and returns the returned object.
		/// </summary>
		protected internal string ExtractReturnedObject(string d, int ab) {
			QuickBooksException ac = null;
			int ag, aj, ak;
			try {
                Document.Reset();
                Document.SetBuildDom(true);
                Document.Parse(d);
				// The sign-on reply is checked only when a QuickBooks Online session ticket
				// exists.
				if (!QboeFinalSessionTicket.Equals("")) {
                    ac = ParseLoginResponse(Document, ab, "/" + this.GetRootElementName() + "/SignonMsgsRs/SignonTicketRs");
				}
				if (ac == null) {
                    Document.SetXPath("/" + this.GetRootElementName() + "/" + this.GetRootElementName() + "MsgsRs");
					ag = Document.GetAttributeCount();
					for (aj=0; aj<ag; aj++) {
                        // The mere presence of messageSetStatusCode is reported as a reused
                        // request id.
                        if (Document.GetAttributeName(aj).Equals("messageSetStatusCode")) {
                            ac = new QuickBooksException(511, "The QBRequestId has been used previously for another request. Please use a different Id.");
                        }
					}
				}
				if (ac == null) {
                    Document.SetXPath("/" + this.GetRootElementName() + "/" + this.GetRootElementName() + "MsgsRs/[1]");
                    // A non-numeric statusCode raises FormatException and is reported as error
                    // 901.
                    ak = int.Parse(Document.GetAttribute("statusCode"));
                    ac = CreateResponseException(ak, XmlTextCodec.UnescapeXml(Document.GetAttribute("statusMessage")), ab);
					if (ac.ErrorCode() == 0) {
                        // Only a zero status code returns the object xml.
                        return Document.GetInnerXml();
					}
				}
			}
			catch (FormatException) {
				throw new QuickBooksException(901, "Failure to parse error code", d);
			}
			catch (SdkException) {
				throw new QuickBooksException(901, "Internal error in XML Parser (ParseForReturnedObject)", d);
			}
			if (ac.ErrorCode() != 0) {
				throw ac;
			}
			// Reached only when an earlier check produced a zero-code result; no object xml is
			// returned then.
			return "";
		}

		/// <summary>
		/// Sends the request to QuickBooks and parses the response.
		/// The operation int must be set according to the list of constants as 
		/// listed below.
		/// </summary>
		protected internal void SendRequest2(string d, int ab) {
			if (DebugEnabled) {
				this.NotifyMessage("\n\n*** DEBUGGING INFO --- Outgoing To QB: \n" + d);
			}
            // The request is recorded before the mode check, so build-only mode still exposes it
            // through GetOutgoingRequest.
            this.OutgoingRequest = d;
			if (!this.includeProlog) {
				// Only the stored copy is stripped of its envelope; the request sent below keeps
				// it.
				this.OutgoingRequest = LoadCertificateFile(this.OutgoingRequest);
			}
			if (this.RequestMode == 1) {
				return;
			}
            string ac = SendMessage(d);
			if (DebugEnabled) {
				this.NotifyMessage("\n\n*** DEBUGGING INFO --- Incoming From QB: \n" + ac);
			}
			string ag = this.ExtractReturnedObject(ac, ab);
            // Fields are cleared only after the response passes its status check; an error
            // response throws first and leaves them as they were.
            ResetState();
            this.ResponseXml = ag;
			// Only Add (0), Mod (1) and Get (3) load the response into fields; a query (5) only
			// keeps ResponseXml.
			if (ab == 3 || ab == 1 || ab == 0) {
				this.ProcessResponseDocument(ag, false);
			}
		}

		/// <summary>
		/// See IncludeRetNames above.
		/// </summary>
		protected internal string BuildIncludeRetElements() {
            // Nothing is emitted at version 4.0 or older, or when no names are set.
            if (!base.IsCurrentVersionNewer("4.0") || ((IConnectorConfig)this).GetTextLength(IncludeRetNames) == 0) {
                return "";
            }
            string d = "";
			// For example "TxnID,RefNumber" gives two IncludeRetElement elements; entries are used
			// untrimmed.
			string[] ab = IncludeRetNames.Split(',');
			if (ab != null) {
				for (int ac=0; ac<ab.Length; ac++) {
					d = d + "<IncludeRetElement>" + ab[ac] + "</IncludeRetElement>";
				}
			}
			return d;
		}
		/// <summary>
		/// Strips the message set envelope from a request, leaving only the request itself.
		/// </summary>
		protected internal string LoadCertificateFile(string d) {
            // Cuts everything up to the end of the opening MsgsRq tag and everything from the
            // footer on; parts not found are left as they are.
            int ab = d.IndexOf("<" + this.GetRootElementName() + "MsgsRq");
            if (ab != -1) 
            {
                ab=d.IndexOf(">",ab);
                if(ab!=-1)
                    d=d.Substring(ab+1);
            }
            string ak = this.GetMessageFooter();
			ab = d.IndexOf(ak);
			if (ab != -1)
			{
				d = d.Substring(0, ab);
			}
			return d;
		}

		/// <summary>
		/// This method should be overridden if fields are not iterated directly.
		/// </summary>
		protected internal virtual string GetFieldByIndex(int d) {
			throw new QuickBooksException(303, "Invalid field index " + d);
		}

		#region Check Methods for Bad Operations
		/// <summary>
		/// This method is overridden by any components that want to call code 
		/// before a packaging operation.
		/// </summary>
		/// <param name="d"></param>
		protected internal virtual void OnBeforeFieldPass(int d) {
		}

		/// <summary>
		/// This method is overridden by any components that want to direct default-
		/// calculation on the basis of something not within the field.
		/// </summary>
		protected internal virtual int ResolveSpecialField(int d, int ab) {
			throw new QuickBooksException(903, "Internal Error: Special usage for field " + d + " under operation " + ab + " should not exist");
		}

		/// <summary>
		/// This method is overridden by any components that want to perform custom 
		/// handling of fields as they are found.
		/// </summary>
		protected internal virtual void SetFieldByIndex(int d, int ab) {
			throw new QuickBooksException(303, "Invalid field index " + d);
		}

		/// <summary>
		/// This method is overridden by any components that want to test requirements for
		/// an update.
		/// </summary>
		protected internal virtual void RejectUpdate() {
			throw new QuickBooksException(421, "Update is not supported for this component.");
		}

		#endregion

        /// <summary>
        /// Sets whether requests are sent and parsed (0) or only built (1).
        /// </summary>
        public void SetRequestMode(int d) 
        {
			// Only 0 (send and parse) and 1 (build only) are accepted.
			if (d != 1 && d != 0) {
				throw new QuickBooksException(832, "Invalid request mode.");
			}
            this.RequestMode = d;
        }
        /// <summary>
        /// Returns the latest request.
        /// </summary>
        /// <returns></returns>
        public string GetOutgoingRequest() 
        {
            return this.OutgoingRequest;
        }

        /// <summary>
		/// Returns the latest response.
		/// </summary>
		/// <returns></returns>
        public string GetResponseXml() 
        {
			return this.ResponseXml;
        }

		/// <summary>
		/// Parses a response and buffers the returned object.
		/// </summary>
		/// <param name="d"></param>
		public virtual void ProcessResponse(string d) {
            // Fields are cleared first, so an empty response leaves the object empty.
            ResetState();
            // A full response containing the root element is unwrapped and status-checked as an
            // Add; anything else is taken as the object xml itself.
            if (d.IndexOf("<" + this.GetRootElementName() + ">") != -1) {
                d = this.ExtractReturnedObject(d, 0);
            }
            this.ResponseXml = d;
            if (!d.Equals("")) {
                ProcessResponseDocument(d, false);
            }
		}

		/// <summary>
		/// Throws if QuickBooks Online credentials are used but no session ticket
		/// has been obtained.
		/// </summary>
		private void CheckConnectionOpen() {
			// In build-only mode nothing is sent, so no session is needed.
			if (this.RequestMode == 1) {
				return;
			}
            if (HasQboeCredentials() && QboeFinalSessionTicket.Length == 0) 
            {
                throw new QuickBooksException(821, "You must first explicitly open the connection to use QuickBooks Online.");
            }
		}

		/// <summary>
		/// Build and send an Add qbxml record.
		/// </summary>
		public virtual void AddRequest() {
			this.CheckConnectionOpen();
			string d = this.BuildFullRequest(0, AddRequestOpenTag(), GetRequestMessage());
			SendRequest2(d, 0);
		}

		/// <summary>
		/// Build and send an Update qbxml record.
		/// </summary>
		public virtual void ModifyRequest() {
			this.CheckConnectionOpen();
            this.EnsureConnectionStringLoaded(false);
			// RejectUpdate runs before the request is built, so an unsupported update fails
			// without sending anything.
			this.RejectUpdate();
			string d = this.BuildFullRequest(1, IsDebugTrace(), ModRequestCloseTag());
			SendRequest2(d, 1);
		}

		/// <summary>
		/// Build and send a query request.
		/// </summary>
		public void QueryRequest() {
			this.CheckConnectionOpen();
            string d = this.BuildFullRequest(5, QueryPrefix(), QuerySuffix());
			SendRequest2(d, 5);
		}

		/// <summary>
		/// Build and send a qbxml GET record.
		/// </summary>
		public virtual void GetRequest(string d) {
			this.CheckConnectionOpen();
			// The id is trimmed, so an id of only spaces is rejected.
			d = d.Trim();
			if (d.Equals("")) {
				throw new QuickBooksException(110, "An Id must be specified to Get.");
			}
            string ab = this.BuildRequestMessage(3) + this.GetPrefix() + d + this.GetSuffix() + this.GetMessageFooter();
			SendRequest2(ab, 3);
		}

		/// <summary>
		/// Returns the field value of a special field.
		/// </summary>
		internal virtual string ThrowUnknownField(string d, string ab, int ac) {
			throw new QuickBooksException(401, "The field does not exist: " + d + "." + ab + "[" + ac + "]");
		}

		/// <summary>
		/// Sets the value of a special field.
		/// </summary>
		internal virtual void ThrowMissingField(string d, string ab, string ac, int ag) {
            throw new QuickBooksException(401, "The field does not exist: " + d + "." + ab + "[" + ag + "]");
		}

		/// <summary>
		/// This method checks for special fields and sets the special field to the buffered value.
		/// </summary>
		private void SetSpecialFieldValue(QueryRequest2 d) {
			string ab, ac, ag, aj;
			int ak = -1;
			ag = d.GetName();
			aj = d.GetValue();
			try {
				int an = ag.IndexOf(".");
                ak = d.GetIndex();
                if (an == -1) {
                    throw new QuickBooksException(112, "Incorrect special field syntax.");
                }
				ab = ag.Substring(0, an);
				ac = ag.Substring(an + 1);
				// For example "Line.ItemName" with value "Widget" becomes object "Line", field
				// "Item" and value "<FullName>Widget</FullName>"; an Id suffix wraps the value in
				// ListID.
				if (ac.EndsWith("Name")) {
					ac = ac.Substring(0, ac.Length - 4);
					aj = "<FullName>" + aj + "</FullName>";
				}
				else if (ac.EndsWith("Id")) {
					ac = ac.Substring(0, ac.Length - 2);
					aj = "<ListID>" + aj + "</ListID>";
				}
			}
			catch (Exception) {
				// Any failure while splitting the name, including a missing dot, is reported as
				// error 112.
				throw new QuickBooksException(112, "Incorrect special field syntax.");
			}
			this.ThrowMissingField(ab, ac, aj, ak);
		}

		/// <summary>
		/// This method checks for special fields and gets the special field value.
		/// </summary>
		private string GetSpecialFieldValue(QueryRequest2 d) {
			string ab, ac, ag;
			int aj = -1;
			ag = d.GetName();
			try {
				int ak = ag.IndexOf(".");
                aj = d.GetIndex();
                if (ak == -1) {
                    throw new QuickBooksException(112, "Incorrect special field syntax.");
                }
				ab = ag.Substring(0, ak);
				ac = ag.Substring(ak + 1);
				string an = "";
				if (ac.EndsWith("Name")) {
					ac = ac.Substring(0, ac.Length - 4);
					an = "Name";
				} else if (ac.EndsWith("Id") && !ac.Equals("TransactionId") && !ac.Equals("LineId")) {
					ac = ac.Substring(0, ac.Length - 2);
					an = "Id";
				}
				string ap = this.ThrowUnknownField(ab, ac, aj);
				if (an.Equals("")) {
					return ap;
				}
				else {
					ListReferenceField aq = new ListReferenceField(null,"", "", "", 0, 0, 2);
					aq.SetValue(ap);
					if (an.Equals("Name"))
						return aq.GetFullName();
					return aq.GetListId();
				}
			}
			catch (Exception ar) {
				// Errors raised by ThrowUnknownField keep their own code; everything else becomes
				// 112.
				if (ar is SdkException) {
					throw (SdkException)ar;
				}
				throw new QuickBooksException(112, "Incorrect special field syntax.");
			}
		}

		#region Custom Fields

		/// <summary>
		/// Sets a custom field of this object in QuickBooks and in the local buffers.
		/// </summary>
		/// <param name="d"></param>
		/// <param name="ab"></param>
		public void SetCustomField(string d, string ab) {
			if (!base.IsCurrentVersionNewer("3.0")) {
				throw new QuickBooksException(752, "Setting custom fields requires that QBXMLVersion be at least 3.0.");
			}
			// The current value is read before the request so the choice between Add and Mod below
			// uses the old value.
			string ac = this.GetCustomField(d);
			DataExtRecord ag = new DataExtRecord(this.Owner);
			ag.SetDebugTrace(base.IsDebugTrace());
			ag.Notifier = this.Notifier;
			ag.SetDataExtName(d);
			ag.SetValue(ab);
			if (this is ListQueryBase) {
				ag.SetObjectKind(1);
			}
			else if (this is TransactionBase) {
				ag.SetObjectKind(2);
			}
			ag.SetDataExtType(this.ElementName());
			ag.Certificate = this.Certificate;
			QueryRequest2 aj = new QueryRequest2("Id");
			string ak = this.GetContextValue(aj);
			// Custom fields need the object's Id, so the object must have been loaded from
			// QuickBooks first.
			if (ak == null || ak.Equals("")) {
				throw new QuickBooksException(-1, "You must retreive this object from QuickBooks before setting custom fields.");
			}
			ag.GetRequest(ak);
			ag.SetConnectionString(this.GetConnectionString());
			ag.SetQbxmlVersion(this.GetQbxmlVersion());
			if (ac.Equals("")) {
				// Clearing a field that has no value sends nothing.
				if (ab.Equals("")) {
					return;
				}
				ag.AddRequest();
			}
			else {
				ag.ModifyRequest();
			}
			// Local buffers change only after the request succeeds; an empty value removes the
			// entry.
			int an = this.DataExtNames.IndexOf(d);
			if (an == -1) {
                this.DataExtNames.Add(d);
				this.DataExtValues.Add(ab);
			}
            else 
            {
				if (!ab.Equals("")) {
                    this.DataExtValues.Set(ab, an);
                }
				else {
                    this.DataExtNames.Remove(an);
                    this.DataExtValues.Remove(an);
                }
			}
		}

		/// <summary>
		/// This method lets you get a custom field.
		/// </summary>
		/// <param name="d"></param>
		public string GetCustomField(string d) {
			if (this.DataExtNames == null) {
				return "";
			}
            for (int ab = 0; ab < this.DataExtNames.Size(); ab++) {
                string ac = (string)this.DataExtNames.Get(ab);
				// Names compare case-insensitively.
				if (ac.ToLower().Equals(d.ToLower())) {
                    return (string)this.DataExtValues.Get(ab);
				}
			}
			return "";
		}

		#endregion

		#region Overriden Methods
		/// <summary>
		/// Overridden to do nothing.
		/// </summary>
		/// <param name="d"></param>
		/// <param name="ab"></param>
		public override void SetSpecialField(string d, string ab) {
		}

		/// <summary>
		/// Overridden to return an empty value.
		/// </summary> 
		public override string GetSpecialField(string d) {
            string ab = "";
			return ab;
		}

		/// <summary>
		/// Clears this component of any buffered data.
		/// </summary>
		public virtual void ResetState() {
		    this.ClearFields();
			this.ResponseNames = new ConnectionList();
			this.ResponseValues = new ConnectionList();
			this.appendAfterNames = new ConnectionList();
			this.appendAfterValues = new ConnectionList();
			// SessionCounter is static, so this resets it for every instance.
			QbConnection.SessionCounter = 0;
			this.ResetMessageSetId();
		}
		/// <summary>
		/// Overridden to handle the configuration settings of request components.
		/// </summary>
		/// <param name="d"></param>
		protected internal override string GetContextValue(QueryRequest2 d) {
			bool ab = true;
			string ac;
			int ag;
			string aj, ak;
			IntRange an;
			ListReferenceField ap;
			Exception aq;
			string ar;
			int pj;
			string at;
			string av;
			// A dot in the name means object.field syntax and skips every setting below.
			if (d.GetName().IndexOf('.') != -1) {
				if (!d.IsRead()) {
					this.SetSpecialFieldValue(d);
					return "";
				}
				av = this.GetSpecialFieldValue(d);
				return av;
			}
			// Named settings are tested before field lookup, so a field with the same name as a
			// setting cannot be reached here.
			if (d.NameIs("FullRequest") || d.NameIs("IncludeXMLProlog")) {
				if (!d.IsRead()) {
					this.includeProlog = d.GetBoolValue();
					return "";
				}
				av = this.includeProlog+"";
				return av;
			}
			else if (d.NameIs("xpath")) {
				if (!d.IsRead()) {
					this.SetXPath(d.GetValue());
					return "";
				}
				av = this.GetXmlValue();
				return av;
			}
			else if (d.NameIs("HasXPath")) {
				av = this.HasXPathResult(d.GetValue()) ? "True" : "False";
				return av;
			}
			else if (d.NameIs("XChildren")) {
				if (d.IsRead()) {
					av = this.GetChildCount()+"";
					return av;
				}
				return "";
			}
			else if (d.NameIs("XElement")) {
				if (d.IsRead()) {
					av = this.GetElementName();
					return av;
				}
				return "";
			}
			else if (d.NameIs("XText")) {
				if (d.IsRead()) {
					av = this.GetTextValue();
					return av;
				}
				return "";
			}
			else if (d.NameIs("Get")) {
				if (d.IsRead()) {
					av = "";
					return av;
				}
				// Writing Get only builds the request text and returns it; nothing is sent.
				av = this.BuildGetRequest(d.GetValue());
				return av;
			}
			else if (d.NameIs("sendername")) {
				if (!d.IsRead()) {
					this.senderName = d.GetValue();
					return "";
				}
				av = this.senderName;
				return av;
			}
			else if (d.NameIs("senderaddress")) {
				if (!d.IsRead()) {
					this.senderAddress = d.GetValue();
					return "";
				}
				av = this.senderAddress;
				return av;
			}
			else if (d.NameIs("sendrawxml")) {
				if (d.IsRead()) {
					throw new SdkException(401, "SendRawXML is a write-only configuration setting.");
				}
				av = this.SendRequest(d.GetValue().Trim(), 0);
				return av;
			}
			else if (d.NameIs("sendauthorize")) {
				if (d.IsRead()) {
					av = this.SendRequest(".", 105);
					return av;
				}
				av = "";
				return av;
			}
			else if (d.GetName().StartsWith("import-") && d.IsRead()) {
                // 7 is the length of "import-"; the remainder must match a root attribute of the
                // last import exactly.
                ac = d.GetName().Substring(7);
				for (ag=0; ag<this.importNames.Size(); ag++) {
					if (ac.Equals(this.importNames.At(ag))) {
						break;
					}
				}
				if (ag >= this.importNames.Size()) {
					throw new QuickBooksException(401, d.GetName() + " may not be accessed by a Config query");
				}
				av = (string)this.importValues.At(ag);
				return av;
			}
			else if ((d.NameIs("acctsync-import") || d.NameIs("AXMImport")) && !d.IsRead()) {
                this.ImportAcctSync(d.GetValue());
				return "";
			}
			else if (d.NameIs("AXMExport")) {
				av = this.BuildAcctSyncExport();
				return av;
			}
			else if (d.NameIs("WebExport")) {
				this.RejectWebExport();
				return "";
			}
			else if (d.NameIs("forcelineitemupdate")) {
				if (!d.IsRead()) {
					this.forceLineItemUpdate = d.GetBoolValue();
					return "";
				}
                av = this.forceLineItemUpdate ? "True" : "False";
				return av;
			}
			else if (d.GetName().ToLower().StartsWith("appendafter:")) {
				if (!d.IsRead()) {
                    aj = d.GetName().Substring(12).Trim();
                    this.appendAfterNames.Add(aj);
                    this.appendAfterValues.Add(d.GetValue());
				}
				return "";
			}
            else if (d.NameIs("IncludeRetElements"))
            {
                if (d.IsRead())
                {
                    return this.IncludeRetNames;
                }
                this.IncludeRetNames=d.GetValue();
                return "";
            }
            else if (d.GetName().StartsWith("ro-")) {
                ak = d.GetName().Substring(3);
                // The ro- prefix turns off the read-only check, so read-only fields can be
                // written.
                ab = false;
			}
			else {
				ak = d.GetName();
			}
			ak = ak.Trim();
			an = this.FindSpecialField(ak);
			if (d.IsRead()) {
				if (an.Start < 0) {
					// Unknown names are looked up as a custom field, then as an unmatched response
					// element, then in the base class.
					ar = this.GetCustomField(d.GetName());
					if (!ar.Equals(""))
						return ar;
					pj = this.ResponseNames.IndexOf(d.GetName());
					if (pj != -1)
						return (string)this.ResponseValues.At(pj);
					return base.GetContextValue(d);
				}
				// Flag value 1 marks a write-only field and 0 a read-only one.
				if (this.Fields[an.Start].GetFlags() == 1) {
					throw new QuickBooksException(403, "Read access attempted of write only field " + ak);
				}
				if (an.End == KindValue) {
					av = this.Fields[an.Start].GetValueSafe();
					return av;
				}
				try {
					// Name and Id access need a list reference field; any other field type gives
					// error 999.
					ap = (ListReferenceField)this.Fields[an.Start];
				}
				catch (Exception bg) {
					aq = bg;
					throw new QuickBooksException(999, "Error parsing config name.");
				}
				if (an.End == KindId) {
					av = ap.GetListId();
					return av;
				}
				av = ap.GetFullName();
				return av;
			}
			else { 
				if (an.Start < 0) {
					return base.GetContextValue(d);
				}
				if (this.Fields[an.Start].GetFlags() == 0 && ab) {
					at = "Write access attempted of read only field " + ak;
					throw new QuickBooksException(402, at);
				}
				// Writes mark the field skipped, which BuildRequestBody later uses to warn when a
				// Mod cannot send it.
				this.Fields[an.Start].SetSkipped(true);
				if (an.End == KindValue) {
					this.Fields[an.Start].SetValue(d.GetValue());
				}
				else {
					try {
						ap = (ListReferenceField)this.Fields[an.Start];
					}
					catch (Exception bj) {
						aq = bj;
						throw new QuickBooksException(999, "Error parsing special field name.");
					}
					if (an.End == KindId) {
						ap.SetListId(d.GetValue());
					}
					else if (an.End == KindName) {
						ap.SetFullName(d.GetValue());
					}
				}
				return "";
			}
		}

		#endregion

		/// <summary>
		/// Builds a Get xml message which need only be sent to qb side and the result parsed by the code.
		/// </summary>
		public string BuildGetRequest(string d) {
			d = d.Trim();
			if (d.Equals("")) {
				throw new QuickBooksException(110, "An Id must be specified to Get.");
			}
			string ab;
			// Without the prolog only the inner Get element is returned, with no message set
			// envelope.
			if (this.includeProlog) {
                ab = this.BuildRequestMessage(3) + this.GetPrefix() + d + this.GetSuffix() + this.GetMessageFooter();
			}
			else {
                ab = this.GetPrefix() + d + this.GetSuffix();
			}
			return ab;
		}
        
        /// <summary>
		/// Uses XPath to set the current node in the incoming xml.
		/// </summary>
		public void SetXPath(string d) {
			this.Document.SetXPath(d);
		}

		/// <summary>
		/// Gets the path to the current node in the incoming xml.
		/// </summary>
		public string GetXmlValue() {
            string d = this.Document.GetXPath();
			return d;
        }

        /// <summary>
        /// Returns the number of children of the current node.
        /// </summary>
        public int GetChildCount() {
            int d = this.Document.GetChildCount();
			return d;
        }
        
        /// <summary>
        /// Returns the xml element name of the current node.
        /// </summary>
        public string GetElementName() {
            string d = this.Document.GetElementName();
			return d;
        }

		/// <summary>
		/// Returns the text within the current node, if any.
		/// </summary>
		public string GetTextValue() {
            string d = this.Document.GetText();
			return d;
        }

        /// <summary>
		/// Returns whether or not the XPath of the current node exists.
		/// </summary>
		public bool HasXPathResult(string d) {
			bool ab = this.Document.HasXPath(d);
			return ab;
        }

		#region Class Constants
		private static int KindValue = 0;
		private static int KindId = 1;
		private static int KindName = 2;
		#endregion
        
        #region Class/Global Member Variables
        
        /// <summary>
        /// Whether outgoing and incoming xml is written to the status text.
        /// </summary>
        public static bool DebugEnabled = false;
        #endregion

    }
}
