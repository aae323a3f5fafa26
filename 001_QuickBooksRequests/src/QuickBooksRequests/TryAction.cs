namespace QuickBooksRequests
{
    /// <summary> Class definition that represents the mirorel:try command.
    /// The format of the command as inside mirorel is
    /// &lt;mirorel:try&gt;code&lt;mirorel:catch name='errorName'&gt;code&lt;mirorel:finally&gt;code&lt;/mirorel:try&gt;
    /// </summary>
    internal sealed class TryAction : IConfigChangeNotifier, IErrorNotifier
    {
        private FinallyAction finallyBlock = null;
        private LineItemList catchBlocks = null;
        private IEntryNotifier self = null;
        public TryAction(IEntryNotifier b)
        {
            self = b;
            catchBlocks = new LineItemList();
            // p may be null when the tag has no attributes.
            if (b.p != null && b.p.U() > 0)
            {
                throw new ScriptException("mirorel:try", "mirorel:try should not have any attributes.", self);
            }
        }

        /// <summary> To execute the command </summary>
        public void Execute(RequestContext entry)
        {
            entry.Flush();
            entry.SetStatus(self.Q);
            try
            {
                // get all the enclosed code
                LineItemList program = self.K();
                // for each of them.
                KeyIterator list = program.W();
                while (list.Pr())
                {
                    // get the next
                    IEntryNotifier dataReference = (IEntryNotifier)list.Ph();
                    // Child entries without a command object are skipped.
                    IConfigChangeNotifier cmd = (IConfigChangeNotifier)dataReference.bew;
                    // if there is code in it
                    if (cmd != null)
                    {
                        // execute it
                        cmd.Execute(entry);
                    }
                }
            }
            catch (FileReadException trightEx)
            {
                // run the catch blocks until one handles the exception.
                RunCatchBlocks(trightEx, entry);
            }
            catch (System.Exception sEx)
            {
                // Non-script exceptions are wrapped with code "system" so that catch blocks only
                // ever see FileReadException.
                FileReadException tEx = new FileReadException("system", ExceptionFormatter.B(sEx));
                RunCatchBlocks(tEx, entry);
            }
            finally
            {
                // anyway execute the mirorel:finally code.
                if (finallyBlock != null)
                {
                    // Runs after the catch blocks, also when none handled the exception and it is
                    // being rethrown. An exception thrown here replaces the pending one.
                    finallyBlock.Execute(entry);
                }
            }
        }

        /// <summary> Executes all catch blocks.
        /// Throws the exception on if none of the blocks can handle the exception.
        /// </summary>
        /// <param name="ex">Is the caught exception
        /// </param>
        /// <param name="b">Is the current container
        /// </param>
        private void RunCatchBlocks(FileReadException ex, RequestContext b)
        {
            bool executed = false;
            // Catch blocks are tried in the order they were attached.
            for (int i = 0; i < catchBlocks.U(); i++)
            {
                CatchHandler curCatch = (CatchHandler)catchBlocks.J(i);
                curCatch.SetException(ex);
                curCatch.Execute(b);
                // stop at the first catch block that handled the exception
                if ((executed = curCatch.IsHandled()))
                {
                    break;
                }
            }
            if (!executed)
            {
                // For a system exception this rethrows the "system" wrapper, not the original
                // exception.
                throw ex;
            }
        }

        /// <summary> let the try element collect all catch and finally elements.
        /// </summary>
        /// <param name="p"></param>
        /// <throws>  ScriptException if mirorel:finally is repeated. </throws>
        public void Attach(IEntryNotifier p)
        {
            if (p.bew is CatchHandler)
            {
                // Entries that are neither catch nor finally are ignored here.
                self.J(p);
                catchBlocks.v(p.bew);
            }
            else
                if (p.bew is FinallyAction)
            {
                if (finallyBlock == null)
                {
                    finallyBlock = (FinallyAction)p.bew;
                }
                else
                {
                    // Only one finally is allowed, while catch blocks may repeat.
                    throw new ScriptException("mirorel:script", "mirorel:finally can not be repeated within a mirorel:script section.", self);
                }
                self.J(p);
            }
        }
    }
}
