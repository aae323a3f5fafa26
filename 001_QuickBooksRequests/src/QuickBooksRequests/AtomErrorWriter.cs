/*
 * Sends result rows to the response as an Atom-namespaced XML feed, and sends XML error documents.
 * Initialize records the feed title and container from the current item and resolves op, the
 * schema whose column list Emit walks. Emit writes the feed header once, then one element per row
 * with a child for each column, and sends the buffer every 151 rows. WriteFooter closes the root
 * and sends the rest, or sends status 204 when no row was emitted; every send goes through
 * SendResponse, which encodes the shared stringBuilder, writes it to cp.outputStream and then
 * calls stringBuilder.I(0).
 */
using System;
using ServiceException = QuickBooksRequests.FileReadException;
using ErrorFormatter = QuickBooksRequests.ExceptionFormatter;
using DataDocument = QuickBooksRequests.DataRow2;
using EngineHelpers = QuickBooksRequests.NameMapper;
using EntitySchema = QuickBooksRequests.IEntryHandle;
using AttributeDefinition = QuickBooksRequests.CompiledScript;


namespace QuickBooksRequests
{
    /// <summary>
    /// ServiceException, DataDocument and the other aliases above refer to FileReadException,
    /// DataRow2 and the types that BdcModelWriter names directly.
    /// </summary>
    sealed class AtomErrorWriter : IItemManager , IItemWriter
    {
        private static string BASE_INDENT = "  ";
        private static string ITEM_BASE_INDENT = BASE_INDENT + BASE_INDENT;

        private XmlBuilder2 stringBuilder = new XmlBuilder2();
        private bool _dataWritten = false;
       
        //we use this to track where we are at within an processing/writing process.
        private EntitySchema op = null;

        //record some var about the current feed.
        private string Title = "";
        private string Namespace = "";
        private int _counter = 0;


        public AtomErrorWriter()
        {
        }

        

        /// <summary>
        /// Sends a standalone error document with status 400, with e.v() as the code and e.B() as
        /// the message, each passed through EngineHelpers.J. Any exception raised while doing so is
        /// discarded, so this method does not throw.
        /// </summary>
        public void HandleError(RequestContext cp, ServiceException e)
        {
            try
            {
                cp.FindItem("").YZ("Content-Type", "application/xml;charset=utf-8");

                this.stringBuilder.PL("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                this.stringBuilder.PL("<error xmlns=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\">\r\n");
                this.stringBuilder.PL(BASE_INDENT + "<code>" + EngineHelpers.J(e.v()) + "</code>\r\n");
                this.stringBuilder.PL(BASE_INDENT + "<message xml:lang=\"en-US\">" + EngineHelpers.J(e.B()) + "</message>\r\n");
                this.stringBuilder.PL("</error>");

                this.SendResponse(cp, 400);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The closing tag matches the root that Emit opens, so it is written only after Emit has
        /// run; with no rows the response gets status 204.
        /// </summary>
        public void WriteFooter(RequestContext cp)
        {
            //write it out.
            if (this._dataWritten)
            {
                this.stringBuilder.PL("</"+ Title +">");
            }

			if (!this._dataWritten)
			{
                this.SendResponse(cp, 204);
			}
			else 
			{
                this.FinishWrite(cp);
			}
        }

        /// <sumary>
        /// Initialize the dataset being returned back.
        /// <param name="cp"></param>
        /// </sumary>
        public void Initialize(RequestContext cp)
        {
            
            DataDocument instructions = cp.CurrentItem();
            
            // Without odata:title, Title, Namespace and op keep their initial values, and Emit
            // depends on op being set here.
            if (instructions != null && instructions.S("odata:title") != null)
            {
                Title = instructions.S("odata:title");
                Namespace = instructions.S("odata:container");

                //if name is null, it was probably specified using _opname...
                if (cp.responseOptions.Q.Pq() > 0)
                {
                    // When cp.responseOptions.Q.Pq() is above 0, op comes from I() on the
                    // CompiledScript that Pn() returns; otherwise the item's _opname is looked up
                    // through cp.responseOptions.ahh.
                    object ci = cp.responseOptions.Q.Pn();

                    if (ci != null)
                    {
                        this.op = ((AttributeDefinition)ci).I();
                    }
                }
                else
                {

                    string opname = instructions.Yq("_opname", false);
                    if (opname != null)
                    {
                        this.op = (EntitySchema)cp.responseOptions.ahh.a(opname);
                    }
                }
            }
        }

        

        public void Emit(RequestContext cp, DataDocument curDataRow)
        {

            // _dataWritten is never reset, so the XML declaration and the root open tag appear
            // once, even across the batched sends below.
            if (!_dataWritten)
            {
                this.stringBuilder.PL("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                this.stringBuilder.PL("<"+ Title +" xmlns=\"http://www.w3.org/2005/Atom\" ");
                this.stringBuilder.PL("xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\" >\r\n");
                this._dataWritten = true;
            }

            // For Namespace 'QB' and Title 'Accounts' the type is the quoted string
            // InternalQBSchema.AccountsOutput.
            string entity = "\"Internal" + Namespace + "Schema." + Title + "Output\"";

            this.stringBuilder.PL(BASE_INDENT + "<element m:type=" + entity + ">\r\n");

            // Writes one child for each column of op.alu, named by the column's k; a null row
            // value gives an empty element marked m:null="true" instead of text.
            for (int i = 0; i < this.op.alu.U(); i += 1)
            {
                ColumnDefinition key = (ColumnDefinition)this.op.alu.t(i);
                string colName = key.k;
                        string value = curDataRow.S(colName);
                        if (value != null) 
                        {
                            this.stringBuilder.PL(ITEM_BASE_INDENT + "<" + colName + ">");
                            this.stringBuilder.PL(EngineHelpers.J(value));
                            this.stringBuilder.PL("</" + colName + ">\r\n");
                        }
                        else
                        {
                            this.stringBuilder.PL(ITEM_BASE_INDENT + "<" + colName + " m:null=\"true\"/>\r\n");
                        }
                
            }

            this.stringBuilder.PL(BASE_INDENT + "</element>\r\n");

            //make sure we only do up to 150 records at a time.
            this._counter += 1;
            // The counter is raised before this test, so the send happens on the 151st element
            // since the last reset.
            if (this._counter > 150)
            {
                this.FinishWrite(cp);

                this._counter = 0;
            }

            

        }

        protected internal void FinishWrite(RequestContext cp)
        {
             this.SendResponse(cp, 200);
        }

        /// <summary>
        /// statusCode is applied only when context.w().y() is below 400 on the context that
        /// EmptyContexts.CreateEmpty() returns. A null outputStream skips the write but
        /// stringBuilder.I(0) still runs; failures surface as a ServiceException carrying the text
        /// from ErrorFormatter.B.
        /// </summary>
        protected internal void SendResponse(RequestContext cp, int statusCode)
        {
           
            try
            {
               
                 IContextModel context = EmptyContexts.CreateEmpty();
                //set the status code to something appropriate.
                if (context != null)
                {
                    if (context.w().y() < 400)
                    {
                        context.w().X(statusCode);
                    }
                }

               
                byte[] bufBytes = null;

                FeedStream os = cp.outputStream;

                //test the output stream.
                bufBytes = TextEncoder.D(this.stringBuilder.ToString());
                if (os != null)
                {
                    os.Write(bufBytes);
                    os.Flush();
                }
                this.stringBuilder.I(0);
            } 
            catch (Exception e)
            {
                throw new ServiceException("mirorel:ds_response", "Unable to write an ATOM feed to the response stream.The write failed because of the following error." + ErrorFormatter.B(e));
            }
        }

        
    }
}
