/*
 * Expandable converter that orders connection string properties in a property grid by a fixed
 * grouping instead of alphabetically.
 */
using System;
using System.ComponentModel;

namespace System.Data.CData.QuickBooks {
  public class QuickBooksConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
    public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
      return true;
    }
    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
      PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(value, attributes);
      System.Windows.Forms.Control c = context.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService)) as System.Windows.Forms.Control;
      // When the hosting PropertyGrid is set to alphabetical sorting, the unsorted collection is
      // returned so the grid's own alphabetical order applies.
      if (c != null && (c.Parent is System.Windows.Forms.PropertyGrid) && ((System.Windows.Forms.PropertyGrid)c.Parent).PropertySort == System.Windows.Forms.PropertySort.Alphabetical) {
        return pdc;
      }
      // PropertyDescriptorCollection.Sort puts the named properties first in this order and the
      // rest after them in the default order, so a builder property missing from this list shows
      // up at the end.
      return pdc.Sort(new string[] { "URL", "User", "Password", "CompanyFile", "ApplicationName", "DelayAfterClose", "HideLineTotals", "IncludeLineItems", "IncludeLinkedTxns", "QBXMLVersion", "SSLAcceptServerCert", "Timeout", "UseRDS", "CustomFieldMode", "Other", "Pagesize", "PseudoColumns", "Readonly", "RTK", "SSLServerCert", "AutoCache", "CacheConnection", "CacheLocation", "CacheMetadata", "CacheProvider", "Offline", "QueryCache", "SupportEnhancedSQL", "FirewallPassword", "FirewallPort", "FirewallServer", "FirewallType", "FirewallUser", "Logfile", "MaxLogFileSize", "Verbosity", "ProxyAuthScheme", "ProxyAutoDetect", "ProxyPassword", "ProxyPort", "ProxyServer", "ProxySSLType", "ProxyUser", "Location", "Tables"});
    }
  }
}
