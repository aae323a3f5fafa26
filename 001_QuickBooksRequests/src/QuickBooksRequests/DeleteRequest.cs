/*
 * Each public member forwards to one InventoryAdjustment component, created in the constructor,
 * which holds all request state: settings, header fields, the list of adjustment lines, and the
 * last request and response. Setters and operations catch SdkException from the component and
 * rethrow it wrapped in InteropException, so callers see a single exception type; getters call
 * straight through without wrapping. A line must be appended with H() before any indexed line
 * member can reach it.
 */
using System;

namespace QuickBooksRequests
{
	/// <summary>
	/// Wrapper of the InventoryAdjustment qbXML component (despite its name: adds, gets, reads
	/// and deletes inventory adjustments), under the short names its callers use.
	/// </summary>
	internal class DeleteRequest
	{
		/// <summary>
		/// This is the only component the class talks to; it is assigned once, in the constructor,
		/// and never replaced.
		/// </summary>
		private InventoryAdjustment adjustment;

		public DeleteRequest()
		{
			adjustment = new InventoryAdjustment(this, this);
		}

		/// <summary>
		/// An index outside the list, or an entry of another type, raises the indexer's or the
		/// cast's own exception, which the callers' SdkException handlers do not catch.
		/// </summary>
		private AdjustmentLine Line(int index)
		{
			return (AdjustmentLine)adjustment.GetRequestMessage()[index];
		}

		// Settings, request and response.

		public string RL(string setting)
		{
			// The component is reached through IConnectorConfig to call its Config, and the
			// setting's value is returned as is.
			try { return ((IConnectorConfig)adjustment).Config(setting); }
			catch (SdkException ex) { throw new InteropException(ex); }
		}

		public void RI(string version)
		{
			try { adjustment.SetQbxmlVersion(version); }
			catch (SdkException ex) { throw new InteropException(ex); }
		}

		public void RR(string connectionString)
		{
			try { adjustment.SetConnectionString(connectionString); }
			catch (SdkException ex) { throw new InteropException(ex); }
		}

		/// <summary>Reads an InventoryAdjustmentRet aggregate.</summary>
		public void RQ(string xml)
		{
			try { adjustment.ProcessResponse(xml); }
			catch (SdkException ex) { throw new InteropException(ex); }
		}

		/// <summary>The last request sent.</summary>
		public string U()
		{
			return adjustment.GetOutgoingRequest();
		}

		/// <summary>The last response received.</summary>
		public string R()
		{
			return adjustment.GetResponseXml();
		}

		// Operations.

		/// <summary>Adds the adjustment to QuickBooks.</summary>
		public void v()
		{
			try { adjustment.AddRequest(); }
			catch (SdkException ex) { throw new InteropException(ex); }
		}

		public void GetById(string id)
		{
			// The cast makes GetRequest bind to the member QbRequestBase declares, while Rj below
			// calls GetRequest on the InventoryAdjustment type directly.
			try { ((QbRequestBase)adjustment).GetRequest(id); }
			catch (SdkException ex) { throw new InteropException(ex); }
		}

		public void SetTxnId(string id)
		{
			// The id becomes a setting string sent through RL, so an id of "42" sends "ro-Id=42";
			// RL's return value is discarded, and failures arrive wrapped.
			RL("ro-Id=" + id);
		}

		public void Delete()
		{
			try { adjustment.QueryRequest(); }
			catch (SdkException ex) { throw new InteropException(ex); }
		}

		// Header fields.

		/// <summary>TxnID.</summary>
		public string p() { return adjustment.GetRootElementName(); }

		/// <summary>RefNumber.</summary>
		public string N() { return adjustment.GetRefNumber(); }

		public void Rj(string refNumber)
		{
			try { adjustment.GetRequest(refNumber); }
			catch (SdkException ex) { throw new InteropException(ex); }
		}

		/// <summary>AccountRef ListID / FullName.</summary>
		public string c() { return adjustment.GetAccountFullName(); }

		/// <summary>
		/// With c(), this reads the AccountRef pair; judging by their parameter names, R(string)
		/// and Q(string) below set its ListID and FullName.
		/// </summary>
		public string G() { return adjustment.GetMessageFooter(); }

		public void R(string listId)
		{
			try { adjustment.IsCurrentVersionNewer(listId); }
			catch (SdkException ex) { throw new InteropException(ex); }
		}

		public void Q(string fullName)
		{
			try { adjustment.SetStatusText(fullName); }
			catch (SdkException ex) { throw new InteropException(ex); }
		}

		/// <summary>ClassRef ListID / FullName.</summary>
		public string F() { return adjustment.GetClassFullName(); }

		/// <summary>
		/// This is the ClassRef partner of F(); c(string) and H(string) below set the same pair.
		/// </summary>
		public string M() { return adjustment.IsDebugTrace(); }

		public void c(string listId)
		{
			try { adjustment.SetClassFullName(listId); }
			catch (SdkException ex) { throw new InteropException(ex); }
		}

		public void H(string fullName)
		{
			try { adjustment.ImportAcctSync(fullName); }
			catch (SdkException ex) { throw new InteropException(ex); }
		}

		/// <summary>CustomerRef ListID / FullName.</summary>
		public string B() { return adjustment.GetCustomerFullName(); }

		/// <summary>
		/// This is the CustomerRef partner of B(); S(string) and v(string) set the pair, v(string)
		/// being an overload separate from the parameterless v() that adds.
		/// </summary>
		public string D() { return adjustment.GetConnectionString(); }

		public void S(string listId)
		{
			try { adjustment.SetCustomerListId(listId); }
			catch (SdkException ex) { throw new InteropException(ex); }
		}

		public void v(string fullName)
		{
			try { adjustment.SetCustomerFullName(fullName); }
			catch (SdkException ex) { throw new InteropException(ex); }
		}

		/// <summary>Memo.</summary>
		public string K() { return adjustment.IsQbpos(); }

		public void Rg(string memo)
		{
			try { adjustment.SetMemo(memo); }
			catch (SdkException ex) { throw new InteropException(ex); }
		}

		/// <summary>TxnDate.</summary>
		public string y() { return adjustment.GetQbxmlVersion(); }

		public void Rx(string date)
		{
			try { adjustment.SetTransactionDate(date); }
			catch (SdkException ex) { throw new InteropException(ex); }
		}

		// Adjustment lines.

		/// <summary>The number of adjustment lines.</summary>
		public int t() { return adjustment.GetRequestMessage().Count; }

		/// <summary>Adds an empty adjustment line.</summary>
		public void H() { adjustment.GetRequestMessage().Add(new AdjustmentLine()); }

		/// <summary>TxnLineID.</summary>
		public string U(int index) { return Line(index).ParentOrDefault(); }

		/// <summary>ItemRef ListID / FullName.</summary>
		public string I(int index) { return Line(index).GetRequiredLevel(); }

		public string x(int index) { return Line(index).IsLocked(); }

		/// <summary>
		/// Valid indices run from 0 to t() - 1, so after two calls to H(), indices 0 and 1 reach
		/// the new empty lines.
		/// </summary>
		public void D(int index, string listId)
		{
			try { Line(index).SetExcludeMode(listId); }
			catch (SdkException ex) { throw new InteropException(ex); }
		}

		public void F(int index, string fullName)
		{
			try { Line(index).SetOverrideName(fullName); }
			catch (SdkException ex) { throw new InteropException(ex); }
		}

		/// <summary>NewQuantity, NewValue, QuantityDifference, ValueDifference.</summary>
		public string a(int index) { return Line(index).GetNewQuantity(); }

		public string K(int index) { return Line(index).GetNewValue(); }

		public string D(int index) { return Line(index).IsFlagged(); }

		public string e(int index) { return Line(index).GetRequirement(); }

		public void B(int index, string quantity)
		{
			try { Line(index).SetNewQuantity(quantity); }
			catch (SdkException ex) { throw new InteropException(ex); }
		}

		public void y(int index, string value)
		{
			try { Line(index).SetNewValue(value); }
			catch (SdkException ex) { throw new InteropException(ex); }
		}

		/// <summary>
		/// Each line setter changes only the line at the given index; B and y above set NewQuantity
		/// and NewValue in the same way.
		/// </summary>
		public void c(int index, string difference)
		{
			try { Line(index).SetQuantityDifference(difference); }
			catch (SdkException ex) { throw new InteropException(ex); }
		}
	}
}
