/*
 * Produces OData metadata and Atom feed output for script results, and caches those results in
 * files or memory. MetadataWriter and AtomFeedWriter are item writers. Each writes its document
 * header on the first Emit or WriteFooter and appends per-row text to a TextBuilder. That text
 * goes to an assigned FeedStream or to the context's output stream, and the buffer is cleared
 * after every write. CacheHandler decides on each request whether to serve a stored result or
 * capture a fresh one: raw bytes are teed through CacheTeeStream into a CacheFileStream and
 * committed on Complete, and item lists are saved through SaveFeed. SavedFeedSource replays saved
 * item lists, and FeedStream wraps a System.IO.Stream for the byte traffic.
 */
using System;
using System.IO;
namespace QuickBooksRequests
{
    /// <summary>
    /// Builds an OData CSDL metadata document inside an EDMX wrapper. Entity types and complex
    /// types are streamed out as they are emitted. Entity sets and function imports collect in
    /// containerBody and are written inside a single EntityContainer by WriteFooter.
    /// </summary>
    internal sealed class MetadataWriter : IItemManager, IItemWriter
    {
        /// <summary>
        /// Pending output. WriteOutput sends its text and then swaps in a fresh builder, so it only
        /// holds text not yet written.
        /// </summary>
        private TextBuilder buffer = new TextBuilder();
        /// <summary>
        /// Guards the one-time header: Emit and WriteFooter call WriteHeader only while this is
        /// false.
        /// </summary>
        private bool headerWritten = false;
        private bool internalError = false;
        /// <summary>
        /// When set, WriteOutput writes here instead of to the context's output stream.
        /// </summary>
        public FeedStream Sink = null;
        /// <summary>
        /// Row from context.CurrentItem() that supplies the container name. WriteHeader fetches it
        /// only while it is still null.
        /// </summary>
        private DataRow2 item = null;
        /// <summary>
        /// EntitySet and FunctionImport lines gathered across Emit calls. WriteFooter writes them
        /// between the EntityContainer tags.
        /// </summary>
        private string containerBody = "";
        /// <summary>
        /// Set in WriteHeader and reused in every qualified type name, so it must be fixed before
        /// any entity or action text is built. Emit calls WriteHeader first to make sure of that.
        /// </summary>
        private string containerName = "";
        internal string prefix = "";
        private static string EdmxVersion = "1.0";
        private static string EdmxNamespace = "http://schemas.microsoft.com/ado/2007/06/edmx";
        private static string DataServicesNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices";
        private static string MetadataNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
        private static string EdmNamespace = "http://schemas.microsoft.com/ado/2007/05/edm";
        /// <summary>
        /// Two spaces per level. Indent2 to Indent5 are built from the one before, so they rely on
        /// static initializers running in textual order, which C# guarantees within one class.
        /// </summary>
        private static string Indent1 = "  ";
        private static string Indent2 = Indent1 + Indent1;
        private static string Indent3 = Indent2 + Indent1;
        private static string Indent4 = Indent3 + Indent1;
        private static string Indent5 = Indent4 + Indent1;
        public MetadataWriter()
        {
        }
        /// <summary>
        /// Writes the XML declaration and the opening Edmx, DataServices and Schema elements, and
        /// fixes containerName. The Schema namespace is Internal + containerName + Schema, the same
        /// prefix EmitEntityType and EmitAction use in qualified names. For example, a container
        /// named Sales gives the namespace InternalSalesSchema and the entity reference
        /// InternalSalesSchema.Orders.
        /// </summary>
        private void WriteHeader(RequestContext context)
        {
            // Set before the work, so a failure below does not make later calls retry the header.
            this.headerWritten = true;
            string text = "";
            try
            {
                bool flag = this.item == null;
                if (flag)
                {
                    this.item = context.CurrentItem();
                }
                // When context.FindItem("") returns a row, its Content-Type is set to XML in UTF-8
                // before any output is written.
                flag = (context.FindItem("") != null);
                if (flag)
                {
                    context.FindItem("").YZ("Content-Type", "application/xml;charset=utf-8");
                }
                this.containerName = this.item.S("odata:container");
                // A missing or empty odata:container value falls back to a fixed default name.
                flag = (this.containerName != null && this.containerName.Length > 0);
                if (!flag)
                {
                    this.containerName = "MelmeTroDB";
                }
                text += "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\" ?>\r\n";
                text = text + "<edmx:Edmx Version=\"" + MetadataWriter.EdmxVersion + "\" xmlns:edmx=\"" + MetadataWriter.EdmxNamespace + "\">\r\n";
                text += MetadataWriter.Indent1;
                text += "<edmx:DataServices xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\" m:DataServiceVersion=\"2.0\">\r\n";
                text += MetadataWriter.Indent2;
                text += string.Concat(new string[]
                {
                    "<Schema Namespace=\"Internal",
                    this.containerName,
                    "Schema\" xmlns:d=\"",
                    MetadataWriter.DataServicesNamespace,
                    "\" xmlns:m=\"",
                    MetadataWriter.MetadataNamespace,
                    "\" xmlns=\"",
                    MetadataWriter.EdmNamespace,
                    "\">\r\n"
                });
                // The header only goes into the buffer here. It reaches the stream with the first
                // WriteOutput, called from EmitEntityType or WriteFooter.
                this.buffer.PL(text);
            }
            catch (FileReadException error)
            {
                // Only FileReadException is caught; any other exception propagates to the caller.
                this.HandleError(context, error);
            }
        }
        /// <summary>
        /// Closes the document: writes the EntityContainer holding every collected set and function
        /// import, closes Schema, DataServices and Edmx, and sends everything still buffered. If
        /// Emit was never called it still writes the header, giving a schema with an empty
        /// container.
        /// </summary>
        public void WriteFooter(RequestContext context)
        {
            bool flag = !this.headerWritten;
            if (flag)
            {
                this.WriteHeader(context);
            }
            this.buffer.PL(MetadataWriter.Indent3 + "<EntityContainer Name=\"" + this.containerName + "\" m:IsDefaultEntityContainer=\"true\">\r\n");
            this.buffer.PL(this.containerBody);
            this.buffer.PL(MetadataWriter.Indent3 + "</EntityContainer>\r\n");
            this.buffer.PL(MetadataWriter.Indent2 + "</Schema>\r\n");
            this.buffer.PL(MetadataWriter.Indent1 + "</edmx:DataServices>\r\n</edmx:Edmx>\r\n");
            // This also sends any ComplexType text that EmitAction left in the buffer.
            this.WriteOutput(context);
        }
        /// <summary>
        /// Turns an error into a status on a new empty context model. A status below 400 becomes
        /// 500 when internalError is set and 400 otherwise, with error.B() as the text. A status
        /// already at 400 or above is kept. Any exception raised in here is swallowed, so this
        /// method does not throw.
        /// </summary>
        public void HandleError(RequestContext context, FileReadException error)
        {
            IContextModel model = EmptyContexts.CreateEmpty();
            try
            {
                bool flag = model.w().y() < 400;
                if (flag)
                {
                    flag = this.internalError;
                    if (flag)
                    {
                        model.w().N(500, error.B());
                    }
                    else
                    {
                        model.w().N(400, error.B());
                    }
                }
                // D() runs whether or not the status was changed.
                model.w().D();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Maps a column type to an EDM type by lowercase prefix, checked in the order date, int,
        /// double, bool, decimal; anything else becomes a string. Only key columns are
        /// non-nullable. For example, (Id, INT, 10, true) gives Edm.Int32 with Nullable false, and
        /// (Name, varchar, 50, false) gives Edm.String with Nullable true and MaxLength 50.
        /// </summary>
        private string BuildProperty(string name, string dataType, string size, string isKey)
        {
            // MaxLength becomes Max when NameMapper.p(size) holds; otherwise the size text is
            // copied as given.
            string maxLength = NameMapper.p(size) ? "Max" : size;
            string nullable = "true";
            // The comparison ignores case, so True and TRUE also mark a key. A null isKey throws
            // here because ToLower is called on it.
            bool flag = !isKey.ToLower().Equals("true");
            if (!flag)
            {
                nullable = "false";
            }
            string property = "\t<Property Name=\"" + name + "\" Type=\"";
            string type = dataType.ToLower().Trim();
            // The date prefix alone already covers datetime and names such as datetime2.
            flag = (!type.StartsWith("date") && !type.StartsWith("datetime"));
            if (!flag)
            {
                property = property + "Edm.DateTime\" Nullable=\"" + nullable + "\"";
            }
            else
            {
                // Likewise int covers integer, and also any type name that merely begins with
                // those three letters.
                flag = (!type.StartsWith("int") && !type.StartsWith("integer"));
                if (!flag)
                {
                    property = property + "Edm.Int32\" Nullable=\"" + nullable + "\"";
                }
                else
                {
                    flag = type.StartsWith("double");
                    if (flag)
                    {
                        property = property + "Edm.Double\" Nullable=\"" + nullable + "\"";
                    }
                    else
                    {
                        flag = (!type.StartsWith("bool") && !type.StartsWith("boolean"));
                        if (!flag)
                        {
                            // Boolean and decimal properties are written without a Nullable
                            // attribute.
                            property += "Edm.Boolean\"";
                        }
                        else
                        {
                            flag = type.StartsWith("decimal");
                            if (flag)
                            {
                                property += "Edm.Decimal\"";
                            }
                            else
                            {
                                // String is the only type that carries MaxLength and FixedLength.
                                property = property + "Edm.String\" Nullable=\"" + nullable + "\" MaxLength=\"" + maxLength + "\" ";
                                property += "FixedLength=\"false\" ";
                            }
                        }
                    }
                }
            }
            property += "/>\r\n";
            return property;
        }
        public void Initialize(RequestContext context)
        {
        }
        /// <summary>
        /// Entry point for each row. It writes the header on first use, then sends rows whose
        /// odata:type is exactly action to EmitAction. Every other row, including rows with no
        /// type, goes to EmitEntityType.
        /// </summary>
        public void Emit(RequestContext context, DataRow2 entry)
        {
            bool flag = !this.headerWritten;
            if (flag)
            {
                this.WriteHeader(context);
            }
            string type = entry.S("odata:type");
            flag = (type == null || !type.Equals("action"));
            if (flag)
            {
                this.EmitEntityType(context, entry);
            }
            else
            {
                this.EmitAction(context, entry);
            }
        }
        /// <summary>
        /// Writes one EntityType and records its EntitySet. odata:cname, odata:iskey,
        /// odata:cdatatype and odata:csize are parallel lists read at the same index, so each must
        /// have at least as many entries as the name list. A row without a name list produces
        /// nothing.
        /// </summary>
        private void EmitEntityType(RequestContext context, DataRow2 entry)
        {
            LineItemList columnNames = entry.Yj("odata:cname", false);
            string table = entry.S("odata:table");
            string entityType = "";
            string keys = "";
            string properties = "";
            bool flag = columnNames == null;
            if (!flag)
            {
                // The set entry is held in containerBody; only the type itself goes to the output
                // now.
                this.containerBody = this.containerBody + MetadataWriter.Indent4 + "<EntitySet Name=\"" + table + "\" EntityType=\"Internal" + this.containerName + "Schema." + table + "\" />\r\n";
                int index = 0;
                while (true)
                {
                    bool hasMore = index < columnNames.U();
                    if (!hasMore)
                    {
                        break;
                    }
                    // Column names pass through NameMapper.we. The mapped name is used in both
                    // PropertyRef and Property, so the key refers to a declared property.
                    string columnName = NameMapper.we((string)columnNames.t(index));
                    // The list lookups are repeated for every column. Each value is cast to
                    // string, so a non-string element throws InvalidCastException.
                    string isKey = (string)entry.Yj("odata:iskey", false).J(index);
                    string dataType = (string)entry.Yj("odata:cdatatype", false).J(index);
                    string size = (string)entry.Yj("odata:csize", false).J(index);
                    hasMore = isKey.ToLower().Equals("true");
                    if (hasMore)
                    {
                        // Each key column adds a PropertyRef. Several keys give a composite key,
                        // and no key column gives an empty Key element.
                        keys = keys + MetadataWriter.Indent5 + "<PropertyRef Name=\"" + columnName + "\" />\r\n";
                    }
                    properties += this.BuildProperty(columnName, dataType, size, isKey);
                    index++;
                }
                entityType = MetadataWriter.Indent3 + "<EntityType Name=\"" + table + "\">\r\n";
                entityType = entityType + MetadataWriter.Indent4 + "<Key>\r\n";
                entityType += keys;
                entityType = entityType + MetadataWriter.Indent4 + "</Key>\r\n";
                entityType += properties;
                entityType = entityType + MetadataWriter.Indent3 + "</EntityType>\r\n";
                // The entity type is sent at once, so output streams row by row instead of waiting
                // for the footer.
                this.buffer.PL(entityType);
                this.WriteOutput(context);
            }
        }
        /// <summary>
        /// Describes an action as a FunctionImport. Parameters with mode input become Edm.String In
        /// parameters. Those with mode output become string properties of a ComplexType named
        /// action + Output, which the import returns as a collection. Parameters with any other
        /// mode are dropped. For example, inputs a and b plus output r give two Parameter lines and
        /// a ReturnType of Collection(Internal&lt;container&gt;Schema.&lt;action&gt;Output).
        /// </summary>
        private void EmitAction(RequestContext context, DataRow2 entry)
        {
            // A row without odata:pname produces nothing. odata:prequired and odata:pmode are read
            // at the same index as the name.
            LineItemList parameterNames = entry.Yj("odata:pname", false);
            string action = entry.S("odata:action");
            bool flag = parameterNames == null;
            if (!flag)
            {
                LineItemList outputs = new LineItemList();
                TextBuilder parameters = new TextBuilder();
                for (int i = 0; i < parameterNames.U(); i++)
                {
                    string parameterName = (string)parameterNames.t(i);
                    string required = (string)entry.Yj("odata:prequired", false).J(i);
                    string mode = (string)entry.Yj("odata:pmode", false).J(i);
                    flag = TextHelper.W(mode, "input");
                    if (flag)
                    {
                        parameters.PL(MetadataWriter.Indent5 + "<Parameter Name=\"" + parameterName + "\" Type=\"Edm.String\" Mode=\"In\" ");
                        // A null required value leaves the parameter nullable.
                        flag = (required != null && TextHelper.W(required, "true"));
                        if (flag)
                        {
                            parameters.PL("Nullable=\"false\" ");
                        }
                        parameters.PL("/>\r\n");
                    }
                    else
                    {
                        flag = TextHelper.W(mode, "output");
                        if (flag)
                        {
                            outputs.Add(parameterName);
                        }
                    }
                }
                this.containerBody = this.containerBody + MetadataWriter.Indent4 + "<FunctionImport Name=\"" + action + "\" ";
                // Without output parameters the import gets no ReturnType and no ComplexType is
                // written.
                flag = (outputs.U() > 0);
                if (flag)
                {
                    this.containerBody += string.Concat(new string[]
                    {
                        "ReturnType=\"Collection(Internal",
                        this.containerName,
                        "Schema.",
                        action,
                        "Output)\""
                    });
                    TextBuilder complexType = new TextBuilder("<ComplexType Name=\"" + action + "Output\">");
                    for (int j = 0; j < outputs.U(); j++)
                    {
                        complexType.PL("<Property Name=\"" + (string)outputs.t(j) + "\" Type=\"Edm.String\"/>");
                    }
                    complexType.PL("</ComplexType>");
                    // The ComplexType goes to the buffer, not to containerBody, so it lands among
                    // the schema types ahead of the container. EmitAction does not flush, so the
                    // next WriteOutput sends it.
                    this.buffer.PL(complexType.ToString());
                }
                // The start tag is closed only after the optional ReturnType attribute has been
                // appended.
                this.containerBody += ">\r\n";
                this.containerBody = this.containerBody + MetadataWriter.Indent5 + parameters.ToString();
                this.containerBody = this.containerBody + MetadataWriter.Indent4 + "</FunctionImport>\r\n";
            }
        }
        /// <summary>
        /// Sends the buffered text and clears it. Sink is used when set; otherwise the context's
        /// output stream is used. When both are null nothing is written, but the buffer is still
        /// cleared, so that text is discarded. A write failure is rethrown as FileReadException
        /// carrying the cause's formatted text.
        /// </summary>
        private void WriteOutput(RequestContext context)
        {
            try
            {
                byte[] array = null;
                FeedStream stream = this.Sink;
                // ByteConverter.D turns the text into the bytes that are written.
                array = ByteConverter.D(this.buffer.ToString());
                bool flag = stream != null || context.outputStream == null;
                if (!flag)
                {
                    stream = context.outputStream;
                }
                flag = (stream != null);
                if (flag)
                {
                    stream.Write(array);
                    // Flushing after each write pushes every entity out immediately.
                    stream.Flush();
                }
                this.buffer = new TextBuilder();
            }
            catch (Exception ex)
            {
                throw new FileReadException("mirorel:ds_response", "Unable to write an ATOM feed to the response stream.The write failed because of the following error." + ExceptionFormatter.B(ex));
            }
        }
    }
    /// <summary>
    /// Streams rows as an Atom feed. The feed start tag stays open while WriteHeader and
    /// AddNamespaces append xmlns attributes. The namespaces map records each declared prefix so
    /// that none is written twice, and the same map is passed to Ve when rendering the channel row
    /// and every entry.
    /// </summary>
    internal sealed class AtomFeedWriter : IItemManager, IItemWriter
    {
        private TextBuilder buffer = new TextBuilder();
        private bool headerWritten = false;
        /// <summary>
        /// Channel-level row from context.CurrentItem(). It supplies feed-wide fields and namespace
        /// declarations.
        /// </summary>
        private DataRow2 item = null;
        /// <summary>
        /// Like Sink in MetadataWriter, this overrides the context's output stream when set.
        /// </summary>
        public FeedStream outputStream = null;
        public bool includeGenerator = true;
        /// <summary>
        /// Scratch builder: h(prefix, uri) prepares a declaration, and s then holds its attribute
        /// text.
        /// </summary>
        private NamespaceDeclaration namespaceDecl = new NamespaceDeclaration();
        /// <summary>
        /// Maps each prefix already declared on the feed element to its declaration text. A lookup
        /// through a() that returns null means the prefix is not declared yet.
        /// </summary>
        private IKeyReference namespaces = new IKeyReference();
        /// <summary>
        /// Set by Initialize. Its t() text is written right after the feed start tag.
        /// </summary>
        private IEntryHandle operationInfo = null;
        /// <summary>
        /// Opens the feed. Every xmlns attribute must be appended before the closing &gt; of the
        /// start tag. So the channel declarations, the channel row's prefixes and the first entry's
        /// prefixes are all gathered first. Operation info and channel data follow as child
        /// elements.
        /// </summary>
        private void WriteHeader(RequestContext context, DataRow2 entry)
        {
            this.headerWritten = true;
            this.buffer.PL("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            this.buffer.PL("<feed xmlns=\"http://www.w3.org/2005/Atom\" ");
            this.buffer.PL("");
            this.buffer.PL("xmlns:dc=\"http://purl.org/dc/elements/1.1/\" ");
            this.namespaces.l("mirorel", "xmlns:mirorel=\"http://www.melmetro.com/ns?MirorelOps/v2/\"");
            this.buffer.PL("xmlns:x=\"http://www.melmetro.com/ns?MirorelOps/v2/anonymous/\" ");
            this.namespaces.l("x", "xmlns:x=\"http://www.melmetro.com/ns?MirorelOps/v2/anonymous/\"");
            this.namespaces.l("dc", "xmlns:dc=\"http://purl.org/dc/elements/1.1/\"");
            // The channel row is fetched once; a null context leaves it null.
            bool flag = context == null || this.item != null;
            if (!flag)
            {
                this.item = context.CurrentItem();
            }
            flag = (this.item != null);
            if (flag)
            {
                // The generator value is stored on the channel row, so Ve writes it along with the
                // other channel fields.
                this.item.YE("rss:generator", NameMapper.J("MelmeTro - http://www.melmetro.com"));
                IKeyReference declared = this.item.Pf();
                KeyIterator iterator = NameMapper.wX(declared);
                // Prefixes declared on the channel row are added unless already present, as dc and
                // x already are.
                while (iterator.Pr())
                {
                    string prefixName = (string)iterator.Ph();
                    string uri = (string)declared.a(prefixName);
                    this.namespaceDecl.h(prefixName, uri);
                    flag = (this.namespaces.a(prefixName) == null);
                    if (flag)
                    {
                        this.namespaces.l(prefixName, this.namespaceDecl.s);
                        this.buffer.PL(" " + this.namespaceDecl.s);
                    }
                }
                // The channel row's own field names may use further prefixes.
                this.AddNamespaces(this.item);
            }
            flag = (entry != null);
            if (flag)
            {
                // Only the entry passed with the first call is scanned, because the start tag
                // closes right after. Prefixes first seen in later entries are not declared here.
                this.AddNamespaces(entry);
            }
            this.buffer.PL(">");
            flag = (this.operationInfo != null);
            if (flag)
            {
                this.buffer.PL(this.operationInfo.t());
            }
            flag = (this.item != null);
            if (flag)
            {
                // Ve gets the namespaces map and true for the channel row; o and g are set before
                // K() renders it.
                Ve writer = new Ve(this.namespaces, true, this.item);
                writer.o = true;
                writer.g = false;
                this.buffer.PL(writer.K());
            }
            else
            {
                // Without a channel row, a fixed generator element is written instead.
                this.buffer.PL("<generator uri=\"http://www.melmetro.com\" version=\"v2\">" + NameMapper.J("MelmeTro - http://www.melmetro.com") + "</generator>");
            }
        }
        /// <summary>
        /// Declares the prefixes used by a row's field names. For a name such as sf:Amount, the
        /// prefix sf is declared with the URI from entry.PY, or bound to the fixed anonymous
        /// namespace when PY returns null. rss is skipped and prefixes already in namespaces are
        /// left alone. A name with no colon makes sure x is declared.
        /// </summary>
        private void AddNamespaces(DataRow2 entry)
        {
            LineItemList names = entry.Yn(null, false);
            int index = 0;
            while (true)
            {
                bool flag = index < names.U();
                if (!flag)
                {
                    break;
                }
                string name = (string)names.J(index);
                int colon = 0;
                flag = ((colon = name.IndexOf(':')) != -1);
                if (flag)
                {
                    // TextHelper.K takes the text before the first colon.
                    string prefixName = TextHelper.K(name, 0, colon);
                    flag = (!prefixName.Equals("rss") && this.namespaces.a(prefixName) == null);
                    if (flag)
                    {
                        string uri = entry.PY(prefixName);
                        flag = (uri != null);
                        if (flag)
                        {
                            this.namespaceDecl.h(prefixName, uri);
                            this.namespaces.l(prefixName, this.namespaceDecl.s);
                            this.buffer.PL(" " + this.namespaceDecl.s);
                        }
                        else
                        {
                            // The map and the written attribute use the same text, so from here on
                            // the prefix counts as declared.
                            this.namespaces.l(prefixName, "xmlns:" + prefixName + "=\"http://www.melmetro.com/ns?MirorelOps/v2/anonymous/\"");
                            this.buffer.PL(" xmlns:" + prefixName + "=\"http://www.melmetro.com/ns?MirorelOps/v2/anonymous/\"");
                        }
                    }
                }
                else
                {
                    flag = (this.namespaces.a("x") == null);
                    if (flag)
                    {
                        this.namespaces.l("x", "xmlns:x=\"http://www.melmetro.com/ns?MirorelOps/v2/anonymous/\"");
                        this.buffer.PL(" xmlns:x=\"http://www.melmetro.com/ns?MirorelOps/v2/anonymous/\"");
                    }
                }
                index++;
            }
        }
        /// <summary>
        /// On the first call, writes the header and passes this entry so its prefixes get declared.
        /// It then renders the entry with Ve and sends it immediately.
        /// </summary>
        public void Emit(RequestContext context, DataRow2 entry)
        {
            bool flag = !this.headerWritten;
            if (flag)
            {
                this.WriteHeader(context, entry);
                this.headerWritten = true;
            }
            Ve writer = new Ve(this.namespaces, false, entry);
            writer.o = true;
            this.buffer.PL(writer.K());
            this.WriteOutput(context);
        }
        /// <summary>
        /// Closes the feed. If no entry came earlier it still writes a header, so the output is a
        /// complete feed element.
        /// </summary>
        public void WriteFooter(RequestContext context)
        {
            bool flag = !this.headerWritten;
            if (flag)
            {
                this.WriteHeader(context, null);
                this.headerWritten = true;
            }
            this.buffer.PL("</feed>\n");
            this.WriteOutput(context);
        }
        /// <summary>
        /// Same target choice and buffer reset as MetadataWriter.WriteOutput.
        /// </summary>
        private void WriteOutput(RequestContext context)
        {
            try
            {
                byte[] array = null;
                FeedStream stream = this.outputStream;
                array = ByteConverter.D(this.buffer.ToString());
                bool flag = stream != null || context.outputStream == null;
                if (!flag)
                {
                    stream = context.outputStream;
                }
                flag = (stream != null);
                if (flag)
                {
                    stream.Write(array);
                    stream.Flush();
                }
                this.buffer = new TextBuilder();
            }
            catch (Exception ex)
            {
                throw new FileReadException("mirorel:atom_repsonse", "Unable to write an ATOM feed to the response stream.The write failed because of the following error." + ExceptionFormatter.B(ex));
            }
        }
        /// <summary>
        /// Writes the error into the feed as ecode and emessage elements. If the header has not
        /// been written yet, the title and description on the channel row are first set to the
        /// error text, so the channel data in the header shows them. The feed is not closed here.
        /// </summary>
        public void HandleError(RequestContext context, FileReadException error)
        {
            string text = "";
            text += error.B();
            bool flag = !this.headerWritten;
            if (flag)
            {
                flag = (context == null || this.item != null);
                if (!flag)
                {
                    this.item = context.CurrentItem();
                }
                flag = (this.item != null);
                if (flag)
                {
                    this.item.YZ("rss:title", "Error code: " + error.B());
                    this.item.YZ("rss:description", "Error : " + error.B());
                }
                this.WriteHeader(context, null);
                this.headerWritten = true;
            }
            // error.v() supplies the code and error.B() the message text; both pass through
            // NameMapper.J.
            this.buffer.PL("<mirorel:ecode>" + NameMapper.J(error.v()) + "</mirorel:ecode>");
            this.buffer.PL("<mirorel:emessage>" + NameMapper.J(text) + "</mirorel:emessage>");
            this.WriteOutput(context);
        }
        /// <summary>
        /// Picks the operation info shown in the header, so it must run before the first Emit. If
        /// responseOptions.Q holds entries, the script from Pn() provides it through I(). Otherwise
        /// the row's _opname value is looked up in responseOptions.ahh, and a missing name leaves
        /// it null.
        /// </summary>
        public void Initialize(RequestContext context)
        {
            bool flag = this.item == null;
            if (flag)
            {
                this.item = context.CurrentItem();
            }
            flag = (context.responseOptions.Q.Pq() > 0);
            if (flag)
            {
                CompiledScript script = (CompiledScript)context.responseOptions.Q.Pn();
                flag = (script != null);
                if (flag)
                {
                    this.operationInfo = script.I();
                }
            }
            else
            {
                string operationName = this.item.Yq("_opname", false);
                flag = (operationName != null);
                if (flag)
                {
                    this.operationInfo = (IEntryHandle)context.responseOptions.ahh.a(operationName);
                }
            }
        }
    }
    /// <summary>
    /// Handles a break element: construction rejects any attributes, and Execute ends the running
    /// script.
    /// </summary>
    internal sealed class BreakHandler : IConfigChangeNotifier
    {
        private IEntryNotifier element;
        public BreakHandler(IEntryNotifier element)
        {
            this.element = element;
            bool flag = element.p == null || element.p.U() == 0;
            if (!flag)
            {
                throw new ScriptException("mirorel:break", "mirorel:break should not have any attributes.", this.element);
            }
        }
        /// <summary>
        /// Flushes pending output and sets the status from element.Q before throwing BreakSignal.
        /// The throw unwinds the call stack, so nothing placed after it would run.
        /// </summary>
        public void Execute(RequestContext context)
        {
            context.Flush();
            context.SetStatus(this.element.Q);
            throw new BreakSignal(this.element);
        }
    }
    /// <summary>
    /// Replays a saved item list as if a script had produced it. The URL is baseUrl + urlSuffix. A
    /// mem URL reads the list from context.tempValues under the full URL, a disk URL reads the file
    /// named by the rest of the URL through FeedIterator, and any other URL is rejected.
    /// </summary>
    internal sealed class SavedFeedSource : ISessionStore
    {
        private string url;
        private string urlSuffix = "";
        private string baseUrl = "";
        public SavedFeedSource(string baseUrl)
        {
            this.baseUrl = baseUrl;
        }
        /// <summary>
        /// Must be set before Execute, which rebuilds the URL from it on every call.
        /// </summary>
        public void SetUrlSuffix(string suffix)
        {
            this.urlSuffix = suffix;
        }
        public void Execute(RequestContext context, bool flagValue)
        {
            this.url = this.baseUrl + this.urlSuffix;
            FeedIterator iterator = null;
            LineItemList items = null;
            string path = "";
            int mode = 0;
            // IndexOf is used, not StartsWith, so the marker may appear anywhere in the URL; the
            // mem marker is checked first.
            bool flag = this.url.IndexOf("rsbcache://local/mem/") != -1;
            if (flag)
            {
                items = (LineItemList)context.tempValues.a(this.url);
            }
            else
            {
                flag = (this.url.IndexOf("rsbcache://local/disk/") != -1);
                if (flag)
                {
                    // Takes the text after the marker's length as the path, which assumes the
                    // marker sits at the start of the URL.
                    path = TextHelper.t(this.url, "rsbcache://local/disk/".Length);
                    mode = FeedIterator.V;
                    iterator = new FeedIterator((string)context.activeNames.Pn(), NameMapper.wT(path));
                    iterator.g = mode;
                    iterator.o = FeedIterator.P;
                    iterator.y(context);
                    items = iterator.B();
                }
                else
                {
                    throw new FileReadException("mirorel:saved_feed", "The URL specified '" + this.url + "', is not a valid MelmeTro saved feed URL.");
                }
            }
            // A null list means the URL named no saved feed. An empty list is accepted and
            // dispatches nothing.
            flag = (items != null);
            if (flag)
            {
                flag = (items.U() > 0);
                if (flag)
                {
                    DataRow2 meta = context.PeekMeta();
                    DataRow2 output = context.PeekOutput();
                    // Item 0 holds the feed-level data and is merged into the meta row; items from
                    // index 1 on are entries. With three items, meta takes item 0 and two rows are
                    // dispatched.
                    meta.Yd((DataRow2)items.t(0), true);
                    for (int i = 1; i < items.U(); i++)
                    {
                        DataRow2 row = (DataRow2)items.t(i);
                        // The same output row is reused for every entry: YZ("*") is applied, the
                        // entry is merged in, and the row is dispatched before the next one.
                        output.YZ("*");
                        output.Yd(row, true);
                        context.DispatchToHandler(output);
                    }
                }
            }
            else
            {
                throw new FileReadException("mirorel:saved_feed", "The feed '" + this.url + "' is not one of the saved feeds.");
            }
        }
        /// <summary>
        /// Cached calls have no operation info, so this always throws.
        /// </summary>
        public IEntryHandle GetInfo(RequestContext context)
        {
            throw new FileReadException("info_not_available", "Info is not available for cached calls.");
        }
    }
    /// <summary>
    /// Thin wrapper over a System.IO.Stream with byte-oriented helpers. The default constructor
    /// wraps a new MemoryStream.
    /// </summary>
    internal class FeedStream
    {
        protected internal Stream Inner;
        internal FeedStream(Stream inner)
        {
            this.Inner = inner;
        }
        internal FeedStream() : this(new MemoryStream())
        {
        }
        /// <summary>
        /// Null converts to null in both directions, so null streams pass through these conversions
        /// without throwing.
        /// </summary>
        public static implicit operator Stream(FeedStream feed)
        {
            Stream stream = (feed != null) ? feed.Inner : null;
            return stream;
        }
        /// <summary>
        /// Each conversion from a Stream allocates a new wrapper around the same stream.
        /// </summary>
        public static implicit operator FeedStream(Stream stream)
        {
            FeedStream feed = (stream == null) ? null : new FeedStream(stream);
            return feed;
        }
        public virtual bool CanSeek()
        {
            bool canSeek = this.Inner.CanSeek;
            return canSeek;
        }
        /// <summary>
        /// Bytes left from Position to Length, masked to the low 28 bits so the int is never
        /// negative. This needs a stream that supports Length and Position.
        /// </summary>
        public virtual int Remaining()
        {
            int remaining = (int)((this.Inner.Length - this.Inner.Position) & 268435455L);
            return remaining;
        }
        /// <summary>
        /// Moves relative to the current position and returns the new absolute position.
        /// </summary>
        public virtual long Seek(long offset)
        {
            long position = this.Inner.Seek(offset, SeekOrigin.Current);
            return position;
        }
        public virtual int ReadByte()
        {
            int value = this.Inner.ReadByte();
            return value;
        }
        public virtual int ReadBuffer(byte[] buffer)
        {
            int count = this.Read(buffer, 0, buffer.Length);
            return count;
        }
        /// <summary>
        /// Returns -1 instead of 0 at end of stream; the copy loops in CacheHandler stop on -1.
        /// </summary>
        public virtual int Read(byte[] buffer, int offset, int count)
        {
            int read = this.Inner.Read(buffer, offset, count);
            int result = (read == 0) ? -1 : read;
            return result;
        }
        public virtual void WriteText(string text)
        {
            this.Write(TextHelper.M(text));
        }
        public virtual void WriteByte(int value)
        {
            this.Inner.WriteByte((byte)value);
        }
        public virtual void WriteLong(long value)
        {
            // Only the low byte is written: 0x1234 writes 0x34.
            this.Inner.WriteByte((byte)value);
        }
        public virtual void WriteChar(char value)
        {
            // Also one byte only, so characters above 255 lose their high bits.
            this.Inner.WriteByte((byte)value);
        }
        public virtual void WriteRange(byte[] buffer, int offset, int count)
        {
            this.Inner.Write(buffer, offset, count);
        }
        public virtual void Write(byte[] buffer)
        {
            this.WriteRange(buffer, 0, buffer.Length);
        }
        /// <summary>
        /// Returns null unless the wrapped stream is a MemoryStream.
        /// </summary>
        public virtual byte[] ToArray2()
        {
            byte[] array = (this.Inner is MemoryStream) ? ((MemoryStream)this.Inner).ToArray() : null;
            return array;
        }
        /// <summary>
        /// A null inner stream is tolerated here, unlike in the other members.
        /// </summary>
        public virtual void Close()
        {
            bool flag = this.Inner != null;
            if (flag)
            {
                this.Inner.Close();
            }
        }
        public virtual void Flush()
        {
            this.Inner.Flush();
        }
    }
    /// <summary>
    /// Collects written bytes in memory and writes them to filePath through the file service only
    /// when Close is called. Nothing reaches storage before then.
    /// </summary>
    internal sealed class CacheFileStream : FeedStream
    {
        private fm buffer = null;
        private string cachePath = null;
        /// <summary>
        /// Cleared in the constructor, so Close writes whenever filePath is set.
        /// </summary>
        private bool skipWrite = true;
        private RequestContext context = null;
        private string filePath = null;
        /// <summary>
        /// The base constructor wraps a MemoryStream, but bytes written through Write and WriteByte
        /// go to the fm buffer instead.
        /// </summary>
        public CacheFileStream(string filePath, RequestContext context)
        {
            this.skipWrite = false;
            this.buffer = new fm();
            this.context = context;
            this.filePath = filePath;
        }
        public string GetFilePath()
        {
            string path = this.filePath;
            return path;
        }
        public string GetCachePath()
        {
            string path = this.cachePath;
            return path;
        }
        public void SetFilePath(string path)
        {
            this.filePath = path;
        }
        public void SetCachePath(string path)
        {
            this.cachePath = path;
        }
        /// <summary>
        /// Takes the buffered bytes from y() and writes them all to filePath, opened through the
        /// file.service provider. A FileReadException there is rethrown as IOException with its B()
        /// text. A null filePath writes nothing.
        /// </summary>
        public override void Close()
        {
            byte[] array = this.buffer.y();
            bool flag = !this.skipWrite;
            if (flag)
            {
                flag = (this.filePath != null);
                if (flag)
                {
                    IStorageProvider storage = (IStorageProvider)this.context.GetService("file.service");
                    try
                    {
                        FeedStream stream = (FeedStream)storage.OpenWrite(this.filePath, "wf", true);
                        stream.WriteRange(array, 0, array.Length);
                        stream.Close();
                    }
                    catch (FileReadException error)
                    {
                        throw new IOException(error.B());
                    }
                }
            }
        }
        /// <summary>
        /// WriteText reaches this override through Write. WriteRange is inherited, so it still
        /// writes to the base stream.
        /// </summary>
        public override void Write(byte[] data)
        {
            this.buffer.R(data);
        }
        public override void WriteByte(int value)
        {
            this.buffer.Q(value);
        }
    }
    /// <summary>
    /// Duplicates response bytes: each write goes first to the target stream and then to the cache
    /// file stream. Cache write errors are logged through responseFormatter.p when
    /// ignoreCacheErrors is true, the default, and rethrown otherwise, so a cache problem need not
    /// break the response.
    /// </summary>
    internal sealed class CacheTeeStream : FeedStream
    {
        private RequestContext context = null;
        public bool ignoreCacheErrors = true;
        private FeedStream target = null;
        private CacheFileStream cache = null;
        public CacheTeeStream(FeedStream target, CacheFileStream cache, RequestContext context)
        {
            this.target = target;
            this.cache = cache;
            this.context = context;
        }
        /// <summary>
        /// Closes both streams and nulls them, so a second Close does nothing and later writes are
        /// dropped.
        /// </summary>
        public override void Close()
        {
            bool flag = this.target != null;
            if (flag)
            {
                this.target.Close();
                this.target = null;
            }
            flag = (this.cache != null);
            if (flag)
            {
                this.cache.Close();
                this.cache = null;
            }
        }
        /// <summary>
        /// Closes only the cache stream, which is what commits the cached file. The target stays
        /// open for the rest of the response.
        /// </summary>
        public void CloseCache()
        {
            bool flag = this.cache != null;
            if (flag)
            {
                this.cache.Close();
                this.cache = null;
            }
        }
        public CacheFileStream GetCacheFile()
        {
            CacheFileStream file = this.cache;
            return file;
        }
        /// <summary>
        /// Flush does not commit the cache; only Close does.
        /// </summary>
        public override void Flush()
        {
            bool flag = this.target != null;
            if (flag)
            {
                this.target.Flush();
            }
            flag = (this.cache != null);
            if (flag)
            {
                this.cache.Flush();
            }
        }
        /// <summary>
        /// Errors from the target write are not caught; they propagate before the cache is tried.
        /// </summary>
        public override void Write(byte[] data)
        {
            bool flag = this.target != null;
            if (flag)
            {
                this.target.Write(data);
            }
            flag = (this.cache != null);
            if (flag)
            {
                bool ignoreErrors = this.ignoreCacheErrors;
                if (!ignoreErrors)
                {
                    this.cache.Write(data);
                }
                else
                {
                    try
                    {
                        this.cache.Write(data);
                    }
                    catch (Exception ex)
                    {
                        this.context.responseFormatter.p("Could not write to cache stream.", ex);
                    }
                }
            }
        }
        public override void WriteByte(int value)
        {
            bool flag = this.target != null;
            if (flag)
            {
                this.target.WriteByte(value);
            }
            flag = (this.cache != null);
            if (flag)
            {
                bool ignoreErrors = this.ignoreCacheErrors;
                if (!ignoreErrors)
                {
                    this.cache.WriteByte(value);
                }
                else
                {
                    try
                    {
                        this.cache.WriteByte(value);
                    }
                    catch (Exception ex)
                    {
                        this.context.responseFormatter.p("Could not write to cache stream.", ex);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Handles a cache element under a script. The constructor parses and checks the attributes.
    /// Execute runs on each request and either serves a valid cache (replaying it, loading it from
    /// the sqlite format, or copying raw bytes) or arranges to capture fresh output. SaveFeed and
    /// Complete then store that output. written marks a cache that was served, so SaveFeed leaves
    /// the file alone.
    /// </summary>
    internal sealed class CacheHandler : IConfigChangeNotifier
    {
        private IEntryNotifier element;
        private CacheTeeStream teeStream = null;
        private string priority = "default";
        /// <summary>
        /// Minutes from the duration attribute; -1 means none was given.
        /// </summary>
        internal long durationMinutes = -1L;
        private AttributeValue fileAttr = null;
        private AttributeValue dependencyAttr = null;
        private AttributeValue keyAttr = null;
        private AttributeValue updateAttr = null;
        private string cacheFile = null;
        private string tableName = null;
        private string cacheKey = null;
        /// <summary>
        /// Cleared by Execute for .rst or .aspx scripts that have a response stream. False selects
        /// raw byte caching through the tee stream; true selects item caching through SaveFeed and
        /// replay.
        /// </summary>
        public bool shouldWriteCache = true;
        private bool written = false;
        /// <summary>
        /// 0 stores the cache as a feed file; 1 stores it as a sqlite table named by tableName.
        /// </summary>
        private int format = 0;
        /// <summary>
        /// Validates the element: its parent must be a script, every attribute must be known, and
        /// at least a file or a key must be given. For example, duration=30 with file=x.xml is
        /// accepted. file=x.xml alone is rejected, because the file cache needs a duration or a
        /// dependency.
        /// </summary>
        public CacheHandler(IEntryNotifier element)
        {
            this.element = element;
            OperationFactory.Create(this.element.W());
            bool flag = !this.element.W().D().Equals("script");
            if (flag)
            {
                throw new ScriptException("mirorel:cache", "Only results of a script can be cached, mirorel:cache cannot be a child of " + this.element.W().a() + ".", this.element);
            }
            KeyIterator attributes = this.element.p.W();
            while (attributes.Pr())
            {
                AttributeNode attribute = (AttributeNode)attributes.Ph();
                string name = attribute.p();
                string value = attribute.c();
                flag = name.Equals("duration");
                if (flag)
                {
                    try
                    {
                        // int.Parse accepts only whole numbers in int range, so 1.5 or an empty
                        // value raises the script error below.
                        this.durationMinutes = (long)int.Parse(value);
                    }
                    catch (Exception)
                    {
                        throw new ScriptException("mirorel:cache", "Duration is specifed as number of minutes a feed may be cached before it is refreshed, '" + value + "' does not represent minutes.", this.element);
                    }
                }
                else
                {
                    flag = name.Equals("file");
                    if (flag)
                    {
                        this.fileAttr = new AttributeValue(value, this.element);
                    }
                    else
                    {
                        flag = name.Equals("key");
                        if (flag)
                        {
                            this.keyAttr = new AttributeValue(value, this.element);
                        }
                        else
                        {
                            flag = name.Equals("update");
                            if (flag)
                            {
                                this.updateAttr = new AttributeValue(value, this.element);
                            }
                            else
                            {
                                flag = name.Equals("priority");
                                if (flag)
                                {
                                    // Lowercased, so Normal and normal both pass. Both spellings
                                    // notremoveable and notremovable are accepted.
                                    value = value.ToLower();
                                    flag = !(value.Equals("low") || value.Equals("belownormal") || value.Equals("normal") || value.Equals("abovenormal") || value.Equals("high") || value.Equals("notremoveable") || value.Equals("notremovable"));
                                    if (flag)
                                    {
                                        throw new ScriptException("mirorel:cache", "Cache priority must be one of the following: Low, BelowNormal, Normal, AboveNormal, High, NotRemovable.", this.element);
                                    }
                                    this.priority = value;
                                }
                                else
                                {
                                    flag = name.Equals("dependency");
                                    if (flag)
                                    {
                                        this.dependencyAttr = new AttributeValue(value, this.element);
                                    }
                                    else
                                    {
                                        flag = name.Equals("format");
                                        if (flag)
                                        {
                                            // Also case-insensitive: Rss and SQLite select formats
                                            // 0 and 1.
                                            value = value.ToLower();
                                            flag = value.Equals("rss");
                                            if (flag)
                                            {
                                                this.format = 0;
                                            }
                                            else
                                            {
                                                flag = value.Equals("sqlite");
                                                if (flag)
                                                {
                                                    this.format = 1;
                                                }
                                                else
                                                {
                                                    throw new ScriptException("mirorel:cache", "Format must be one of the following: Rss, Sqlite.", this.element);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            flag = name.Equals("table");
                                            if (flag)
                                            {
                                                this.tableName = value;
                                            }
                                            else
                                            {
                                                throw new ScriptException("mirorel:cache", "Unknown attribute " + name + ".", this.element);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // A duration or a dependency is required only with a file; a key alone needs neither.
            flag = (this.durationMinutes == -1L && this.dependencyAttr == null && this.fileAttr != null);
            if (flag)
            {
                throw new ScriptException("mirorel:cache", "The 'duration' (in minutes) or dependency must be specified to use the file cache.", this.element);
            }
            flag = (this.fileAttr == null && this.keyAttr == null);
            if (flag)
            {
                throw new ScriptException("mirorel:cache", "Either a file or a key must be specified to cache contents.", this.element);
            }
        }
        /// <summary>
        /// Stores the produced items in the cache file, as a sqlite table when format is 1 and as a
        /// feed file otherwise. Nothing happens when the cache was just served (written) or when no
        /// file or key was resolved. A key without a file writes nothing here. Failures are
        /// swallowed, so a cache write does not fail the request.
        /// </summary>
        public void SaveFeed(RequestContext context, LineItemList items)
        {
            bool flag = this.written || (this.cacheFile == null && this.cacheKey == null);
            if (!flag)
            {
                try
                {
                    flag = (this.cacheFile != null);
                    if (flag)
                    {
                        flag = (this.format == 1);
                        if (flag)
                        {
                            VV.R(context, items, this.cacheFile, this.tableName);
                        }
                        else
                        {
                            FeedIterator.B(context, items, this.cacheFile);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        private void LookupKeyCache(RequestContext context)
        {
        }
        /// <summary>
        /// Resolves the cache target and decides between serving and capturing. With a key, only
        /// the cache key is built. With a file, the cache is served when it exists, is fresh and is
        /// newer than the script. Otherwise, when shouldWriteCache is false, the response stream is
        /// wrapped so output is also captured. When update evaluates to true the stored time is
        /// never read, which forces a miss.
        /// </summary>
        public void Execute(RequestContext context)
        {
            string file = null;
            // For .rst or .aspx scripts that already have a response stream, raw bytes are cached
            // instead of items.
            bool flag = this.element.bex.bgb != null && (this.element.bex.bgb.EndsWith(".rst") || this.element.bex.bgb.EndsWith(".aspx")) && context.ReadStream() != null;
            if (flag)
            {
                this.shouldWriteCache = false;
            }
            flag = (this.keyAttr != null);
            if (flag)
            {
                // The key is NameMapper.R() joined to the evaluated key with an underscore.
                this.cacheKey = NameMapper.R() + "_" + this.keyAttr.a(context);
                this.LookupKeyCache(context);
            }
            else
            {
                bool forceUpdate = false;
                flag = (this.updateAttr != null);
                if (flag)
                {
                    string update = this.updateAttr.a(context);
                    flag = TextHelper.W(update, "true");
                    if (flag)
                    {
                        forceUpdate = true;
                    }
                }
                // The constructor requires a file whenever there is no key, so fileAttr is set on
                // this path.
                file = this.fileAttr.a(context);
                this.cacheFile = NameMapper.q(context, file);
                IStorageProvider storage = (IStorageProvider)context.GetService("file.service");
                long current = 0L;
                long expires = 0L;
                bool exists = false;
                long modified = 0L;
                long dependencyModified = 0L;
                flag = !forceUpdate;
                if (flag)
                {
                    try
                    {
                        // Any error reading the time, such as a missing file, leaves exists false
                        // and forces a miss.
                        modified = storage.GetLastModified(this.cacheFile);
                        exists = true;
                    }
                    catch (Exception)
                    {
                    }
                }
                // Dependency mode: the cache is fresh while the newest dependency time is below
                // the cache file time. For example, dependencies last changed at 900 and a cache
                // written at 1000 give 900 < 1000, a hit. Touching a dependency at 1100 makes it a
                // miss.
                flag = (exists && this.dependencyAttr != null);
                if (flag)
                {
                    string dependencies = this.dependencyAttr.a(context);
                    // An expression that evaluates to an empty string is an error, not an empty
                    // dependency list.
                    flag = !dependencies.Equals("");
                    if (flag)
                    {
                        dependencyModified = this.GetLastModified(dependencies, storage);
                    }
                    else
                    {
                        throw new FileReadException("mirorel:cache", "The dependency list should not be empty.");
                    }
                    current = dependencyModified;
                    expires = modified;
                }
                else
                {
                    // Duration mode: minutes become milliseconds and are added to the file time,
                    // then compared with Clock.c(). A cache written at 1 000 000 with duration 5
                    // expires at 1 300 000, so a request at 1 200 000 hits and one at 1 400 000
                    // misses.
                    current = Clock.c();
                    expires = modified + this.durationMinutes * 60L * 1000L;
                }
                // The value t() of the token built on the script path must also be below the cache
                // file time for a hit.
                IChannelToken scriptFile = new IChannelToken(this.element.bex.bgb);
                flag = (exists && current < expires && scriptFile.t() < modified);
                if (flag)
                {
                    // IsCacheValid returns true for every call.
                    flag = this.IsCacheValid(context, file, modified);
                    if (flag)
                    {
                        // Item caches are replayed or loaded and the method returns, with written
                        // set on success.
                        flag = this.shouldWriteCache;
                        if (flag)
                        {
                            flag = (this.format == 1);
                            if (flag)
                            {
                                this.LoadSqliteCache(context);
                                return;
                            }
                            this.ReplayCache(context, storage);
                            return;
                        }
                        else
                        {
                            // Raw-byte caches are copied straight into the response stream.
                            this.CopyCacheToResponse(context, storage);
                        }
                    }
                    else
                    {
                        this.written = true;
                    }
                }
                else
                {
                    // On a miss with item caching, nothing is prepared here; SaveFeed writes the
                    // items later.
                    flag = this.shouldWriteCache;
                    if (!flag)
                    {
                        try
                        {
                            CacheFileStream cacheStream = new CacheFileStream(this.cacheFile, context);
                            // The tee writes to the current response stream and to the cache
                            // buffer. The file is committed only when Complete closes the cache
                            // after a run without error.
                            this.teeStream = new CacheTeeStream(context.ReadStream(), cacheStream, context);
                            context.SetStream(this.teeStream);
                        }
                        catch (Exception ex)
                        {
                            // A failure to set up capture is logged, and the request continues
                            // without caching.
                            context.responseFormatter.p("Could not open the cache file " + this.cacheFile + ".", ex);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Latest modification time for one path, never below latest. A file contributes its own
        /// time. A directory, when recurse is true, contributes the newest of its entries, each
        /// checked with recurse false, so subdirectories add nothing. For example, a directory
        /// holding files at 100 and 250 with latest 0 gives 250. Any other kind returns latest
        /// unchanged.
        /// </summary>
        private long GetLastModified(string path, IExtendedStore store, long latest, bool recurse)
        {
            long result = latest;
            // store.E reports the kind of the path, compared below against file and dir.
            string kind = store.E(path, "");
            bool flag = kind.Equals("file");
            if (flag)
            {
                long modified = store.GetLastModified(path);
                flag = (modified > result);
                if (flag)
                {
                    result = modified;
                }
            }
            else
            {
                flag = (kind.Equals("dir") && recurse);
                if (flag)
                {
                    IPathMetadata[] entries = store.g(path, "*", "");
                    flag = (entries != null);
                    if (flag)
                    {
                        for (int i = 0; i < entries.Length; i++)
                        {
                            long modified = this.GetLastModified(entries[i].G, store, result, false);
                            flag = (modified > result);
                            if (flag)
                            {
                                result = modified;
                            }
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Splits the comma-separated dependency list and returns the newest modification time
        /// across all paths. It scans directories when the store is an IExtendedStore and uses
        /// plain file times otherwise. A failure on any one path aborts with a FileReadException
        /// naming that path. For a,b with times 300 and 200, the result is 300.
        /// </summary>
        private long GetLastModified(string dependencies, IStorageProvider storage)
        {
            long latest = 0L;
            LineItemList paths = NameMapper.U(dependencies, ",");
            int i = 0;
            while (i < paths.U())
            {
                string path = (string)paths.J(i);
                try
                {
                    long modified = 0L;
                    bool flag = storage is IExtendedStore;
                    if (flag)
                    {
                        modified = this.GetLastModified(path, (IExtendedStore)storage, latest, true);
                    }
                    else
                    {
                        modified = storage.GetLastModified(path);
                    }
                    flag = (modified > latest);
                    if (flag)
                    {
                        latest = modified;
                    }
                }
                catch (Exception ex)
                {
                    throw new FileReadException("mirorel:cache", "Could not check the last modified time for the dependency: " + path + ". The error was " + ExceptionFormatter.B(ex));
                }
                i++;
            }
            return latest;
        }
        /// <summary>
        /// Loads the sqlite cache table into the response. written becomes true only if VV.O
        /// succeeds, and failures are swallowed.
        /// </summary>
        private void LoadSqliteCache(RequestContext context)
        {
            try
            {
                VV.O(context, this.cacheFile, this.tableName);
                this.written = true;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Copies the cache file to the response stream in 2048-byte chunks until ReadBuffer
        /// reports -1. An error stops the copy, leaves written false and is swallowed, and bytes
        /// already copied stay in the response. The file stream is closed in finally, ignoring
        /// close errors.
        /// </summary>
        private void CopyCacheToResponse(RequestContext context, IStorageProvider storage)
        {
            FeedStream stream = null;
            try
            {
                byte[] array = new byte[2048];
                stream = (FeedStream)storage.OpenRead(this.cacheFile, "r", false);
                int count = 0;
                while ((count = stream.ReadBuffer(array)) != -1)
                {
                    context.ReadStream().WriteRange(array, 0, count);
                }
                this.written = true;
            }
            catch (Exception)
            {
            }
            finally
            {
                bool flag = stream != null;
                if (flag)
                {
                    try
                    {
                        stream.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Feeds the cache file to the Pm parser in 2048-byte chunks, each turned into text by
        /// ByteConverter.q, so the cached feed is processed again into output. written is set only
        /// when the whole file was read. Errors are swallowed, and the stream is closed in finally.
        /// </summary>
        private void ReplayCache(RequestContext context, IStorageProvider storage)
        {
            FeedStream stream = null;
            Pm parser = new Pm(context);
            try
            {
                byte[] array = new byte[2048];
                stream = (FeedStream)storage.OpenRead(this.cacheFile, "r", false);
                int count;
                while ((count = stream.ReadBuffer(array)) != -1)
                {
                    parser.E(ByteConverter.q(array, 0, count));
                }
                this.written = true;
            }
            catch (Exception)
            {
            }
            finally
            {
                bool flag = stream != null;
                if (flag)
                {
                    try
                    {
                        stream.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Returns true for every call, so the decision in Execute rests on existence, freshness
        /// and the script time.
        /// </summary>
        private bool IsCacheValid(RequestContext context, string file, long modified)
        {
            bool valid = true;
            return valid;
        }
        /// <summary>
        /// Reports whether this request was served from the cache.
        /// </summary>
        public bool IsWritten()
        {
            bool isWritten = this.written;
            return isWritten;
        }
        /// <summary>
        /// Commits captured bytes only after a run without error, by closing the cache side of the
        /// tee. On error the cache stream is never closed, so its buffer is not written and any
        /// earlier file is left as it was. Commit failures are logged, not thrown.
        /// </summary>
        public void Complete(RequestContext context, Exception error)
        {
            try
            {
                bool flag = this.teeStream != null && error == null;
                if (flag)
                {
                    this.teeStream.CloseCache();
                }
            }
            catch (Exception ex)
            {
                context.responseFormatter.p("Could not write to the cache.", ex);
            }
        }
    }
}
