/*
 * Builds an add-item request from a document model on a fresh ClientProxy and also describes the
 * inputs and outputs it takes. Attach sets up the session, maps the name and item fields, logs,
 * then either maps custom fields and output or saves the request URL to a file; every failure
 * surfaces as QbxmlException.
 */
using System;

namespace QuickBooksRequests
{
	/// <summary>
	/// AddItem command.
	/// </summary>
	internal class AddItemCommand : ItemRequestMapper, ISessionContext
    {
		#region Public Methods

        public void Attach(IDocumentModel b)
        {
            ClientProxy c = new ClientProxy();

            try
            {
				// Session setup runs inside the try, so its failures are wrapped like the rest.
				ConfigurePaymentSession(b, c);

				if (StringUtil.wG(b.Yh("name")))
					throw new QbxmlException("Item name is missing.");

				c.SetNotes(b.Yh("name"));
				MapItemRequest(b, c);
				LogRequest(b, c);

				if (StringUtil.wG(b.Yh("writetofile")))
				{
					// Reset runs after logging, before custom fields and output are mapped onto
					// the same proxy.
					c.Reset();
					MapCustomFields(b, c);
					MapOutput(b, c);
				}
				else
				{
					// Translate is called before GetUrl, so the saved value is read after that
					// call.
					c.Translate("FullRequest=True");
					SaveRequestToFile(b, c.GetUrl());
				}
            }
			catch (Exception f)
            {
                // Every exception, including the QbxmlException thrown above, is wrapped in a new
                // QbxmlException.
                throw new QbxmlException(f);
            }
        }

        /// <summary>
        /// Returns a single info block: connection and write-to-file specs, item inputs with name
        /// and type required, custom fields, then the mapper's output spec.
        /// </summary>
        public string GetSessionId()
        {
            TextBuilder b = new TextBuilder();

            b.PL("<mirorel:info                      desc='Adds an Item in QuickBooks.'>");
            b.PL(QbRequestWriter.NamespaceDeclaration);
            b.PL(QbRequestWriter.ConnectionInputSpecs);
            b.PL(QbRequestWriter.WriteToFileInputSpec);
            b.PL("<input name=name               desc='The name of the item.' required=true/>");
            b.PL("<input name=account            desc='Account name this item is associated with. This must exist in QuickBooks (in Chart of Accounts).'/>");
            b.PL("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be an entity.' default='entity' values='entity,lineitem,salestaxitem'/>");
            b.PL(ItemRequestMapper.InputSpecification);
            b.PL("<input name=type               desc='Item type to add.' required='true' />");
            b.PL("<input name=cogsaccount        desc='Cost of Goods Sold account for this item.' />");
            b.PL("<input name=assetaccount       desc='Inventory asset account for this item (if this is an inventory item).' />");
            b.PL(QbRequestWriter.CustomFieldInputSpec);
            b.PL(ItemRequestMapper.OutputSpecification);
            b.PL("</mirorel:info>");

            string c = b.ToString();
            return c;
        }
        #endregion

		#region Protected Methods
        /// <summary>
        /// This command always reports mode zero.
        /// </summary>
        protected internal override int GetQbXmlMode()
		{
            int b = 0;
            return b;
        }
		#endregion
	}
}
