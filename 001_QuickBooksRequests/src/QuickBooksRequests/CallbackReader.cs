/*
 * Wraps another reader and passes every member through to it, adding callbacks. The row callback
 * runs when HasRows reports a row. One done callback gets false when HasRows throws and true just
 * before Reset.
 */
using System;
using System.Data;
using System.Collections.Generic;
using QuickBooksRequests;

namespace QuickBooksRequests {
	internal sealed class CallbackReader : DataReaderBase {
		private DataReaderBase inner;

		private Action<IResultSet2> rowCallback;

		private Action<bool> errorCallback;

		private Action<bool> closeCallback;

		internal CallbackReader(DataReaderBase inner, Action<IResultSet2> onRow, Action<bool> onDone)
		{
			this.inner = inner;
			this.rowCallback = onRow;
			// The same done delegate serves both cases, and the bool argument tells them apart.
			this.errorCallback = (this.closeCallback = onDone);
		}

		public override List<IPropertyMap> GetRows()
		{
			return inner.GetRows();
		}

		public override object GetValue(int index)
		{
			return inner.GetValue(index);
		}

		public override bool MoveNext()
		{
			return inner.MoveNext();
		}

		public override bool HasRows()
		{
			bool result;
			try
			{
				bool flag = inner.HasRows();
				if (flag)
				{
					bool flag2 = rowCallback != null;
					if (flag2)
					{
						// The inner reader must implement IResultSet2. A failed cast throws inside
						// the try, so the done callback still gets false.
						rowCallback((IResultSet2)inner);
					}
				}
				result = flag;
			}
			catch (Exception ex)
			{
				bool flag2 = errorCallback != null;
				if (flag2)
				{
					// The callback runs first, and then the exception is rethrown, so callers
					// still see the failure.
					errorCallback(false);
				}
				throw ex;
			}
			return result;
		}

		public override void Reset()
		{
			bool flag = closeCallback != null;
			if (flag)
			{
				// Runs before the inner Reset, while the wrapped reader is still open.
				closeCallback(true);
			}
			inner.Reset();
		}

		public override DataTable GetTable()
		{
			return inner.GetTable();
		}

		public override bool IsDbNull()
		{
			return inner.IsDbNull();
		}

		public override int GetFieldCount()
		{
			return inner.GetFieldCount();
		}
	}
}
