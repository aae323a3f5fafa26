/*
 * Holds one Address object for the wrapper's lifetime and edits it through forwarding methods.
 * SetData loads an aggregate's inner xml, the Set methods change single lines, and GetData and
 * GetLine1 to GetLine4 read from the same object. SetData, every Set method and Query turn an
 * SdkException into an InteropException. The read methods are not wrapped, so their exceptions
 * pass unchanged. The one- and two-letter members at the end only call the named methods, so their
 * behavior lives in one place.
 */
using System;

namespace QuickBooksRequests
{
	/// <summary>
	/// Wrapper of the qbXML Address aggregate: reads an address aggregate (its inner xml), changes its
	/// lines and writes it back.
	/// </summary>
	internal sealed class AddressBuilder
	{
		/// <summary>
		/// Built with two null arguments. All loads, edits and reads act on this single instance,
		/// because it is never replaced.
		/// </summary>
		private Address address = new Address(null, null);

		/// <summary>
		/// The inner xml of the aggregate (Addr1 ... Note).
		/// </summary>
		public void SetData(string value)
		{
			try
			{
				// An SdkException thrown while loading is rethrown as InteropException, so callers
				// catch only that type.
				address.LoadFromXml(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetData()
		{
			return address.IsReady();
		}

		public void SetAddr1(string value)
		{
			try
			{
				address.SetAddr1(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public void SetAddr2(string value)
		{
			try
			{
				address.SetOverrideName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public void SetAddr3(string value)
		{
			try
			{
				address.SetAddr3(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public void SetAddr4(string value)
		{
			try
			{
				address.SetElementName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public void SetAddr5(string value)
		{
			try
			{
				address.SetAddr5(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public void SetCity(string value)
		{
			try
			{
				address.SetCity(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public void SetState(string value)
		{
			try
			{
				address.SetState(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public void SetPostalCode(string value)
		{
			try
			{
				address.SetPostalCode(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public void SetCountry(string value)
		{
			try
			{
				address.SetCountry(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public void SetNote(string value)
		{
			try
			{
				address.SetNote(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// GetLine1 to GetLine4 are not in try blocks, unlike the setters.
		/// </summary>
		public string GetLine1()
		{
			return address.IsFlagged();
		}

		public string GetLine2()
		{
			return address.ParentHasEntry();
		}

		public string GetLine3()
		{
			return address.GetAddr3();
		}

		public string GetLine4()
		{
			return address.GetRequirement();
		}

		/// <summary>
		/// Reads or writes a config setting of the aggregate ("Name", "DefaultShipTo", "Name=value").
		/// </summary>
		public string Query(string setting)
		{
			try
			{
				// Query is the one wrapped method that also returns a value. The setting string
				// goes through as given, and the result comes back as is.
				return address.GetConfigValue(setting);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		// The same members under the names other callers use.
		public void a(string value) { SetData(value); }
		/// <summary>
		/// a() and a(string) are overloads chosen by argument count: the getter maps to GetData and
		/// the setter to SetData.
		/// </summary>
		public string a() { return GetData(); }
		/// <summary>
		/// Parse and Format are a second name pair for SetData and GetData.
		/// </summary>
		public void Parse(string value) { SetData(value); }
		public string Format() { return GetData(); }
		/// <summary>
		/// J to G follow the order of the setters above: J, t, D, e and p are Addr1 to Addr5, then
		/// v is City, H State, W PostalCode, U Country and G Note.
		/// </summary>
		public void J(string value) { SetAddr1(value); }
		public void t(string value) { SetAddr2(value); }
		public void D(string value) { SetAddr3(value); }
		public void e(string value) { SetAddr4(value); }
		public void p(string value) { SetAddr5(value); }
		public void v(string value) { SetCity(value); }
		public void H(string value) { SetState(value); }
		public void W(string value) { SetPostalCode(value); }
		public void U(string value) { SetCountry(value); }
		public void G(string value) { SetNote(value); }
		/// <summary>
		/// SetLine1 to SetLine4 call SetAddr1 to SetAddr4, so they share those methods' exception
		/// conversion.
		/// </summary>
		public void SetLine1(string value) { SetAddr1(value); }
		public void SetLine2(string value) { SetAddr2(value); }
		public void SetLine3(string value) { SetAddr3(value); }
		public void SetLine4(string value) { SetAddr4(value); }
	}
}
