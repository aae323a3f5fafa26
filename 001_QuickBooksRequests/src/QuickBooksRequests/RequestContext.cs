/*
 * Runs script requests: EngineHost builds a RequestContext for each request, fills its options
 * from a configuration profile, and returns it wrapped in a ProviderBridge. BindParameters and
 * BindRequestBody unwrap that bridge to fill the "_input" item, then ApplyOptions turns
 * "@"-prefixed inputs into response format, mode and callback settings. RequestContext holds a
 * table of named items and four stacks (input, output, meta, handler). Run pushes values onto
 * these stacks before executing a script and pops them afterwards, so nested handler and function
 * calls see their own values on top. ResponseWriter writes only a footer or an error text to the
 * output stream, and InfoBuilder turns an info element into a markup fragment it loads once.
 */
namespace QuickBooksRequests {
    /// <summary>
    /// Item writer whose Emit and Initialize do nothing, so items dispatched to it are dropped;
    /// only WriteFooter and HandleError put bytes on the stream.
    /// </summary>
    internal sealed class ResponseWriter : IItemManager, IItemWriter {
        public void Emit(RequestContext context, DataRow2 item) {
        }
        /// <summary>
        /// Writes and flushes the footer bytes only when both the output stream and the footer are
        /// non-null. An IOException is rethrown as a FileReadException with code
        /// "mirorel:write_response", so callers need to handle only that one exception type.
        /// </summary>
        public void WriteFooter(RequestContext context) {
            byte[] footer = context.responseOptions.FooterBytes;
            try {
                if (context.outputStream != null && footer != null) {
                    context.outputStream.Write(footer);
                    context.outputStream.Flush();
                }
            } catch (System.IO.IOException ex) {
                throw new FileReadException("mirorel:write_response", "The MelmeTro Engine failed to write to the response because of the following error. " + ExceptionFormatter.Format(ex));
            }
        }
        /// <summary>
        /// Writes "ERROR:" followed by the formatted error, converted to bytes, and flushes. If the
        /// stream or the error is null, nothing is written. Write failures are wrapped exactly as
        /// in WriteFooter.
        /// </summary>
        public void HandleError(RequestContext context, FileReadException error) {
            try {
                if (context.outputStream != null && error != null) {
                    context.outputStream.Write(ByteConverter.ToBytes("ERROR:" + ExceptionFormatter.Format(error)));
                    context.outputStream.Flush();
                }
            } catch (System.IO.IOException ex) {
                throw new FileReadException("mirorel:write_response", "The MelmeTro Engine failed to write to the response because of the following error. " + ExceptionFormatter.Format(ex));
            }
        }
        public void Initialize(RequestContext context) {
        }
    }
    /// <summary>
    /// Builds an info document from a script element when it is constructed; Execute and GetResult
    /// only read state that the constructor has already set.
    /// </summary>
    internal sealed class InfoBuilder : IConfigChangeNotifier {
        /// <summary>
        /// Source element; Execute reads its Status after construction.
        /// </summary>
        private IEntryNotifier element;
        private string description = "";
        private IEntryHandle result = null;
        private string keywords = "";
        private string title = "";
        /// <summary>
        /// Stays "list" unless a treatas attribute overrides it.
        /// </summary>
        private string treatAs = "list";
        private string url = "";
        private string properties = "";
        /// <summary>
        /// Attribute names are matched in a fixed order with mixed rules: "desc", "title" and "url"
        /// are case-sensitive prefix tests, "treatas" and "keywords" are exact matches ignoring
        /// case, and "prop" is a prefix test ignoring case. For example, "titleText" sets title and
        /// "Properties" sets properties, while "Description" matches nothing and throws a
        /// ScriptException.
        /// </summary>
        public InfoBuilder(IEntryNotifier element) {
            this.element = element;
            OperationFactory.Create(element.GetRoot());
            KeyIterator iterator = element.Attributes.GetIterator();
            while (iterator.HasNext()) {
                AttributeNode attribute = (AttributeNode)iterator.Next();
                string name = attribute.GetName();
                string value = attribute.GetValue();
                // If the same kind of attribute appears twice, the one read last overwrites the
                // earlier value.
                if (name.StartsWith("desc")) {
                    description = value;
                } else if (name.StartsWith("title")) {
                    title = value;
                } else if (name.StartsWith("url")) {
                    url = value;
                } else if (name.ToLower().Equals("treatas")) {
                    treatAs = value;
                } else if (name.ToLower().Equals("keywords")) {
                    keywords = value;
                } else if (name.ToLower().StartsWith("prop")) {
                    properties = value;
                } else {
                    throw new ScriptException("mirorel:info", "Attribute " + name + " is not recognized by Info keyword.", element);
                }
            }
            try {
                // Each attribute value is placed inside double quotes exactly as given, and every
                // field appears even if it is still empty.
                string text = "<mirorel:info description=\"" + description + "\" keywords=\"" + keywords + "\" title=\"" + title + "\" treatas=\"" + treatAs + "\" url=\"" + url + "\" properties=\"" + properties + "\">";
                LineItemList children = element.GetChildren();
                iterator = children.GetIterator();
                while (iterator.HasNext()) {
                    IEntryNotifier child = (IEntryNotifier)iterator.Next();
                    // Only PrintHandler children add content; each is switched to literal mode
                    // before RenderContent(null) is called, and children of other kinds are
                    // skipped.
                    if (child.Command is PrintHandler) {
                        PrintHandler printer = (PrintHandler)child.Command;
                        printer.isLiteral = true;
                        text += printer.RenderContent(null);
                    }
                }
                text += "</mirorel:info>";
                // The handle is created and loaded here, so any InfoBuilder that finished
                // construction returns a non-null handle from GetResult.
                result = new IEntryHandle(NameMapper.ResolvePath(element.Script.Path));
                result.Load(text);
            } catch (FileReadException ex) {
                throw new ScriptException("mirorel:info", ex.GetDetail(), element);
            }
        }
        /// <summary>
        /// Flushes first, which notifies the observer if one is set, and only then copies the
        /// element's status code into the context.
        /// </summary>
        public void Execute(RequestContext context) {
            context.Flush();
            context.SetStatus(element.Status);
        }
        public IEntryHandle GetResult() {
            return result;
        }
    }
    /// <summary>
    /// Per-request state: the named item table, the input, output, meta and handler stacks, and the
    /// response options shared by every handler in the request.
    /// </summary>
    internal sealed class RequestContext {
        private ValueStack handlerStack;
        private ValueStack inputStack;
        internal LookupTable variables;
        internal IPathNavigator host;
        private ValueStack metaStack;
        private ValueStack outputStack;
        internal ProviderLoader functions;
        /// <summary>
        /// Starts with a single null; RunHandler passes the top entry to NameMapper.LoadScript as
        /// the name to resolve against.
        /// </summary>
        internal ValueStack activeNames;
        private EngineHost engine = null;
        internal LookupTable tempValues = new LookupTable();
        internal IAsyncResponder observer = null;
        internal string newLine = "\n";
        /// <summary>
        /// One options object per context; the amf property below returns this same instance.
        /// </summary>
        public ResponseOptions responseOptions = new ResponseOptions();
        internal ResponseOptions amf {
            get { return responseOptions; }
        }
        /// <summary>
        /// Registrations keyed by normalized name. CreateChild gives the child this same table
        /// object instead of a copy.
        /// </summary>
        internal LookupTable registrations = new LookupTable();
        internal int statusCode = 0;
        internal bool isFinalized = false;
        internal bool isTraced = false;
        public FeedStream outputStream = null;
        public ErrorLogger responseFormatter = null;
        internal string label = "";
        internal FeedStream currentStream = null;
        internal EventRunner settings = null;
        internal LookupTable cache = new LookupTable();
        /// <summary>
        /// Order matters here. The variable table and the stacks must exist before
        /// GetOrCreateVariable and the Push calls, and InitializeDirectory runs last because it
        /// needs host and engine.
        /// </summary>
        public RequestContext(EngineHost engine, IItemWriter handler, FeedStream output, FeedStream stream) {
            this.engine = engine;
            this.responseFormatter = engine.GetFormatter();
            this.host = engine.GetProcessor();
            settings = engine.GetState();
            functions = new ProviderLoader();
            SetStream(stream);
            outputStream = output;
            variables = new LookupTable();
            inputStack = new ValueStack();
            outputStack = new ValueStack();
            metaStack = new ValueStack();
            handlerStack = new ValueStack();
            this.activeNames = new ValueStack();
            this.activeNames.Push(null);
            DataRow2 input = GetOrCreateVariable("_input");
            this.GetVariables().Put("_input", input);
            DataRow2 meta = GetOrCreateVariable("_meta");
            DataRow2 outputItem = GetOrCreateVariable("_output");
            // "_input" becomes a child of "_output", and "_output" is the base entry of both the
            // input and output stacks.
            outputItem.AddChild(input);
            this.GetVariables().Put("_output", outputItem);
            this.PushInput(outputItem);
            PushOutput(outputItem);
            this.PushMeta(meta);
            handlerStack.Push(handler);
            // These built-in items use names starting with '_'. GetOrCreateItem refuses to create
            // new names of that form and RemoveItem ignores them, so these entries stay for the
            // life of the context.
            DataRow2 forwarding = new ForwardingItem(this);
            this.GetVariables().Put("_", forwarding);
            EmptyContexts.CreateEmpty();
            ScopeItem scope = new ScopeItem(this);
            this.GetVariables().Put(ScopeItem.ItemName, scope);
            AboutItem about = new AboutItem(this);
            this.GetVariables().Put("_about", about);
            ContextItem contextItem = new ContextItem(this);
            this.GetVariables().Put("_context", contextItem);
            SettingsItem settingsItem = new SettingsItem(this);
            this.GetVariables().Put(SettingsItem.ItemName, settingsItem);
            EngineInfoItem engineInfo = new EngineInfoItem(this);
            this.GetVariables().Put("_mirorel", engineInfo);
            this.InitializeDirectory();
        }
        /// <summary>
        /// A second registration with the same normalized name replaces the first.
        /// </summary>
        public void AddRegistration(Registration registration) {
            this.registrations.Put(NameMapper.NormalizeKey(registration.Name), registration);
        }
        /// <summary>
        /// Removes an entry only if one is stored under the normalized name; otherwise nothing
        /// happens.
        /// </summary>
        public void RemoveRegistration(Registration registration) {
            if (this.registrations.Get(NameMapper.NormalizeKey(registration.Name)) != null) {
                this.registrations.Remove(NameMapper.NormalizeKey(registration.Name));
            }
        }
        /// <summary>
        /// Resolves the script by name relative to the current top of activeNames, then runs it
        /// with the given stack values.
        /// </summary>
        public void RunHandler(string name, DataRow2 input, IItemWriter handler, DataRow2 output, DataRow2 meta) {
            ISessionStore script = NameMapper.LoadScript(this, (string)this.activeNames.Peek(), name);
            Run(script, input, handler, output, meta, name);
        }
        /// <summary>
        /// Wraps the function as a script and runs it under the function's resolved name.
        /// </summary>
        public void RunFunction(ISessionContext function, DataRow2 input, IItemWriter handler, DataRow2 output, DataRow2 meta) {
            ISessionStore script = new ScriptCommand(function);
            Run(script, input, handler, output, meta, NameMapper.GetFunctionName(function));
        }
        /// <summary>
        /// Only non-null arguments are pushed, so a null leaves the caller's value on top for the
        /// script. The finally block pops the same set even when the script throws, which keeps
        /// every stack balanced. OperationName is set only if it is still null; if handler "a" runs
        /// handler "b", it stays "a".
        /// </summary>
        private void Run(ISessionStore script, DataRow2 input, IItemWriter handler, DataRow2 output, DataRow2 meta, string operationName) {
            try {
                if (input != null) {
                    this.PushInput(input);
                }
                if (output != null) {
                    PushOutput(output);
                }
                if (meta != null) {
                    this.PushMeta(meta);
                }
                if (handler != null) {
                    this.PushHandler(handler);
                }
                if (responseOptions.OperationName == null) {
                    responseOptions.OperationName = operationName;
                }
                script.Execute(this, true);
            } finally {
                if (input != null) {
                    PopInput();
                }
                if (output != null) {
                    PopOutput();
                }
                if (meta != null) {
                    PopMeta();
                }
                if (handler != null) {
                    PopHandler();
                }
            }
        }
        public DataRow2 CreateItem() {
            return new DataRow2();
        }
        /// <summary>
        /// Chains a TypeLocator, built from the host and the engine's owner, inside an
        /// ImportResolver and stores the result where GetResponseChain reads it.
        /// </summary>
        private void InitializeDirectory() {
            IDirectoryEntry locator = new TypeLocator(this.host, engine.GetOwner());
            IDirectoryEntry resolver = new ImportResolver(locator, this.host);
            responseOptions.Directory = resolver;
        }
        /// <summary>
        /// Normalizes the name first. Names starting with '_' are left in place. A removed item has
        /// its Name cleared. A FileReadException from normalization is swallowed, so a name that
        /// cannot be normalized does nothing.
        /// </summary>
        public void RemoveItem(string name) {
            try {
                string itemName = NameMapper.NormalizeItemName(name);
                if (itemName[0] == '_') {
                    return;
                }
                DataRow2 item = (DataRow2)this.GetVariables().Get(itemName);
                if (item != null) {
                    this.GetVariables().Remove(itemName);
                    item.Name = "";
                }
            } catch (FileReadException) {
            }
        }
        /// <summary>
        /// Does nothing unless an observer has been set.
        /// </summary>
        public void Flush() {
            if (observer != null) {
                observer.Respond(this);
            }
        }
        /// <summary>
        /// Reads handler stack position 0, the same slot that DispatchToCurrent and
        /// ReplaceCurrentHandler use; PeekHandler reads through Peek instead.
        /// </summary>
        public IItemWriter CurrentHandler() {
            return (IItemWriter)handlerStack.Get(0);
        }
        /// <summary>
        /// Reads meta stack position 0, while PeekMeta reads through Peek.
        /// </summary>
        public DataRow2 CurrentItem() {
            return (DataRow2)metaStack.Get(0);
        }
        public LookupTable GetVariables() {
            return variables;
        }
        public IQueryReader ResolveSource(string name) {
            return functions.LoadFeedFormatter(name, this);
        }
        public ITextBuilder ResolveFormat(string name) {
            return functions.LoadFormatter(name, this);
        }
        /// <summary>
        /// Calls the method statically and matches on parameter count. With arguments ["x","y"], a
        /// 2-parameter method gets them as they are; a 3-parameter method gets a ProviderBridge for
        /// this context first, then "x" and "y" copied into slots 1 and 2. Any other count returns
        /// null without a call.
        /// </summary>
        public object InvokeFunction(string className, string methodName, string[] arguments) {
            object result = null;
            try {
                System.Reflection.MethodInfo method = functions.LoadFunction(className, methodName, arguments, this);
                System.Reflection.ParameterInfo[] parameters = method.GetParameters();
                if (parameters.Length == arguments.Length) {
                    result = method.Invoke(null, arguments);
                } else if (parameters.Length == arguments.Length + 1) {
                    object[] values = new object[parameters.Length];
                    values[0] = new ProviderBridge(this);
                    Clock.Copy(arguments, 0, values, 1, arguments.Length);
                    result = method.Invoke(null, values);
                }
            } catch (System.Exception ex) {
                throw new FileReadException("mirorel:invoke_function", "The function '" + className + "." + methodName + "' could not be found. The error was: " + ExceptionFormatter.Format(ex));
            }
            return result;
        }
        public DataRow2 FindItem(string name) {
            return this.TryFindItem(name);
        }
        /// <summary>
        /// The name is normalized before lookup. An existing item is returned even if its name
        /// starts with '_' (such as "_input"); only creating a new '_' name throws.
        /// </summary>
        public DataRow2 GetOrCreateItem(string name) {
            string itemName = NameMapper.NormalizeItemName(name);
            DataRow2 item = (DataRow2)this.GetVariables().Get(itemName);
            if (item == null) {
                if (itemName[0] == '_') {
                    throw new FileReadException("mirorel:create_item", "Item names starting with the character '_' are reserved for internal items.Such items cannot be created.");
                }
                item = new DataRow2();
                this.GetVariables().Put(itemName, item);
                item.Name = itemName;
            }
            return item;
        }
        /// <summary>
        /// Uses the raw name with no normalization and no reserved-name check; this is how the
        /// context builds "_input", "_meta" and "_output".
        /// </summary>
        public DataRow2 GetOrCreateVariable(string name) {
            DataRow2 item = (DataRow2)this.GetVariables().Get(name);
            if (item == null) {
                item = new DataRow2();
                this.GetVariables().Put(name, item);
                item.Name = name;
            }
            return item;
        }
        public IQueryWriter ResolveOperation(string name) {
            return functions.LoadItemFormatter(name, this);
        }
        /// <summary>
        /// Returns null both when the item is missing and when normalization throws a
        /// FileReadException.
        /// </summary>
        public DataRow2 TryFindItem(string name) {
            try {
                string itemName = NameMapper.NormalizeItemName(name);
                return (DataRow2)this.GetVariables().Get(itemName);
            } catch (FileReadException) {
                return null;
            }
        }
        /// <summary>
        /// Looks up the exact name with no normalization; MakeUniqueName relies on it.
        /// </summary>
        public DataRow2 GetExistingItem(string name) {
            return (DataRow2)this.GetVariables().Get(name);
        }
        public IDirectoryEntry GetResponseChain() {
            return responseOptions.Directory;
        }
        public ISessionContext FindFunction(string name) {
            return functions.LoadOperation(name, this);
        }
        public FeedStream GetCurrentStream() {
            return ReadStream();
        }
        /// <summary>
        /// Appends a counter starting at 1 until the raw name is free. For example, base "row" with
        /// "row1" taken and "row2" free gives "row2"; a null or empty base gives "_default1" if
        /// that name is free. The lock covers only this search, and nothing is stored under the
        /// returned name.
        /// </summary>
        public string MakeUniqueName(string baseName) {
            if (baseName == null || baseName.Equals("")) {
                baseName = "_default";
            }
            lock (this) {
                int counter = 1;
                string name;
                do {
                    name = baseName + counter++;
                } while (this.GetExistingItem(name) != null);
                return name;
            }
        }
        /// <summary>
        /// The child shares the engine and the registrations table but gets its own variable table,
        /// stacks and response options, built by the normal constructor.
        /// </summary>
        public RequestContext CreateChild(IItemWriter handler, FeedStream output, FeedStream stream) {
            RequestContext child = new RequestContext(engine, handler, output, stream);
            child.registrations = this.registrations;
            return child;
        }
        /// <summary>
        /// Names must match exactly, including case. Each call creates a new service object bound
        /// to this context, and any other name, including null, returns null.
        /// </summary>
        public object GetService(string name) {
            if (name == null) {
                return null;
            } else if (name.Equals("file.service")) {
                return new FileResourceLoader(this);
            } else if (name.Equals("language.service")) {
                return new QueryService(this);
            } else if (name.Equals("log.service")) {
                return new LogService(this);
            } else if (name.Equals("event.service")) {
                return new EventService(this);
            } else {
                return null;
            }
        }
        public IItemWriter PeekHandler() {
            return (IItemWriter)handlerStack.Peek();
        }
        public DataRow2 PeekInput() {
            return (DataRow2)inputStack.Peek();
        }
        public DataRow2 PeekMeta() {
            return (DataRow2)metaStack.Peek();
        }
        public DataRow2 PeekOutput() {
            return (DataRow2)outputStack.Peek();
        }
        /// <summary>
        /// Any exception from the pop or the cast returns null instead of being thrown; the other
        /// Pop methods below follow the same rule.
        /// </summary>
        public IItemWriter PopHandler() {
            try {
                return (IItemWriter)handlerStack.Pop();
            } catch (System.Exception) {
                return null;
            }
        }
        public DataRow2 PopInput() {
            try {
                return (DataRow2)inputStack.Pop();
            } catch (System.Exception) {
                return null;
            }
        }
        public DataRow2 PopMeta() {
            try {
                return (DataRow2)metaStack.Pop();
            } catch (System.Exception) {
                return null;
            }
        }
        public DataRow2 PopOutput() {
            try {
                return (DataRow2)outputStack.Pop();
            } catch (System.Exception) {
                return null;
            }
        }
        public void ApplyOptions() {
            DataRow2 input = GetOrCreateVariable("_input");
            DataRow2 meta = this.PeekMeta();
            LineItemList names = input.GetKeys("*");
            bool isFormat = false;
            for (int index = 0; index < names.Count(); index++) {
                string name = (string)names.ElementAt(index);
                string value = (string)input.GetValues(name, true).ElementAt(0);
                if (!name.StartsWith("@")) {
                    continue;
                }
                if (name.Equals("@format")) {
                    isFormat = true;
                    name = "@" + value;
                }
                // Exact-name tests come before the prefix tests further down. "@odata" and
                // "@odataj" are handled here, while a key such as "@odatafoo" only reaches the
                // StartsWith("@odata") branch.
                if (name.Equals("@html")) {
                    responseOptions.Format = "html";
                } else if (name.Equals("@html-x")) {
                    responseOptions.Format = "html";
                    NameMapper.ApplyFormatOptions("ex_non_rss", responseOptions);
                } else if (name.Equals("@info")) {
                    responseOptions.Mode = "info";
                } else if (name.Equals("@x-http-method")) {
                    // Stores the lowercase override under "data:httpmethod" only when the method
                    // read from meta is null, "post" or "get", compared ignoring case. For
                    // example, "@x-http-method=DELETE" on a POST stores "delete".
                    string method = meta.GetFirstValue("", false);
                    if (method == null || TextHelper.EqualsIgnoreCase(method, "post") || TextHelper.EqualsIgnoreCase(method, "get")) {
                        meta.PutValue("data:httpmethod", value.ToLower());
                    }
                } else if (name.Equals("@odata")) {
                    responseOptions.Format = "odata";
                } else if (name.Equals("@odataj")) {
                    responseOptions.Format = "odata_json";
                } else if (name.Equals("@infoxml")) {
                    responseOptions.Format = "infoxml";
                    responseOptions.Mode = "info";
                } else if (name.Equals("@json")) {
                    responseOptions.Format = "json";
                } else if (name.Equals("@json-x")) {
                    responseOptions.Format = "json";
                    NameMapper.ApplyFormatOptions("ex_non_rss", responseOptions);
                } else if (name.Equals("@jsonp") || name.Equals("@callback")) {
                    responseOptions.Format = "jsonp";
                    if (NameMapper.IsEmpty(value)) {
                        LineItemList values = input.GetValues("callback", true);
                        if (values != null) {
                            value = (string)values.ElementAt(0);
                        }
                    }
                    if (NameMapper.IsEmpty(value)) {
                        LineItemList values = input.GetValues("jsonp", true);
                        if (values != null) {
                            value = (string)values.ElementAt(0);
                        }
                    }
                    if (NameMapper.IsEmpty(value) || !IsCallbackName(value)) {
                        value = "jsonpResponse";
                    }
                    responseOptions.Callback = value;
                } else if (name.Equals("@rss")) {
                    responseOptions.Format = "rss";
                } else if (name.Equals("@csv")) {
                    responseOptions.Format = "csv";
                } else if (name.Equals("@console")) {
                    responseOptions.Format = "console";
                } else if (name.Equals("@csv-x")) {
                    responseOptions.Format = "csv";
                    NameMapper.ApplyFormatOptions("ex_non_rss", responseOptions);
                } else if (name.Equals("@tsv")) {
                    responseOptions.Format = "tsv";
                } else if (name.Equals("@tsv-x")) {
                    responseOptions.Format = "tsv";
                    NameMapper.ApplyFormatOptions("ex_non_rss", responseOptions);
                } else if (name.Equals("@ctable")) {
                    responseOptions.CompactTable = true;
                } else if (name.Equals("@infocon")) {
                    responseOptions.Mode = "info";
                    responseOptions.Format = "infocon";
                } else if (name.Equals("@igoogle")) {
                    if (value.Equals("info")) {
                        responseOptions.Mode = "info";
                        responseOptions.Format = "googlegadgetinfo";
                    } else {
                        responseOptions.GadgetMode = true;
                    }
                } else if (name.Equals("@xls")) {
                    responseOptions.Format = "iqy";
                    responseOptions.Mode = "info";
                } else if (name.Equals("@xls-x")) {
                    responseOptions.Format = "iqy";
                    responseOptions.Mode = "info";
                    NameMapper.ApplyFormatOptions("ex_non_rss", responseOptions);
                } else if (name.Equals("@atom")) {
                    responseOptions.Format = "atom";
                } else if (name.Equals("@csize")) {
                    responseOptions.ChunkSize = value;
                } else if (name.Equals("@soap")) {
                    responseOptions.Format = "soap";
                } else if (name.Equals("@fmtoptions")) {
                    NameMapper.ApplyFormatOptions(value, responseOptions);
                } else if (name.Equals("@wsdl")) {
                    responseOptions.Mode = "info";
                    responseOptions.Format = "wsdl";
                } else if (name.StartsWith("@odata")) {
                    responseOptions.Format = "odata";
                } else if (name.StartsWith("@dsdefault")) {
                    responseOptions.Format = "dsdefault";
                } else if (name.Equals("@phone")) {
                    responseOptions.Format = "phone";
                } else if (name.Equals("@phoneinfo")) {
                    responseOptions.Format = "phoneinfo";
                    responseOptions.Mode = "info";
                } else if (name.Equals("@" + AliasSettings.ParameterName)) {
                    responseOptions.Alias = value;
                } else if (isFormat) {
                    responseOptions.Format = value;
                } else if (name.StartsWith("@ns:")) {
                    NamespaceDeclaration declaration = new NamespaceDeclaration();
                    declaration.Parse("xml" + TextHelper.Substring(name, 1) + "=" + value);
                    if (declaration.Prefix != null) {
                        input.SetValue(declaration.Prefix, declaration.Uri);
                    }
                } else if (name.StartsWith("@xmlns:")) {
                    NamespaceDeclaration declaration = new NamespaceDeclaration();
                    declaration.Parse(TextHelper.Substring(name, 1) + "=" + value);
                    if (declaration.Prefix != null) {
                        input.SetValue(declaration.Prefix, declaration.Uri);
                    }
                } else {
                    // Any other "@" key that reaches this point has a null list passed to
                    // PutValues under its name.
                    input.PutValues(name, (LineItemList)null);
                }
            }
        }
        /// <summary>
        /// Accepts a non-empty name whose first character is not a digit and whose characters are
        /// all letters, digits, '_', '$', '.', '[' or ']'. "app.cb[0]" passes; "9x" and "a-b" fail.
        /// char.IsLetterOrDigit also accepts non-ASCII letters.
        /// </summary>
        internal static bool IsCallbackName(string value) {
            if (value.Length == 0 || char.IsDigit(value[0])) {
                return false;
            }
            foreach (char c in value) {
                if (!char.IsLetterOrDigit(c) && c != '_' && c != '$' && c != '.' && c != '[' && c != ']') {
                    return false;
                }
            }
            return true;
        }
        public void PushHandler(IItemWriter handler) {
            handlerStack.Push(handler);
        }
        public void PushInput(DataRow2 item) {
            inputStack.Push(item);
        }
        /// <summary>
        /// Sends the item to the handler on top through Peek, which is the one Run pushed for the
        /// current call.
        /// </summary>
        public void DispatchToHandler(DataRow2 item) {
            IItemWriter handler = PeekHandler();
            handler.Emit(this, item);
        }
        /// <summary>
        /// Sends the item to the handler at stack position 0 rather than the one returned by Peek.
        /// </summary>
        public void DispatchToCurrent(DataRow2 item) {
            IItemWriter handler = (IItemWriter)handlerStack.Get(0);
            handler.Emit(this, item);
        }
        public void PushMeta(DataRow2 item) {
            metaStack.Push(item);
        }
        public void PushOutput(DataRow2 item) {
            outputStack.Push(item);
        }
        /// <summary>
        /// Overwrites position 0 in place, so stack depth does not change.
        /// </summary>
        public void ReplaceCurrentHandler(IItemWriter handler) {
            handlerStack.SetAt(handler, 0);
        }
        public void SetStatus(int status) {
            statusCode = status;
        }
        /// <summary>
        /// GetCurrentStream and ReadStream both return this value.
        /// </summary>
        public void SetStream(FeedStream stream) {
            currentStream = stream;
        }
        public FeedStream ReadStream() {
            return currentStream;
        }
        public ResponseOptions GetResponseOptions() {
            return responseOptions;
        }
    }
    /// <summary>
    /// Engine-level state shared by every request it creates: configuration text, root path, event
    /// state, error formatter, path processor and owner.
    /// </summary>
    internal sealed class EngineHost {
        private static void ApplyDefaults(RequestContext context) {
            DataRow2 input = context.PeekInput();
            string requestKey = NameMapper.GetRequestKey(input);
            DataRow2 meta = context.GetOrCreateVariable("_meta");
            meta.PutValue("rss:link", NameMapper.GetRequestUrl() + "?@html");
            context.responseOptions.RequestKey = requestKey;
        }
        private string configuration = null;
        private string rootPath = null;
        private ErrorLogger formatter = null;
        private EventRunner state = null;
        /// <summary>
        /// Copied into each request's options by CreateRequest; no code here changes it.
        /// </summary>
        private string serialNumber = "INVALID_UNDEFINED_SNO";
        private IPathNavigator processor = null;
        private ITypeResolver owner = null;
        /// <summary>
        /// A null configuration becomes "". The constructor order is required: the formatter is
        /// built from the state, and the processor from the root path and the formatter.
        /// </summary>
        public EngineHost(string configuration, string rootPath) {
            if (configuration == null) {
                this.configuration = "";
            } else {
                this.configuration = configuration;
            }
            this.rootPath = rootPath;
            this.state = new EventRunner(this);
            formatter = new ErrorLogger(this.state);
            processor = new ServiceEngine(this.rootPath, formatter);
        }
        public IPathNavigator GetProcessor() {
            return processor;
        }
        public string GetConfiguration() {
            return this.configuration;
        }
        public ErrorLogger GetFormatter() {
            return formatter;
        }
        public EventRunner GetState() {
            return this.state;
        }
        /// <summary>
        /// The document must be a ProviderBridge, or the cast throws. "_input" is cleared first.
        /// Keys without a namespace prefix are qualified. String values are set directly, each
        /// string in an enumerable is set under the name with "#" appended, and values of other
        /// types are ignored.
        /// </summary>
        public void BindParameters(IDocumentModel document, System.Collections.Hashtable parameters) {
            RequestContext context = ((ProviderBridge)document).GetContext();
            DataRow2 input = context.GetOrCreateVariable("_input");
            input.RemoveItem("*");
            if (parameters != null) {
                foreach (object entry in parameters.Keys) {
                    string key = (string)entry;
                    string name = key;
                    if (NameMapper.GetNamespacePrefix(key) == null) {
                        name = StringUtil.QualifyName(key);
                    }
                    object value = parameters[key];
                    if (value is string) {
                        input.SetIndexedValue(name, (string)value);
                    } else if (value is System.Collections.Generic.IEnumerable<string>) {
                        System.Collections.Generic.IEnumerable<string> values = (System.Collections.Generic.IEnumerable<string>)value;
                        foreach (string item in values) {
                            input.SetIndexedValue(name + "#", item);
                        }
                    }
                }
            }
            // Runs after binding so that ApplyOptions reads the freshly bound inputs;
            // ApplyDefaults then runs against the same context.
            context.ApplyOptions();
            ApplyDefaults(context);
        }
        /// <summary>
        /// Same sequence as BindParameters, except that "_input" is filled by merging the item
        /// converted from the body properties.
        /// </summary>
        public void BindRequestBody(IDocumentModel document, IPropertyMap properties) {
            RequestContext context = ((ProviderBridge)document).GetContext();
            DataRow2 input = context.GetOrCreateVariable("_input");
            input.RemoveItem("*");
            DataRow2 body = ((DataServiceAdapter)properties).ToItem();
            input.MergeFrom(body, false);
            context.ApplyOptions();
            ApplyDefaults(context);
        }
        /// <summary>
        /// Creates a fresh context for the request and reads the configuration profile. Each
        /// setting is copied only when the profile returns a non-null value, so options keep their
        /// defaults otherwise. The bridge returned here is what BindParameters and BindRequestBody
        /// unwrap.
        /// </summary>
        public IDocumentModel CreateRequest(ProviderState handler, FeedStream output, FeedStream stream) {
            RequestContext context = new RequestContext(this, handler, output, stream);
            IContextModel model = EmptyContexts.CreateEmpty();
            if (model != null) {
                model.Activate();
            }
            context.responseOptions.RootPath = this.rootPath;
            GlobalProfileReader profile = new GlobalProfileReader(this.configuration);
            string value = profile.GetValue("proxy_server");
            if (value != null) {
                context.responseOptions.ProxyServer = value;
            }
            value = profile.GetValue("proxy_port");
            if (value != null) {
                context.responseOptions.ProxyPort = value;
            }
            value = profile.GetValue("proxy_user");
            if (value != null) {
                context.responseOptions.ProxyUser = value;
            }
            value = profile.GetValue("proxy_password");
            if (value != null) {
                context.responseOptions.ProxyPassword = value;
            }
            value = profile.GetValue("proxy_ssl");
            if (value != null) {
                context.responseOptions.ProxySsl = value;
            }
            value = profile.GetValue("");
            if (value != null) {
                context.responseOptions.ProxySetting = value;
            }
            value = profile.GetValue("proxy_auto");
            if (value != null) {
                context.responseOptions.ProxyAuto = value;
            }
            value = profile.GetValue("logoperation");
            if (value != null) {
                context.responseOptions.LogOperation = value;
            }
            context.responseOptions.Configuration = this.configuration;
            context.responseOptions.SerialNumber = serialNumber;
            return new ProviderBridge(context);
        }
        /// <summary>
        /// Stops the event state and drops it and the formatter. A second call finds state null and
        /// does not call Stop again.
        /// </summary>
        public void Close() {
            if (this.state != null) {
                this.state.Stop();
            }
            this.state = null;
            formatter = null;
        }
        /// <summary>
        /// Finalizer that closes the host and swallows any exception, since an exception escaping a
        /// .NET finalizer ends the process.
        /// </summary>
        ~EngineHost() {
            try {
                this.Close();
            } catch {
            }
        }
        public ITypeResolver GetOwner() {
            return owner;
        }
        public void SetOwner(ITypeResolver owner) {
            this.owner = owner;
        }
        /// <summary>
        /// Compares exact runtime types and returns the last matching position, or -1 if none
        /// matches. The list is static, so it is shared by all hosts.
        /// </summary>
        public static int IndexOfFunctionType(ISessionContext function) {
            int index = -1;
            for (int i = 0; i < functionTypes.Count(); i++) {
                ISessionContext candidate = (ISessionContext)functionTypes.GetAt(i);
                if (function.GetType() == candidate.GetType()) {
                    index = i;
                }
            }
            return index;
        }
        /// <summary>
        /// Returns null for -1 and an empty array when the stored slot is null.
        /// </summary>
        public static IPropertyMap[] GetEntriesAt(int index) {
            IPropertyMap[] result = null;
            if (index != -1) {
                result = (IPropertyMap[])entries.GetAt(index);
                if (result == null) {
                    result = new IPropertyMap[0];
                }
            }
            return result;
        }
        public static void SetEntryAt(IPropertyMap entry, int index) {
            entrySlots.SetAt(index, entry);
        }
        /// <summary>
        /// These static fields belong to the class rather than to any one EngineHost, so every host
        /// in the process shares them.
        /// </summary>
        public static bool isDebugMode = false;
        public static string platformName = ".NET";
        private static LineItemList functionTypes = new LineItemList();
        private static LineItemList entries = new LineItemList();
        private static LineItemList entrySlots = new LineItemList();
    }
}
