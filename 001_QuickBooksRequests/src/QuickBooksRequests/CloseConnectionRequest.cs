namespace QuickBooksRequests
{
    /// <summary>
    /// Closes a pooled connection.
    /// </summary>
    internal class CloseConnectionRequest : ISessionContext
    {

        /// <summary>
        /// Gets the command info.
        /// </summary>
        /// <returns>the command info</returns>
        public string GetSessionId()
        {
            string info = "<mirorel:info desc='Close the alive http connections.'>" +
                "<input name='connectionid' desc='The connection id.' required='true' />" +
                    "</mirorel:info>";

            return info;
        }

        /// <summary>
        /// Closes the connection named in the context.
        /// </summary>
        /// <param name="context">The context</param>
        public void Attach(IDocumentModel context)
        {
            ConnectionManager.close(context.property("connectionid"));
        }
    }
}
