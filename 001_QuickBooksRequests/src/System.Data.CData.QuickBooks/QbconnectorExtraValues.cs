/*
 * Checks and records a license for the Qbconnector component, and adds an About editor. In runtime
 * mode, GetLicense reads a saved key from the LicenseContext, stores it on the Qbconnector and
 * returns it wrapped in a LicenseKey. Otherwise it asks LicenseKeys.e for a key, saves any result
 * into the context, and returns an empty LicenseKey. AboutDialogEditor builds a query string from
 * LicenseKeys.d and ConfigDefaults.R and passes it to Process.Start.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Runtime.InteropServices;
namespace System.Data.CData.QuickBooks {
	internal sealed class QbconnectorExtraValues : LicenseProvider {
		public override License GetLicense(
		  LicenseContext context, Type type, object instance,
		  bool allowExceptions)
		{
			int licType = 0;
			QuickBooksRequests.LicenseKey licFile = null;
			// A null context returns null without throwing, even when allowExceptions is true.
			if (context != null) {
				if (context.UsageMode == LicenseUsageMode.Runtime) {
					string licKey = null;
					try {
						licKey = context.GetSavedLicenseKey(type, null);
					}
					catch(System.Security.SecurityException) { }
					if (licKey != null) {
						// The key gets a trailing NUL before being encoded with the system default
						// code page.
						licFile = new QuickBooksRequests.LicenseKey(System.Text.Encoding.Default.GetBytes(licKey + "\0"));
						// This cast throws if instance is not a Qbconnector.
						Qbconnector cnn = (Qbconnector)instance;
						cnn.RuntimeLicense = licKey;
					}
					if (licFile != null) {
						return licFile;
					}
				}
				// Reached in design-time mode, or at runtime when no key was saved.
				if (licFile == null) {
					string nLic = null;
					try {
						nLic = QuickBooksRequests.LicenseKeys.e(14, type, ref licType);
					}
					catch (Exception) { }
					if (nLic != null) {
						context.SetSavedLicenseKey(type, nLic);
					}
				}
				// Returned whether or not a key was saved.
				return new QuickBooksRequests.LicenseKey(null);
			}
			return null;
		}
	}
	[ComVisible(false)]
	public class AboutQbconnectorTypeEditor : QuickBooksRequests.AboutDialogEditor {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			return this.ShowAboutDialog(14, context, provider, value);
		}
	}
}
namespace QuickBooksRequests
{
	using System;
	using System.ComponentModel.Design;
	using System.Text;
	using System.Data.CData.QuickBooks;
	using System.ComponentModel;
	using System.Runtime.InteropServices;
	using System.Security;
	using System.Security.Permissions;
	using System.Diagnostics;
	using System.Drawing.Design;

	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutDialogEditor : UITypeEditor
	{
		public object ShowAboutDialog(int licType, ITypeDescriptorContext context, System.IServiceProvider provider, object value)
		{
			int nodePortion = 0;
			string defaultKey = null;
			try
			{
				defaultKey = LicenseKeys.d(licType, null, ref nodePortion, ref defaultKey, false);
			}
			catch (Exception) {}
			// nodePortion stays 0 if LicenseKeys.d throws, giving 'A'; a value of 2 gives 'C'.
			char btid = (char)('A' + nodePortion);
			string productURL = "http://www.vendor.example/about/?prod=RQN15A";
			productURL += "&code=" + btid + "&bld=" + 5998 + "&nodeid=" + ConfigDefaults.R() + "&sno=" + defaultKey;
			Process.Start(productURL);
			return "CData ADO.NET Provider for QuickBooks 2015 [Build 5998]";
		}
		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(
	  System.ComponentModel.ITypeDescriptorContext context)
		{
			// Modal only when a live instance is being edited.
			if (context != null && context.Instance != null)
				return System.Drawing.Design.UITypeEditorEditStyle.Modal;
			return base.GetEditStyle(context);
		}
	}
}
