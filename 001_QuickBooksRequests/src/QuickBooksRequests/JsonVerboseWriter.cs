/*
 * Buffers a verbose JSON response of the form { "d": { "results": [ ... ] } } and sends it in
 * pieces to the request's output stream. Initialize picks the title, the container and the schema
 * whose columns drive each row. Emit appends one object per row and sends the buffer every 151
 * rows. WriteFooter closes the arrays and sends the rest with status 204 when no rows were emitted
 * and 200 otherwise, while HandleError writes an error object and sends it with status 400.
 */
using System;
using ServiceException = QuickBooksRequests.FileReadException;
using ErrorFormatter = QuickBooksRequests.ExceptionFormatter;
using DataDocument = QuickBooksRequests.DataRow2;
using EntitySchema = QuickBooksRequests.IEntryHandle;
using AttributeDefinition = QuickBooksRequests.CompiledScript;


namespace QuickBooksRequests
{
    sealed class JsonVerboseWriter : IItemManager , IItemWriter
    {
        /// <summary>
        /// Indents of two, four and six spaces for the outer object, the results array and each
        /// row.
        /// </summary>
        private static string BASE_INDENT = "  ";
        private static string ITEM_BASE_INDENT = BASE_INDENT + BASE_INDENT;
        private static string ITEM_INDENT = ITEM_BASE_INDENT + BASE_INDENT;

        private XmlBuilder2 stringBuilder = new XmlBuilder2();
        /// <summary>
        /// Set by the first Emit once the opening braces are written; WriteFooter adds the closing
        /// brackets only when it is set.
        /// </summary>
        private bool _dataWritten = false;
        private EntitySchema op = null;
        private string Title = "";
        private string Namespace = "";
        /// <summary>
        /// _counter counts rows since the last send and is reset past 150; _rowCount counts all
        /// rows and decides both the separating comma and the 204 status.
        /// </summary>
        private int _counter = 0;
        private int _rowCount = 0;

        public JsonVerboseWriter()
        {

        }

       
        public void HandleError(RequestContext cp, ServiceException ex)
        {
            string mirorelError = JsonHelper.EscapeJson(ex.v());
            string desc = JsonHelper.EscapeJson(ex.B());

            this.stringBuilder.PL("{ \"error\": { \"code\":\"" + mirorelError + "\", \"message\":{ \"lang\":\"en-US\", \"value\":\"" + desc + "\" } } }");

            this.SendResponse(cp, 400);
        }

        public void WriteFooter(RequestContext cp)
        {
            
             //write it out.
            if (this._dataWritten)
            {
                   this.stringBuilder.PL("\r\n" + ITEM_BASE_INDENT + "]\r\n" +BASE_INDENT +"}\r\n}");
            }

            if (this._rowCount <= 0)
            {
                this.SendResponse(cp, 204);
            }
            else
            {
                this.FinishWrite(cp);
            }
        }

        /// <sumary>
        ///Intalize the dataset being returned back.
        /// </sumary>
        public void Initialize(RequestContext cp)
        {
            DataDocument instructions = cp.CurrentItem();

            if (instructions != null && instructions.S("odata:title") != null)
            {
                this.Title = instructions.S("odata:title");
                this.Namespace  = instructions.S("odata:container");
                //if name is null, it was probably specified using _opname...
                if (cp.responseOptions.Q.Pq() > 0)
                {
                    object ci = cp.responseOptions.Q.Pn();
                   
                    if (ci != null)
                    {
                        this.op =((AttributeDefinition)ci).I();
                    }
                }
                else {
                    
                    string opname = instructions.Yq("_opname", false);
                    if (opname != null) {
                        this.op = (EntitySchema)  cp.responseOptions.ahh.a(opname);
                    }
                }
            }
        }

        public void Emit(RequestContext cp, DataDocument curDataRow)
        {
           // The quotes are part of the string; for example, container "Sales" and title "Order"
           // give "InternalSalesSchema.OrderOutput" wrapped in quotes.
           string Entity = "\"Internal" + this.Namespace + "Schema." + this.Title + "Output\"";
                    
            if (!_dataWritten)
            {
                this.stringBuilder.PL("{\r\n");
                this.stringBuilder.PL(BASE_INDENT +"\"d\" : {\r\n");
                this.stringBuilder.PL(ITEM_BASE_INDENT +"\"results\": [\r\n");
                this._dataWritten = true;
            }


            if (this._rowCount > 0)
            {
                this.stringBuilder.PL(",\r\n");
            }

            this.stringBuilder.PL(ITEM_INDENT + "{ ");

            //output the metadata sections
            this.stringBuilder.PL("\"__metadata\":{ \"type\":" + Entity + " }");

            // Columns follow op's column list, not the row; each present value is escaped and
            // written as a JSON string, and a missing one becomes null.
            for (int counter = 0; counter < this.op.alu.U(); counter += 1)
            {
                ColumnDefinition key = (ColumnDefinition)this.op.alu.t(counter);
                string colName = key.k;
                string value = curDataRow.S(colName);
                this.stringBuilder.PL(", \"" + colName + "\":");
                if (value != null)
                {
                    this.stringBuilder.PL("\"" + JsonHelper.EscapeJson(value) + "\"");
                }
                else
                {
                    this.stringBuilder.PL("null");
                }
            }


            this.stringBuilder.PL(" }");
            this._rowCount++;
           
            this._counter += 1;
            // Each batch of 151 rows is sent with status 200, while the brackets opened at the
            // first row stay open until WriteFooter.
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
             
                // With a null output stream nothing is written, but the builder still gets I(0)
                // afterwards.
                if (os != null)
                {
                    os.Write(bufBytes);
                    os.Flush();
                }
                this.stringBuilder.I(0);
            } 
            catch (Exception e)
            {
                // Any failure while encoding or writing is rethrown as a ServiceException with
                // code mirorel:ds_response and the formatted cause in its message.
                throw new ServiceException("mirorel:ds_response", "Unable to write an ATOM feed to the response stream.The write failed because of the following error." + ErrorFormatter.B(e));
            }
        }

        
    }
}
