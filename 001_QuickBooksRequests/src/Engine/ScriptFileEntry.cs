/*
 * Script text is turned into an element tree and then into operations. `Parse` splits the text at
 * mirorel tags, keeps a stack of open elements and records each element's raw inner text.
 * `ReadTag` reads a tag's name and attributes. `Create` then builds operations bottom-up, and
 * `e(RequestContext)` runs the compiled root while its path is on the context's name stack. `e()`
 * or `v(...)` must be called before a run, since `p` is set only by `Compile`.
 */
using System.Collections.Generic;

namespace QuickBooksRequests {
    // A script file (or resource text): parsed into its element tree (alg, root element mirorel:script) and compiled
    // into operations (p, the CompiledScript of the root). Text outside mirorel:* tags becomes mirorel:print elements.
    internal sealed class ScriptFileEntry {
        internal const string Prefix = "mirorel:";
        public string bgb;
        public string T;
        public IEntryNotifier alg;
        public CompiledScript p;

        public ScriptFileEntry(string path) : this(path, null) {
        }
        /// <summary>
        /// Without a base directory, `T` comes from the path through `NameMapper.a`. A null path
        /// leaves `T` null.
        /// </summary>
        public ScriptFileEntry(string path, string baseDirectory) {
            bgb = path;
            T = baseDirectory ?? (path == null ? null : NameMapper.a(path));
        }
        public string Path {
            get { return bgb; }
        }

        // loads and compiles the file
        public void e() {
            Compile(NameMapper.x(null, bgb));
        }
        // compiles script text taken from a resource
        public void v(string directory, string path, string text, string unused1, string unused2) {
            bgb = path;
            T = directory ?? (path == null ? null : NameMapper.a(path));
            Compile(text);
        }
        // runs the script in the context
        public void e(RequestContext context) {
            // The path is on the stack only during the run and is popped even when the run throws.
            // A `BreakSignal` ends the script quietly; other exceptions propagate.
            context.activeNames.Push(bgb);
            try {
                p.Yw(context);
            } catch (BreakSignal) {
            } finally {
                context.activeNames.Pop();
            }
        }

        private void Compile(string text) {
            // Null text is parsed as empty, giving a root with no children.
            alg = Parse(text ?? "");
            Create(alg);
            p = (CompiledScript)alg.bew;
        }
        // children first: an operation reads its built children (mirorel:info its text), and a child that needs
        // its parent's operation (first, last, else, case...) builds it itself
        private static void Create(IEntryNotifier element) {
            LineItemList children = element.K();
            // Loops over a copy of the children, so changes made to the list while building
            // operations do not disturb the loop.
            object[] snapshot = children.ToArray();
            foreach (object child in snapshot) {
                Create((IEntryNotifier)child);
            }
            OperationFactory.Create(element);
        }

        private IEntryNotifier Parse(string text) {
            IEntryNotifier root = new IEntryNotifier(Prefix + "script", this, 1);
            Stack<IEntryNotifier> open = new Stack<IEntryNotifier>();
            Stack<int> starts = new Stack<int>();
            open.Push(root);
            int position = 0;
            while (position < text.Length) {
                // Text before each tag, or the rest of the text when no tag is left, goes to the
                // innermost open element as print elements.
                int tag = IndexOfTag(text, position);
                AddText(open.Peek(), text, position, (tag < 0 ? text.Length : tag) - position);
                if (tag < 0) {
                    break;
                }
                // The line is 1 plus the newlines before the tag, so a tag on the third line gets
                // 3.
                int line = 1 + CountLines(text, tag);
                if (text[tag + 1] == '/') {
                    int end = text.IndexOf('>', tag);
                    string name = text.Substring(tag + 2, (end < 0 ? text.Length : end) - tag - 2).Trim();
                    // An end tag must match the innermost open element, and the implicit root can
                    // never be closed.
                    if (open.Count == 1 || !open.Peek().a().Equals(name)) {
                        throw new ScriptException("mirorel:parse", "Unexpected end tag </" + name + "> at line " + line + ".", open.Peek());
                    }
                    // The inner text is the raw text between the start tag's end and the end tag.
                    // Example: "<mirorel:if attr='x'>hi</mirorel:if>" gives innerText "hi".
                    // Without a closing '>', the name runs to the end of the text and parsing
                    // stops.
                    open.Pop().innerText = text.Substring(starts.Peek(), tag - starts.Pop());
                    position = end < 0 ? text.Length : end + 1;
                    continue;
                }
                bool empty;
                IEntryNotifier element = ParseTag(text, tag, line, out position, out empty);
                open.Peek().N(element);
                // Self-closing tags are not pushed, so they get no children and no inner text.
                if (!empty) {
                    open.Push(element);
                    starts.Push(position);
                }
            }
            if (open.Count > 1) {
                throw new ScriptException("mirorel:parse", "The element " + open.Peek().a() + " is not closed.", open.Peek());
            }
            LineItemList top = root.K();
            // When the only top-level child is an explicit mirorel:script, it becomes the root.
            // Whitespace-only text is never added, so spacing around that tag does not stop this.
            if (top.U() == 1 && ((IEntryNotifier)top.J(0)).a().Equals(Prefix + "script")) {
                root = (IEntryNotifier)top.J(0);
                root.l(null);
            }
            return root;
        }
        private static int IndexOfTag(string text, int from) {
            // Only "<mirorel:" or "</mirorel:" start a tag, and the earlier of the two wins; other
            // markup stays text. Returns -1 when neither occurs.
            int open = text.IndexOf("<" + Prefix, from, System.StringComparison.Ordinal);
            int close = text.IndexOf("</" + Prefix, from, System.StringComparison.Ordinal);
            return open < 0 ? close : (close < 0 ? open : System.Math.Min(open, close));
        }
        private static int CountLines(string text, int end) {
            int count = 0;
            for (int i = 0; i < end; i++) {
                if (text[i] == '\n') {
                    count++;
                }
            }
            return count;
        }
        private void AddText(IEntryNotifier parent, string text, int start, int length) {
            string run = text.Substring(start, length);
            // Whitespace-only runs are dropped, while kept runs are stored untrimmed in both `m`
            // and `innerText`.
            if (run.Trim().Length > 0) {
                IEntryNotifier print = new IEntryNotifier(Prefix + "print", this, 1 + CountLines(text, start));
                print.m = run;
                print.innerText = run;
                parent.N(print);
            }
        }
        private IEntryNotifier ParseTag(string text, int tag, int line, out int end, out bool empty) {
            string name;
            LineItemList attributes = new LineItemList();
            try {
                end = ReadTag(text, tag, out name, attributes, out empty);
            } catch (FileReadException ex) {
                // The element is null here, so `ScriptException` adds no line detail; the line is
                // put in the message instead.
                throw new ScriptException("mirorel:parse", ex.B() + " (line " + line + ")", null);
            }
            IEntryNotifier element = new IEntryNotifier(name, this, line);
            element.p = attributes;
            return element;
        }
        // reads the tag starting at '<' into its name and attributes (AttributeNode); returns the position after it
        internal static int ReadTag(string text, int tag, out string name, LineItemList attributes, out bool empty) {
            // The name ends at whitespace, '/' or '>'. The loop then reads attributes until '>' or
            // '/>' and throws when the text ends first.
            int i = tag + 1;
            while (i < text.Length && !char.IsWhiteSpace(text[i]) && text[i] != '/' && text[i] != '>') {
                i++;
            }
            name = text.Substring(tag + 1, i - tag - 1);
            while (true) {
                while (i < text.Length && char.IsWhiteSpace(text[i])) {
                    i++;
                }
                if (i >= text.Length) {
                    throw new FileReadException("mirorel:parse", "The tag " + name + " is not terminated.");
                }
                if (text[i] == '>' || (text[i] == '/' && i + 1 < text.Length && text[i + 1] == '>')) {
                    empty = text[i] == '/';
                    return i + (empty ? 2 : 1);
                }
                int attributeStart = i;
                while (i < text.Length && text[i] != '=' && !char.IsWhiteSpace(text[i]) && text[i] != '>' && text[i] != '/') {
                    i++;
                }
                string attribute = text.Substring(attributeStart, i - attributeStart);
                string value = "";
                while (i < text.Length && char.IsWhiteSpace(text[i])) {
                    i++;
                }
                // Quoted values (either quote) are HTML-decoded; unquoted values run to
                // whitespace, '>' or '/>' and are kept as written. An attribute without '=' gets
                // "". Example: `<mirorel:set a="1 &amp; 2" b=x c/>` gives a "1 & 2", b "x", c ""
                // and empty true.
                if (i < text.Length && text[i] == '=') {
                    i++;
                    while (i < text.Length && char.IsWhiteSpace(text[i])) {
                        i++;
                    }
                    if (i < text.Length && (text[i] == '"' || text[i] == '\'')) {
                        int close = text.IndexOf(text[i], i + 1);
                        if (close < 0) {
                            throw new FileReadException("mirorel:parse", "The value of " + attribute + " in " + name + " is not terminated.");
                        }
                        value = System.Net.WebUtility.HtmlDecode(text.Substring(i + 1, close - i - 1));
                        i = close + 1;
                    } else {
                        int valueStart = i;
                        while (i < text.Length && !char.IsWhiteSpace(text[i]) && text[i] != '>' && !(text[i] == '/' && i + 1 < text.Length && text[i + 1] == '>')) {
                            i++;
                        }
                        value = text.Substring(valueStart, i - valueStart);
                    }
                }
                // A character that cannot start a name, such as a stray '/' or '=', yields an
                // empty name and is skipped one character at a time.
                if (attribute.Length == 0) {
                    i++;
                    continue;
                }
                attributes.Add(new AttributeNode(attribute, value));
            }
        }
    }
}
