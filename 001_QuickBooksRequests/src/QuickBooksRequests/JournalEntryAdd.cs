/*
 * Adds a journal entry. Attach fills an ItemProxy through JournalEntryBase's header and line
 * steps, logs it, and then either sends it and writes output rows or saves the full request to a
 * file. Returning 0 from GetQbXmlMode selects the base class's mode-0 paths: lines are built
 * fresh, the lineid# and linebehavior# inputs are left out of the spec, and the log label reads
 * 'Add request'.
 */
using System;

namespace QuickBooksRequests
{
  internal class JournalEntryAdd : JournalEntryBase, ISessionContext
  {
    public void Attach(IDocumentModel request)
    {
      ItemProxy entry = new ItemProxy();
      try
      {
        this.ConfigureDepositSession(request, entry);
        this.ApplyHeaderFields(request, entry);
        this.ApplyLineItems(request, entry);
        this.LogRequest(request, entry);
        bool writeToFile = !StringUtil.wG(request.Yh("writetofile"));
        if (!writeToFile)
        {
          entry.Reset();
          this.ApplyCustomFields(request, entry);
          this.WriteOutput(request, entry);
        }
        else
        {
          entry.Translate("FullRequest=True");
          this.SaveRequestToFile(request, entry.GetDefaultTitle());
        }
      }
      catch (Exception ex)
      {
        // Exceptions that are already QbxmlException, such as the validation errors from
        // ApplyLineItems, are wrapped again here too.
        throw new QbxmlException(ex);
      }
    }

    public string GetSessionId()
    {
      TextBuilder qrDocumentation = new TextBuilder();
      qrDocumentation.PL("<mirorel:info             desc='Adds a Journal Entry in QuickBooks.'>");
      qrDocumentation.PL(QbRequestWriter.NamespaceDeclaration);
      qrDocumentation.PL(QbRequestWriter.ConnectionInputSpecs);
      qrDocumentation.PL(QbRequestWriter.WriteToFileInputSpec);
      // With outputitem set to 'lineitem', WriteOutputItems writes the header values again for
      // each line instead of writing all lines together once.
      qrDocumentation.PL("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem'/>");
      qrDocumentation.PL(this.InputSpec());
      qrDocumentation.PL(QbRequestWriter.CustomFieldInputSpec);
      qrDocumentation.PL(JournalEntryBase.OutputSpec);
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
