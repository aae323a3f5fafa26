/*
 * Turns a stream of XML parse events into named column values, and builds XML fragments from
 * slash-separated paths. MirorelXmlBaseWriter keeps the current element path in three parallel
 * builders, each with its own depth stack. StartElement pushes a segment, decides whether a
 * record, skip or inline capture begins, and maps attributes. AppendText and WriteEscapedText
 * collect element text. EndElement maps the finished element to a column, sends the value through
 * PutValue to the current or alternate sink, flushes a closing record or skip scope, and pops the
 * stacks. Inline subtrees are rebuilt with XPathXmlBuilder, which serializes XmlNode2 trees, or
 * with JsonPathBuilder, and stored as a single value.
 */
using System;

namespace QuickBooksRequests
{
    /// <summary>
    /// Callers must feed StartElement, text and EndElement in document order. The first exception
    /// caught is kept in Error, and after that StartElement, EndElement, AppendText and
    /// WriteEscapedText return at once, so the first failure is the one reported.
    /// </summary>
    class MirorelXmlBaseWriter : IFileSystem
    {
        /// <summary>
        /// outputFormat is compared with these two values to choose between XPathXmlBuilder and
        /// JsonPathBuilder for inline subtrees.
        /// </summary>
        public static string XmlFormat = "xml";
        public static string JsonFormat = "json";

        /// <summary>
        /// Set by the catch blocks and by the unbalanced-tag check in EndElement; a non-null value
        /// stops further event handling.
        /// </summary>
        protected Exception Error = null;
        /// <summary>
        /// Looked up with the indexed element path, or with that path plus "@" and an attribute
        /// name. Outside a record a hit is collected in PendingValues instead of being written to a
        /// sink.
        /// </summary>
        protected IKeyReference ElementNameMap;
        /// <summary>
        /// Consulted only in EndElement, keyed by the unindexed name path, and only after
        /// ElementNameMap had no entry.
        /// </summary>
        protected IKeyReference DefaultNameMap;
        /// <summary>
        /// Column name mapped to every value captured through ElementNameMap or DefaultNameMap
        /// while no record was open.
        /// </summary>
        protected KeyedCollection<String, FieldSet<String>> PendingValues;
        /// <summary>
        /// Element paths that open a record when they start outside one; they are matched by both
        /// the indexed and the unindexed path.
        /// </summary>
        protected KeyedCollection<String, String> SkippedNames;
        /// <summary>
        /// Name paths whose elements open a skip scope; while it is open, values go to skipValues
        /// and AlternateSink. TrackRepeat also leaves these elements unindexed.
        /// </summary>
        protected KeyedCollection<String, String> SkipPaths;
        protected KeyedCollection<String, String> CollapsedPaths;
        /// <summary>
        /// When a skip element closes, AlternateSink is queued in DeferredSinks. When the enclosing
        /// record ends, each deferred sink goes through StringUtil.fw with CurrentSink and is moved
        /// to PendingSinks.
        /// </summary>
        protected ItemList<IPropertyMap> PendingSinks;
        protected ItemList<IPropertyMap> DeferredSinks;
        /// <summary>
        /// One name-to-count map per nesting depth, used by TrackRepeat to number siblings that
        /// share a name.
        /// </summary>
        protected ItemList<IKeyReference> ScopeCounters;
        /// <summary>
        /// Incremented in TrackRepeat and decremented in EndElement only while IndexRepeats or
        /// inInline holds, so these conditions must stay aligned with the calls to TrackRepeat.
        /// </summary>
        protected int ScopeDepth;
        /// <summary>
        /// PutValue writes to CurrentSink, or to AlternateSink while InSkip holds. Each sink is
        /// replaced through ContainerHelper.J after its record or skip element closes.
        /// </summary>
        protected IPropertyMap CurrentSink = null;
        protected IPropertyMap AlternateSink = null;
        /// <summary>
        /// Read through IsActive. When false, PutValue passes column names through StringUtil.wy.
        /// When true, the record and skip maps go through ContainerHelper.D before they are
        /// flushed.
        /// </summary>
        private bool active = false;

        // Used to store the current path to an element and to each new node
        protected TextBuilder CurrentPath;
        /// <summary>
        /// Path of element names without repeat indexes. EndElement compares its last segment with
        /// the closing tag to detect unbalanced input.
        /// </summary>
        protected TextBuilder CurrentName = new TextBuilder("");
        // Used to store the path of the *current* node
        protected TextBuilder CurrentSubPath = new TextBuilder("");

        protected FieldSet<int> PathDepths;
        protected FieldSet<int> NameDepths;
        protected FieldSet<int> SubPathDepths;

        /// <summary>
        /// Name path of the element that opened the current record. When CurrentPath equals it in
        /// EndElement, recordValues are flushed and the record ends.
        /// </summary>
        protected String RecordPath;
        /// <summary>
        /// Name path of the open skip element; it is set to "" when that element closes.
        /// </summary>
        protected String PendingSkipName;
        /// <summary>
        /// The CollapsedPaths key that opened the current record. After each record RecordPath is
        /// derived from it again.
        /// </summary>
        protected String RecordPattern;
        /// <summary>
        /// Taken from the qName prefix in StartElement when UseNamespaces is set, and cleared at
        /// every EndElement.
        /// </summary>
        protected String NamespacePrefix;
        /// <summary>
        /// Attribute count of the element being started, read from currentAttributes.
        /// </summary>
        protected int ChildCount;
        /// <summary>
        /// Zero-based position of the element among its same-named siblings at the same depth; 0
        /// means first.
        /// </summary>
        protected int RepeatIndex;
        /// <summary>
        /// True from a record's start element until its end element; record starts are not checked
        /// while it holds, so records do not nest.
        /// </summary>
        protected bool InRecord;
        /// <summary>
        /// True between the start and end of a SkipPaths element; PutValue then uses AlternateSink.
        /// </summary>
        protected bool InSkip;
        /// <summary>
        /// When true, elements and attributes inside a record that have no mapping get a column
        /// name built from their path by BuildColumnName.
        /// </summary>
        public bool AllowNameFallback;
        /// <summary>
        /// Holds the character data between a start tag and its end tag; EndElement uses it as the
        /// element's value.
        /// </summary>
        protected TextBuilder TextOutput;
        protected bool UseNamespaces;
        protected String DefaultNamespace = null;
        /// <summary>
        /// When true, TrackRepeat appends "[n]" to CurrentPath for each repeated sibling after the
        /// first.
        /// </summary>
        protected bool IndexRepeats;

        /// <summary>
        /// Maps unindexed paths to column names. Their values are joined with valueSeparator in
        /// outerValues, recordValues or skipValues, depending on the open scope.
        /// </summary>
        private IKeyReference normalizedPaths;
        /// <summary>
        /// Per-scope accumulators keyed by column name. recordValues are flushed when the record
        /// root closes and skipValues when the skip element closes.
        /// </summary>
        private KeyedCollection<String, TextBuilder> outerValues;
        private KeyedCollection<String, TextBuilder> recordValues;
        private KeyedCollection<String, TextBuilder> skipValues;
        private String valueSeparator;

        private char columnSeparator;
        private String outputFormat;
        /// <summary>
        /// Element paths whose whole subtree is serialized into one value. The mapped value is the
        /// column name used for the finished fragment.
        /// </summary>
        private IKeyReference inlinePaths;
        /// <summary>
        /// True from entering an inlinePaths element until AddInlineValue stores the serialized
        /// subtree.
        /// </summary>
        private bool inInline = false;
        /// <summary>
        /// Path relative to the inline root, keeping namespace prefixes and indexes, used as the
        /// builder address.
        /// </summary>
        private TextBuilder inlinePath = new TextBuilder();
        /// <summary>
        /// Depth stack for inlinePath, kept the same way as PathDepths.
        /// </summary>
        protected FieldSet<int> recordDepths = new FieldSet<int>();
        private XPathXmlBuilder xmlBuilder;
        private JsonPathBuilder jsonBuilder;
        protected IDocumentModel Settings = null;
        /// <summary>
        /// Attributes of the element being started; StartElement reads names with F and values with
        /// v.
        /// </summary>
        private XPathSegments currentAttributes;

        public bool IsActive()
        {
            return active;
        }

        /// <summary>
        /// Counts the earlier siblings at this depth that have the same name and stores the count
        /// in RepeatIndex. For n of 1 or more it appends "[n]". Example: for the third &lt;Line&gt;
        /// under one parent the counter goes 0, 1, 2, so RepeatIndex is 2 and CurrentPath ends in
        /// "Line[2]" when IndexRepeats is set.
        /// </summary>
        private void TrackRepeat(String name)
        {
            this.ScopeDepth++;
            if (UseNamespaces)
            {
                name = NamespacePrefix + ":" + name;
            }
            if (ScopeCounters.I() < ScopeDepth) // Need an entry at index ScopeDepth - 1
            {
                ScopeCounters.Add(new IKeyReference());
            }
            else if (ScopeDepth < ScopeCounters.I())
            {
                // Coming back to a shallower depth empties the counters of deeper levels, so the
                // children of a new parent start counting again at 0.
                for (int j = ScopeDepth; j < ScopeCounters.I(); j++)
                {
                    ScopeCounters.W(j).Clear();
                }
            }

            // The record root and skip roots are never indexed and never counted, so their paths
            // stay comparable with RecordPath in EndElement.
            if (this.CurrentPath.ToString().Equals(this.RecordPath) || this.SkipPaths.Contains(this.CurrentPath.ToString()))
            {
                this.RepeatIndex = 0;

                return;
            }
            // count stays 0 for the first occurrence of a name at this depth; a name seen before
            // gets its stored count plus one.
            int count = 0;

            // Count the siblings with the same name at this depth
            if (ScopeCounters.W(ScopeDepth - 1).ContainsKey(name))
            {
                count = (int)ScopeCounters.W(ScopeDepth - 1).a(name);
                count++;
                ScopeCounters.W(ScopeDepth - 1).l(name, count); // Zero based so position 0 is first element
            }
            else
            {
                ScopeCounters.W(ScopeDepth - 1).l(name, count); // Zero based so position 0 is first element
            }
            this.RepeatIndex = count;
            // The first occurrence gets no suffix, so paths of elements that do not repeat stay
            // plain.
            if (this.RepeatIndex < 1)
            {
                return;
            }

            if (IndexRepeats)
            {
                this.CurrentPath.PL("[").PL(this.RepeatIndex).PL("]");
            }
            // Inline paths get the index even without IndexRepeats, because
            // XPathXmlBuilder.AddPath addresses repeated siblings by "[n]".
            if (inInline)
            {
                this.inlinePath.PL("[").PL(this.RepeatIndex).PL("]");
            }
        }

        // Returns the column name of the current element: path separators become the column separator,
        // index brackets and dots are dropped
        private String BuildColumnName(String path)
        {
            // Inside a skip the name is taken from CurrentName at offset PendingSkipName.Length +
            // 1. Inside a record it is taken from CurrentPath at offset RecordPath.Length + 1, or
            // just the length when the root is "/". Otherwise, or when the current path is not
            // longer than the root, the argument is used.
            if (this.InSkip)
            {
                if (this.PendingSkipName.Length < this.CurrentName.K())
                {
                    path = TextHelper.p(this.CurrentName, this.PendingSkipName.Length + 1);
                }
            }
            else if (this.InRecord)
            {
                int len = this.RecordPath.Length;
                if (len == 1 && this.RecordPath.Equals("/"))
                {
                    path = TextHelper.p(this.CurrentPath, len);
                }
                else if (len < this.CurrentPath.K())
                {
                    path = TextHelper.p(this.CurrentPath, len + 1);
                }
            }

            // The output can only be as long as the input or shorter, so an array of the input
            // length is enough; jj counts the characters written. Example with '_' as separator:
            // "Items/Line[2]/Amount" becomes "Items_Line_2_Amount".
            char[] str = new char[path.Length];
            int jj = 0;
            for (int ii = 0; ii < path.Length; ii++)
            {
                char c = path[ii];
                if (c == '/' || c == '[')
                {
                    str[jj] = columnSeparator;
                    jj++;
                }
                else if (c != '.' && c != ']')
                {
                    str[jj] = c;
                    jj++;
                }
            }

            string st = new string(str, 0, jj);

            return st;
        }

        /// <summary>
        /// Prefixes DefaultNamespace and a colon only to names that have no colon; qualified names,
        /// and every name when DefaultNamespace is null, pass through unchanged. Example: "Amount"
        /// with DefaultNamespace "q" becomes "q:Amount".
        /// </summary>
        private string ApplyDefaultNamespace(string name)
        {
            String st = name;
            if (DefaultNamespace != null && !StringUtil.wG(DefaultNamespace) && name.IndexOf(':') == -1)
            {
                st = this.DefaultNamespace + ":" + name;
            }
            return st;
        }

        /// <summary>
        /// Text goes through StringUtil.wO into TextOutput, which EndElement later reads as the
        /// element's value. Unlike AppendText, a failure here is stored in Error.
        /// </summary>
        public void WriteEscapedText(String text)
        {
            if (Error != null)
            {
                return;
            }

            try
            {
                this.TextOutput.PL(StringUtil.wO(text));
            }
            catch (Exception e)
            {
                this.Error = e;
            }
        }

        /// <summary>
        /// Pushes the element onto the three paths and decides whether it opens a record, a skip or
        /// an inline capture. It then resolves each attribute to a column. Namespace prefixes are
        /// stripped from localName; with UseNamespaces the qName prefix is kept in NamespacePrefix
        /// for column names.
        /// </summary>
        public void StartElement(String uri, String localName, String qName, bool isEmpty)
        {
            if (Error != null)
            {
                return;
            }

            // Only a colon after position 0 counts as a prefix separator; a name starting with a
            // colon is left as is.
            int colon = qName.IndexOf(':');
            if (UseNamespaces && colon > 0)
            {
                this.NamespacePrefix = TextHelper.K(qName, 0, colon);
            }
            colon = localName.IndexOf(':');
            if (colon > 0)
            {
                localName = TextHelper.t(localName, colon + 1);
            }

            try
            {
                // currentAttributes must already describe this element; its count is read before
                // any path changes.
                ChildCount = currentAttributes.GetAttributeCount();
                String sz = this.CurrentPath.ToString() + "/*";
                // Every push saves a depth entry that EndElement pops, so each StartElement needs
                // exactly one matching EndElement.
                PathDepths.Add(CurrentPath.K());
                CurrentPath.PL("/").PL(localName);
                NameDepths.Add(CurrentName.K());
                CurrentName.PL("/").PL(localName);
                SubPathDepths.Add(CurrentSubPath.K());
                CurrentSubPath.PL("/").PL(localName);

                // Inside an inline capture inlinePath gets the segment as well, with the namespace
                // prefix kept because the fragment is emitted again.
                if (inInline)
                {
                    recordDepths.Add(inlinePath.K());
                    inlinePath.PL("/").PL(UseNamespaces ? NamespacePrefix + ":" : "").PL(localName);
                }
                // unindexed is taken before TrackRepeat can add "[n]". The normalizedPaths
                // attribute lookup uses it, so one mapping covers every repeat.
                String unindexed = this.CurrentPath.ToString();
                if (IndexRepeats || inInline)
                {
                    TrackRepeat(localName);
                }
                String s = this.CurrentPath.ToString();
                String l = this.CurrentName.ToString();
                // Record starts are only checked outside a record. A CollapsedPaths match on the
                // parent takes precedence over SkippedNames.
                if (!this.InRecord)
                {
                    if (this.CollapsedPaths.ContainsKey(sz))
                    {
                        this.RecordPattern = sz;
                        // For a collapsed record, CurrentSubPath and SubPathDepths are rebuilt
                        // from sz and PathDepths. The record's sub-path then starts at the pattern
                        // while its stack still pops in step with the others.
                        this.CurrentSubPath.I(0);
                        this.SubPathDepths.Clear();
                        this.SubPathDepths.p(this.PathDepths);
                        this.SubPathDepths.Add(this.CurrentPath.K());
                        this.CurrentSubPath.PL(sz);
                        this.RecordPath = l;
                        this.InRecord = true;
                    }
                    else if (this.SkippedNames.ContainsKey(s) || this.SkippedNames.ContainsKey(l))
                    {
                        // For a SkippedNames match CurrentPath is rebuilt from the name path l, so
                        // RecordPath and CurrentPath are equal when this element ends.
                        this.InRecord = true;
                        this.RecordPath = l;
                        this.CurrentPath.I(0);
                        this.CurrentPath.PL(l);
                    }
                }
                // Skip starts are checked even inside a record; once InSkip is set, values go to
                // skipValues and AlternateSink.
                if (this.SkipPaths.Contains(l))
                {
                    this.InSkip = true;
                    this.PendingSkipName = l;
                }
                if (!inInline)
                {
                    // Capture only begins inside a record and never inside another capture. The
                    // element can match by name path or by record-relative sub-path.
                    if (InRecord && this.inlinePaths.l() > 0)
                    {
                        if (this.inlinePaths.ContainsKey(l) || this.inlinePaths.ContainsKey(CurrentSubPath.ToString()))
                        {
                            inInline = true;
                            this.inlinePath.I(0);
                            recordDepths.Clear();
                            recordDepths.Add(inlinePath.K());
                            inlinePath.PL("/").PL((UseNamespaces ? NamespacePrefix + ":" : "")).PL(localName);
                            // Without IndexRepeats TrackRepeat has not run yet for this element,
                            // so it runs now to index the inline root. EndElement decrements
                            // ScopeDepth for it because inInline is now set.
                            if (!IndexRepeats)
                            {
                                TrackRepeat(localName);
                            }
                            // Each inline root gets a fresh builder. The XML builder omits the
                            // declaration so the stored value is a bare fragment; the JSON builder
                            // gets SetRowPaths(true).
                            if (outputFormat.Equals(XmlFormat))
                            {
                                xmlBuilder = new XPathXmlBuilder();
                                xmlBuilder.SetDeclaration(false);
                            }
                            else if (outputFormat.Equals(JsonFormat))
                            {
                                jsonBuilder = new JsonPathBuilder();
                                jsonBuilder.SetRowPaths(true);
                            }
                        }
                    }
                }

                String st = null;
                // Each attribute is resolved in this order: ElementNameMap by indexed path,
                // ElementNameMap by name path inside a skip, normalizedPaths by unindexed path,
                // then the name fallback. st is left non-null only when a value still has to be
                // written.
                for (int xx = 0; xx < ChildCount; xx++)
                {
                    st = null;
                    // With IndexRepeats, xph looks like "/Items/Line[1]@id" while xpa stays
                    // "/Items/Line@id".
                    String xph = s + "@" + currentAttributes.F(xx);
                    String xpa = unindexed + "@" + currentAttributes.F(xx);

                    // First try static lookups before checking variable ones
                    if (ElementNameMap.ContainsKey(xph))
                    {
                        st = (String)ElementNameMap.a(xph);
                        // Outside a record a mapped attribute is collected in PendingValues, and
                        // st is cleared so nothing is written to a sink.
                        if (!InRecord)
                        {
                            if (!PendingValues.ContainsKey(st))
                            {
                                PendingValues.e(st, new FieldSet<String>());
                            }
                            PendingValues.c(st).Add(currentAttributes.v(xx));
                            st = null;
                        }
                    }
                    else if (InSkip && this.ElementNameMap.ContainsKey(l + "@" + currentAttributes.F(xx)))
                    {
                        st = (String)ElementNameMap.a(l + "@" + currentAttributes.F(xx));
                    }
                    else if (normalizedPaths.ContainsKey(xpa))
                    {
                        st = (String)normalizedPaths.a(xpa);
                        // The value is added to the accumulator for the current scope, joined with
                        // valueSeparator to earlier values of the same column. st is cleared
                        // because nothing is written at this point.
                        if (InSkip)
                        {
                            if (skipValues.ContainsKey(st))
                            {
                                skipValues.c(st).PL(valueSeparator).PL(StringUtil.wO(currentAttributes.v(xx)));
                            }
                            else
                            {
                                skipValues.e(st, new TextBuilder(StringUtil.wO(currentAttributes.v(xx))));
                            }
                        }
                        else if (InRecord)
                        {
                            if (recordValues.ContainsKey(st))
                            {
                                recordValues.c(st).PL(valueSeparator).PL(StringUtil.wO(currentAttributes.v(xx)));
                            }
                            else
                            {
                                recordValues.e(st, new TextBuilder(StringUtil.wO(currentAttributes.v(xx))));
                            }
                        }
                        else
                        {
                            if (outerValues.ContainsKey(st))
                            {
                                outerValues.c(st).PL(valueSeparator).PL(StringUtil.wO(currentAttributes.v(xx)));
                            }
                            else
                            {
                                outerValues.e(st, new TextBuilder(StringUtil.wO(currentAttributes.v(xx))));
                            }
                        }
                        st = null;
                    }
                    else if (AllowNameFallback && this.InRecord)
                    {
                        st = BuildColumnName("/") + "@" + currentAttributes.F(xx); // Column definition we get will have no index notation for the element
                        // The prefix goes in front of the whole derived name, including its "@"
                        // attribute part.
                        if (UseNamespaces && !StringUtil.wG(NamespacePrefix))
                        {
                            st = NamespacePrefix + ":" + st;
                        }
                    }

                    if (st != null)
                    {
                        // Inside a capture, attributes reach only the XML builder; with JSON
                        // output they are not written anywhere.
                        if (inInline)
                        {
                            if (outputFormat.Equals(XmlFormat))
                            {
                                AddInlineValue(inlinePath.ToString() + "@" + currentAttributes.F(xx), StringUtil.wO(currentAttributes.v(xx))); // This doesn't need to be multiplied b/c it's inline
                            }
                        }
                        else
                        {
                            // Otherwise the column name gets the default namespace and the value,
                            // passed through StringUtil.wO, goes to the active sink.
                            this.PutValue(ApplyDefaultNamespace(st), StringUtil.wO(currentAttributes.v(xx)));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.Error = e;
            }

            this.TextOutput.I(0);
        }

        /// <summary>
        /// Resolves the finished element's column and writes or accumulates TextOutput as its
        /// value. It then flushes a closing record or skip scope and pops every path stack. Lookup
        /// order: ElementNameMap by indexed path, DefaultNameMap by name path, normalizedPaths,
        /// ElementNameMap by name inside a skip, then the name fallback.
        /// </summary>
        public void EndElement(String uri, String localName, String qName, bool isEmpty)
        {
            if (Error != null)
            {
                return;
            }

            // Matches the increment in TrackRepeat; the condition must agree with how StartElement
            // called it, or ScopeCounters fall out of step.
            if (IndexRepeats || inInline)
            {
                ScopeDepth--;
            }

            if (localName.IndexOf(':') > 0)
            {
                localName = TextHelper.t(localName, (localName.IndexOf(':') + 1));
            }
            String s = this.CurrentPath.ToString();
            String l = this.CurrentName.ToString();
            try
            {
                String aa = null;
                // s keeps repeat indexes when IndexRepeats is set, so an ElementNameMap key can
                // target one occurrence such as "/Items/Line[1]".
                if (ElementNameMap.ContainsKey(s))
                {
                    aa = (String)ElementNameMap.a(s);
                    // Outside a record mapped text goes into PendingValues; inside one, aa is kept
                    // and written to the sink below.
                    if (!InRecord)
                    {
                        if (!PendingValues.ContainsKey(aa))
                        {
                            PendingValues.e(aa, new FieldSet<String>());
                        }
                        PendingValues.c(aa).Add(TextOutput.ToString());
                        aa = null;
                    }
                }
                else if (this.DefaultNameMap.ContainsKey(l))
                {
                    aa = (String)DefaultNameMap.a(l);
                    if (!InRecord)
                    {
                        if (!PendingValues.ContainsKey(aa))
                        {
                            PendingValues.e(aa, new FieldSet<String>());
                        }
                        PendingValues.c(aa).Add(TextOutput.ToString());
                        aa = null;
                    }
                }
                else if (normalizedPaths.ContainsKey(l))
                {
                    // Element text is looked up by the name path l, so every repeat of the element
                    // feeds the same column in the current scope.
                    aa = (String)normalizedPaths.a(l);
                    if (InSkip)
                    {
                        if (skipValues.ContainsKey(aa))
                        {
                            skipValues.c(aa).PL(valueSeparator).PL(TextOutput.ToString());
                        }
                        else
                        {
                            skipValues.e(aa, new TextBuilder(TextOutput.ToString()));
                        }
                    }
                    else if (InRecord)
                    {
                        if (recordValues.ContainsKey(aa))
                        {
                            recordValues.c(aa).PL(valueSeparator).PL(TextOutput.ToString());
                        }
                        else
                        {
                            recordValues.e(aa, new TextBuilder(TextOutput.ToString()));
                        }
                    }
                    else
                    {
                        if (outerValues.ContainsKey(aa))
                        {
                            outerValues.c(aa).PL(valueSeparator).PL(TextOutput.ToString());
                        }
                        else
                        {
                            outerValues.e(aa, new TextBuilder(TextOutput.ToString()));
                        }
                    }
                    aa = null;
                }
                else if (InSkip && this.ElementNameMap.ContainsKey(l))
                {
                    aa = (String)ElementNameMap.a(l);
                }
                else if (AllowNameFallback && this.InRecord)
                {
                    aa = BuildColumnName("/");
                    if (this.TextOutput.K() > 0)
                    {
                        // The trailing pv.Length characters are cut only when RepeatIndex is above
                        // zero, so the first occurrence keeps its full derived name.
                        String pv = "_" + StringUtil.wX(RepeatIndex);
                        if (this.RepeatIndex > 0)
                        {
                            aa = TextHelper.K(aa, 0, (aa.Length - pv.Length));
                        }
                    }
                    if (UseNamespaces && !StringUtil.wG(NamespacePrefix))
                    {
                        aa = NamespacePrefix + ":" + aa;
                    }
                }
                // Inside a capture, text goes to the builder under inlinePath whether or not a
                // column was found.
                if (inInline)
                {
                    AddInlineValue(this.inlinePath.ToString(), TextOutput.ToString());
                }
                else if (aa != null)
                {
                    this.PutValue(ApplyDefaultNamespace(aa), TextOutput.ToString());
                    // Every column written here is also passed to the sink as a value under
                    // "xml:repeatElementOrder".
                    this.PutValue("xml:repeatElementOrder", aa);
                }

                // The accumulated record columns are flushed, one PutValue each, before
                // CurrentSink is replaced, so they land in this record's sink.
                if (s.Equals(this.RecordPath))
                {
                    if (IsActive())
                    {
                        this.recordValues = ContainerHelper.D(this.recordValues);
                    }
                    KeyIterator pz = this.recordValues.W();
                    while (pz.Pr())
                    {
                        string key = (String)pz.Ph();
                        this.PutValue(key, this.recordValues.c(key).ToString());
                    }
                    this.recordValues.Clear();

                    this.InRecord = false;
                    if (this.DeferredSinks.I() > 0)
                    {
                        foreach (IPropertyMap ix in this.DeferredSinks)
                        {
                            StringUtil.fw(CurrentSink, ix, false);
                            this.PendingSinks.Add(ix);
                        }
                        this.DeferredSinks = new ItemList<IPropertyMap>();
                    }
                    else if (StringUtil.wG(this.RecordPattern) || !(RecordPath + "/*").Equals(this.RecordPattern))
                    {
                        this.PendingSinks.Add(this.CurrentSink);
                    }
                    // CurrentSink is replaced by the result of ContainerHelper.J, and the next
                    // record writes to it.
                    this.CurrentSink = ContainerHelper.J(this.Settings, this.CurrentSink, IsActive());
                    if (!StringUtil.wG(this.RecordPattern))
                    {
                        RecordPath = TextHelper.K(this.RecordPattern, 0, (RecordPattern.Length - 2)); // Remove /* off the end
                    }
                }
                else if (l.Equals(this.PendingSkipName))
                {
                    // Reset skip inlined normalization variables
                    if (IsActive())
                    {
                        skipValues = ContainerHelper.D(skipValues);
                    }
                    KeyIterator pz = this.skipValues.W();
                    while (pz.Pr())
                    {
                        String key = (String)pz.Ph();
                        this.PutValue(key, skipValues.c(key).ToString());
                    }
                    this.skipValues.Clear();
                    InSkip = false;
                    this.PendingSkipName = "";

                    // The finished alternate sink waits in DeferredSinks until the enclosing
                    // record closes; a new one from ContainerHelper.J serves the next skip
                    // element.
                    this.DeferredSinks.Add(this.AlternateSink);
                    this.AlternateSink = ContainerHelper.J(this.Settings, this.AlternateSink, IsActive());
                }
            }
            catch (Exception e)
            {
                this.Error = e;
            }

            // The part of CurrentName after its saved depth must equal the closing localName,
            // otherwise Error records an unbalanced tag. The other stacks are popped in either
            // case.
            int temp = NameDepths.B() - 1;
            if (TextHelper.p(CurrentName, this.NameDepths.W(temp) + 1).Equals(localName))
            {
                CurrentName.I(NameDepths.W(temp));
                NameDepths.e(temp);
            }
            else
            {
                this.Error = new FileReadException("MIRORELXmlBaseFireEndElement", "Unbalanced element tag: " + localName);
            }
            temp = PathDepths.B() - 1;
            this.CurrentPath.I((int)PathDepths.W(temp));
            PathDepths.e(temp);
            temp = SubPathDepths.B() - 1;
            this.CurrentSubPath.I((int)SubPathDepths.W(temp));
            SubPathDepths.e(temp);
            // The inline stack is popped only while capture is still on; once AddInlineValue has
            // ended it, this block is skipped for the root.
            if (inInline)
            {
                temp = recordDepths.B() - 1;
                if (temp >= 0)
                {
                    inlinePath.I(recordDepths.W(temp));
                    recordDepths.e(temp);
                }
            }
            // Cleared after every end tag, so it only reflects the most recent start tag.
            this.NamespacePrefix = "";
            this.TextOutput.I(0);
        }

        /// <summary>
        /// Character data for the open element is added to TextOutput as given, without the
        /// StringUtil.wO step of WriteEscapedText; name is not used.
        /// </summary>
        public void AppendText(String name, String text)
        {
            if (Error != null)
            {
                return;
            }
            this.TextOutput.PL(text);
        }

        /// <summary>
        /// These parse events have no effect on the collected values.
        /// </summary>
        public void OnComment(String comment)
        {
        }

        public void OnEntityReference(int target, String data)
        {
        }

        public void OnDocType(String name, String[] attributes)
        {
        }

        public void OnStartDocument(String data)
        {
        }

        public void OnEndDocument(String data)
        {
        }

        public void OnStartEntity(String entity)
        {
        }

        public void OnProcessingInstruction(String target, String data)
        {
        }

        public void OnNamespace(String uri)
        {
        }

        /// <summary>
        /// Writes to AlternateSink during a skip, otherwise to CurrentSink. When inactive, names
        /// are passed through StringUtil.wy; a name with "@" after position 0 is split and each
        /// part is converted separately, so "Line@id" becomes wy("Line") + "@" + wy("id").
        /// </summary>
        private void PutValue(String name, String value)
        {
            IPropertyMap sink = CurrentSink;
            if (InSkip)
            {
                sink = AlternateSink;
            }
            if (!IsActive())
            {
                if (name.IndexOf('@') > 0)
                {
                    String[] parts = StringUtil.kS(name, "@");
                    TextBuilder sbTemp = new TextBuilder();
                    for (int jj = 0; jj < parts.Length; jj++)
                    {
                        sbTemp.PL(StringUtil.wy(parts[jj]));
                        if (jj < parts.Length - 1)
                        {
                            sbTemp.PL("@");
                        }
                    }
                    name = sbTemp.ToString();
                }
                else
                {
                    name = StringUtil.wy(name);
                }
            }

            sink.AddValue(name, value);
        }

        // This function takes internal column names /Row/Element[n]@attr and converts them to /Row/Element@attr
        private void AddInlineValue(string path, string value)
        {
            // Only strip the index when it belongs to the first element after the root
            int idx = path.IndexOf('[', 1);
            // idx is the first '[' after position 0, idx2 the first later '/', and idx3 the first
            // '@'. The index is removed only when no slash comes before it.
            int idx2 = path.IndexOf('/', 1);
            int idx3 = path.IndexOf('@', 1);
            // "/Line[2]@id" gives idx 5, idx2 -1 and idx3 8, resulting in "/Line@id".
            // "/Line[2]/Amount" gives idx2 8, resulting in "/Line/Amount". "/Line[2]" becomes
            // "/Line".
            if (idx > 0 && (idx2 < 0 || idx < idx2))
            {
                if (idx3 > 0 && idx2 < 0)
                {
                    path = TextHelper.K(path, 0, idx) + TextHelper.t(path, idx3); // Element case: element[#]@attr
                }
                else
                {
                    path = TextHelper.K(path, 0, idx) + (idx2 > 0 ? TextHelper.t(path, idx2) : ""); // element[#] or element[#]/child@attr
                }
            }

            if (outputFormat.Equals(MirorelXmlBaseWriter.XmlFormat))
            {
                xmlBuilder.AddPath(path, value);
            }
            else if (outputFormat.Equals(MirorelXmlBaseWriter.JsonFormat))
            {
                jsonBuilder.AddXPathNode(path, value, JsonNode.String);
            }

            // When the element now closing is the inline root (matched by name path or sub-path)
            // and the value is text rather than an attribute, the whole serialized fragment is
            // stored under the inlinePaths column. The idx3 test keeps the root's own attributes
            // from ending the capture early.
            String s = CurrentName.ToString(), xc = CurrentSubPath.ToString();
            if (InRecord && (this.inlinePaths.ContainsKey(s) || this.inlinePaths.ContainsKey(xc)) && idx3 < 0)
            {
                if (outputFormat.Equals(MirorelXmlBaseWriter.XmlFormat))
                {
                    if (inlinePaths.ContainsKey(s))
                    {
                        this.PutValue((string)inlinePaths.a(s), xmlBuilder.ToString());
                    }
                    else
                    {
                        this.PutValue((string)inlinePaths.a(xc), xmlBuilder.ToString());
                    }
                }
                else if (outputFormat.Equals(MirorelXmlBaseWriter.JsonFormat))
                {
                    if (inlinePaths.ContainsKey(s))
                    {
                        this.PutValue((string)inlinePaths.a(s), jsonBuilder.ToString());
                    }
                    else
                    {
                        this.PutValue((string)inlinePaths.a(xc), jsonBuilder.ToString());
                    }
                }
                // Clearing inInline here also makes EndElement skip the inline stack pop for the
                // root.
                inInline = false;
            }
        }

    }

    /// <summary>
    /// Element tree node for XPathXmlBuilder: name, text, paired attribute name and value lists,
    /// and child nodes, serialized recursively by WriteTo.
    /// </summary>
    class XmlNode2
    {
        //The element name
        private string name;
        //The element text node
        private string text;
        private LineItemList attributeNames;
        private LineItemList attributeValues;
        private LineItemList children;

        /**
         * Creates an element with the given name and text value.
         *
         * @param name the element name
         * @param value the text of the element
         */
        public XmlNode2(string name, string value) : this(name, value, null, null)
        {
        }

        /**
         * Creates an element and optionally adds an attribute to it.
         *
         * @param name name of the element
         * @param value the text of the element, or the attribute value when an attribute is given
         * @param attribute the attribute of the node
         * @param childList the list of sub-elements to use
         */
        public XmlNode2(string name, string value, string attribute, LineItemList childList)
        {
            //Validate the element name
            SetName(name);
            if (attributeNames == null)
            {
                attributeNames = new LineItemList();
                attributeValues = new LineItemList();
            }
            //Check to see if there is an attribute
            if (!StringUtil.wG(attribute))
            {
                //The indexes of the name and value lists match up.
                attributeNames.Add(attribute);
                attributeValues.Add(value);
                this.SetText("");
            }
            else
            {//Add the node value to the element
                this.SetText(value);
            }
            //Create a list to hold elements if no list is given
            if (childList == null)
            {
                children = new LineItemList();
            }
            else
            {//If a list was given then use that for the elements list
                children = childList;
            }
        }

        /**
         * Gets the element name of this element.
         *
         * @return a <code>String</code> value with the element name
         */
        public string GetName()
        {
            return this.name;
        }

        /**
         * Sets the element name for this element.
         *
         * @param name is a valid element name.
         */
        public void SetName(string name)
        {
            if (StringUtil.wG(name))
            {
                throw new FileReadException("XmlNode Error", "You must specify an element name.");
            }
            else
            {
                this.name = name;
            }
        }

        /**
         * Gets the value of this element as a String
         *
         * @return the value of this element
         */
        public string GetText()
        {
            return this.text;
        }

        /// <summary>
        /// Empty text is returned as stored; other text goes through StringUtil.wK, which WriteTo
        /// also applies to attribute values.
        /// </summary>
        public string GetDisplayText()
        {
            if (StringUtil.wG(this.text))
            {
                return this.text;
            }
            else
            {
                return StringUtil.wK(this.text);
            }
        }

        /**
         * Sets the value for a node.
         *
         * @param value The value to add to an element
         */
        public void SetText(string value)
        {
            if (StringUtil.wG(value))
            {
                this.text = "";
            }
            else
            {
                this.text = value;
            }
        }

        /**
         * Gets the list of attribute names for this element node
         *
         * @return a list of attribute names
         */
        public LineItemList GetAttributeNames()
        {
            return this.attributeNames;
        }

        /**
         * Gets the list of sub-element nodes
         *
         * @return a list that holds XmlNode2 objects
         */
        public LineItemList GetChildren()
        {
            return this.children;
        }

        /**
         * Gets the i'th sub-element node of this element node.
         *
         * @param i index of the node to retrieve
         * @return the sub-element
         */
        public XmlNode2 GetChild(int i)
        {
            return (XmlNode2)children.t(i);
        }

        /**
         * Adds a sub-element node to this element node.
         *
         * @param child the node to add
         */
        public void AddChild(XmlNode2 child)
        {
            this.GetChildren().Add(child);
        }

        /**
         * Adds an attribute to the element
         *
         * @param attPath path/name for the attribute to add
         * @param attValue value for the attribute to add
         */
        public void AddAttribute(string attPath, string attValue)
        {
            // XPathXmlBuilder passes the parsed attribute name even when a path had none; this
            // guard drops those calls.
            if (!StringUtil.wG(attPath))
            {
                attributeNames.Add(attPath);
                attributeValues.Add(attValue);
            }
        }

        /**
         * Converts the element and all sub elements and attributes to an XML String
         *
         * @param indent a String with padding spaces for indents in the XML
         * @param res the data to append the outputted element to
         */
        public void WriteTo(string indent, TextBuilder res)
        {
            // A line break is written only when res already holds output, so a document does not
            // start with one. Example: root "A" with child "B" holding "x" becomes "<A>", "
            // <B>x</B>", "</A>" on three lines.
            if (res.K() > 0)
            {
                res.PL("\r\n");
            }
            //Append the top-level data from method call
            res.PL(indent).PL("<");
            // A node named "~empty~" is written without a name, as "<>" and "</>".
            if (!this.GetName().Equals("~empty~"))
            {
                res.PL(this.GetName());
            }
            //Append all of the attributes
            for (int ii = 0; ii < this.GetAttributeNames().U(); ii++)
            {
                string attribPath = (string)attributeNames.t(ii);
                string attribValue = (string)attributeValues.t(ii);
                if (!StringUtil.wG(attribValue))
                {
                    attribValue = StringUtil.wK(attribValue);
                }
                // Attributes are written in list order as name="value", with non-empty values
                // passed through StringUtil.wK first.
                res.PL(" ").PL(attribPath).PL("=");
                res.PL("\"").PL(attribValue).PL("\"");
            }

            //Close off the opening tag
            res.PL(">");
            //Append the sub-elements and/or node value
            if (this.GetChildren().U() > 0)
            {
                //Append the sub-elements
                for (int ii = 0; ii < this.GetChildren().U(); ii++)
                {
                    ((XmlNode2)this.GetChild(ii)).WriteTo(indent + "  ", res);
                }
                //Append the end closing tag portion
                res.PL("\r\n").PL(indent).PL("</");
                // An element with children closes on its own line at its indent; each child is
                // written two spaces further in.
                if (!this.GetName().Equals("~empty~"))
                {
                    res.PL(this.GetName());
                }
                res.PL(">");
            }
            else
            {
                //Append the node data
                res.PL(this.GetDisplayText());
                //Append the end closing tag portion
                res.PL("</");
                if (!this.GetName().Equals("~empty~"))
                {
                    res.PL(this.GetName());
                }
                res.PL(">");
            }
        }
    }

    /// <summary>
    /// Builds an element tree from path and value pairs given to AddPath and serializes it in
    /// ToString. current walks from a root to the target node during one AddPath call and is
    /// cleared afterwards, so every path is resolved from the roots.
    /// </summary>
    class XPathXmlBuilder
    {
        //Top-level elements
        private LineItemList roots;
        private XmlNode2 current;
        private bool includeDeclaration = true;
        /// <summary>
        /// Set through SetRowMode; it enables the special handling of "Row" children in AddPath.
        /// </summary>
        private bool rowMode = false;

        public XPathXmlBuilder()
        {
            roots = new LineItemList();
        }

        /**
         * Adds an element and value to the XML object.  Slashes '/' separate
         * subelements, attributes are added with '@' and repeated elements are
         * addressed with a zero based index, i.e. "Record/Data[2]@attr1".
         * Missing siblings in front of an indexed element are created empty.
         *
         * @param path a String path to the element or attribute
         * @param value the String value to set the element or attribute
         */
        public void AddPath(string path, string value)
        {
            try
            {
                string[] parts = StringUtil.S(path, false, '/');
                // Each part is split into a name, an optional [index] and an optional @attribute;
                // "Data[2]@attr1" gives "Data", 2 and "attr1". Parts equal to "" are skipped.
                for (int ii = 0; ii < parts.Length; ii++)
                {
                    String part = parts[ii];
                    if (!part.Equals(""))
                    {
                        String name = GetElementName(part);
                        int index = 0;
                        if (part.IndexOf('[') > -1)
                        {
                            index = GetIndex(part);
                        }
                        //Look for an attribute
                        string attribute = GetAttributeName(part);

                        //Check to see if the root element exists, if not create it
                        if (this.current == null)
                        {
                            // At root level an entry matches only if its name equals name and its
                            // position equals the index. In row mode, a root whose first child is
                            // "Row" also matches.
                            for (int jj = 0; jj < roots.U(); jj++)
                            {
                                XmlNode2 node = (XmlNode2)roots.t(jj);
                                if ((node.GetName().Equals(name) && index == jj) || (rowMode && node.GetChildren().U() > 0 && node.GetChild(0).GetName().Equals("Row")))
                                {
                                    this.current = node;
                                    break;
                                }
                            }
                            // Without row mode, empty roots named name are added until roots has
                            // index entries, so a new root lands at position index.
                            while (!rowMode && roots.U() < index)
                            {
                                roots.Add(new XmlNode2(name, ""));
                            }
                            // A new root takes value as its text, or as its attribute value when
                            // the part names an attribute.
                            if (this.current == null)
                            {
                                // The current element isn't on the stack, so create and add it
                                this.current = new XmlNode2(name, value, attribute, null);
                                roots.Add(this.current);
                            }
                            else if (!StringUtil.wG(attribute))
                            {
                                this.current.AddAttribute(attribute, value);
                            }
                            else if (rowMode && index > 0 && this.current.GetChild(0).GetName().Equals("Row"))
                            {
                                // In row mode, an indexed part under a root that already holds
                                // "Row" children adds another "Row", and the walk continues inside
                                // it.
                                XmlNode2 row = new XmlNode2("Row", value, attribute, null);
                                this.current.AddChild(row);
                                this.current = row;
                            }
                        }
                        else
                        {
                            // See if the element already exists
                            bool bFound = false;
                            // iSave counts same-named children up to the index, and iSaveLocal
                            // keeps the position of the last one counted. For children B, C, B and
                            // index 1 the result is iSave 1 and iSaveLocal 2.
                            int iSave = -1;
                            int iSaveLocal = -1;
                            for (int jj = 0; (iSave < index) && (jj < this.current.GetChildren().U()); jj++)
                            {
                                XmlNode2 node = this.current.GetChild(jj);
                                if (node.GetName().Equals(name))
                                {
                                    bFound = true;
                                    iSave++;
                                    iSaveLocal = jj;
                                }
                            }
                            if (!bFound)
                            {
                                // Row mode: when a "Row" part's index equals the root count, the
                                // text of each root named like current becomes a new "Row" under
                                // the first root, followed by roots.a(1).
                                if (rowMode && roots.U() == index && name.Equals("Row"))
                                {
                                    // Move the matching top-level elements under the first one as rows
                                    for (int jj = 0; jj < roots.U(); jj++)
                                    {
                                        XmlNode2 root = (XmlNode2)roots.t(jj);
                                        if (root.GetName().Equals(this.current.GetName()))
                                        {
                                            XmlNode2 row = new XmlNode2("Row", root.GetText());
                                            ((XmlNode2)roots.t(0)).AddChild(row);
                                            iSave++;
                                        }
                                    }
                                    roots.a(1);
                                }
                                //Create the missing siblings in front of the element
                                while (iSave < index - 1)
                                {
                                    this.current.AddChild(new XmlNode2(name, ""));
                                    iSave++;
                                }
                                XmlNode2 added = new XmlNode2(name, StringUtil.wG(attribute) ? value : "", null, null);
                                added.AddAttribute(attribute, !StringUtil.wG(attribute) ? value : "");
                                this.current.AddChild(added);
                                this.current = added;
                            }
                            else if (iSave == index)
                            {
                                // The addressed occurrence exists: current moves into it, and only
                                // the last part sets its text or adds the attribute.
                                this.current = this.current.GetChild(iSaveLocal);
                                //Check whether it's the last part of the xpath string
                                if (parts.Length == ii + 1)
                                {
                                    if (!StringUtil.wG(attribute))
                                    {//Add the attribute and value
                                        this.current.AddAttribute(attribute, value);
                                    }
                                    else
                                    {//Add the node value
                                        this.current.SetText(value);
                                    }
                                }
                            }
                            else if (iSave < index)
                            {
                                // Fewer occurrences than the index: apart from the row-mode cases,
                                // the missing ones are created. Two existing B children (iSave 1)
                                // with index 3 add one empty B and then the target B.
                                if (rowMode && name.Equals("Row"))
                                {
                                    XmlNode2 row = new XmlNode2(name, value, attribute, null);
                                    this.current.AddChild(row);
                                    if (parts.Length != ii + 1)
                                    {
                                        this.current = row;
                                    }
                                }
                                else if (rowMode && index > 0 && current.GetChild(0).GetChildren().U() > 0 && current.GetChild(0).GetChild(0).GetName().Equals("Row"))
                                {
                                    current = current.GetChild(iSaveLocal);
                                    XmlNode2 row = new XmlNode2("Row", value, attribute, null);
                                    current.AddChild(row);
                                    current = row;
                                }
                                else
                                {
                                    // Create a sequence of elements with no attributes
                                    while (iSave < index - 1)
                                    {
                                        this.current.AddChild(new XmlNode2(name, ""));
                                        iSave++;
                                    }
                                    XmlNode2 added = new XmlNode2(name, value, attribute, null);
                                    this.current.AddChild(added);
                                    this.current = added;
                                }
                            }
                            else
                            {
                                throw new FileReadException("Invalid Xpath", "XPath index is invalid.  You have skipped a repeated element.");
                            }
                        }
                    }
                }
                //Re-set the reference to the root element so xpaths don't remain in relative
                //positions based on the last call
                this.current = null;
            }
            catch (FileReadException ex)
            {
                // Path errors reach callers as QbxmlException carrying the text of ex.J().
                throw new QbxmlException("Error adding XPath: " + ex.J());
            }
        }

        /**
         * Returns the index for any given xpath predicate
         *
         * @param xpath The predicate to evaluate and extract the index from
         * @return the integer index
         */
        private int GetIndex(string xpath)
        {
            // Without both brackets the index text defaults to "0". The text between them must be
            // accepted by StringUtil.wI, otherwise the exception message includes the whole part.
            int b = xpath.IndexOf('[');
            int c = xpath.IndexOf(']');
            int d;
            string e = "0";
            if (b >= 0 && c >= 0)
            {
                e = TextHelper.K(xpath, b + 1, c);
            }
            try
            {
                d = StringUtil.wI(e);
            }
            catch (Exception)
            {
                throw new FileReadException("MIRORELXmlWriter Error", "Illegal XPath, predicate only supports indicies. XPath=" + xpath);
            }
            return d;
        }

        private string GetElementName(string part)
        {
            int b = part.IndexOf('[');
            string st;
            if (b >= 0) {
                st = TextHelper.K(part, 0, b);
            }
            else if (part.IndexOf('@') >= 0) {
                int tempInt = part.IndexOf('@');
                st = TextHelper.K(part, 0, tempInt);
            }
            else {
                st = part;
            }
            return st;
        }

        public void SetDeclaration(bool value)
        {
            this.includeDeclaration = value;
        }

        public void SetRowMode(bool value)
        {
            this.rowMode = value;
        }

        /// <summary>
        /// Everything after the first '@' is the attribute name; a part without '@' gives "", which
        /// AddPath treats as no attribute.
        /// </summary>
        private string GetAttributeName(string part)
        {
            int b = part.IndexOf('@');
            string s;
            if (b == -1) {
                s = "";
            }
            else {
                s = TextHelper.t(part, b + 1);
            }
            return s;
        }

        /**
         * Returns the XML String created by setting the hierarchical data
         * of elements and attributes.
         *
         * @return String the XML object
         */
        public override string ToString()
        {
            // Roots are written one after another, separated by line breaks. The inline writer
            // turns the declaration off so each stored fragment starts with its root element.
            TextBuilder res = new TextBuilder();
            if (this.includeDeclaration)
            {
                res.PL("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            }
            for (int ii = 0; ii < roots.U(); ii++)
            {
                ((XmlNode2)roots.t(ii)).WriteTo("", res);
            }
            return res.ToString();
        }
    }
}
