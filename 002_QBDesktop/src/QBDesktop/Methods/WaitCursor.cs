/*
 * Shows the wait cursor across the application while an instance lives and restores whatever
 * override was there before on Dispose, so it belongs in a using block.
 */
using System;
using System.Windows.Input;

namespace QBDesktop.Methods
{
    public class WaitCursor : IDisposable
    {
        private Cursor previousCursor;

        public WaitCursor()
        {
            previousCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = previousCursor;
        }
    }
}
