/*
 * Builds a check request from the model's inputs, then either saves its full request text to a
 * file or adds it and applies custom fields and lines. It also produces the info block that
 * declares the command's inputs and outputs.
 */
using System.Data.Common;

namespace QuickBooksRequests {
internal class AddCheckCommand:CheckRequestHandler, ISessionContext{
public void Attach(IDocumentModel model){
  CheckRequest request = new CheckRequest();
  ConfigureCheckSession(model, request);
  this.ApplyCheckFields(model, request);
  this.LogRequest(model, request);
  // Any non-empty writetofile input takes the file path: the request is saved and the method
  // returns before Add, so custom fields and lines are not applied there.
  if(!StringUtil.IsEmpty(model.GetInput("writetofile"))){
    request.Config("FullRequest=True");
    SaveRequestToFile(model, request.GetRequestAggregate());
    return;
  }
  request.Add();
  ApplyCustomFields(model, request);
  ApplyLines(model, request);
}

public string GetSessionId(){
  TextBuilder builder = new TextBuilder();
  // The returned text is an XML-style info element, and its outputitem input defaults to
  // transaction.
  builder.AppendLine("<mirorel:info" +
    "                   desc='Adds a Check "+
    "in QuickBooks.'>");
  builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
  builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
  builder.AppendLine(QbRequestWriter.WriteToFileInputSpec);
  builder.AppendLine("<input name='outputitem'   "+
    "      desc='The type of item to output. " +
    "Unless otherwise specified, each output "+
    "item will be a transaction.' default="+
    "'transaction' values='transaction,linei" +
    "tem,expenseitem'/>");
  builder.AppendLine(BuildCheckInputs());
  builder.AppendLine(QbRequestWriter.CustomFieldInputSpec);
  builder.AppendLine(BuildExpenseInputs());
  builder.AppendLine(this.BuildItemInputs());
  builder.AppendLine(CheckRequestHandler.CheckOutputSpec);
  builder.AppendLine(CheckRequestHandler.ExpenseOutputSpec);
  builder.AppendLine(CheckRequestHandler.ItemOutputSpec);
  builder.AppendLine("</mirorel:info>");
  return builder.ToString();
}

protected internal override int GetQbXmlMode(){
  int mode = 0;
  return mode;
}
}

}
