/*
 * Writes each item of the elements list, cast to JsonElement, into one shared TextBuilder at top
 * level with the indented flag and returns the text; output that is exactly "[]" or "{}" is
 * returned as an empty string.
 */
using System;

namespace QuickBooksRequests {
    internal class JsonContainer {
        private LineItemList elements;
        protected bool allowEmptyName = false;
        protected bool allowMultiple = false;
        protected bool indented = true;

        /**
         * Constructs a new instance of JsonContainer.
         *
         */
        public JsonContainer() {
            elements = new LineItemList();
        }

        public override string ToString() {
            TextBuilder printWriter = new TextBuilder();
            for ( int i = 0; i < this.elements.U(); i++) {
                ((JsonElement) this.elements.t(i)).WriteTo("", printWriter, indented);
            }
            string printString = printWriter.ToString();
            return (printString.Equals("[]") || printString.Equals("{}")) ? "" : printString;
        }
    }
}
