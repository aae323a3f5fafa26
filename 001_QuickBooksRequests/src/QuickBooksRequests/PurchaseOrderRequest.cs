namespace QuickBooksRequests
{
	/// <summary>
	/// Command that adds a purchase order.
	/// </summary>
    internal class PurchaseOrderRequest : PurchaseOrderQbxmlAdapter, ISessionContext
	{
		#region Public Interface

		/// <summary>
		/// Handles the request.
		/// </summary>
		/// <param name="pRsCtx">specifies the context of the request.</param>
		public void Attach(IDocumentModel pRsCtx)
		{
			// A new bridge is made on every call, so nothing from an earlier request carries over.
			SessionBridge req = new SessionBridge();
			try
			{
				this.ConfigurePurchaseOrderSession(pRsCtx, req);

				// do the add purchase order work
				AddPurchaseOrder(pRsCtx, req);
			}
			catch(System.Exception e)
			{
				// Every failure, including a QbxmlException thrown inside, is wrapped once more,
				// so callers only ever see QbxmlException.
				throw new QbxmlException(e);
			}
		}

		/// <summary>
		/// Gets the command's documentation.
		/// </summary>
		/// <returns></returns>
		public string GetSessionId()
		{
			TextBuilder docs = new TextBuilder();
			// This text is the command's self-description; the inputs listed below must match the
			// names read through Yh.
			docs.PL("<mirorel:info                 desc='Adds a Purchase Order in QuickBooks. Not supported when using QuickBooks Online Edition.'>");
			docs.PL(QbRequestWriter.NamespaceDeclaration);
			docs.PL(QbRequestWriter.ConnectionInputSpecs);
			docs.PL(QbRequestWriter.WriteToFileInputSpec);
            docs.PL("<input name=referencenumber     desc='Purchase Order reference number.'/>");
            docs.PL("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,linkedtxn'/>");
            docs.PL(this.BuildInputSchema());
			docs.PL(QbRequestWriter.CustomFieldInputSpec);
			docs.PL(PurchaseOrderQbxmlAdapter.OutputSchema);
			docs.PL("</mirorel:info>");

			string doc = docs.ToString();

			return doc;
		}

		#endregion

		/// <summary>
		/// Adds an order to QuickBooks.
		/// </summary>
		/// <param name="pRsCtx"> specifies the context of the request.</param>
		/// <param name="pReq">represents the QuickBooks Add PurchaseOrder request.</param>
		private void AddPurchaseOrder(IDocumentModel pRsCtx, SessionBridge pReq)
		{
			JournalRequest PO = new JournalRequest();
			try
			{
				// set the purchaseorder properties				
				this.dy(pRsCtx, PO);

				// Validate the vendor
				if (StringUtil.wG(pRsCtx.Yh("vendorname")) && StringUtil.wG(pRsCtx.Yh("vendorid")))
					throw new QbxmlException("Vendor name or id is missing.");

				// Set the vendor for the order.
				if (!StringUtil.wG(pRsCtx.Yh("vendorname")))
				{
					// Which branch runs is decided by the vendorname check alone; vendorid is read
					// only in the else branch.
					PO.Dg(pRsCtx.Yh("vendorname"));
					pReq.SetTag(pRsCtx.Yh("vendorname"));
				}
				else
				{
					PO.DD(pRsCtx.Yh("vendorid"));
					pReq.SetHintText(pRsCtx.Yh("vendorid"));
				}

				// Must stay after the vendor branch above, which is the last change made to PO
				// before it is read here.
				pReq.SetQuery(ComposeAddress(pRsCtx, "vendor", PO.D()));

				// The address, header, line items and log steps all fill pReq, so they must finish
				// before it is sent or written out.
				this.ApplyShipToAddress(pRsCtx, pReq, "add");
				this.ApplyHeaderFields(pRsCtx, pReq);
				this.ApplyLineItems(pRsCtx, pReq);
				this.LogRequest(pRsCtx, pReq);				

				if(StringUtil.wG(pRsCtx.Yh("writetofile")))
				{
					// execute the command right away
					pReq.Flush();
					
					// Custom fields and the final build run only on this branch, after the flush.
					this.ApplyCustomFields(pRsCtx, pReq);
					this.BuildRequest(pRsCtx, pReq);
				}
				else
				{
					// write the request to a file
					pReq.TransformText("FullRequest=True");
					SaveRequestToFile(pRsCtx, pReq.GetPrefix());
				}
			}
			catch(System.Exception e)
			{
				// Attach wraps this exception again.
				throw new QbxmlException(e);
			}
		}

		/// <summary>
		/// This command always reports mode 0.
		/// </summary>
		protected internal override int GetQbXmlMode()
		{
			int val = 0;
			return val;
		}
	}
}
