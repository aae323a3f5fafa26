/*
 * Gives operations and scripts one view of a request. Reads go through In and writes through Out,
 * both DataServiceAdapter wrappers around DataRow2 items. Ps emits the output item as a row.
 * Nested operations go through RequestContext.RunFunction, and Run collects their rows from a
 * ProviderState into an IPropertyMap array. With the short constructor, the bridge resolves the
 * context's current input, output, meta item and handler at each call. Most members near the end
 * are alternate names that forward to a few core methods.
 */
namespace QuickBooksRequests {
    // The document an operation works on: reads its input item, writes its output item, emits the output item as
    // a row to the request handler, and runs nested operations and scripts in the same request context.
    // Built on a bare context it follows the context's current input/output/meta items and handler.
    internal class ProviderBridge : IDocumentModel {
        private RequestContext context;
        /// <summary>
        /// Null (short constructor) means that the context's current item is used each time
        /// instead.
        /// </summary>
        private DataServiceAdapter input;
        private DataServiceAdapter output;
        private DataServiceAdapter meta;
        private IItemWriter handler;

        public ProviderBridge(RequestContext context) {
            this.context = context;
        }
        public ProviderBridge(RequestContext context, DataServiceAdapter input, DataServiceAdapter output, DataServiceAdapter meta, IItemWriter handler) {
            this.context = context;
            this.input = input;
            this.output = output;
            this.meta = meta;
            this.handler = handler;
        }

        public RequestContext B() {
            return context;
        }
        public RequestContext GetContext() {
            return context;
        }
        /// <summary>
        /// With no fixed input, each read wraps the context's current input anew, so a change of
        /// the context's input is seen at the next call.
        /// </summary>
        private DataServiceAdapter In {
            get { return input ?? new DataServiceAdapter(context.PeekInput()); }
        }
        private DataServiceAdapter Out {
            get { return output ?? new DataServiceAdapter(context.PeekOutput()); }
        }

        // running operations and scripts
        private static DataRow2 ItemOf(IPropertyMap map) {
            // A null map becomes a fresh empty item. Any other map must be a DataServiceAdapter,
            // or the cast throws InvalidCastException.
            return map == null ? new DataRow2() : ((DataServiceAdapter)map).x();
        }
        /// <summary>
        /// Runs the operation with its own ProviderState, which holds the consumer and filter.
        /// After S(context), it copies each row of the state's list into the result array; three
        /// rows give an array of length three. An empty list gives an empty array, not null.
        /// </summary>
        private IPropertyMap[] Run(ISessionContext operation, IPropertyMap item, IRecordConsumer consumer, IPropertyMap filter) {
            ProviderState state = new ProviderState(consumer, filter);
            context.RunFunction(operation, ItemOf(item), state, new DataRow2(), null);
            state.S(context);
            LineItemList rows = state.a();
            IPropertyMap[] result = new IPropertyMap[rows.U()];
            for (int i = 0; i < result.Length; i++) {
                result[i] = (IPropertyMap)rows.J(i);
            }
            return result;
        }
        public void Yn(ISessionContext operation) {
            // Unlike YA, this passes no item and no empty DataRow2 to RunFunction.
            context.RunFunction(operation, null, null, null, null);
        }
        public void YA(ISessionContext operation, IPropertyMap item) {
            context.RunFunction(operation, ItemOf(item), null, new DataRow2(), null);
        }
        public void A(ISessionContext operation, IPropertyMap item, IRecordConsumer consumer) {
            Run(operation, item, consumer, null);
        }
        public IPropertyMap[] YL(ISessionContext operation, IPropertyMap item) {
            return Run(operation, item, null, null);
        }
        public void c(string script) {
            // The argument is script text run through RunHandler, not an operation name.
            context.RunHandler(script, null, null, null, null);
        }
        public void Load(ISessionContext session) {
            Yn(session);
        }
        public void Load(ISessionContext session, IPropertyMap item) {
            YA(session, item);
        }
        public void Query(ISessionContext session, IPropertyMap item, IRecordConsumer consumer) {
            Run(session, item, consumer, null);
        }
        public void Query(ISessionContext session, IPropertyMap item, IRecordConsumer consumer, IPropertyMap filter) {
            Run(session, item, consumer, filter);
        }
        public IPropertyMap[] QueryAll(ISessionContext session, IPropertyMap item) {
            return Run(session, item, null, null);
        }
        public IPropertyMap[] Select(ISessionContext session, IPropertyMap item, IPropertyMap condition) {
            return Run(session, item, null, condition);
        }
        public IPropertyMap[] Select(string query, IPropertyMap item, IPropertyMap condition) {
            // The query is resolved by name with FindFunction before running.
            return Run(context.FindFunction(query), item, null, condition);
        }
        public IEntryCollection Open(ISessionContext session, IPropertyMap item) {
            // The operation runs at once, and the collection wraps rows that are already
            // collected.
            return new EntryCollection(QueryAll(session, item));
        }
        public IEntryCollection Open(string name, IPropertyMap item) {
            return Open(context.FindFunction(name), item);
        }

        // items
        public IPropertyMap GetRoot() {
            // Meta follows the same rule as In and Out: the fixed item, or else the context's
            // current meta item.
            return meta ?? new DataServiceAdapter(context.PeekMeta());
        }
        public IPropertyMap GetInput() {
            return In;
        }
        public IPropertyMap GetOutput() {
            return Out;
        }
        public IPropertyMap CreateItem() {
            return new DataServiceAdapter(context.CreateItem());
        }
        public object GetObject(string name) {
            return context.GetService(name);
        }

        // input values
        public int GetCount(string name) {
            return In.GetCount(name);
        }
        public string GetValue(string name) {
            return In.GetValue(name);
        }
        public string GetValue(string name, int index) {
            return In.GetValue(name, index);
        }
        public string GetText(string name) {
            // Joins every value of the name with commas: values "a", "b" and "c" give "a,b,c". No
            // values, or a null list, give null rather than an empty string.
            LineItemList values = In.x().GetValues(name, true);
            string text = null;
            for (int i = 0; values != null && i < values.U(); i++) {
                text = text == null ? (string)values.J(i) : text + "," + (string)values.J(i);
            }
            return text;
        }

        // output values
        public void SetValue(string key, string value) {
            Out.SetValue(key, value);
        }
        public void SetValue(string name, string value, int index) {
            Out.SetValue(name, value, index);
        }
        public void Append(string name, string value) {
            Out.AddValue(name, value);
        }
        public void Remove(string name) {
            Out.Remove(name);
        }
        public void Clear() {
            // Yr relies on this before it copies a new item in.
            Out.x().RemoveItem("*");
        }
        public void Ps() {
            (handler ?? context.PeekHandler()).Emit(context, Out.x());
        }
        /// <summary>
        /// A null item leaves the output cleared; otherwise the item's values are copied in after
        /// the clear.
        /// </summary>
        public void Yr(IPropertyMap item) {
            Clear();
            if (item != null) {
                Out.CopyFrom(item);
            }
        }
        public void Yf(string subject, string message) {
            // Logs only when a response formatter exists, else does nothing. Subject "Load" with
            // message "3 rows" is logged as "Load: 3 rows"; with a null message the subject alone
            // is logged.
            if (context.responseFormatter != null) {
                context.responseFormatter.WriteEntry((string)context.activeNames.Pn(), "info", message == null ? subject : subject + ": " + message);
            }
        }

        // the names callers use
        public string Yh(string name) { return GetValue(name); }
        public string GetInput(string name) { return GetValue(name); }
        public string Get(string name) { return GetValue(name); }
        public string GetParamValueString(string name) { return GetValue(name); }
        public string getString(string name) { return GetValue(name); }
        public string property(string name) { return GetValue(name); }
        public string GetProperty(string name) { return GetValue(name); }
        public string GetAttribute(string name) { return GetValue(name); }
        public string Ym(string name, int index) { return GetValue(name, index); }
        public string GetItem(string name, int index) { return GetValue(name, index); }
        public string GetIndexedValue(string name, int index) { return GetValue(name, index); }
        public string GetValueAt(string name, int index) { return GetValue(name, index); }
        public string GetInputAt(string name, int index) { return GetValue(name, index); }
        public string GetInput(string name, int index) { return GetValue(name, index); }
        public string GetParamValueString(string name, int index) { return GetValue(name, index); }
        public string getString(string name, int index) { return GetValue(name, index); }
        public int Yd(string name) { return GetCount(name); }
        public int Count(string name) { return GetCount(name); }
        public int GetValueCount(string name) { return GetCount(name); }
        public int GetInputCount(string name) { return GetCount(name); }
        public int getCount(string name) { return GetCount(name); }
        public int FindParamIndex(string name) { return GetCount(name); }
        /// <summary>
        /// These setters write to the output item, never to the input.
        /// </summary>
        public void Yw(string name, string value) { SetValue(name, value); }
        public void SetOutput(string name, string value) { SetValue(name, value); }
        public void Set(string name, string value) { SetValue(name, value); }
        public void SetTextParamValue(string name, string value) { SetValue(name, value); }
        public void setLocalProperty(string name, string value) { SetValue(name, value); }
        public void w(string name, string value, int index) { SetValue(name, value, index); }
        public void SetOutputAt(string name, string value, int index) { SetValue(name, value, index); }
        public IPropertyMap Pi() { return CreateItem(); }
        public IPropertyMap Pg() { return GetInput(); }
        public IPropertyMap GetProperties() { return GetInput(); }
        public IPropertyMap GetPropertyMap() { return GetInput(); }
        public IPropertyMap getPropertyMap() { return GetInput(); }
        public IPropertyMap Po() { return GetOutput(); }
        public IPropertyMap GetOutputRecord() { return GetOutput(); }
        public IPropertyMap Pu() { return GetRoot(); }
        public object Yq(string name) { return GetObject(name); }
        /// <summary>
        /// Every row-emitting name below calls Ps, so each emits the output item uncleared.
        /// </summary>
        public void PushOutput() { Ps(); }
        public void PushItem() { Ps(); }
        public void PushRow() { Ps(); }
        public void PushResults() { Ps(); }
        public void PushRecord() { Ps(); }
        public void NextRow() { Ps(); }
        public void AddRow() { Ps(); }
        public void CommitRow() { Ps(); }
        public void EmitRow() { Ps(); }
        public void AddOutputRow() { Ps(); }
        public void Next() { Ps(); }
        public void next() { Ps(); }
        /// <summary>
        /// These all call Yr, which empties the output item and refills it from the given item.
        /// </summary>
        public void SetCurrentInput(IPropertyMap item) { Yr(item); }
        public void BeginItem(IPropertyMap item) { Yr(item); }
        public void ClearOutput(IPropertyMap item) { Yr(item); }
        public void ResetOutput(IPropertyMap item) { Yr(item); }
        public void SetItem(IPropertyMap item) { Yr(item); }
    }
}
