/*
 * Type converter for connection string properties that passes strings through unchanged and offers
 * dropdown values taken from CandidateValueAttribute.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace System.Data.CData.QuickBooks {
  public class QuickBooksConnectionStringBuilderConverter : TypeConverter {
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destType) {
      return true;
    }
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType) {
      return true;
    }
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType) {
      // Any value that is not a string converts to null.
      return value as string;
    }
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
      return value as string;
    }
    public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
      return true;
    }
    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
      CandidateValueAttribute attr = (CandidateValueAttribute)context.PropertyDescriptor.Attributes[typeof(CandidateValueAttribute)];
      if (attr != null) {
        string s = attr.Value;
        // The list is split on commas only, with no trimming: "A,B" yields A and B, while "A, B"
        // yields A and " B".
        return new StandardValuesCollection(s.Split(','));
      }
      return base.GetStandardValues(context);
    }
  }
}
