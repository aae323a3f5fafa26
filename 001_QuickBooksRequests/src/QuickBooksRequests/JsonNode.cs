using System;

namespace QuickBooksRequests {
    /// <summary>
    /// Node types (Element, Object, Array) and value types (Unspecified to Null) are separate
    /// numberings that reuse 0 to 4. TypeCount and ValueTypeCount are exclusive upper bounds
    /// checked by the setters.
    /// </summary>
    internal class JsonNode {
        public static int Element = 0;
        public static int Object = 1;
        public static int Array = 2;
        public static int TypeCount = 3;
        public static int Unspecified = 0;
        public static int String = 1;
        public static int Number = 2;
        public static int Boolean = 3;
        public static int Null = 4;
        public static int ValueTypeCount = 5;
        private int nodeType;
        private string nodeName;
        private string nodeData;
        private int nodeDataType;
        private LineItemList children;

        /**
        * Constructs a new instance of JsonNode.
        *
        */
        public JsonNode() : this(Element, null, null, Unspecified, null) {
        }

        /**
         * Constructs a new instance of JsonNode.
         *
         * @param nodeType | The type of node
         * @param nodeName | Name for this node.
         * @param nodeData | Data for this node.
         *
         */
        public JsonNode(int nodeType, string nodeName, string nodeData) : this(nodeType, nodeName, nodeData, Unspecified, null) {
        }

        /**
         * Constructs a new instance of JsonNode.
         *
         * @param nodeType | The type of node
         * @param nodeName | Name for this node.
         * @param nodeData | Data for this node.
         * @param nodeDataType | The type of data for this node.
         *
         */
        public JsonNode(int nodeType, string nodeName, string nodeData, int nodeDataType) : this(nodeType, nodeName, nodeData, nodeDataType, null) {
        }

        /**
         * Constructs a new instance of JsonNode.
         *
         * @param nodeType | The type of node
         * @param nodeName | Name for this node.
         * @param nodeData | Data for this node.
         * @param nodeDataType | The type of data for this node.
         * @param nodeContainer | Any child nodes this node contains. All child nodes should be of type JsonNode.
         *
         */
        public JsonNode(int nodeType, string nodeName, string nodeData, int nodeDataType, LineItemList nodeContainer) {
            this.SetNodeType(nodeType);
            this.SetName(nodeName);
            this.SetValue(nodeData);
            this.SetValueType(nodeDataType);
            // The list is created on every construction, so children is never null.
            this.children = new LineItemList();

            if ( nodeContainer != null ) {
                for ( int i = 0; i < nodeContainer.U(); i++) {
                    // Children are deep-copied, so later changes to nodeContainer do not reach
                    // this node. Every entry must be a JsonNode, or the cast throws.
                    JsonNode childNode = this.recursiveChildCopy((JsonNode) nodeContainer.t(i));
                    this.children.Add(childNode);
                }
            }
        }

        /**
         * recursiveChildCopy
         *
         * @param parentNode | The node to be copied.
         *
         * @return The node with all children copied.
         *
         */
        private JsonNode recursiveChildCopy(JsonNode parentNode) {
            // The copy is built without a container, then filled depth-first through AddChild.
            JsonNode copyNode = new JsonNode(parentNode.GetNodeType(), parentNode.GetName(), parentNode.GetValue(), parentNode.GetValueType());
            for ( int i = 0; i < parentNode.GetChildren().U(); i++) {
                copyNode.AddChild(this.recursiveChildCopy(parentNode.GetChild(i)));
            }
            return copyNode;
        }

        /**
         * @return Returns the type of this node.
         *
         */
        public int GetNodeType() {
            return this.nodeType;
        }

        /**
         * @param nodeType The type of this node.
         */
        public void SetNodeType(int nodeType) {
            // An out-of-range type throws FileReadException, and the constructor aborts before any
            // other field is set.
            if ( nodeType < 0 || nodeType >= TypeCount ) {
                throw new FileReadException("JsonElement Error", "Invalid JsonElement node type.");
            }
            this.nodeType = nodeType;
        }

        /**
         * @return Returns the name for this node.
         *
         */
        public string GetName() {
            return this.nodeName;
        }

        /**
         * @param deNodeName The name for this node.
         */
        public void SetName(string deNodeName) {
            if ( StringUtil.wG(deNodeName) ) {
                this.nodeName = "";
            } else{
                this.nodeName = deNodeName;
            }
        }

        /**
         * @return Returns the node data.
         *
         */
        public string GetValue() {
            return this.nodeData;
        }

        public string GetFormattedValue() {
            // Don't mind this. It's just formatting data.
            if ( this.nodeDataType == Null && this.nodeData == null ) {
                return "null";
            } else if ( (this.nodeDataType == String || this.nodeType == Element)
                    && "".Equals(this.nodeData) ) {
                return "\"\"";
            } else if ( this.nodeDataType == String && !StringUtil.wG(this.nodeData) ) {
                return StringUtil.wL(this.nodeData);
            } else {
                return this.nodeData;
            }
        }

        /**
         * @param nodeData | The data for this node.
         */
        public void SetValue(string nodeData) {
            this.nodeData = nodeData;
        }

        /**
         * @return Returns the type of data this node contains.
         *
         */
        public int GetValueType() {
            return this.nodeDataType;
        }

        /**
         * @param nodeDataType The type of data for this node.
         */
        public void SetValueType(int nodeDataType) {
            if ( nodeDataType < 0 || nodeDataType >= ValueTypeCount ) {
                throw new FileReadException("JsonElement Error", "Invalid JsonElement value type.");
            }
            this.nodeDataType = nodeDataType;
        }

        /**
         * GetChildren
         *
         * @return Returns the children of this node.
         *
         */
        public LineItemList GetChildren() {
            return this.children;
        }

        /**
         * @param index Index of node to retrieve.
         *
         * @return Specific child node.
         */
        public JsonNode GetChild(int index) {
            return (JsonNode) this.children.t(index);
        }

        /**
         * @param childNode The node to be added to the child container.
         */
        public void AddChild(JsonNode childNode) {
            this.GetChildren().Add(childNode);
        }

        /**
         * ClearChildren
         */
        public void ClearChildren() {
            this.GetChildren().Clear();
        }

        public void WriteTo(string tabs, TextBuilder printWriter, bool pretty) {
            bool dataAsChildren = this.GetChildren().U() > 0;
            string newLine = pretty ? "\r\n" : "";
            // The line break and key are skipped while K() is zero, so the first node written
            // starts the output bare.
            if ( printWriter.K() > 0 ) {
                printWriter.PL(newLine);
            }
            // An Element whose name makes StringUtil.wG true is written as a bare value, such as
            // an array item, with no key and no braces.
            if ( this.GetNodeType() == Element && StringUtil.wG(this.GetName()) ) {
                printWriter.PL(tabs);
                printWriter.PL(this.GetFormattedValue());
                return;
            } else {
                if ( printWriter.K() > 0 ) {
                    // Unnamed Object and Array nodes get no key, only indentation, so they can sit
                    // inside an array. Other nodes always get a key, even an empty one.
                    if ( (this.GetNodeType() != Object && this.GetNodeType() != Array) || this.GetName().Length != 0 ) {
                        printWriter.PL(tabs).PL("\"");

                        // The name "~empty~" produces an empty key, written as "":.
                        if ( !this.GetName().Equals("~empty~") ) {
                            printWriter.PL(this.GetName());
                        }
                        printWriter.PL("\":");
                        if ( pretty ) {
                            printWriter.PL(" ");
                        }
                    } else {
                        printWriter.PL(tabs);
                    }
                }
                if ( this.GetNodeType() == Array ) {
                    printWriter.PL("[");
                } else {
                    // An Object whose value already starts with "{" and ends with its last "}"
                    // (e.g. "{\"a\":1}") is written as is, without added braces. This test must
                    // stay identical to the one at the closing brace, or the braces will not
                    // balance.
                    if ( dataAsChildren || (this.GetNodeType() == Object && (StringUtil.wG(this.GetValue()) || !this.GetValue().StartsWith("{") || this.GetValue().LastIndexOf('}') != this.GetValue().Length - 1)) ) {
                        printWriter.PL("{");
                    }
                }
                // Children take precedence. When there are any, nodeData is never written.
                if ( !dataAsChildren ) {
                    // An Element always writes its value. An Object or Array writes its value only
                    // when it is not null.
                    if ( this.GetNodeType() == Element || this.nodeData != null ) {
                        printWriter.PL(this.GetFormattedValue());
                    }
                    if ( this.GetNodeType() == Array ) {
                        printWriter.PL("]");
                    } else {
                        if ( this.GetNodeType() == Object && (StringUtil.wG(this.GetValue()) || !this.GetValue().StartsWith("{") || this.GetValue().LastIndexOf('}') != this.GetValue().Length - 1) ) {
                            printWriter.PL("}");
                        }
                    }
                    return;
                }
            }
            for ( int i = 0; i < this.GetChildren().U(); i++) {
                // Each comma goes before every child except the first, so no trailing comma is
                // written.
                if ( i > 0 ) {
                    printWriter.PL(",");
                }
                if ( !pretty ) {
                    GetChild(i).WriteTo("", printWriter, pretty);
                } else {
                    // Pretty output indents each nesting level by two more spaces.
                    GetChild(i).WriteTo(tabs + "  ", printWriter, pretty);
                }
            }
            if ( this.GetNodeType() == Array ) {
                printWriter.PL(newLine).PL(tabs).PL("]");
            } else {
                // An Element with children was opened with "{" above, so it has to be closed here
                // as well.
                if ( this.GetNodeType() == Object || dataAsChildren ) {
                    printWriter.PL(newLine).PL(tabs).PL("}");
                }
            }
        }
    }
}
