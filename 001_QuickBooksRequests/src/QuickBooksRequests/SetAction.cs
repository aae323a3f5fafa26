namespace QuickBooksRequests
{
    /// <summary> Class definition that represents the mirorel:set command.
    /// The format of the command as inside mirorel is
    /// &lt;mirorel:set item=''&gt;some text&lt;/mirorel:set&gt;
    /// or
    /// &lt;mirorel:set attr=''&gt;some text&lt;/mirorel:set&gt;
    /// </summary>
    internal class SetAction : IConfigChangeNotifier
    {
        private AttributeValue attr = null;
        private AttributeValue copyfrom = null;
        private AttributeValue item = null;
        private AttributeValue ns = null;
        protected internal IEntryNotifier element = null;
        protected internal string constantValue = null;

        /// <summary> </summary>
        /// <param name="satTag">Begin tag
        /// </param>
        public SetAction(IEntryNotifier satTag)
        {
            element = satTag;
            string item = null;
            string attr = null;
            string value = null;
            string ns = null;
            string copyfrom = null;
            int index = 0;
            // Each attribute must be item, attr, value, ns or copyfrom; any other name throws a
            // ScriptException that names it. If a name repeats, the last value wins.
            KeyIterator keys = element.p.W();
            while (keys.Pr())
            {
                AttributeNode aXmlAttribute = (AttributeNode)keys.Ph();
                string name = aXmlAttribute.p();
                string val = aXmlAttribute.c();
                if (name.Equals("item"))
                {
                    item = val;
                }
                else
                    if (name.Equals("attr"))
                {
                    attr = val;
                }
                else
                    if (name.Equals("value"))
                {
                    value = val;
                }
                else
                        if (name.Equals("ns"))
                {
                    ns = val;
                }
                else
                            if (name.Equals("copyfrom"))
                {
                    copyfrom = val;
                }
                else
                {
                    throw new ScriptException(ErrorTag(), "Unknown attribute \"" + name + "\".", element);
                }
                index++;
            }
            // element is assigned before setUp, so every AttributeValue is built with the tag.
            setUp(item, attr, value, ns, copyfrom);
        }

        /// <summary> Creates the command from the given attribute values.</summary>
        public SetAction(string sItem, string sAttr, string sValue, string sNs, string sCopyFrom)
        {
            // This constructor leaves element null. With no value given, ResolveValue then returns
            // "". Execute reads element, so an instance built this way is meant to be run through
            // ApplySet.
            setUp(sItem, sAttr, sValue, sNs, sCopyFrom);
        }

        /// <summary>
        /// The value text is kept as written and only evaluated later in ResolveValue. At least one
        /// of attr or item is required, and copyfrom cannot be combined with attr.
        /// </summary>
        private void setUp(string sItem, string sAttr, string sValue, string sNs, string sCopyFrom)
        {
            if (sItem != null)
            {
                item = new AttributeValue(sItem, element);
            }
            if (sAttr != null)
            {
                attr = new AttributeValue(sAttr, element);
            }
            if (sValue != null)
            {
                constantValue = sValue;
            }
            if (sCopyFrom != null)
            {
                copyfrom = new AttributeValue(sCopyFrom, element);
            }
            if (sNs != null)
            {
                ns = new AttributeValue(sNs, element);
            }

            // one of the two attributes must be set.
            if (attr == null && item == null)
            {
                throw new ScriptException(ErrorTag(), "The 'attr' or the 'item' parameter  must be specified.", element);
            }
            // cannot copy an item into an attribute
            if (copyfrom != null && attr != null)
            {
                throw new ScriptException(ErrorTag(), "You cannot copy an item into an attribute.", element);
            }
        }

        /// <summary> To execute the command
        /// </summary>
        /// <param name="fDsStack">Container
        /// </param>
        public void Execute(RequestContext fDsStack)
        {
            fDsStack.Flush();
            fDsStack.SetStatus(element.Q);

            SetAction.ApplySet(this, fDsStack);
        }

        /// <summary> static, to be executed by setm without a call to the code stream.</summary>
        public static void ApplySet(SetAction _this, RequestContext entry)
        {
            // attr, item, value
            DataRow2 __parent = null;
            // The target is the named item, created if it is missing, or otherwise the current
            // output row.
            if (_this.item != null)
            {
                __parent = entry.GetOrCreateItem(_this.item.a(entry));
            }
            else
            {
                __parent = entry.PeekOutput();
            }

            string attr = null;
            if (_this.attr != null)
            {
                attr = _this.attr.a(entry);
            }

            if (attr != null)
            {
                string value = _this.ResolveValue(entry);
                // A dotted attr names the item itself. The text before the first '.' is the item
                // and the rest is the attribute, so "order.total" sets "total" on "order". The
                // value is resolved before this check, so a body still runs even when the check
                // throws.
                int nameIndex = attr.IndexOf('.');
                // the item name may be given either in the item parameter or in the attr, not both
                if (_this.item != null && nameIndex != -1)
                {
                    throw new ScriptException(_this.ErrorTag(), "You can either specify an item name using the item parameter or as part of the attr not both. Item parameter specified is " + _this.item.a(entry) + " and attr parameter specified is " + attr + ".", _this.element);
                }

                if (nameIndex != -1)
                {
                    // look up the item via the path
                    DataRow2 temp = entry.GetOrCreateItem(TextHelper.K(attr, 0, nameIndex));
                    temp.YZ(TextHelper.t(attr, nameIndex + 1), value);
                }
                else
                {
                    __parent.YZ(attr, value);
                }
            }
            if (_this.ns != null)
            {
                NamespaceDeclaration prefix = new NamespaceDeclaration(_this.ns.a(entry));
                if (prefix != null)
                {
                    // The namespace always goes on the target row above, even when a dotted attr
                    // wrote to another item.
                    __parent.PY(prefix.Prefix, prefix.Uri);
                }
                else
                {
                    throw new ScriptException(_this.ErrorTag(), "Invalid namespace: " + _this.ns.a(entry), _this.element);
                }
            }
            // The source must already exist, because FindItem does not create it. The copy runs
            // after attr and ns have been applied.
            if (_this.copyfrom != null)
            {
                // copy value from another item. Let us see whether that item exists.
                DataRow2 src = entry.FindItem(_this.copyfrom.a(entry));
                if (src == null)
                {
                    throw new ScriptException(_this.ErrorTag(), "The item " + _this.copyfrom.a(entry) + " does not exist.", _this.element);
                }
                // make the copy
                __parent.Yd(src, true);
            }
        }

        /// <summary> gets the name of the tag, overwritten in derived classes</summary>
        /// <returns> </returns>
        protected internal virtual string ErrorTag()
        {
            // The tag name used in error messages. Derived classes override it.
            string k = "mirorel:set";
            return k;
        }

        /// <summary> overwritten in derived classes</summary>
        protected internal virtual string ResolveValue(RequestContext fdsStack)
        {
            string value = "";
            // With no value attribute, the body's commands run with output redirected into a
            // buffer, and whatever they write becomes the value. Body entries without a command
            // are skipped. With neither a value nor an element, the result is "".
            if (constantValue == null && element != null)
            {
                // execute the body and use the output as the value.
                FeedStream backup = null;
                try
                {
                    // write the output to a temporary stream to catch it for evaluation.
                    BufferStream temporaryOut = new BufferStream();
                    backup = fdsStack.ReadStream();
                    fdsStack.SetStream(temporaryOut);
                    LineItemList body = element.K();
                    KeyIterator keys = body.W();
                    while (keys.Pr())
                    {
                        IEntryNotifier script = (IEntryNotifier)keys.Ph();
                        IConfigChangeNotifier command = (IConfigChangeNotifier)script.bew;
                        if (command != null)
                        {
                            command.Execute(fdsStack);
                        }
                    }
                    // Now get the value by converting the buffer into a string.
                    value = ByteConverter.F(temporaryOut.R());
                }
                finally
                {
                    // The previous stream is restored even when a body command throws.
                    fdsStack.SetStream(backup);
                }
            }
            else
            {
                // or the value attribute
                if (constantValue != null)
                {
                    // look up the value from the context data
                    value = new AttributeValue(constantValue, element).a(fdsStack);
                }
            }
            return value;
        }
    }
}
