namespace System.Data.CData.QuickBooks
{
	/// <summary>
	/// How the password of an authorized user of the Remote Connector is checked.
	/// </summary>
	public enum AuthModes
	{
		/// <summary>The password (or its hash) given for the user.</summary>
		amNormal = 0,
		/// <summary>A Windows logon of the user (DOMAIN\user) with the password.</summary>
		amWindows = 1
	}
}
