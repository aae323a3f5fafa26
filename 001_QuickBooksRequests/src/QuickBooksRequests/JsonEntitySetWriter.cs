#region


#endregion

namespace QuickBooksRequests
{
    /// <summary>
    ///     A class that writes the object data in OData V2 JSON.
    /// </summary>
    internal sealed class JsonEntitySetWriter : ServiceDocumentWriter
    {
        #region Fields

        /// <summary>
        ///     Counter used for formatting a list.
        /// </summary>
        private int itemCount;

        #endregion

        #region Methods

        /// <summary>
        ///     Initializes the class.
        /// </summary>
        public JsonEntitySetWriter()
        {
            // Initialize the counter.
            itemCount = 0;
        }

        /// <summary>
        ///     Function to write the entity set names.
        /// </summary>
        /// <param name="serviceName"></param>
        /// <param name="serviceLink"></param>
        protected internal override void WriteServiceStart(string serviceName, string serviceLink)
        {
            // Write the root of the JSON message.
            xmlBuffer.PL("{\r\n");
            xmlBuffer.PL("\"d\" : {\r\n");
            xmlBuffer.PL("\"EntitySets\" : [\r\n");
        }

        /// <summary>
        ///     Method to write the entityset name.
        /// </summary>
        /// <param name="name">Data that needs to be rendered on the buffer</param>
        protected internal override void WriteCollection(string name)
        {
            if (name != null)
            {
                // If this is not the first item add a comma first.
                if (itemCount > 0)
                {
                    xmlBuffer.PL(", ");
                }

                // Write the element.
                xmlBuffer.PL("\"").PL(JsonHelper.EscapeJson(name)).PL("\"");

                itemCount++;
            }
        }

        /// <summary>
        ///     End function to close the JSON objects.
        /// </summary>
        protected internal override void WriteServiceEnd()
        {
            // Close the JSON message objects.
            xmlBuffer.PL("\r\n]");
            xmlBuffer.PL("\r\n}");
            xmlBuffer.PL("\r\n}");
        }

        /// <summary>
        ///     The content type for this JSON message.
        /// </summary>
        protected internal override string GetContentType()
        {
            var contentType = "application/json;charset=utf-8";

            return contentType;
        }

        /// <summary>
        ///     The OData version for this message.
        /// </summary>
        protected internal override string GetDataServiceVersion()
        {
            var version = "2.0";

            return version;
        }

        #endregion
    }
}
