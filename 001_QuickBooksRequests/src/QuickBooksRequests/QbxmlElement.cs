/*
 * Models one QBXML element with a tag name and text content. WriteTo emits the opening tag, the
 * content and the closing tag in that order. Each of these steps, and the ShouldWrite gate, is
 * virtual, so subclasses can change one part or skip the element entirely.
 */
namespace QuickBooksRequests {
    internal class QbxmlElement {
        /// <summary>
        /// Chains to the two-argument constructor with empty content.
        /// </summary>
        public QbxmlElement(string tagName) : this(tagName, "") {
        }

        private string tagName = "";
        private string content = "";

        public QbxmlElement(string tagName, string value) {
            this.tagName = tagName;
            content = value;
        }

        // Writes the QBXML representation into the passed-in builder object.
        // <param name="sb">The object representing the QBXML request.</param>
        public virtual void WriteTo(TextBuilder sb) {
            // When ShouldWrite returns false, nothing at all is added to the builder, not even the
            // tags.
            if (ShouldWrite()) {
                WriteOpenTag(sb);
                WriteContent(sb);
                WriteCloseTag(sb);
            }
        }

        protected virtual void WriteOpenTag(TextBuilder sb) {
            sb.PL("<");
            sb.PL(tagName);
            sb.PL(">");
        }

        protected virtual void WriteCloseTag(TextBuilder sb) {
            sb.PL("</");
            sb.PL(tagName);
            sb.PL(">");
        }

        protected virtual void WriteContent(TextBuilder sb) {
            sb.PL(content);
        }

        /// <summary>
        /// The base element is always written; subclasses override this to suppress empty elements.
        /// </summary>
        public virtual bool ShouldWrite() {
            bool b = true;
            return b;
        }
    }
}
