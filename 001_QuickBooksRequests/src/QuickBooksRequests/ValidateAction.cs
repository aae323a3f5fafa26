/*
 * Implements mirorel:validate, which checks that an item exists and, when an attribute is named,
 * that the attribute is present and its value does not satisfy NameMapper.p. On failure it throws
 * a ScriptException with a configurable code and message. The constructor lowercases attribute
 * names before matching and requires item or attr. Execute resolves the parent item from item,
 * from a dotted attr, or from the current input item, then runs the checks in order, so a missing
 * parent fails before any attribute is read.
 */
namespace QuickBooksRequests
{
    /// <summary> validates if a property is defined. Useful for checking whether certain (mandatory)
    /// properties are present or not.
    /// Cannot validate any other properties, since all data comes itself from the context
    /// data.
    /// </summary>
    internal sealed class ValidateAction : IConfigChangeNotifier
    {
        protected internal IEntryNotifier element = null;
        protected internal AttributeValue itemExpr = null;
        protected internal AttributeValue attrExpr = null;
        protected internal AttributeValue codeExpr = null;
        protected internal AttributeValue messageExpr = null;

        public ValidateAction(IEntryNotifier b)
        {
            element = b;
            KeyIterator keys = element.p.W();
            while (keys.Pr())
            {
                AttributeNode aXmlAttribute = (AttributeNode)keys.Ph();
                string name = aXmlAttribute.p();
                string val = aXmlAttribute.c();
                // Names are lowercased first, so Item or CODE are accepted; item and code must
                // then match exactly, while attr, desc and mes are matched as prefixes.
                name = name.ToLower();
                if (name.Equals("item"))
                {
                    itemExpr = new AttributeValue(val, element);
                }
                else
                    if (name.StartsWith("attr"))
                {
                    attrExpr = new AttributeValue(val, element);
                }
                else
                        if (name.Equals("code"))
                {
                    codeExpr = new AttributeValue(val, element);
                }
                else
                            if (name.StartsWith("desc") || name.StartsWith("mes"))
                {
                    messageExpr = new AttributeValue(val, element);
                }
                else
                {
                    throw new ScriptException("mirorel:validate", "Unknown attribute " + name + ".", element);
                }
            }
            // check if a name attribute has been specified.
            if (attrExpr == null && itemExpr == null)
            {
                throw new ScriptException("mirorel:validate", "Attribute 'item' or 'attr' must be specified for mirorel:validate.", element);
            }
        }

        /// <summary> To execute the command
        /// </summary>
        /// <param name="b">Container
        /// </param>
        public void Execute(RequestContext b)
        {
            b.Flush();
            b.SetStatus(element.Q);


            bool valid = true;
            string attrVal = "";
            string itemVal = "";
            DataRow2 __parent = null;

            if (itemExpr != null)
            {
                itemVal = itemExpr.a(b);
                // TryFindItem leaves the parent null when the item is missing, which makes
                // validation fail below.
                __parent = b.TryFindItem(itemVal);
            }

            // get the setting value ...
            if (attrExpr != null)
            {
                attrVal = attrExpr.a(b);
                // the attribute could be separated by a point
                int nameIndex = attrVal.IndexOf('.');
                if (nameIndex >= 0)
                {
                    // A dotted attr such as cust.email replaces any item attribute: itemVal
                    // becomes cust and only email is checked.
                    itemVal = TextHelper.K(attrVal, 0, nameIndex);
                    __parent = b.TryFindItem(itemVal);
                    attrVal = TextHelper.t(attrVal, nameIndex + 1);
                }
                else
                {
                    // if nameIndex < 0.
                    if (itemExpr == null)
                    {
                        // With neither an item nor a dotted path, the attribute is looked up on
                        // the current input item, not on the output item used by the set commands.
                        __parent = b.PeekInput();
                    }
                    // in all other cases the parent is something different.
                }
            }

            if (valid)
            {
                if (__parent == null)
                {
                    valid = false;
                }
            }
            if (valid)
            {
                // When NameMapper.p holds for the attribute name, only the parent's existence is
                // checked; otherwise the attribute must give e(attrVal) > 0 and a value for which
                // NameMapper.p is false.
                if (!NameMapper.p(attrVal))
                {
                    if (__parent.e(attrVal) <= 0)
                    {
                        valid = false;
                    }
                    if (valid)
                    {
                        valid = !NameMapper.p(__parent.S(attrVal));
                    }
                }
            }
            if (!valid)
            {
                string errorCode = "mirorel:validate";
                if (codeExpr != null)
                {
                    errorCode = codeExpr.a(b);
                }
                // The default message names itemVal when NameMapper.p holds for attrVal, else
                // attrVal; for attr cust.email with no cust item, it reads "The email setting is
                // required." unless NameMapper.p holds for email.
                string errorMessage = "The ";
                if (NameMapper.p(attrVal))
                {
                    errorMessage += itemVal;
                }
                else
                {
                    errorMessage += attrVal;
                }
                errorMessage += " setting is required.";
                if (messageExpr != null)
                {
                    // A message attribute replaces the whole default text, not just the name in
                    // it.
                    errorMessage = messageExpr.a(b);
                }
                throw new ScriptException(errorCode, errorMessage, element);
            }
        }
    }
}
