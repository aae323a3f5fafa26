/*
 * Implements mirorel:throw: the constructor collects the code, description and detail expressions
 * from the tag's attributes, and Execute evaluates them against the running context and throws a
 * ScriptException that carries them.
 */
namespace QuickBooksRequests
{
    /// <summary> Class definition that represents the mirorel:throw command.
    /// The format of the command as inside mirorel is
    /// &lt;mirorel:throw code=''&gt;some text&lt;/mirorel:throw&gt;
    /// </summary>
    internal sealed class ThrowAction : IConfigChangeNotifier
    {
        private AttributeValue code = null;
        private AttributeValue detail = null;
        private AttributeValue description = null;
        private IEntryNotifier self = null;
        public ThrowAction(IEntryNotifier b)
        {
            self = b;
            int index = 0;

            KeyIterator keys = self.p.W();
            while (keys.Pr())
            {
                AttributeNode aXmlAttribute = (AttributeNode)keys.Ph();
                string name = aXmlAttribute.p();
                string val = aXmlAttribute.c();
                // code must match exactly, while description accepts any name starting with desc
                // or mes, and detail any name starting with details.
                if (name.Equals("code"))
                {
                    code = new AttributeValue(val, self);
                }
                else
                    if (name.StartsWith("desc") || name.StartsWith("mes"))
                {
                    description = new AttributeValue(val, self);
                }
                else
                        if (name.StartsWith("details"))
                {
                    detail = new AttributeValue(val, self);
                }
                else
                {
                    throw new ScriptException("mirorel:throw", "Unknown attribute " + name + ".", self);
                }
                index++;
            }

            if (code == null)
            {
                throw new ScriptException("mirorel:throw", "Attribute code must be specified.", self);
            }
            // description and detail default to empty expressions so that Execute can evaluate all
            // three without null checks.
            if (description == null)
            {
                description = new AttributeValue("", self);
            }
            if (detail == null)
            {
                detail = new AttributeValue("", self);
            }
        }

        /// <summary> To execute the command
        /// </summary>
        /// <param name="b">Container
        /// </param>
        /// <throws>  ScriptException with the given code, description and details </throws>
        public void Execute(RequestContext b)
        {
            b.Flush();
            b.SetStatus(self.Q);
            // The expressions are evaluated at execution time, so the thrown code and message can
            // depend on context data; unlike the parse errors above, the first argument is the
            // evaluated code rather than the tag name.
            ScriptException ex = new ScriptException(code.a(b), description.a(b), self);
            ex.Q(detail.a(b));
            throw ex;
        }
    }
}
