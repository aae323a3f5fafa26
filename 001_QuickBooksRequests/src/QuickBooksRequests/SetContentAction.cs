namespace QuickBooksRequests
{
    /// <summary> Class definition that represents the mirorel:setc command.
    /// The format of the command as inside mirorel is
    /// &lt;mirorel:setc item='' value=''/&gt;
    /// or
    /// &lt;mirorel:setc attr='' value=''/&gt;
    /// </summary>
    internal sealed class SetContentAction : SetAction
    {
        /// <summary> </summary>
        /// <param name="self">Begin tag
        /// </param>
        public SetContentAction(IEntryNotifier self) : base(self) { }

        /// <summary> gets the name of the tag, overwritten in derived classes</summary>
        /// <returns> </returns>
        protected internal override string ErrorTag()
        {
            string k = "mirorel:setc";
            return k;
        }

        /// <summary> overwritten in derived classes</summary>
        protected internal override string ResolveValue(RequestContext b)
        {
            // get it from the tag body or from the value attribute
            string value = "";
            // from the tag body ...
            if (constantValue == null && element != null)
            {
                // A value attribute wins over the tag body; the body is read only when no constant
                // value was given.
                value = element.R();
            }
            else
            {
                // or from attribute.
                if (constantValue != null)
                {
                    value = constantValue;
                }
            }
            // Returns the empty string when there is neither a value attribute nor an element.
            return value;
        }
    }
}
