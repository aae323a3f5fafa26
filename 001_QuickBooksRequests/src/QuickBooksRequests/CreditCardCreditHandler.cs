/*
 * Builds a credit card credit request from a document model's inputs, then either runs it and
 * writes the default response or saves the request text to a file. It also describes the accepted
 * inputs and outputs as an info XML block.
 */
namespace QuickBooksRequests
{
    class CreditCardCreditHandler : TransactionXmlBuilder, ISessionContext
    {
        public void Attach(IDocumentModel AdL)
        {
            EntryProxyAlt wKP = new EntryProxyAlt();
            base.InitializeRequest(AdL, wKP);
            base.ApplyAccountFields(AdL, wKP);
            base.LogRequest(AdL, wKP);
            // Any non-empty writetofile value chooses the file path. The three base calls above
            // run on the same proxy in both branches.
            bool bfAO = !StringUtil.IsEmpty(AdL.GetInput("writetofile"));
            if (!bfAO)
            {
                wKP.Flush();
                base.ApplyCustomFields(AdL, wKP);
                base.WriteDefaultResponse(AdL, wKP);
            }
            else
            {
                // Sets FullRequest on the proxy before its detail text is read and saved.
                wKP.Translate("FullRequest=True");
                base.SaveRequestToFile(AdL, wKP.GetDetailText());
            }
        }
        public string GetSessionId()
        {
            TextBuilder tM = new TextBuilder();
            tM.AppendLine("<mirorel:info             desc='Adds a Credit card credit in QuickBooks.'>");
            tM.AppendLine(QbRequestWriter.NamespaceDeclaration);
            tM.AppendLine(QbRequestWriter.ConnectionInputSpecs);
            tM.AppendLine("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem'/>");
            tM.AppendLine(QbRequestWriter.WriteToFileInputSpec);
            tM.AppendLine(base.AccountInputFields());
            tM.AppendLine(HeaderOutputFields);
            tM.AppendLine("</mirorel:info>");
            string BZ = tM.ToString();
            return BZ;
        }
        internal protected override int GetQbXmlMode()
        {
            int rQg = 0;
            return rQg;
        }
    }
}
