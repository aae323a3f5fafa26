/*
 * Turns parsed mirorel: script elements into operation objects and provides several operations and
 * helpers those objects use. OperationFactory.Create maps an element's keyword to an operation,
 * stores it on the element's bew field and lets a parent whose operation implements IErrorNotifier
 * take the child. Execute methods then run the operations stored on an element's children in
 * order, after flushing the context and recording the element's Q as status. ScriptCommand and
 * ScriptResource run a function or script against a RequestContext, wiring input, output and meta
 * rows and collecting emitted rows for a cache handler. ErrorLogger turns exceptions into queued
 * log entries and trace output; TRACE is defined here so that System.Diagnostics.Trace calls are
 * compiled in.
 */
#define TRACE

namespace QuickBooksRequests {
    internal sealed class OperationFactory {
        /// <summary>
        /// When the element already has an operation in bew, this returns null and builds nothing,
        /// so callers must then read bew instead of the return value. Otherwise the element's full
        /// name must start with mirorel:, the keyword from D() is tested against each known name
        /// with TextHelper.W, and an unknown keyword throws ScriptException.
        /// </summary>
        public static IConfigChangeNotifier Create(IEntryNotifier element) {
            IConfigChangeNotifier operation = null;
            string keyword = element.D();
            if (element.bew != null) {
                return null;
            }
            if (!element.a().StartsWith("mirorel:")) {
                throw new ScriptException("mirorel:parse", "Could not recognize the keyword '" + element.a() + "'. Please verify the keyword name.", element);
            }
            if (TextHelper.W(keyword, "info")) {
                operation = new InfoBuilder(element);
            } else if (TextHelper.W(keyword, "set")) {
                operation = new SetAction(element);
            } else if (TextHelper.W(keyword, "setc")) {
                operation = new SetContentAction(element);
            } else if (TextHelper.W(keyword, "setm")) {
                operation = new SetMultiAction(element);
            } else if (TextHelper.W(keyword, "call")) {
                operation = new CallOperation(element);
            } else if (TextHelper.W(keyword, "check")) {
                operation = new CheckElement(element);
            } else if (TextHelper.W(keyword, "enum")) {
                operation = new yf(element);
            } else if (TextHelper.W(keyword, "first")) {
                operation = new TemplateBlock(element);
            } else if (TextHelper.W(keyword, "last")) {
                operation = new LastOperation(element);
            } else if (TextHelper.W(keyword, "unset")) {
                operation = new UnsetAction(element);
            } else if (TextHelper.W(keyword, "restrict")) {
                operation = new UB(element);
            } else if (TextHelper.W(keyword, "include")) {
                operation = new IncludeElement(element);
            } else if (TextHelper.W(keyword, "includec")) {
                operation = new IncludeCompiledElement(element);
            } else if (TextHelper.W(keyword, "map")) {
                operation = new MapOperation(element);
            } else if (TextHelper.W(keyword, "cache")) {
                operation = new CacheHandler(element);
            } else if (TextHelper.W(keyword, "select") || TextHelper.W(keyword, "switch")) {
                operation = new VR(element);
            } else if (TextHelper.W(keyword, "case")) {
                operation = new Um(element);
            } else if (TextHelper.W(keyword, "render")) {
                operation = new RenderHandler(element);
            } else if (TextHelper.W(keyword, "else")) {
                operation = new ScriptSection(element);
            } else if (TextHelper.W(keyword, "equal") || TextHelper.W(keyword, "equals")) {
                operation = new EqualsElement(element);
            } else if (TextHelper.W(keyword, "exist") || TextHelper.W(keyword, "exists") || TextHelper.W(keyword, "notnull")) {
                operation = new NotNullElement(element);
            } else if (TextHelper.W(keyword, "notexist") || TextHelper.W(keyword, "notexists") || TextHelper.W(keyword, "null")) {
                operation = new NullElement(element);
            } else if (TextHelper.W(keyword, "notequal") || TextHelper.W(keyword, "notequals")) {
                operation = new NotEqualsElement(element);
            } else if (TextHelper.W(keyword, "if")) {
                operation = new ScriptElement(element);
            } else if (TextHelper.W(keyword, "throw")) {
                operation = new ThrowAction(element);
            } else if (TextHelper.W(keyword, "finally")) {
                operation = new FinallyAction(element);
            } else if (TextHelper.W(keyword, "pipe")) {
                operation = new DeprecatedPipeHandler(element);
            } else if (TextHelper.W(keyword, "try")) {
                operation = new TryAction(element);
            } else if (TextHelper.W(keyword, "print")) {
                operation = new PrintHandler(element);
            } else if (TextHelper.W(keyword, "catch")) {
                operation = new CatchHandler(element);
            } else if (TextHelper.W(keyword, "break")) {
                operation = new BreakHandler(element);
            } else if (TextHelper.W(keyword, "push")) {
                bool hasOperation = false;
                KeyIterator attributes = element.p.W();
                while (attributes.Pr()) {
                    AttributeNode attribute = (AttributeNode)attributes.Ph();
                    string name = attribute.p();
                    if (name.ToLower().StartsWith("op")) {
                        hasOperation = true;
                        break;
                    }
                }
                if (hasOperation) {
                    CallOperation call = new CallOperation(element);
                    call.SetSuppressOutput(true);
                    operation = call;
                } else {
                    operation = new PushHandler(element);
                }
            } else if (TextHelper.W(keyword, "match")) {
                operation = new MatchOperation(element);
            } else if (TextHelper.W(keyword, "continue")) {
                operation = new Ja(element);
            } else if (TextHelper.W(keyword, "default")) {
                operation = new UZ(element);
            } else if (TextHelper.W(keyword, "script")) {
                operation = new CompiledScript(element);
            } else if (TextHelper.W(keyword, "connector")) {
                operation = new JV(element);
            } else if (TextHelper.W(keyword, "import")) {
                operation = new ImportElement(element);
            } else if (TextHelper.W(keyword, "validate") || TextHelper.W(keyword, "assert")) {
                operation = new ValidateAction(element);
            } else {
                throw new ScriptException("mirorel:parse", "Could not recognize the keyword '" + keyword + "'. Please verify the keyword name.", element);
            }
            // The operation is stored on the element before the parent is told, so the parent's
            // Attach already sees child.bew set; MatchOperation.Attach relies on this to recognise
            // an else section. Only a parent whose stored operation implements IErrorNotifier is
            // notified, and it receives the child element, not the operation.
            element.bew = operation;
            if (element.W() != null && element.W().bew is IErrorNotifier) {
                ((IErrorNotifier)element.W().bew).Attach(element);
            }
            return operation;
        }
    }
    internal sealed class LastOperation : IConfigChangeNotifier {
        private IEntryNotifier element;
        public LastOperation(IEntryNotifier element) {
            this.element = element;
            // The parent's operation is built first so its type can be checked; if it already
            // exists, Create leaves it unchanged. The parent must be a CallOperation or yf.
            OperationFactory.Create(this.element.W());
            if (!(this.element.W().bew is CallOperation || this.element.W().bew is yf)) {
                throw new ScriptException("mirorel:last", "mirorel:last can only be within mirorel:call or mirorel:enum.", this.element);
            }
            // A null attribute list counts as having no attributes.
            if (!(element.p == null || element.p.U() == 0)) {
                throw new ScriptException("mirorel:last", "mirorel:last should not have any attributes.", this.element);
            }
        }
        /// <summary>
        /// Children without a stored operation are skipped; the others run in list order against
        /// the same context.
        /// </summary>
        public void Execute(RequestContext context) {
            context.Flush();
            context.SetStatus(this.element.Q);
            LineItemList children = this.element.K();
            KeyIterator iterator = children.W();
            while (iterator.Pr()) {
                IEntryNotifier child = (IEntryNotifier)iterator.Ph();
                IConfigChangeNotifier operation = (IConfigChangeNotifier)child.bew;
                if (operation != null) {
                    operation.Execute(context);
                }
            }
        }
    }
    /// <summary>
    /// Runs a function that is either named through a URL or handed over directly, and builds its
    /// IEntryHandle once per instance.
    /// </summary>
    internal sealed class ScriptCommand : ISessionStore {
        private string infoName;
        private string scriptName;
        private ISessionContext operation;
        private string url = "";
        private string urlSuffix = "";
        private DataRow2 parameters = new DataRow2();
        private IEntryHandle info = null;
        /// <summary>
        /// The URL and the parameters row go to NameMapper.f, and parts[0] afterwards names the
        /// script. That name also serves as the info name, while the other constructor uses the
        /// fixed name MIRORELOperation.
        /// </summary>
        public ScriptCommand(string url) {
            this.url = url;
            string[] parts = new string[1];
            NameMapper.f(url, parameters, parts);
            scriptName = parts[0];
            infoName = scriptName;
        }
        public ScriptCommand(ISessionContext operation) {
            this.operation = operation;
            scriptName = NameMapper.I(operation);
            infoName = "MIRORELOperation";
        }
        /// <summary>
        /// The function is looked up by name only on first use. The handle is built once, with the
        /// function's session id added through PP when it is not null, and later calls return the
        /// same instance.
        /// </summary>
        public IEntryHandle GetInfo(RequestContext context) {
            if (operation == null) {
                operation = context.FindFunction(scriptName);
            }
            if (info == null) {
                info = new IEntryHandle(infoName);
                string sessionId = operation.GetSessionId();
                if (sessionId != null) {
                    info.PP(sessionId);
                }
            }
            return info;
        }
        public void SetUrlSuffix(string suffix) {
            urlSuffix = suffix;
        }
        /// <summary>
        /// parameters is rebuilt on every run from url plus urlSuffix, so a suffix set through
        /// SetUrlSuffix takes effect on the next Execute.
        /// </summary>
        public void Execute(RequestContext context, bool redirectStreams) {
            parameters = new DataRow2();
            if (operation == null) {
                operation = context.FindFunction(scriptName);
            }
            if (url.Length > 0) {
                NameMapper.f(url + urlSuffix, parameters, null);
            }
            this.ExecuteOperation(operation, context);
        }
        /// <summary>
        /// When EngineHost reports an index for the function's type, a new DataServiceAdapter is
        /// placed at that index and each entry from GetEntriesAt is passed to the bridge in order.
        /// An index of -1 means the function is attached to the bridge directly.
        /// </summary>
        private void RunOperation(ISessionContext operation, ProviderBridge bridge) {
            int index = EngineHost.IndexOfFunctionType(operation);
            if (index != -1) {
                DataServiceAdapter adapter = new DataServiceAdapter(((DataServiceAdapter)bridge.Pg()).x().YC("*", true));
                EngineHost.SetEntryAt(adapter, index);
                IPropertyMap[] entries = EngineHost.GetEntriesAt(index);
                for (int i = 0; i < entries.Length; i++) {
                    IPropertyMap entry = bridge.Po();
                    entry.Pu(entries[i]);
                    bridge.Ps();
                }
            } else {
                operation.Attach(bridge);
            }
        }
        /// <summary>
        /// This builds the same info handle as GetInfo when it is still missing, because a handle
        /// passed in by the caller skips GetInfo.
        /// </summary>
        public void ExecuteOperation(ISessionContext operation, RequestContext context) {
            if (info == null) {
                info = new IEntryHandle(infoName);
                string sessionId = operation.GetSessionId();
                if (sessionId != null) {
                    info.PP(sessionId);
                }
            }
            // In info mode (responseOptions.w equals "info"), only info.PX runs and the function
            // itself is not called.
            if (context.responseOptions.w != null && context.responseOptions.w.Equals("info")) {
                info.PX(context);
            } else {
                // The context's input is merged into parameters, and info.J derives the input row
                // from them. When info.h is false, the parameters are merged into that row as
                // well.
                parameters.YE(context.PeekInput());
                DataRow2 input = info.J(parameters, context);
                if (!info.h) {
                    input.YE(parameters);
                }
                DataServiceAdapter inputAdapter = new DataServiceAdapter(input);
                DataServiceAdapter outputAdapter = new DataServiceAdapter(context.PeekOutput());
                DataServiceAdapter metaAdapter = new DataServiceAdapter(context.PeekMeta());
                DataRow2 meta = context.PeekMeta();
                string format = info.F();
                if (!NameMapper.p(format)) {
                    outputAdapter.p(format);
                }
                // _path is set in the meta row for the call and reset in finally, so it does not
                // remain on the meta row when the function throws.
                try {
                    try {
                        meta.PV("_path", (string)context.activeNames.Pn());
                        ProviderBridge bridge = new ProviderBridge(context, inputAdapter, outputAdapter, metaAdapter, context.PeekHandler());
                        this.RunOperation(operation, bridge);
                    } catch (System.Exception ex) {
                        if (ex is ScriptException) {
                            throw;
                        }
                        if (ex is yR) {
                            throw;
                        }
                        FileReadException readError = ex as FileReadException;
                        if (readError != null) {
                            if (readError.v() == null || readError.v().Length == 0) {
                                throw new FileReadException(NameMapper.S(scriptName), readError.B(), readError.J());
                            }
                            throw;
                        }
                        throw new FileReadException(NameMapper.S(scriptName), ex.Message, ex.StackTrace);
                    }
                } finally {
                    meta.PV("_path", (LineItemList)null);
                }
            }
        }
    }
    /// <summary>
    /// Runs a script in a child RequestContext and acts as that child's item writer. Each row the
    /// child emits is passed back to the writer that was active in the parent.
    /// </summary>
    internal class ScriptResource : ISessionStore, IItemWriter {
        protected internal ScriptFileEntry Script;
        private string[] pathParts = new string[2];
        private IItemWriter previousWriter = null;
        private RequestContext parentContext = null;
        private DataRow2 input = null;
        private DataRow2 meta = null;
        private DataRow2 output = null;
        private bool metaPushed = false;
        private string path = "";
        protected internal LineItemList Rows = new LineItemList();
        protected internal DataRow2 Parameters = new DataRow2();
        public ScriptResource(string url) {
            bool isResource = false;
            if (url.StartsWith("resource://")) {
                this.path = TextHelper.t(url, "resource://".Length);
                isResource = true;
            } else if (url.StartsWith("jar://")) {
                this.path = TextHelper.t(url, "jar://".Length);
            } else {
                this.path = url;
            }
            NameMapper.f(this.path, this.Parameters, pathParts);
            if (!isResource) {
                Script = new ScriptFileEntry(pathParts[0]);
                Script.e();
            } else {
                Script = new ScriptFileEntry((string)null);
                Script.v(null, pathParts[0], NameMapper.c(pathParts[0]), null, null);
            }
        }
        /// <summary>
        /// Parameters are rebuilt right away from path plus suffix, and the suffix is not kept, so
        /// each call replaces the effect of the previous one.
        /// </summary>
        public void SetUrlSuffix(string suffix) {
            this.Parameters = new DataRow2();
            NameMapper.f(this.path + suffix, this.Parameters, null);
        }
        /// <summary>
        /// The parent's output, input, writer and meta are captured before the child is created,
        /// because Emit needs them to pass rows back. Script.p is pushed onto responseOptions.Q for
        /// the run, and the matching Q.Pj() runs in finally.
        /// </summary>
        public virtual void Execute(RequestContext context, bool redirectStreams) {
            FeedStream outputStream = null;
            FeedStream readStream = null;
            output = context.PeekOutput();
            this.input = context.PeekInput();
            previousWriter = context.PeekHandler();
            meta = context.PeekMeta();
            parentContext = context;
            parentContext.responseOptions.Q.PL(Script.p);
            // With redirectStreams, the child starts on the parent's output and read streams, and
            // afterwards the parent takes over whatever streams the child ended with.
            if (redirectStreams) {
                outputStream = context.outputStream;
                readStream = context.ReadStream();
            }
            RequestContext child = parentContext.CreateChild((IItemWriter)this, outputStream, readStream);
            // The child uses the same responseOptions object as the parent, so the change to C
            // below is visible through the parent too.
            child.responseOptions = parentContext.responseOptions;
            child.variables.l((object)"_meta", (object)meta);
            // Only variables listed in ahi that are not null in the parent are copied into the
            // child.
            for (int i = 0; i < child.responseOptions.ahi.U(); i++) {
                string name = (string)parentContext.responseOptions.ahi.t(i);
                if (parentContext.variables.a(name) != null) {
                    child.variables.l((object)name, parentContext.variables.a(name));
                }
            }
            // The child's own meta entry is swapped for the parent's meta row, so both contexts
            // work on one meta row.
            child.PopMeta();
            child.PushMeta(meta);
            if (pathParts[1] != null) {
                child.responseOptions.C = pathParts[1];
            }
            // The child's _input gets the URL parameters first and the parent's input second.
            DataRow2 inputItem = child.GetOrCreateVariable("_input");
            inputItem.YE(this.Parameters);
            inputItem.YE(this.input);
            child.ApplyOptions();
            child.isFinalized = context.isFinalized;
            // Rows is reset for each run and saved through the script's cache handler only when
            // Emit has added something to it.
            Rows = new LineItemList();
            try {
                Script.e(child);
                if (Rows != null && Rows.U() > 0) {
                    Script.p.U().SaveFeed(context, Rows);
                }
            } finally {
                // Emit leaves one pushed meta row on the parent, which is popped here whether the
                // script finished or threw.
                if (this.metaPushed) {
                    parentContext.PopMeta();
                    this.metaPushed = false;
                }
                parentContext.responseOptions.Q.Pj();
                if (redirectStreams) {
                    context.outputStream = child.outputStream;
                    context.SetStream(child.ReadStream());
                }
            }
        }
        /// <summary>
        /// The child row is copied into the parent's output row, and YZ(null) is called on that row
        /// before and after each use. When the child's current item and meta differ, the meta is
        /// merged into the item. That item then replaces the previously pushed one on top of the
        /// parent's meta stack before the previous writer receives the output row.
        /// </summary>
        public virtual void Emit(RequestContext context, DataRow2 item) {
            output.YZ((string)null);
            output.Yd(item, false);
            DataRow2 current = context.CurrentItem();
            DataRow2 contextMeta = context.PeekMeta();
            if (current != contextMeta) {
                current.YE(contextMeta);
            }
            if (this.metaPushed) {
                parentContext.PopMeta();
            }
            parentContext.PushMeta(current);
            this.metaPushed = true;
            previousWriter.Emit(parentContext, output);
            output.YZ((string)null);
            // Rows for the cache are collected only while the cache handler exists, is not yet
            // written and has shouldWriteCache set. The first entry comes from the captured meta,
            // so two emitted items give [meta, item1, item2].
            if (Script.p != null && Script.p.U() != null) {
                CacheHandler cache = Script.p.U();
                if (!cache.IsWritten() && cache.shouldWriteCache) {
                    if (Rows.U() == 0) {
                        Rows.Add((object)DataRow2.N(meta, false));
                    }
                    Rows.Add((object)DataRow2.N(item, false));
                }
            }
        }
        public IEntryHandle GetInfo(RequestContext context) {
            IEntryHandle result = Script.p.I();
            return result;
        }
    }
    /// <summary>
    /// Runs the script in the caller's own context instead of a child one. For the run it installs
    /// itself as the handler and passes each row straight to the handler it replaced.
    /// </summary>
    internal sealed class InlineScriptResource : ScriptResource {
        private int emitCount = 0;
        private IItemWriter outerWriter = null;
        public InlineScriptResource(string url) : base(url) {
        }
        public override void Execute(RequestContext context, bool redirectStreams) {
            context.responseOptions.Q.PL(Script.p);
            DataRow2 inputItem = context.GetOrCreateVariable("_input");
            inputItem.YE(this.Parameters);
            Rows = new LineItemList();
            try {
                this.outerWriter = context.PeekHandler();
                context.PushHandler(this);
                if (context.PeekInput() != null && context.PeekInput().S("@info") != null) {
                    context.responseOptions.w = "info";
                }
                Script.e(context);
                if (Rows != null && Rows.U() > 0) {
                    Script.p.U().SaveFeed(context, Rows);
                }
            } finally {
                context.PopHandler();
                context.responseOptions.Q.Pj();
            }
        }
        /// <summary>
        /// For the cache copy, the meta entry comes from the context's current meta at the time of
        /// the first collected row.
        /// </summary>
        public override void Emit(RequestContext context, DataRow2 item) {
            emitCount++;
            if (this.outerWriter != null) {
                this.outerWriter.Emit(context, item);
            }
            if (Script.p != null && Script.p.U() != null) {
                CacheHandler cache = Script.p.U();
                if (!cache.IsWritten() && cache.shouldWriteCache) {
                    if (Rows.U() == 0) {
                        Rows.Add((object)DataRow2.N(context.PeekMeta(), false));
                    }
                    Rows.Add((object)DataRow2.N(item, false));
                }
            }
        }
    }
    /// <summary>
    /// Builds one text from an optional message and an exception and passes it to WriteEntry, which
    /// both queues a log entry and writes to Trace.
    /// </summary>
    internal sealed class ErrorLogger {
        private EventRunner runner = null;
        internal ErrorLogger(EventRunner runner) {
            this.runner = runner;
        }
        public void LogException(string message, System.Exception error) {
            this.LogError("", message, error);
        }
        public void p(string message, System.Exception error) {
            this.LogException(message, error);
        }
        public void R(string script, string message, System.Exception error) {
            this.LogError(script, message, error);
        }
        /// <summary>
        /// A yl exception drops the entry entirely, even when a message was given. ScriptException
        /// adds v(), B() and J(), FileReadException only v() and B(), and anything else goes
        /// through ExceptionFormatter.B.
        /// </summary>
        public void LogError(string script, string message, System.Exception error) {
            string text = "";
            if (message != null) {
                text = text + message + " \n";
            }
            if (error is yl) {
                return;
            }
            if (error is ScriptException) {
                ScriptException scriptError = (ScriptException)error;
                text = text + scriptError.v() + ": " + scriptError.B() + " \n" + scriptError.J();
            } else if (error is FileReadException) {
                FileReadException readError = (FileReadException)error;
                text = text + readError.v() + ": " + readError.B();
            } else {
                text += ExceptionFormatter.B(error);
            }
            this.WriteEntry(script, "error", text);
        }
        /// <summary>
        /// A null or empty message writes nothing. When IChannelToken(script).a() holds, the path
        /// goes through NameMapper.wS, backslashes become slashes and the path is made to start
        /// with "~": "/x/y" and "x/y" both become "~/x/y".
        /// </summary>
        public void WriteEntry(string script, string type, string message) {
            if (message == null || !(message.Length > 0)) {
                return;
            }
            if (new IChannelToken(script).a()) {
                script = NameMapper.wS(script);
                script = script.Replace("\\", "/");
                if (script.StartsWith("/")) {
                    script = "~" + script;
                }
                if (!script.StartsWith("~")) {
                    script = "~/" + script;
                }
            }
            DataRow2 entry = new DataRow2();
            entry.PV("script", script);
            entry.PV("type", type);
            entry.PV("message", message);
            entry.PV("timestamp", Timestamp());
            // Without a runner the entry is only written to Trace.
            if (runner != null) {
                runner.Enqueue("log", entry, null);
            }
            System.Diagnostics.Trace.WriteLine(message, type);
        }
        public static string Timestamp() {
            string result = new DateFormatHelper().Rg("yyyy-MM-dd'T'HH:mm:ss.fff zzzz");
            return result;
        }
        public static string DefaultSource = ProviderHost.ProviderName;
    }
    /// <summary>
    /// Copies attribute values from one item into another according to a map string made of name
    /// pairs.
    /// </summary>
    internal sealed class MapOperation : IConfigChangeNotifier {
        private AttributeValue fromExpression;
        private AttributeValue mapExpression;
        private IEntryNotifier element;
        private AttributeValue toExpression;
        internal DataRow2 Item = null;
        internal IKeyReference Mappings = null;
        internal string MapSpec = null;
        internal DataRow2 Destination = null;
        /// <summary>
        /// from or any name starting with in sets the source, and to or any name starting with out
        /// sets the destination. All of from, to and map are required, and any other attribute
        /// throws.
        /// </summary>
        public MapOperation(IEntryNotifier element) {
            this.element = element;
            KeyIterator attributes = this.element.p.W();
            while (attributes.Pr()) {
                AttributeNode attribute = (AttributeNode)attributes.Ph();
                string name = attribute.p();
                string value = attribute.c();
                if (name.Equals("from") || name.StartsWith("in")) {
                    fromExpression = new AttributeValue(value, this.element);
                } else if (name.Equals("to") || name.StartsWith("out")) {
                    toExpression = new AttributeValue(value, this.element);
                } else if (name.Equals("map")) {
                    mapExpression = new AttributeValue(value, this.element);
                } else {
                    throw new ScriptException("mirorel:map", "Unknown attribute \"" + name + "\".", this.element);
                }
            }
            if (fromExpression == null || toExpression == null || mapExpression == null) {
                throw new ScriptException("mirorel:map", "The \"from\", \"to\" and \"map\" attributes must be specified.", this.element);
            }
        }
        /// <summary>
        /// Values go into Destination under numbered names starting at #1: values [a, b] for target
        /// x give x#1=a and x#2=b. A source attribute with no values list adds nothing.
        /// </summary>
        private void CopyValues(string sourceAttribute, string targetAttribute, DataRow2 source, DataRow2 target) {
            LineItemList values = source.Yj(sourceAttribute, true);
            if (values == null) {
                return;
            }
            for (int index = 0; index < values.U(); index++) {
                Destination.YZ(targetAttribute + "#" + (index + 1), (string)values.J(index));
            }
        }
        /// <summary>
        /// A missing source item throws, while the destination item is fetched or created by name.
        /// </summary>
        public void Execute(RequestContext context) {
            context.Flush();
            context.SetStatus(this.element.Q);
            Item = context.FindItem(fromExpression.a(context));
            if (Item == null) {
                throw new ScriptException("mirorel:map", "The input item " + fromExpression.a(context) + " could not be found.", this.element);
            }
            Destination = context.GetOrCreateItem(toExpression.a(context));
            // The map string is parsed on the first run and again whenever mapExpression.l() is
            // true; otherwise the parsed Mappings are reused.
            if (MapSpec == null || this.mapExpression.l()) {
                MapSpec = this.mapExpression.a(context);
                Mappings = new IKeyReference();
                const int expectingKey = 1;
                const int expectingValue = 2;
                string key = null;
                string token = "";
                int state = expectingKey;
                // Name characters are letters, digits and : @ # _ *. Any other character ends the
                // current token, so runs of separators such as " -> " or ", " produce no empty
                // tokens. Tokens alternate between key and value, so "a -> b, c -> d" gives a→b
                // and c→d.
                for (int index = 0; index < MapSpec.Length; index++) {
                    char ch = MapSpec[index];
                    bool isNameChar = (ch >= 'A' && ch <= 'Z')
                        || (ch >= 'a' && ch <= 'z')
                        || (ch >= '0' && ch <= '9')
                        || ch == ':' || ch == '@' || ch == '#' || ch == '_' || ch == '*';
                    if (isNameChar) {
                        token += ch;
                    } else if (!token.Equals("")) {
                        if (state == expectingKey) {
                            state = expectingValue;
                            key = token;
                            token = "";
                        } else {
                            state = expectingKey;
                            Mappings.l((object)key, (object)token);
                            token = "";
                        }
                    }
                }
                // A trailing token completes a pending pair. A key left without a value, whether
                // the string ends on it or after it, makes the map string invalid.
                if (!token.Equals("")) {
                    if (state != expectingValue) {
                        throw new ScriptException("mirorel:map", "Invalid map string.", this.element);
                    }
                    Mappings.l((object)key, (object)token);
                } else if (state == expectingValue) {
                    throw new ScriptException("mirorel:map", "Invalid map string.", this.element);
                }
            }
            // The left token of each pair names the destination and the right token the source, so
            // "out:n -> in:n" copies the in:n values of Item into out:n#1, out:n#2 and so on. The
            // aggregate check runs at the top of the next iteration, so it throws when any pair is
            // iterated after one whose source contains *.
            bool aggregate = false;
            KeyIterator keys = Mappings.G();
            while (keys.Pr()) {
                if (aggregate) {
                    throw new ScriptException("mirorel:map", "The map can have only one mapping if an aggregate map (foo:* -> bar:*) is used.", this.element);
                }
                string key = (string)keys.Ph();
                string value = (string)Mappings.a(key);
                int keyStar = key.IndexOf('*');
                int valueStar = value.IndexOf('*');
                if (valueStar != -1) {
                    aggregate = true;
                    if (keyStar == -1) {
                        throw new ScriptException("mirorel:map", "If the source maps to more than one attribute, the destination cannot be a single attribute.", this.element);
                    }
                    // Each name that Item.y returns for the source pattern is copied under a
                    // destination name built from key, keyStar, that name and valueStar. One pair
                    // can therefore fill many destination attributes.
                    LineItemList matches = Item.y(value);
                    for (int index = 0; index < matches.U(); index++) {
                        string mapped = "";
                        mapped += TextHelper.K(key, 0, keyStar);
                        string attribute = (string)matches.J(index);
                        mapped += TextHelper.t(attribute, valueStar);
                        CopyValues(attribute, mapped, Item, Destination);
                    }
                } else {
                    CopyValues(value, key, Item, Destination);
                }
            }
        }
    }
    /// <summary>
    /// Runs its children when a value matches a pattern, and otherwise runs an attached else
    /// section.
    /// </summary>
    internal sealed class MatchOperation : IConfigChangeNotifier, IErrorNotifier {
        private IConfigChangeNotifier elseOperation;
        private IEntryNotifier element;
        private AttributeValue patternExpression;
        private System.Text.RegularExpressions.Regex regex;
        private AttributeValue valueExpression;
        private int matchMode = 0;
        private string matchType = "exact";
        /// <summary>
        /// type must be exact, glob or regex, which become matchMode 0, 1 or 2; both value and
        /// pattern are required.
        /// </summary>
        public MatchOperation(IEntryNotifier element) {
            this.element = element;
            this.elseOperation = null;
            KeyIterator attributes = this.element.p.W();
            while (attributes.Pr()) {
                AttributeNode attribute = (AttributeNode)attributes.Ph();
                string name = attribute.p();
                string value = attribute.c();
                if (TextHelper.W(name, "pattern")) {
                    patternExpression = new AttributeValue(value, this.element);
                } else if (TextHelper.W(name, "type")) {
                    matchType = value;
                } else if (TextHelper.W(name, "value")) {
                    valueExpression = new AttributeValue(value, this.element);
                } else {
                    throw new ScriptException("mirorel:match", "Unknown attribute " + name + ".", this.element);
                }
            }
            if (valueExpression == null || patternExpression == null) {
                throw new ScriptException("mirorel:match", "The attribute 'value' & 'pattern' must be specified for a mirorel:match.", this.element);
            }
            if (matchType.Equals("exact")) {
                matchMode = 0;
            } else if (matchType.Equals("glob")) {
                matchMode = 1;
            } else if (matchType.Equals("regex")) {
                matchMode = 2;
            } else {
                throw new ScriptException("mirorel:match", "The attribute 'type' can only be 'exact', 'glob' or 'regex'.", this.element);
            }
        }
        /// <summary>
        /// exact uses case-sensitive string equality, and glob goes through LikeMatcher.K. regex
        /// uses Regex.Match, which succeeds on a match anywhere in the value unless the pattern is
        /// anchored, so pattern b matches abc.
        /// </summary>
        public void Execute(RequestContext context) {
            context.Flush();
            context.SetStatus(this.element.Q);
            bool matched = false;
            string value = valueExpression.a(context);
            string pattern = patternExpression.a(context);
            switch (matchMode) {
            case 0:
                if (pattern.Equals(value)) {
                    matched = true;
                }
                break;
            case 1:
                if (LikeMatcher.K(value, pattern)) {
                    matched = true;
                }
                break;
            case 2:
                // The regex is built on first use and rebuilt whenever patternExpression.l() is
                // true; otherwise the earlier instance is reused.
                if (this.regex == null || patternExpression.l()) {
                    this.regex = new System.Text.RegularExpressions.Regex(pattern);
                }
                System.Text.RegularExpressions.Match match = this.regex.Match(value);
                if (match.Success) {
                    matched = true;
                }
                break;
            }
            if (matched) {
                LineItemList children = this.element.K();
                KeyIterator iterator = children.W();
                while (iterator.Pr()) {
                    IEntryNotifier child = (IEntryNotifier)iterator.Ph();
                    IConfigChangeNotifier operation = (IConfigChangeNotifier)child.bew;
                    if (operation != null) {
                        operation.Execute(context);
                    }
                }
            } else if (this.elseOperation != null) {
                this.elseOperation.Execute(context);
            }
        }
        /// <summary>
        /// OperationFactory.Create calls this for each child once the child's operation is stored.
        /// Only a ScriptSection child is taken: element.J is called with it and it becomes the else
        /// branch, so a later one replaces an earlier one.
        /// </summary>
        public void Attach(IEntryNotifier child) {
            if (child.bew is ScriptSection) {
                this.element.J(child);
                this.elseOperation = (ScriptSection)child.bew;
            }
        }
    }
    internal sealed class TypeLocator : IDirectoryEntry {
        private IPathNavigator navigator;
        private ITypeResolver typeResolver;
        public TypeLocator(IPathNavigator navigator, ITypeResolver typeResolver) {
            this.navigator = navigator;
            this.typeResolver = typeResolver;
        }
        public void AddImport(string alias, string typeName, string source) {
        }
        /// <summary>
        /// typeResolver is asked first, with the name passed through StringUtil.wc. When there is
        /// no resolver or it returns null, navigator.Ps(name, position) decides.
        /// </summary>
        public TypeBinding Resolve(string name, int position) {
            if (typeResolver != null) {
                System.Type type = typeResolver.ResolveType(StringUtil.wc(name));
                if (type != null) {
                    TypeBinding binding = new TypeBinding();
                    binding.TargetType = type;
                    return binding;
                }
            }
            return navigator.Ps(name, position);
        }
        internal static int[] CachedIndices;
    }
}
