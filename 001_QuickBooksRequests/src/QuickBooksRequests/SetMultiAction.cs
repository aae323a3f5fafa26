/*
 * Implements mirorel:setm, which takes several attribute assignments from the tag body, one per
 * line, and applies each one through SetAction.ApplySet. The constructor reads the body text and
 * the optional item and ns attributes. Execute flushes the context and records the tag status
 * once, then ApplyCodes splits the body on newlines and turns each "attr = value" line into a
 * SetAction built on the shared item and ns. Values may be plain, wrapped in double quotes, or
 * triple-quoted to span several lines.
 */
namespace QuickBooksRequests
{
    /// <summary> Used to execute multiple set commands called one after the other</summary>
    internal sealed class SetMultiAction : IConfigChangeNotifier
    {
        private string item = null;
        private string ns = null;
        private string text = null;

        private IEntryNotifier beginTag;

        public SetMultiAction(IEntryNotifier eq)
        {
            beginTag = eq;
            string itemName = null;
            // The tag body holds the assignment lines; only item and ns are accepted as
            // attributes.
            string valueStr = beginTag.R();
            string nsStr = null;
            int index = 0;

            KeyIterator keys = beginTag.p.W();
            while (keys.Pr())
            {
                AttributeNode aXmlAttribute = (AttributeNode)keys.Ph();
                string name = aXmlAttribute.p();
                string val = aXmlAttribute.c();
                if (name.Equals("item"))
                {
                    itemName = val;
                }
                else
                    if (name.Equals("ns"))
                {
                    nsStr = val;
                }
                else
                {
                    throw new ScriptException("mirorel:setm", "Unknown attribute \"" + name + "\".", beginTag);
                }
                index++;
            }

            setUp(itemName, valueStr, nsStr);
        }

        private void setUp(string sItemName, string sText, string sNs)
        {
            this.item = sItemName;
            this.text = sText;
            this.ns = sNs;
        }

        /// <summary> To execute the command
        /// </summary>
        /// <param name="fDofStack">Container
        /// </param>
        public void Execute(RequestContext fDofStack)
        {
            fDofStack.Flush();
            fDofStack.SetStatus(beginTag.Q);

            SetMultiAction.ApplyCodes(this, fDofStack);
        }

        /// <summary> static, to be executed by setm without a call to the code stream.</summary>
        public static void ApplyCodes(SetMultiAction _this, RequestContext entry)
        {
            // the line separator
            string name = "\n";
            // first separate the set commands, since we have to execute the set commands one after the other
            string[] data = StringUtil.kS(_this.text, name);

            if (data != null)
            {
                // j is also advanced inside the loop when a triple-quoted value takes in the lines
                // that follow it.
                for (int j = 0; j < data.Length; j++)
                {
                    string code = data[j];
                    if (StringUtil.wG(code))
                    {
                        continue;
                    }
                    int index = code.IndexOf('=');
                    // Rejects lines without '=' and lines whose '=' is the first character, since
                    // both leave no attribute name.
                    if (index <= 0)
                    {
                        throw new ScriptException("mirorel:setm", "Invalid set code: \"" + code + "\".", _this.beginTag);
                    }
                    string sAttr = TextHelper.K(code, 0, index).Trim();
                    string sValue = TextHelper.t(code, index + 1).Trim();
                    // multi line value, triple quoted
                    if (sValue.StartsWith("'''"))
                    {
                        sValue = TextHelper.t(sValue, 3);
                        // Appends the following lines, rejoined with the newline separator, until
                        // the value ends in ''' or the body runs out; for example the lines "note
                        // = '''a" and "b'''" give a, newline, b, and an unclosed value takes the
                        // rest of the body.
                        while (!sValue.EndsWith("'''") && j < data.Length - 1)
                        {
                            sValue += name + data[++j];
                        }
                        // remove last ''' if any
                        if (sValue.EndsWith("'''"))
                        {
                            sValue = TextHelper.K(sValue, 0, sValue.Length - 3);
                        }
                    }
                    else
                    {
                        // single line? quoted?
                        if (sValue.StartsWith("\""))
                        {
                            // A leading double quote is dropped, and a trailing one only if
                            // present, so a value written as "Joe" and an unclosed "Joe both
                            // become Joe.
                            sValue = TextHelper.t(sValue, 1);
                            if (sValue.EndsWith("\""))
                            {
                                sValue = TextHelper.K(sValue, 0, sValue.Length - 1);
                            }
                        }
                    }
                    // otherwise the value is taken as is 
                    // construct a set command
                    try
                    {
                        // Each line gets its own SetAction without copyfrom; a dotted attribute
                        // such as cust.name names the item itself and so conflicts with an item
                        // attribute on the tag, making ApplySet throw.
                        SetAction.ApplySet(new SetAction(_this.item, sAttr, sValue, _this.ns, (string)null), entry);
                    }
                    catch (FileReadException sEx)
                    {
                        // A FileReadException from one line is rethrown as a ScriptException
                        // quoting that line, while the lines before it stay applied.
                        throw new ScriptException("mirorel:setm", "Failed to execute set code: \"" + code + "\". Error: " + StringUtil.my(sEx), _this.beginTag);
                    }
                }
            }
        }
    }
}
