/*
 * Appends an entry holding a start, length and callback to a shared buffer, and passes the
 * callback to overflow handling once the buffer is full.
 */
using System;

namespace QuickBooksRequests
{
    internal partial class EntryQueue
    {
		private static void Enqueue(QueueBuffer buffer, int start, int length, CompletionCallback callback)
		{
			QueueItem item = new QueueItem();
			buffer.Count++;
			// Count is raised before this test, so a call that brings it to 100 or more goes to
			// HandleOverflow instead of being stored.
			var hasRoom = buffer.Count < 100;
			if ((!hasRoom))
			{
				HandleOverflow(buffer, callback);
			}
			else
			{
				buffer.Items[buffer.Count] = item;
				item.Start = start;
				item.Length = length;
				item.Callback = callback;
			}
		}
    }
}
