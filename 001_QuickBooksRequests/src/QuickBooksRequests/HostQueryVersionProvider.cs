/*
 * Finds the qbXML version to use. It sends a fixed HostQueryRq document, itself marked as qbxml
 * 6.0, through GetObject. From the first record Consume stored, it returns Pg for
 * qb:supportedqbxmlversion at the index Pk gives minus one. When no record was stored, or Pk gives
 * -1 or lower, it returns 8.0.
 */
namespace QuickBooksRequests
{
    class HostQueryVersionProvider : IRecordConsumer
    {
        private LineItemList results = new LineItemList();

        public string GetQbxmlVersion(IDocumentModel request, IPropertyMap inputs)
        {
            // maxresults, rawxml and objecttype are saved, replaced for the host query and put
            // back once the call returns, so the caller's inputs map ends with its own values.
            string maxResults = inputs.PX("maxresults");
            inputs.Po("maxresults", "");
            string hostQueryXml = "<?xml version=\"1.0\" ?><?qbxml version=\"6.0\"?><QBXML><QBXMLMsgsRq onError=\"stopOnError\"><HostQueryRq/></QBXMLMsgsRq></QBXML>";
            string rawXml = inputs.PX("rawxml");
            string objectType = inputs.PX("objecttype");
            inputs.Po("rawxml", hostQueryXml);
            inputs.Po("objecttype", "List");
            ((ProviderBridge)request).A(new GetObject(), inputs, this);
            inputs.Po("rawxml", rawXml);
            inputs.Po("objecttype", objectType);
            inputs.Po("maxresults", maxResults);

            if (this.results.U() > 0)
            {
                IPropertyMap hostInfo = (IPropertyMap)this.results.t(0);
                int index = hostInfo.Pk("");
                if (index > -1)
                {
                    return hostInfo.Pg("qb:supportedqbxmlversion", index - 1);
                }
                else
                {
                    return "8.0";
                }
            }
            else
            {
                return "8.0";
            }
        }

        public void Consume(IPropertyMap record)
        {
            this.results.Add(record);
        }
    }
}
