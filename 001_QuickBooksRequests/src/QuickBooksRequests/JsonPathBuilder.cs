/*
 * Builds a forest of JsonNode trees from path and value pairs, then prints them as JSON. Each
 * AddXPathNode call rewrites a "$"-prefixed dotted path into slash form, optionally passes it
 * through the "Row" rewrites, and walks its segments from a root matched by name, creating or
 * retyping nodes through the cursor field current, which is reset to null once a path is
 * processed. Bracketed indices turn nodes into arrays through AddArrayPath, which pads missing
 * slots with placeholder nodes. ToString writes every root in order using the indent setting.
 */
using System;

namespace QuickBooksRequests {
    internal class JsonPathBuilder {
        /// <summary>
        /// When true, AddXPathNode rewrites "/Row[" and then "/Row" with StringUtil.D before the
        /// path is split.
        /// </summary>
        protected bool rowPaths = false;
        protected bool indent = true;

        private LineItemList roots;
        private string currentPath = "";

        /// <summary>
        /// Walking cursor for the path being added: null at the start of a path so the first
        /// segment is looked up among roots, then moved one node down per segment.
        /// </summary>
        private JsonNode current;

        protected TextBuilder buffer = new TextBuilder(1024);

        protected FieldSet<int> indexStack = new FieldSet<int>();

        public JsonPathBuilder() {
            roots = new LineItemList();
        }

        public void SetRowPaths(bool outputRelativeXPath) {
            rowPaths = outputRelativeXPath;
        }

        public void SetIndent(bool outputPretty) {
            indent = outputPretty;
        }

        /// <summary>
        /// Adds a value with the Unspecified value type; see AddXPathNode.
        /// </summary>
        public void AddXPath(string xpath, string value) {
            this.AddXPathNode(xpath, value, JsonNode.Unspecified);
        }

        public void AddXPathNode(string xpath, string value, int valueType) {
            try {
                xpath = NormalizePath(xpath);
                if ( rowPaths ) {
                    xpath = StringUtil.D(xpath, "/Row[", "[");
                    xpath = StringUtil.D(xpath, "/Row", "[0]");
                }

                // Empty segments from StringUtil.S are skipped, so the walk only sees named steps.
                string[] segments = StringUtil.S(xpath, false, '/');
                for (int i = 0; i < segments.Length; i++ ) {
                    string segment = segments[i];
                    if ( segment.Equals("") ) {
                        continue;
                    }
                    // isLast uses the raw segment position, so if the final segment is empty no
                    // processed segment counts as last and the value is not stored.
                    bool isLast = i == segments.Length - 1;
                    string name = GetBaseName(segment);
                    int[] indices = new int[]{-1};
                    // Only a '[' after the first character is parsed as an index list; otherwise
                    // indices stays {-1}, meaning no index.
                    if ( segment.IndexOf('[') > 0 ) {
                        indices = ParseIndices(segment);
                    }
                    // Type by position: indexed segments become Array, the last unindexed segment
                    // an Element, and every other segment an Object.
                    int nodeType = JsonNode.Object;

                    if ( indices[0] >= 0 ) {
                        nodeType = JsonNode.Array;
                    } else if ( isLast ) {
                        nodeType = JsonNode.Element;
                    }

                    string nodeValue = "";
                    if ( isLast ) {
                        // A value that starts with '[' or '{' after trimming is stored trimmed;
                        // other values keep their whitespace.
                        if ( !StringUtil.wG(value) && (value.Trim()[0] == '[' || value.Trim()[0] == '{') ) {
                            nodeValue = value.Trim();
                        } else {
                            nodeValue = value;
                        }
                    }

                    if ( this.current == null) {
                        // First segment: reuse the first root with the same name, otherwise create
                        // a new root, so distinct first segments produce separate top-level
                        // outputs.
                        foreach ( object root in this.roots ) {
                            if ( ((JsonNode) root).GetName().Equals(name) ) {
                                this.current = (JsonNode) root;
                                break;
                            }
                        }
                        if ( this.current == null) {
                            this.current = new JsonNode(nodeType, name, "");
                            this.roots.Add(this.current);
                        }
                        if ( indices[0] >= 0 ) {
                            // Array Pred XNode.
                            this.current.SetNodeType(JsonNode.Array);
                            this.AddArrayPath(indices, isLast, nodeType, nodeValue, valueType);
                        } else if ( isLast ) {
                            // Terminal XNode.
                            if ( this.current.GetChildren().U() == 0 ) {
                                // Reached only when the root has no children yet; a root already
                                // holding children keeps its type and value.
                                this.current.SetNodeType(nodeType);
                                this.current.SetValue(nodeValue);
                            }
                        } else {
                            // Object XNode.
                            this.current.SetNodeType(JsonNode.Object);
                        }
                    } else {
                        bool found = false;
                        int foundIndex = -1;
                        // The loop stops at the first match, so duplicate names resolve to the
                        // earliest child.
                        for ( int index = 0; !found && index < this.current.GetChildren().U(); index++ ) {
                            if ( this.current.GetChild(index).GetName().Equals(name) ) {
                                found = true;
                                foundIndex = index;
                            }
                        }
                        if ( !found ) {
                            if ( nodeType == JsonNode.Array ) {
                                JsonNode newNode = new JsonNode(JsonNode.Array, name, "");
                                this.current.AddChild(newNode);
                                this.current = newNode;
                                this.AddArrayPath(indices, isLast, nodeType, nodeValue, valueType);
                            } else {
                                // A new non-array node gets the value and value type only as the
                                // last segment; intermediate Object nodes start with an empty
                                // value.
                                JsonNode newNode = new JsonNode(nodeType, name, isLast ? nodeValue : "", isLast ? valueType : JsonNode.Unspecified);
                                this.current.AddChild(newNode);
                                this.current = newNode;
                            }
                        } else if ( indices[0] >= 0 ) {
                            this.current = this.current.GetChild(foundIndex);
                            this.AddArrayPath(indices, isLast, nodeType, nodeValue, valueType);
                        } else {
                            this.current = this.current.GetChild(foundIndex);
                            // As in the root case, a terminal value is applied to an existing node
                            // only when it has no children.
                            if ( isLast && this.current.GetChildren().U() == 0 ) {
                                this.current.SetNodeType(nodeType);
                                this.current.SetValue(nodeValue);
                            }
                        }
                    }
                }
                // Resets the cursor so the next path starts again from roots.
                this.current = null;
            } catch (FileReadException ex) {
                // Any FileReadException raised while parsing or updating nodes is rethrown as
                // QbxmlException with the message prefixed.
                throw new QbxmlException("Error adding XPath: " + ex.J());
            }
        }

        /// <summary>
        /// Converts a "$"-rooted dotted path into slash-separated segments; any other path is
        /// returned unchanged. Outside single quotes '.' becomes a separator, a '[' that opens a
        /// quoted name becomes a separator, quotes are dropped, the ']' after a closing quote is
        /// dropped, and numeric brackets are kept. For example, the characters .a['b.c'][2] yield
        /// the segments a and b.c[2].
        /// </summary>
        private string NormalizePath(string xpath) {
            if ( xpath.IndexOf('$') == 0 ) {
                xpath = TextHelper.t(xpath, 1);
                TextBuilder strBuff = new TextBuilder("/");
                bool inQuotes = false;
                char lastChar = '/';
                for ( int j = 0; j < xpath.Length; j++ ) {
                    if ( xpath[j] == '.' ) {
                        if ( inQuotes ) {
                            strBuff.PL(".");
                        } else {
                            if ( strBuff.Q(strBuff.K() - 1) != '/' ) {
                                strBuff.PL("/");
                            }
                        }
                    } else if (xpath[j] == '[') {
                        if ( xpath[j + 1] != '\'' ) {
                            strBuff.PL("[");
                        } else {
                            if ( strBuff.Q(strBuff.K() - 1) != '/' ) {
                                strBuff.PL("/");
                            }
                        }
                    } else if (xpath[j] == '\'') {
                        // Quote characters only toggle inQuotes and are never copied, so dots
                        // inside quotes stay part of the name.
                        if ( inQuotes ) {
                            inQuotes = false;
                        } else {
                            inQuotes = true;
                        }
                    } else if (xpath[j] == ']') {
                        // A ']' right after a quote ends a quoted name and is dropped; any other
                        // ']' closes an index and is kept.
                        if ( lastChar != '\'') {
                            strBuff.PL(']');
                        }
                    } else {
                        strBuff.PL(xpath[j]);
                    }
                    lastChar = xpath[j];
                }
                return strBuff.ToString();
            } else {
                return xpath;
            }
        }

        /// <summary>
        /// Appends count minus node.GetChildren().U() placeholders, none if that difference is zero
        /// or negative, each with an empty name, null value and the Null value type.
        /// </summary>
        private void PadChildren(JsonNode node, int count, int nodeType) {
            for ( int size = node.GetChildren().U(); size < count; size++) {
                JsonNode xpathNode = new JsonNode(nodeType, "", null, JsonNode.Null);
                node.AddChild(xpathNode);
            }
        }

        /// <summary>
        /// Descends this.current through one array level per entry in indices, creating or retyping
        /// nodes on the way, and leaves current on the addressed slot. A node that is not yet an
        /// Array first has its existing content rebuilt as an unnamed first child, so earlier data
        /// becomes slot 0.
        /// </summary>
        private void AddArrayPath(int[] indices, bool isLast, int nodeType, string value, int valueType) {
            JsonNode xpathNode = null;
            if ( this.current.GetNodeType() != JsonNode.Array ) {
                if ( this.current.GetNodeType() == JsonNode.Element ) {
                    xpathNode = new JsonNode(JsonNode.Element, "", this.current.GetValue(), this.current.GetValueType());
                } else {
                    xpathNode = new JsonNode(JsonNode.Object, "", "", JsonNode.Unspecified, this.current.GetChildren());
                }
                this.current.SetNodeType(JsonNode.Array);
                this.current.ClearChildren();
                this.current.AddChild(xpathNode);
                xpathNode = null;
            }
            for ( int i = 0; i < indices.Length; i++) {
                if ( isLast ) {
                    // Padding uses the leaf type on the last index (Element for a terminal
                    // segment, Object otherwise) and nodeType for outer levels, which is always
                    // Array here because every caller passes an indexed segment.
                    this.PadChildren(this.current, indices[i], i == indices.Length - 1 ? JsonNode.Element : nodeType);
                } else {
                    this.PadChildren(this.current, indices[i], i == indices.Length - 1 ? JsonNode.Object : nodeType);
                }
                // After padding, an index equal to GetChildren().U() appends a new slot; otherwise
                // the existing child at that index is reused. For example, index 2 on a node with
                // no children gets two placeholders, then the value as a third child.
                if ( indices[i] == this.current.GetChildren().U() ) {
                    if ( i == indices.Length - 1 ) {
                        if ( isLast ) {
                            // A terminal slot is created only when value is non-null or the value
                            // type is Null; otherwise nothing is appended and current stays on the
                            // array.
                            if ( value != null || valueType == JsonNode.Null ) {
                                xpathNode = new JsonNode(JsonNode.Element, "", value, valueType);
                            }
                        } else {
                            xpathNode = new JsonNode(JsonNode.Object, "", "");
                        }
                    } else {
                        xpathNode = new JsonNode(nodeType, "", "");
                    }
                    if ( xpathNode != null ) {
                        this.current.AddChild(xpathNode);
                        this.current = xpathNode;
                    }
                } else {
                    // Existing slot: descend and retype it, as an Element with the value only if
                    // it has no children, an Object for a non-terminal last index, or an Array for
                    // an outer index.
                    this.current = this.current.GetChild(indices[i]);
                    if ( i == indices.Length - 1 ) {
                        if ( isLast ) {
                            if ( this.current.GetChildren().U() == 0 ) {
                                this.current.SetNodeType(JsonNode.Element);
                                this.current.SetValue(value);
                                this.current.SetValueType(valueType);
                            }
                        } else {
                            this.current.SetNodeType(JsonNode.Object);
                        }
                    } else {
                        this.current.SetNodeType(JsonNode.Array);
                    }
                }
            }
        }

        /// <summary>
        /// Each piece returned by StringUtil.S contributes the text after its '[' converted with
        /// StringUtil.wI; any exception while doing so becomes a FileReadException naming the
        /// segment.
        /// </summary>
        private Int32[] ParseIndices(string segment) {
            int[] indices;
            // Without a ']' after position 0 the segment has no index and {-1} is returned.
            if( segment.IndexOf(']') > 0 ) {
                string[] preds = StringUtil.S(segment, true, ']');
                indices = new int[preds.Length];
                for ( int i = 0; i < preds.Length; i++) {
                    try {
                        int leftBracePos = preds[i].IndexOf('[');
                        indices[i] = StringUtil.wI(preds[i].Substring(leftBracePos + 1));
                    } catch (Exception) {
                        throw new FileReadException("JsonWriter Error", "Illegal XPath, predicate only supports indicies. XPath=" + segment);
                    }
                }
            } else {
                indices = new int[]{-1};
            }
            return indices;
        }

        /// <summary>
        /// Name part of a segment, used to match nodes by name so a[1] and a[2] address the same
        /// node; a segment without '[' is returned unchanged.
        /// </summary>
        private string GetBaseName(string segment) {
            int indexOf = segment.IndexOf('[');
            if ( indexOf >= 0 ) {
                return TextHelper.K(segment, 0, indexOf);
            }
            return segment;
        }

        /// <summary>
        /// Writes every root in order into one buffer with the indent setting; a combined result of
        /// exactly "[]" or "{}" is returned as an empty string.
        /// </summary>
        public override string ToString() {
            TextBuilder printWriter = new TextBuilder();
            for ( int i = 0; i < this.roots.U(); i++) {
                ((JsonNode) this.roots.t(i)).WriteTo("", printWriter, indent);
            }
            string printString = printWriter.ToString();
            return (printString.Equals("[]") || printString.Equals("{}")) ? "" : printString;
        }
    }
}
