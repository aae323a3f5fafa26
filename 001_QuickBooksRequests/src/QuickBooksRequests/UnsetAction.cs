/*
 * Implements mirorel:unset, which removes an attribute, a namespace declaration or a whole item
 * from the request context. The constructor only stores the item, attr and ns expressions. Execute
 * resolves the target item, strips a namespace if one is given, and then removes either the named
 * attribute or, when only item is given, the item itself. Lookups use TryFindItem, so a missing
 * item means nothing is removed instead of an error.
 */
namespace QuickBooksRequests
{
    /// <summary> Class definition that represents the mirorel:unset command.
    /// The format of the command as inside mirorel is
    /// &lt;mirorel:unset item=''&gt;
    /// or
    /// &lt;mirorel:unset attr=''&gt;
    /// </summary>
    internal sealed class UnsetAction : IConfigChangeNotifier
    {
        private AttributeValue item = null;
        private AttributeValue attr = null;
        /// <summary>
        /// target and attrName are recomputed on each Execute and kept on the instance between
        /// calls.
        /// </summary>
        internal DataRow2 target = null;
        internal string attrName = null;
        private AttributeValue namesp = null;
        private IEntryNotifier self = null;

        /// <summary> </summary>
        /// <param name="self">Begin tag
        /// </param>
        public UnsetAction(IEntryNotifier self)
        {
            this.self = self;
            int index = 0;
            KeyIterator keys = self.p.W();
            while (keys.Pr())
            {
                AttributeNode aXmlAttribute = (AttributeNode)keys.Ph();
                string name = aXmlAttribute.p();
                string val = aXmlAttribute.c();

                if (TextHelper.W(name, "item"))
                {
                    item = new AttributeValue(val, self);
                }
                else
                    if (TextHelper.W(name, "attr"))
                {
                    attr = new AttributeValue(val, self);
                }
                else
                    if (TextHelper.W(name, "ns"))
                {
                    namesp = new AttributeValue(val, self);
                }
                else
                {
                    throw new ScriptException("mirorel:unset", "Unknown attribute \"" + name + "\".", self);
                }
                index++;
            }
        }

        /// <summary> To execute the command
        /// </summary>
        /// <param name="entry">Container
        /// </param>
        public void Execute(RequestContext entry)
        {
            entry.Flush();
            entry.SetStatus(self.Q);
            if (item != null)
            {
                target = entry.TryFindItem(item.a(entry));
            }
            else
            {
                // Without an item attribute, the current output item is the target.
                target = entry.PeekOutput();
            }

            if (attr != null)
            {
                this.attrName = attr.a(entry);
                // A dotted attr such as cust.name retargets the lookup to item cust, replacing any
                // item attribute, and keeps only name as the attribute to remove.
                int nameIndex = 0;

                // the item name may also be given as part of the attr
                if ((nameIndex = this.attrName.IndexOf('.')) != -1)
                {
                    // look up the item via the path
                    target = entry.TryFindItem(TextHelper.K(this.attrName, 0, nameIndex));
                    this.attrName = TextHelper.t(this.attrName, nameIndex + 1);
                }
            }
            if (namesp != null)
            {
                NamespaceDeclaration prefix = new NamespaceDeclaration(namesp.a(entry));
                if (prefix != null)
                {
                    if (target != null)
                    {
                        // Removes the evaluated prefix and URI from the target; if the target is
                        // missing, the namespace step is silently skipped.
                        target.PP(prefix.Prefix, prefix.Uri);
                    }
                }
                else
                {
                    throw new ScriptException("mirorel:unset", "Invalid namespace declaration: " + namesp.a(entry), self);
                }
            }

            if (target != null)
            {
                // When an attribute name is present, removal is limited to that attribute; the
                // item itself is deleted only when item is given without attr.
                if (this.attrName != null)
                {
                    target.YZ(this.attrName);
                }
                else
                {
                    if (item != null)
                    {
                        // Items whose evaluated name starts with an underscore are protected from
                        // deletion, though their attributes can still be removed.
                        if (item.a(entry).StartsWith("_"))
                        {
                            throw new ScriptException("mirorel:unset", "You cannot delete an item whose name start with _ :" + item.a(entry), self);
                        }
                        entry.RemoveItem(item.a(entry));
                    }
                }
            }
        }
    }
}
