/*
 * Holds a fixed list of rows and exposes a window of them, from offset up to offset+limit or the
 * end of the list. MoveTo takes positions relative to that window, while position stores the
 * absolute list index. A stored error is rethrown by the reading members, so a failed run surfaces
 * when its rows are first read rather than when the collection is built.
 */
using System.Collections.Generic;

namespace QuickBooksRequests {
    // The rows of an operation run (IDocumentModel.Open), read with a cursor from Offset, at most Limit rows (0 = no limit).
    internal sealed class EntryCollection : IEntryCollection {
        private List<IPropertyMap> rows;
        /// <summary>
        /// -1 means no row has been selected; HasMore treats any position before offset as the
        /// start of the window.
        /// </summary>
        private int position = -1;
        private int pageSize = 0;
        private int offset = 0;
        private int limit = 0;
        private FileReadException error = null;

        public EntryCollection(IPropertyMap[] rows) {
            this.rows = new List<IPropertyMap>(rows ?? new IPropertyMap[0]);
        }
        private int End {
            get {
                // Example: with 10 rows, offset 3 and limit 4, end is 7, so rows 3 to 6 are
                // visible; with limit 0, or a window that runs past the list, end stays 10.
                int end = rows.Count;
                if (limit > 0 && offset + limit < end) {
                    end = offset + limit;
                }
                return end;
            }
        }
        private void Check() {
            if (error != null) {
                throw error;
            }
        }
        public bool IsEmpty() {
            Check();
            return End <= offset;
        }
        public bool MoveTo(int index) {
            Check();
            // Index 0 is the first row of the window; a negative index or one past the window
            // still sets position but returns false, and Current then yields null.
            position = offset + index;
            return position >= offset && position < End;
        }
        public IPropertyMap Current() {
            Check();
            return position >= offset && position < End ? rows[position] : null;
        }
        public void Bind(IDocumentModel model) {
            IPropertyMap row = Current();
            if (row != null) {
                model.GetOutput().CopyFrom(row);
            }
        }
        public void Clear() {
            rows.Clear();
            position = -1;
        }
        public void SetError(FileReadException error) {
            this.error = error;
        }
        public IPropertyMap First() {
            return MoveTo(0) ? Current() : null;
        }
        public bool HasMore() {
            Check();
            // Before the first MoveTo this asks whether the window has any row; after it, whether
            // a row follows the current one.
            return (position < offset ? offset : position + 1) < End;
        }
        public int GetPageSize() { return pageSize; }
        public void SetPageSize(int value) { pageSize = value; }
        public int GetOffset() { return offset; }
        public void SetOffset(int value) { offset = value; }
        public int GetLimit() { return limit; }
        public void SetLimit(int value) { limit = value; }
        public IEnumerator<IPropertyMap> GetEnumerator() {
            Check();
            for (int i = offset; i < End; i++) {
                yield return rows[i];
            }
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
    }
}
