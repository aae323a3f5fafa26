/*
 * Exposes company information through getters and an index-based list of subscribed services, all
 * backed by one owned CompanyRecord. The only setters are for the connection string and qbxml
 * version. Get runs the inner query, and Config passes strings through, both translating
 * SdkException into InteropException. The record is built with this wrapper as both of its
 * arguments, and it reports back through the virtual relay methods, which forward to the optional
 * sink. Dispose releases the record; after that, only Dispose and the relays still work.
 */
using System;

namespace QuickBooksRequests {
    /// <summary>
    /// The class implements the callback interfaces itself so that it can be passed to
    /// CompanyRecord as its callback target.
    /// </summary>
    internal class CompanyInfoRequest: CompanyState
                      , IWarningSink
                      , IBlobWriter
                      , IDisposable {

        /// <summary>
        /// With no sink, every relayed callback is dropped.
        /// </summary>
        public CompanyInfoRequest() : this(null) {}

        /// <summary>
        /// The owned record is null after Dispose, or when its construction throws SdkException,
        /// which the constructor swallows.
        /// </summary>
        CompanyRecord company = null;

        IFrameSink events = null;

        public CompanyInfoRequest(IFrameSink _conn) {
            // The sink is stored before the record exists, so callbacks raised during construction
            // can already reach it.
            this.events = _conn;

            // Only the owner id, connection string and request mode are reset. An SdkException
            // here is dropped; if it came from the record's constructor, company stays null and
            // later getters fail on it.
            try {
                this.company = new CompanyRecord(this, this);

                this.company.SetOwnerId("");
                this.company.SetConnectionString("");
                this.company.SetRequestMode(0);

            } catch (SdkException e) { }
        }

        /// <summary>
        /// Disposal happens at most once. Clearing the field makes later calls fail on the null
        /// reference rather than on a disposed record.
        /// </summary>
        public void Dispose() {
            if (this.company != null) {
                this.company.Dispose();
                this.company = null;
            }
        }

        /// <summary>
        /// Company fields have getters only. They read the record directly without a try block, so
        /// their exceptions are not translated.
        /// </summary>
        public string GetAddress() {
            string value_0 = this.company.GetAddressLines();
            return value_0;
        }

        public string GetCompanyName() {
            string value_0 = this.company.GetRootElementName();
            return value_0;
        }

        public string GetCompanyType() {
            string value_0 = this.company.GetCompanyType();
            return value_0;
        }

        public string GetEin() {
            string value_0 = this.company.IsDebugTrace();
            return value_0;
        }

        public string GetConnectionString() {
            string value_0 = this.company.GetConnectionString();
            return value_0;
        }

        public string GetFax() {
            string value_0 = this.company.IsQbpos();
            return value_0;
        }

        public string GetFirstMonthFiscalYear() {
            string value_0 = this.company.GetFirstMonthFiscal();
            return value_0;
        }

        public string GetFirstMonthIncomeTaxYear() {
            string value_0 = this.company.HasQboeCredentials();
            return value_0;
        }

        public string GetLegalAddress() {
            string value_0 = this.company.AddRequestOpenTag();
            return value_0;
        }

        public string GetLegalName() {
            string value_0 = this.company.GetConnectionMode();
            return value_0;
        }

        public string GetPhone() {
            string value_0 = this.company.GetPhone();
            return value_0;
        }

        public void SetConnectionString(string value_0) {
            try {
                this.company.SetConnectionString(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public void SetQbxmlVersion(string value_0) {
            try {
                this.company.SetQbxmlVersion(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Service accessors index the collection returned by GetSubscribedServices with a
        /// zero-based index below this count and cast each element to SubscribedService. Neither
        /// the range nor the cast is checked or wrapped.
        /// </summary>
        public int GetSubscribedServiceCount() {
            int value_0 = this.company.GetSubscribedServices().Count;
            return value_0;
        }

        public string GetSubscribedServiceDomain(int index) {
            string ret_1 = ((SubscribedService)this.company.GetSubscribedServices()[index]).GetDomain();
            return ret_1;
        }

        public string GetSubscribedServiceName(int index) {
            string ret_1 = ((SubscribedService)this.company.GetSubscribedServices()[index]).GetName();
            return ret_1;
        }

        public string GetSubscribedServiceStatus(int index) {
            string ret_1 = ((SubscribedService)this.company.GetSubscribedServices()[index]).GetServiceStatus();
            return ret_1;
        }

        public string GetTaxForm() {
            string value_0 = this.company.GetMessageFooter();
            return value_0;
        }

        public string GetQbxmlVersion() {
            string value_0 = this.company.GetQbxmlVersion();
            return value_0;
        }

        public string GetWebsite() {
            string value_0 = this.company.RejectWebExport();
            return value_0;
        }

        public string GetShipAddress() {
            string value_0 = this.company.ModRequestCloseTag();
            return value_0;
        }

        public string Config(string _id) {
            try {
                return ((IConnectorConfig)(this.company)).Config(_id);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// J is an alias for Config and shares its wrapping.
        /// </summary>
        public string J(string v) { return this.Config(v); }
        /// <summary>
        /// Takes no key: it runs the inner RunQuery for the whole record.
        /// </summary>
        public void Get() {
            try {
                this.company.RunQuery();
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Relays forward only when a sink was given. They are virtual so that a subclass can take
        /// them over.
        /// </summary>
        public virtual void ReportError(int _id, string _value) {
            if (this.events != null) {
                this.events.ReportError(_id, _value);
            }
        }

        /// <summary>
        /// The sink sees the very arrays passed in, since arrays are reference types.
        /// </summary>
        public virtual void WriteBlobFile(byte[] _value, string _path, string _fieldName, string _filename, bool[] _valueSet) {
            if (this.events != null) {
                this.events.WriteBlobFile(_value, _path, _fieldName, _filename, _valueSet);
            }
        }

        public virtual void SetFileName(string _data) {
            if (this.events != null) {
                this.events.SetFileName(_data);
            }
        }

        public virtual void OnWarning(string _message) {
            if (this.events != null) {
                this.events.OnWarning(_message);
            }
        }

        public virtual void OnProgress(int index, string value) {
            if (this.events != null) {
                this.events.OnProgress(index, value);
            }
        }
    }
}
