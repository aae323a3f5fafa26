/*
 * Accepted items pass through `Accepts` and then go to the list returned by `a()` and to the
 * consumer. An error reported through `c`/`HandleError` is held until `S`/`WriteFooter` throws it,
 * so a run ends with one call to `S` after all `Emit` calls.
 */
namespace QuickBooksRequests {
    // Handler of a request: collects a copy of every item an operation emits (as IPropertyMap), hands it to an
    // optional consumer, and keeps the error of the run until the request is finished (S).
    internal sealed class ProviderState : IItemManager, IItemWriter {
        private IRecordConsumer consumer;
        private IPropertyMap filter = null;
        private LineItemList results = new LineItemList();
        private FileReadException error = null;
        private bool trace = false;

        public ProviderState(IRecordConsumer consumer) {
            this.consumer = consumer;
        }
        internal ProviderState(IRecordConsumer consumer, IPropertyMap filter) : this(consumer) {
            this.filter = filter;
        }
        public void W(bool trace) {
            this.trace = trace;
        }
        public LineItemList a() {
            return results;
        }
        public void c(RequestContext context, FileReadException error) {
            HandleError(context, error);
        }
        public void S(RequestContext context) {
            WriteFooter(context);
        }
        /// <summary>
        /// A row passes only when every name in the filter has the same value in the row, ignoring
        /// case; with no filter every row passes. Example: filter {status=Open} keeps a row whose
        /// status is "OPEN" and drops one whose status is "Closed".
        /// </summary>
        private bool Accepts(IPropertyMap row) {
            if (filter == null) {
                return true;
            }
            foreach (string name in filter.GetNames()) {
                if (!string.Equals(row.GetValue(name), filter.GetValue(name), System.StringComparison.OrdinalIgnoreCase)) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Filtering comes before tracing, storing and forwarding, so a rejected item reaches none
        /// of them. The stored list and the consumer get the same `IPropertyMap` object.
        /// </summary>
        public void Emit(RequestContext context, DataRow2 item) {
            IPropertyMap row = new DataServiceAdapter(DataRow2.N(item, false));
            if (!Accepts(row)) {
                return;
            }
            if (trace) {
                System.Diagnostics.Trace.WriteLine(string.Join(", ", row.GetNames()), "row");
            }
            results.Add(row);
            if (consumer != null) {
                consumer.Consume(row);
            }
        }
        public void Initialize(RequestContext context) {
        }
        /// <summary>
        /// The held error is cleared before it is thrown, so a second footer call after a failure
        /// returns normally.
        /// </summary>
        public void WriteFooter(RequestContext context) {
            if (error != null) {
                FileReadException pending = error;
                error = null;
                throw pending;
            }
        }
        /// <summary>
        /// Only the last reported error is kept; an earlier one is replaced and never thrown.
        /// </summary>
        public void HandleError(RequestContext context, FileReadException error) {
            this.error = error;
        }
    }
}
