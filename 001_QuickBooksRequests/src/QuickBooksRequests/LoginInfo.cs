/*
 * Holds a connection's user name, password, company file key, authentication mode and
 * save-to-database flag, which the constructors or setters fill and the getters read back. Every
 * constructor leads into the four-argument one, which clears the flag and validates the mode, so a
 * bad mode throws during construction. Clone gives a shallow copy.
 */
using System;

namespace QuickBooksRequests
{
	// Container class for connection settings.
	internal class LoginInfo : System.ICloneable
	{
		private string sPassword;
		private string sUser;
		private string key = "";
		private int iAuthMode;
		private bool bSaveToDB;

		#region Constructors

		// Default ctor.
		public LoginInfo()
			: this("", "", "", 0)
		{
		}

		// Main ctor
		public LoginInfo(string puser, string ppassword, string pkey, int pauthmode)
		{
			sUser = puser;
			sPassword = ppassword;
			key = pkey;
			bSaveToDB = false;
			// Only 0 or 1 pass; for example, 2 throws QuickBooksException 890 here.
			SetAuthMode(pauthmode);
		}

		// Auxiliary ctor-- fewer arguments.
		public LoginInfo(string puser, string ppassword, string pkey)
			: this(puser, ppassword, pkey, 0)
		{
		}

		// Auxiliary ctor-- more primitive.
		public LoginInfo(string puser, string ppassword)
			: this(puser, ppassword, "", 0)
		{
		}

		#endregion

		#region Methods

		// Implement copy method.
		public object Clone()
		{
			object returnRef;

			// Strings are immutable, so the copy can share them, and later setter calls on either
			// object do not affect the other.
			returnRef = this.MemberwiseClone();

			return returnRef;
		}

		override public bool Equals(object obj)
		{
			// Compares the stored user name only with a string argument; another LoginInfo or null
			// yields false.
			if (obj is string)
			{
				return GetUserName().Equals(obj);
			}

			return false;
		}

		// Wholesale property setting.
		public void SetUserName(string puser)
		{
			sUser = puser;
		}

		public void SetPassword(string ppassword)
		{
			sPassword = ppassword;
		}

		public void SetCompanyFile(string pkey)
		{
			key = pkey;
		}

		public void SetAuthMode(int pauthmode)
		{
			// Check for valid values
			if (!(pauthmode == 0 || pauthmode == 1))
			{
				throw new QuickBooksException(890, "Invalid AuthMode value.");
			}

			// Assigned only after the check, so a rejected value leaves the previous mode in
			// place.
			iAuthMode = pauthmode;
		}

		public void SetTrusted(bool psavetodb)
		{
			bSaveToDB = psavetodb;
		}

		// Wholesale getting.
		public string GetUserName()
		{
			string returnString;

			returnString = sUser;
			return returnString;
		}

		public string GetPassword()
		{
			string returnString;

			returnString = sPassword;
			return returnString;
		}

		public string GetCompanyFile()
		{
			string returnString;

			returnString = key;
			return returnString;
		}

		public int GetAuthMode()
		{
			int returnInt;

			returnInt = iAuthMode;
			return returnInt;
		}

		public bool IsTrusted()
		{
			bool returnBool;

			returnBool = bSaveToDB;
			return returnBool;
		}
		#pragma warning restore 1591

		#endregion
	}
}
