using System;
using ServiceException = QuickBooksRequests.FileReadException;
using ErrorFormatter = QuickBooksRequests.ExceptionFormatter;
using DataDocument = QuickBooksRequests.DataRow2;
using EngineHelpers = QuickBooksRequests.NameMapper;
using System.Linq;
using System.Text;


namespace QuickBooksRequests {
    /*************************************************
     * ATOM SERVICE DOCUMENT                         * 
     * The service doc just lists the metadata feeds *
     * Example                                       *
     *   <?xml version="1.0" encoding="UTF-8"?>    *
     *   <service xml:base="http://services.odata.org/Northwind/Northwind.svc/"  *
     *     xmlns="http://www.w3.org/2007/app"     *
     *     xmlns:atom="http://www.w3.org/2005/Atom">*
     *        <workspace>                                 *
     *         <atom:title>Default</atom:title>           *
     *         <collection href="Categories">             *
     *            <atom:title>Categories</atom:title>     *
     *         </collection>                              *
     *              <collection href="CustomerDemographics">*
                      <atom:title>CustomerDemographics</atom:title>
                    </collection>
     
     ..18 more collections...
     
     <collection href="Shippers">
      <atom:title>Shippers</atom:title>
    </collection>
    <collection href="Suppliers">
      <atom:title>Suppliers</atom:title>
    </collection>
    <collection href="Invoices">
      <atom:title>Invoices</atom:title>
    </collection>
   </workspace>
  </service>
  * ***********************************************/    

    /// <summary>
    /// this class is a helper class designed to produce the initial feed for an ATOM feed
    /// The main idea is to produce an ATOM Service document with allows the Atom Pub client to see what collections
    /// are available to retrieve data from.
    /// </summary>
    internal class ServiceDocumentWriter : IItemManager , IItemWriter {

        private static string BASE_INDENT = "  ";
        private static string INDENT = BASE_INDENT + BASE_INDENT;
        private static string INDENT2 = INDENT + BASE_INDENT;

        /// <summary>
        /// Instasiate the internal StringBuilder object
        /// </summary>
        protected internal XmlBuilder2 xmlBuffer = new XmlBuilder2();

        public FeedStream responseStream = null;

        /// <summary>
        /// construct the class
        /// </summary>
        public ServiceDocumentWriter() 
        {

        }

        //it needs to have a title.
        /// <summary>
        /// initialise the XML document
        /// </summary>
        /// <param name="title">a title for the collection of documents</param>
        /// <param name="baseUri">the base URI of the request</param>
        protected internal virtual void WriteServiceStart(string title, string baseUri) 
        {
            this.xmlBuffer.PL("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n");
            this.xmlBuffer.PL("<service xml:base=\"");
            if (title == null) {
               title = "Default";
            }
            this.xmlBuffer.PL(baseUri);
            this.xmlBuffer.PL("\" ");
            this.xmlBuffer.PL("xmlns:atom=\"http://www.w3.org/2005/Atom\" ");
            this.xmlBuffer.PL("xmlns:app=\"http://www.w3.org/2007/app\" ");
            this.xmlBuffer.PL("xmlns=\"http://www.w3.org/2007/app\">\r\n");
            this.xmlBuffer.PL(BASE_INDENT + "<workspace>\r\n");
            this.xmlBuffer.PL(INDENT + "<atom:title>" + title + "</atom:title>\r\n");
        }

        /// <summary>
        /// add a reference to a dataset that can be retrieved via the Atom feed
        /// </summary>
        /// <param name="datasetName">the name of the dataset</param>
        protected internal virtual void WriteCollection(string datasetName) 
        {
            this.xmlBuffer.PL(INDENT + "<collection href=\"");
            this.xmlBuffer.PL(EngineHelpers.J(datasetName));
            this.xmlBuffer.PL("\">\r\n");
            //use package name as title...
            this.xmlBuffer.PL(INDENT2 + "<atom:title>");
            this.xmlBuffer.PL(EngineHelpers.J(datasetName));
            this.xmlBuffer.PL("</atom:title>\r\n");
            this.xmlBuffer.PL(INDENT + "</collection>\r\n");
        }

        /// <summary>
        /// <para>close the XML document</para>
        /// </summary>
        protected internal virtual void WriteServiceEnd() 
        {
            this.xmlBuffer.PL(BASE_INDENT + "</workspace>\r\n</service>\r\n");
        }

        /// <summary>
        /// return the HTTP content-type
        /// </summary>
        /// <returns>XML mime type</returns>
        protected internal virtual string GetContentType() 
        {
            string contentType = "application/xml;charset=utf-8";

            return contentType;
        }

        /// <summary>
        /// get the version.
        /// </summary>
        /// <returns>always returns 1.0</returns>
        protected internal virtual string GetDataServiceVersion() 
        {
            string version = "1.0";

            return version;
        }

        /// <summary>
        /// write the XML to the output stream of the response
        /// </summary>
        /// <param name="cp">a ConnectionProperties object</param>
        private void WriteStreamToResponse(RequestContext cp) {
            try {
                byte[] bufBytes = null;
                FeedStream os = this.responseStream;
                bufBytes = TextEncoder.D(this.xmlBuffer.ToString());
                if (os == null && cp.outputStream != null) {
                    os = cp.outputStream;
                }
                if (os != null) {
                    os.Write(bufBytes);
                    os.Flush();
                }
                this.xmlBuffer = new XmlBuilder2();
            } catch (Exception e) {
                throw new ServiceException("mirorel:atom_repsonse", "Unable to write an ATOM feed to the response stream.The write failed because of the following error." + ErrorFormatter.B(e));
            }
        }

        private bool _headerWritten = false;

        /// <summary>
        /// write the atom feed
        /// </summary>
        /// <param name="cp">a ConnectionProperties object</param>
        private void WriteHeader(RequestContext cp) {
            this._headerWritten = true;
            DataDocument requestProps = cp.CurrentItem();
            string title = requestProps != null ? requestProps.S("title") : null;
            string link = requestProps != null ? requestProps.S("rss:link") : null;
            
            if (requestProps != null && requestProps.S("odata:title") != null) {
                title = requestProps.S("odata:title");
            }

            if (requestProps != null && requestProps.S("odata:link") != null) {
                link = requestProps.S("odata:link");
                if (link == null) {
                    link = "";
                }

                int index = link.IndexOf(".rsc");
                if (index > -1) {
                    link = link.Substring(0, index + 4) + "/";
                }
            }

            this.WriteServiceStart(title, link);
            
            //make sure we write it out...
            this.WriteStreamToResponse(cp);
        }

        public void WriteFooter(RequestContext cp)
        {
            if (!this._headerWritten) {
                 this.WriteHeader(cp);
            }
            this.WriteServiceEnd();
            this.WriteStreamToResponse(cp);
        }

        public void HandleError(RequestContext cp, ServiceException e)
        {
            DataDocument requestProps = null;
            string errorMessage = "";
            errorMessage += e.B();
            if (!this._headerWritten)
            {
                if (cp != null && requestProps == null)
                {
                    requestProps = cp.CurrentItem();
                }
                if (requestProps != null)
                {
                    requestProps.YZ("rss:title", "Error code: " + e.B());
                    requestProps.YZ("rss:description", "Error : " + e.B());
                }
                this.WriteHeader(cp);
                this._headerWritten = true;
            }

            this.xmlBuffer.PL("<mirorel:ecode>" + EngineHelpers.J(e.v()) + "</mirorel:ecode>");
            this.xmlBuffer.PL("<mirorel:emessage>" + EngineHelpers.J(errorMessage) + "</mirorel:emessage>");
            this.WriteStreamToResponse(cp);
        }

        public void Initialize(RequestContext cp)
        {
            if (cp.FindItem("") != null)
            {
                cp.FindItem("").YZ("Content-Type", this.GetContentType());
                cp.FindItem("").YZ("DataServiceVersion", this.GetDataServiceVersion() + ";");
            }
        }

        public void Emit(RequestContext cp, DataDocument requestProps)
        {
            if (!this._headerWritten) {
                this.WriteHeader(cp);
            }
            
            
            //only add dataset names if it is a metadata request.
            bool isMetadata = false;
            string curKey = "";
            string fullKey = "";
            if (requestProps != null) {
                LineItemList enumKeys = requestProps.Yn(null, false);
                for (int x = 0; x < enumKeys.U(); x++) {
                    curKey = (string) enumKeys.J(x);
                    fullKey = curKey;
                    int pos = curKey.IndexOf(':');
                    if (pos != -1) {
                        curKey = StringUtil2.t(curKey, pos + 1);
                    }
                    if (StringUtil2.W(curKey, "title")) {
                        isMetadata = true;
                        break;
                    }
                }
                if (isMetadata) {
                    this.WriteCollection(requestProps.S(fullKey));
                }

            }
            this.WriteStreamToResponse(cp);
        }
    }
}
