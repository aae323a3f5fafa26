/*
 * Builds and sends an item-receipt add request. Attach fills a ServerProxy from the request
 * through inherited ItemReceiptMapper steps and logs it. It then either sends the request and
 * processes the response, or saves the full request text to a file. GetSessionId assembles the
 * info block from the shared input and output specs, and GetQbXmlMode reports 0.
 */
namespace QuickBooksRequests
{
  internal class ItemReceiptAdd : ItemReceiptMapper, ISessionContext
  {
    public void Attach(IDocumentModel request)
    {
      ServerProxy receipt = new ServerProxy();
      this.ConfigureItemReceiptSession(request, receipt);
      this.ApplyHeaderFields(request, receipt);
      this.LogRequest(request, receipt);
      // The request is logged before this branch, so both paths log it. The file path is taken
      // when StringUtil.wG is false for the writetofile value.
      bool writeToFile = !StringUtil.wG(request.Yh("writetofile"));
      if (!writeToFile)
      {
        receipt.Reset();
        this.ApplyCustomFields(request, receipt);
        this.ProcessResponse(request, receipt);
      }
      else
      {
        receipt.Translate("FullRequest=True");
        this.SaveRequestToFile(request, receipt.GetDefaultUrl());
      }
    }

    public string GetSessionId()
    {
      TextBuilder qrDocumentation = new TextBuilder();
      qrDocumentation.PL("<mirorel:info                   desc='Adds a ItemReceipt in QuickBooks.'>");
      qrDocumentation.PL(QbRequestWriter.NamespaceDeclaration);
      qrDocumentation.PL(QbRequestWriter.ConnectionInputSpecs);
      qrDocumentation.PL(QbRequestWriter.WriteToFileInputSpec);
      qrDocumentation.PL(this.GetHeaderInputs());
      qrDocumentation.PL(QbRequestWriter.CustomFieldInputSpec);
      qrDocumentation.PL(this.GetExpenseLineInputs());
      qrDocumentation.PL(this.GetItemLineInputs());
      qrDocumentation.PL(ItemReceiptMapper.HeaderOutputSchema);
      qrDocumentation.PL(ItemReceiptMapper.ExpenseOutputSchema);
      qrDocumentation.PL(ItemReceiptMapper.ItemOutputSchema);
      qrDocumentation.PL(ItemReceiptMapper.LinkedTxnOutputSchema);
      qrDocumentation.PL("</mirorel:info>");
      return qrDocumentation.ToString();
    }

    protected internal override int GetQbXmlMode()
    {
      int mode = 0;
      return mode;
    }
  }
}
