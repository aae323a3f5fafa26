/*
 * Represents one node of a JSON tree: a name, a string payload, an integer type code and a list of
 * child elements, and writes itself and its descendants as JSON text. WriteTo picks opening and
 * closing brackets from the type code, whether children exist and whether the first child is named
 * "Row", then recurses into each child with deeper indentation when pretty output is asked for.
 * Names that StringUtil.wG accepts are tolerated only while an element is being constructed;
 * afterwards SetName rejects them.
 */
using System;

namespace QuickBooksRequests {
    internal class JsonElement {
        /// <summary>
        /// Type codes 0 through 5; SetElementType rejects any integer outside that range.
        /// </summary>
        public static int Undefined = 0;
        public static int String = 1;
        public static int Number = 2;
        public static int Null = 3;
        public static int Object = 4;
        public static int Array = 5;
        private string name;
        private string data;
        private int type;
        /// <summary>
        /// Never null once a constructor has finished: it holds either the list passed in or a new
        /// LineItemList.
        /// </summary>
        private LineItemList children;

        /**
        * Constructs a new instance of JsonElement.
        *
        */
        public JsonElement() : this(null, null, Null, null) {
            // Intentionally not doing anything, so that this is a blank JsonElement!
        }

        /**
         * Constructs a new instance of JsonElement.
         *
         * @param name | Name for this element.
         * @param data | Data for this element.
         * @param type | Type of element.
         * @param elementContainer | Any child elements this element contains. All child elements should be of type JsonElement.
         *
         */
        public JsonElement(string name, string data, int type, LineItemList elementContainer) {
            // SetName runs before children is assigned, so its guard cannot fire here; the name
            // check against a supplied child list happens below instead.
            SetName(name);
            SetValue(data);
            SetElementType(type);
            if ( elementContainer == null ) {
                this.children = new LineItemList();
            } else {
                // An element whose name StringUtil.wG accepts may take a child list only when
                // elementContainer.U() is not positive; the test uses the argument, not the stored
                // name.
                if ( StringUtil.wG(name) && elementContainer.U() > 0 ) {
                    throw new FileReadException("JsonElement Error", "You must specify an element name.");
                }

                this.children = elementContainer;
            }
        }

        /**
         * @return Returns the name for this element.
         *
         */
        public string GetName() {
            return this.name;
        }

        /**
         * @param name The name for this element.
         */
        public void SetName(string name) {
            // Outside the constructor children is always set, so any later call with a name that
            // StringUtil.wG accepts throws FileReadException instead of storing it.
            if ( this.children != null && StringUtil.wG(name) ) {
                throw new FileReadException("JsonElement Error", "You must specify an element name.");
            }
            if ( StringUtil.wG(name) ) {
                // Only reachable during construction; such a name is stored as "" rather than as
                // given.
                this.name = "";
            } else {
                this.name = name;
            }
        }

        /**
         * @return Returns the element data.
         *
         */
        public string GetValue() {
            return this.data;
        }

        /// <summary>
        /// Undefined payloads for which StringUtil.wG is false go through StringUtil.wL; an
        /// Undefined or Null payload equal to "" becomes the two characters ""; anything else,
        /// including Number, Object and Array payloads, is returned unchanged.
        /// </summary>
        public string GetFormattedValue() {
            // Don't mind this. It's just formatting data.
            if ( this.type == Undefined && !StringUtil.wG(this.data) ) {
                return StringUtil.wL(this.data);
            } else if ( (this.type == Undefined || this.type == Null)
                    && "".Equals(this.data) ) {
                return "\"\"";
            } else {
                return this.data;
            }
        }

        /**
         * @param data | The data for this element.
         */
        public void SetValue(string data) {
            this.data = data;
        }

        /**
         * @return Returns the type for this element.
         *
         */
        public int GetElementType() {
            return this.type;
        }

        /**
         * @param type The type for this element.
         */
        public void SetElementType(int type) {
            // Accepts only 0 to 5, Undefined through Array; an out-of-range code throws and leaves
            // the current type unchanged.
            if ( type < 0 || type > 5 ) {
                throw new FileReadException("JsonElement Error", "Invalid JsonElement type.");
            }
            this.type = type;
        }

        /**
         * GetChildren
         *
         * @return Returns the children of this element.
         *
         */
        public LineItemList GetChildren() {
            return this.children;
        }

        /**
         * @param index Index of element to retrieve.
         *
         * @return Specific child element.
         *
         */
        public JsonElement GetChild(int index) {
            return (JsonElement) this.children.t(index);
        }

        /// <summary>
        /// Appends this element and all descendants to printWriter. tabs is the indentation for
        /// this level; children get tabs plus two spaces when pretty is true, or "" otherwise. When
        /// printWriter.K() is positive a line break (pretty only) comes first and named non-"Row"
        /// elements write their key; when it is not, no key is written, so a top-level element
        /// starts with its bracket.
        /// </summary>
        public void WriteTo(string tabs, TextBuilder printWriter, bool pretty) {
            bool dataAsChildren = this.GetChildren().U() > 0;
            string newLine = pretty ? "\r\n" : "";
            if ( printWriter.K() > 0 ) {
                printWriter.PL(newLine);
            }
            // An unnamed childless element is written as its raw value after the indentation,
            // wrapped in double quotes only for Undefined, and the method returns without any
            // bracket.
            if ( !dataAsChildren && StringUtil.wG(this.GetName()) ) {
                printWriter.PL(tabs);
                if ( this.GetElementType() == JsonElement.Undefined ) {
                    printWriter.PL("\"");
                }
                printWriter.PL(this.GetValue());
                if ( this.GetElementType() == JsonElement.Undefined ) {
                    printWriter.PL("\"");
                }
                return;
            }
            else if ( this.GetName().Equals("Row") ) {
                    if ( dataAsChildren && this.GetChild(0).GetName().Equals("Row") ) {
                        printWriter.PL(tabs).PL("[");
                    } else {
                        if ( this.GetElementType() == JsonElement.Object ) {
                            printWriter.PL(tabs).PL("{");
                        } else {
                            if ( pretty ) {
                                tabs = TextHelper.t(tabs, 2);
                                printWriter.I(printWriter.K() - 2);
                            }
                        }
                    }
            } else {
                if ( printWriter.K() > 0 ) {
                    printWriter.PL(tabs).PL("\"");

                    // The name "~empty~" is written as the empty key "":.
                    if ( !this.GetName().Equals("~empty~") ) {
                        printWriter.PL(this.GetName());
                    }
                    printWriter.PL("\":");
                    if ( pretty ) {
                        printWriter.PL(" ");
                    }
                }
                // Opens "[" for an Array whose value StringUtil.wG accepts, or for any non-Object
                // element whose first child is named "Row"; the closing step at the end of the
                // method tests the same condition so brackets pair up.
                if ( (this.GetElementType() == JsonElement.Array && StringUtil.wG(this.GetValue())) || (this.GetElementType() != JsonElement.Object && dataAsChildren && this.GetChild(0).GetName().Equals("Row")) ) {
                    printWriter.PL("[");
                } else {
                    // Opens "{" for any element with children, or for an Object whose value does
                    // not already start with '{'; an Object holding text such as {"a":1} is
                    // emitted as-is without a second brace.
                    if ( (this.GetElementType() == JsonElement.Object && (StringUtil.wG(this.GetValue()) || this.GetValue().IndexOf('{') != 0)) || dataAsChildren ) {
                        printWriter.PL("{");
                    }
                }
            }
            // Childless elements end here: the payload goes through GetFormattedValue when data is
            // not null, then a closing bracket matching the opening above is added.
            if ( !dataAsChildren ) {
                // if there is a string data, print it
                if ( this.data != null ) {
                    printWriter.PL(this.GetFormattedValue());
                }
                if ( this.GetElementType() == JsonElement.Array && StringUtil.wG(this.data) ) {
                    printWriter.PL("]");
                } else {
                    // Mirrors the opening test: a brace is added unless the Object's value already
                    // ends with '}'.
                    if ( this.GetElementType() == JsonElement.Object && (StringUtil.wG(this.GetValue()) || this.GetValue().LastIndexOf('}') != this.GetValue().Length - 1) ) {
                        printWriter.PL("}");
                    }
                }
                return;
            }
            // Commas are appended before the next child's own line break, so each comma ends the
            // previous child's line.
            for ( int i = 0; i < this.GetChildren().U(); i++) {
                if ( i > 0 ) {
                    printWriter.PL(",");
                }
                if ( !pretty ) {
                    GetChild(i).WriteTo("", printWriter, pretty);
                } else {
                    GetChild(i).WriteTo(tabs + "  ", printWriter, pretty);
                }
            }
            // Closing for Row elements matches their opening: "]" for nested Rows, "}" for
            // Objects, nothing otherwise.
            if ( this.GetName().Equals("Row") ) {
                if ( dataAsChildren && this.GetChild(0).GetName().Equals("Row") ) {
                    printWriter.PL(newLine).PL(tabs).PL("]");
                } else {
                    if ( this.GetElementType() == JsonElement.Object ) {
                        printWriter.PL(newLine).PL(tabs).PL("}");
                    }
                }
            } else {
                if ( (this.GetElementType() == JsonElement.Array && StringUtil.wG(this.GetValue())) || (this.GetElementType() != JsonElement.Object && dataAsChildren && this.GetChild(0).GetName().Equals("Row")) ) {
                    printWriter.PL(newLine).PL(tabs).PL("]");
                } else {
                    // In this children branch dataAsChildren is true, so anything not closed with
                    // "]" is closed with "}", matching the "{" opened for elements with children.
                    if ( this.GetElementType() == JsonElement.Object || dataAsChildren ) {
                        printWriter.PL(newLine).PL(tabs).PL("}");
                    }
                }
            }
        }
    }
}
