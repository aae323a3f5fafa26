/*
 * A line group whose AddEntry wraps each text value in a new AdjustmentLine and appends it to
 * Items, so SetValue and ReadItems fill the group with adjustment lines.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace QuickBooksRequests
{
    internal sealed class EntryLineGroup : LineGroup
    {
        internal EntryLineGroup(object parent, string sourceName, string ownerName, string targetName, string filterName, int kind, int requiredLevel, int mode) : base(parent, sourceName, ownerName, targetName, filterName, kind, requiredLevel, mode)
        {
        }

        public override void AddEntry(string value)
        {
            Items.Add(new AdjustmentLine(value));
        }
    }
}
