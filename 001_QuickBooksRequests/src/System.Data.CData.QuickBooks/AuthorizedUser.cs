/*
 * Wraps a QuickBooksRequests.LoginInfo that holds the user name, password, company file and auth
 * mode, and exposes these as properties. Every property getter and setter forwards to the matching
 * LoginInfo method and rethrows any SdkException as an InteropException. Clone copies through
 * LoginInfo.Clone into a new wrapper. Dispose releases the inner object and sets it to null; after
 * that, the properties and Clone throw NullReferenceException and Unwrap returns null.
 */
using System;

namespace System.Data.CData.QuickBooks {
	/// <summary>
	/// The login of a user authorized to connect to a company file.
	/// </summary>
	[global::System.ComponentModel.TypeConverter(typeof(global::System.ComponentModel.ExpandableObjectConverter))]
	public class AuthorizedUser : global::System.ICloneable, global::System.IDisposable, QuickBooksRequests.IDescriptionProvider {
		public AuthorizedUser( )
		{
			obj = new QuickBooksRequests.LoginInfo();
		}

		public AuthorizedUser(string user, string password)
		{
			obj = new QuickBooksRequests.LoginInfo(user, password);
		}

		public AuthorizedUser(string user, string password, string QBConnectionString)
		{
			obj = new QuickBooksRequests.LoginInfo(user, password, QBConnectionString);
		}

		public AuthorizedUser(string user, string password, string QBConnectionString, int /* AuthModes */ authMode)
		{
			obj = new QuickBooksRequests.LoginInfo(user, password, QBConnectionString, authMode);
		}

		internal AuthorizedUser(QuickBooksRequests.LoginInfo obj)
		{
			this.obj = obj;
		}

		internal QuickBooksRequests.LoginInfo Unwrap()
		{
			QuickBooksRequests.LoginInfo loginInfo = obj;
			return loginInfo;
		}

		/// <summary>
		/// The single wrapped object that every member reads through. Dispose sets it to null, and
		/// the internal constructor stores whatever it is given, null included.
		/// </summary>
		QuickBooksRequests.LoginInfo obj = null;

		[global::System.ComponentModel.DefaultValue(AuthModes.amNormal)]
		public /* AuthModes */ System.Data.CData.QuickBooks.AuthModes AuthMode {
			get {
				try
				{
					 // The enum passes to LoginInfo as its underlying int, and the int that comes
					 // back is cast without any check, so a value with no named AuthModes member
					 // still comes through.
					 return (AuthModes) obj.GetAuthMode();
				}
				catch (QuickBooksRequests.SdkException ex)
				{
					throw new QuickBooksRequests.InteropException(ex);
				}
			}
			set {
				try
				{
					 obj.SetAuthMode((int) value);
				}
				catch (QuickBooksRequests.SdkException ex)
				{
					throw new QuickBooksRequests.InteropException(ex);
				}
			}
		}

		[global::System.ComponentModel.DefaultValue("")]
		public  string Password {
			get {
				try
				{
					 return obj.GetPassword();
				}
				catch (QuickBooksRequests.SdkException ex)
				{
					throw new QuickBooksRequests.InteropException(ex);
				}
			}
			set {
				try
				{
					 obj.SetPassword(value);
				}
				catch (QuickBooksRequests.SdkException ex)
				{
					throw new QuickBooksRequests.InteropException(ex);
				}
			}
		}

		[global::System.ComponentModel.DefaultValue("")]
		public  string QBConnectionString {
			get {
				try
				{
					 // The connection string is stored as LoginInfo's company file, so
					 // QBConnectionString and GetCompanyFile always hold the same value.
					 return obj.GetCompanyFile();
				}
				catch (QuickBooksRequests.SdkException ex)
				{
					throw new QuickBooksRequests.InteropException(ex);
				}
			}
			set {
				try
				{
					 obj.SetCompanyFile(value);
				}
				catch (QuickBooksRequests.SdkException ex)
				{
					throw new QuickBooksRequests.InteropException(ex);
				}
			}
		}

		[global::System.ComponentModel.DefaultValue("")]
		public  string User {
			get {
				try
				{
					 return obj.GetUserName();
				}
				catch (QuickBooksRequests.SdkException ex)
				{
					throw new QuickBooksRequests.InteropException(ex);
				}
			}
			set {
				try
				{
					 obj.SetUserName(value);
				}
				catch (QuickBooksRequests.SdkException ex)
				{
					throw new QuickBooksRequests.InteropException(ex);
				}
			}
		}

		public void Dispose()
		{
			// Because obj is checked for null first, a second Dispose call does nothing.
			bool notDisposable = obj == null || !(obj is global::System.IDisposable);
			if (!notDisposable)
			{
				 ((global::System.IDisposable) obj).Dispose();
			}
			obj = null;
		}

		public object Clone()
		{
			 // Throws NullReferenceException once Dispose has run, because obj is then null.
			 object clone = new AuthorizedUser((QuickBooksRequests.LoginInfo) obj.Clone());
			return clone;
		}

		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps()
		{
			string[] props;
			// An is test is false for null, so after Dispose this returns an empty array instead
			// of throwing.
			bool notProvider = !(obj is QuickBooksRequests.IDescriptionProvider);
			if (!notProvider)
			{
				 props = ((QuickBooksRequests.IDescriptionProvider) obj).GetDescriptiveProps();
			}
			else
			{
				props = new string[0];
			}
			return props;
		}

		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		public bool GetShouldSerialize()
		{
			bool shouldSerialize;
			// Uses the same fallback as GetDescriptiveProps: false when obj is null or is not a
			// description provider.
			bool notProvider = !(obj is QuickBooksRequests.IDescriptionProvider);
			if (!notProvider)
			{
				 shouldSerialize = ((QuickBooksRequests.IDescriptionProvider) obj).GetShouldSerialize();
			}
			else
			{
				shouldSerialize = false;
			}
			return shouldSerialize;
		}
	}
}
