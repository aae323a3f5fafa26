/*
 * Captures the text of elements whose paths match entries in occurringPaths. MatchesPath pushes
 * each start tag onto Path and sets Matched on a TextHelper.W hit. While Matched holds,
 * AppendValue and AppendDecodedBytes add text to Buffer. StoreCapturedValue files Buffer under the
 * path in textNodePaths, resets Matched and Buffer, and passes Path.R the position where this
 * element's segment began, so start and end calls must pair up.
 */
using System;

namespace QuickBooksRequests
{
    class XmlValueCollector : IOutputWriter
    {
        protected TextBuilder Path = new TextBuilder();
        protected TextBuilder Buffer = new TextBuilder();
        protected Boolean Matched = false;
        protected TextBuilder ErrorBuffer = new TextBuilder();

        private FieldSet<String> occurringPaths = new FieldSet<String>();
        /// <summary>
        /// Each path maps to every text captured there, in the order the elements closed.
        /// </summary>
        private KeyedCollection<String, FieldSet<String>> textNodePaths = new KeyedCollection<String, FieldSet<String>>();
        private String charSet = "utf-8";

        public virtual void MatchesPath(String uri, String localName, String qName, bool isEmpty) {
            localName = StripPrefix(localName);
            this.Path.PL("/").PL(localName);
            String s = this.Path.ToString();
            foreach (string ss in this.occurringPaths)
            {
                // The search stops at the first hit. Matched stays set until the next
                // StoreCapturedValue, which may come from a nested child's end tag.
                if (TextHelper.W(ss, s)) {
                    this.Matched = true;
                    break;
                }
            }
        }

        public virtual void StoreCapturedValue(String uri, String localName, String qName, bool isEmpty)
        {
            localName = StripPrefix(localName);
            if (this.Matched) {
                try {
                    String path = this.Path.ToString();
                    if (this.textNodePaths.ContainsKey(path)) {
                        this.textNodePaths.c(path).Add(this.Buffer.ToString());
                    } else {
                        FieldSet<String> list = new FieldSet<String>();
                        list.Add(this.Buffer.ToString());
                        this.textNodePaths.e(path, list);
                    }

                } finally {
                    this.Matched = false;
                    this.Buffer = new TextBuilder();
                }
            }
            // localName was stripped of its prefix above, so its length plus one for the slash
            // matches the segment MatchesPath added.
            int catLen = localName.Length;
            int pos = Path.K() - (catLen + 1);
            Path.R(pos);
        }

        public void AppendDecodedBytes(byte[] buf)
        {
            if (Matched)
            {
                try
                {
                    // Bytes are decoded with charSet "utf-8". A QbxmlException is recorded in
                    // ErrorBuffer and that chunk's text is not added.
                    Buffer.PL(StringUtil.wO(StringUtil.kj(buf, charSet)));
                }
                catch (QbxmlException ex)
                {
                    ErrorBuffer.PL(StringUtil.my(ex));
                }
            }
        }

        public void OnStartDocument(String data) {}
        public void OnEndDocument(String data) {}
        public void OnEntityReference(int target, String data) {}
        public void OnDocType(String name, String[] atts) {}
        public void OnComment(String entity) {}
        public void OnProcessingInstruction(String name) {}
        public void OnEvdeFen(String encoding) {}

        public void AppendValue(String name, String value)
        {
            if (Matched)
            {
                Buffer.PL(value);
            }
        }

        public void OnAttribute(String name, String value) {}

        // Remove the namespace prefix from the given XML Path.  This is required so that we can
        // take a chunk of XML that has a namespace as part of the XML Path set.

        protected string StripPrefix(string path) {
            // Only the text after the first colon is kept; "q:Item" becomes "Item".
            int colon = path.IndexOf(':');
            if (colon > -1) {
                path = TextHelper.t(path, colon+1);
            }
            return path;
        }
    }
}
