/*
 * Marks a property with a comma-separated list of candidate values, which the connection string
 * converter splits into dropdown choices.
 */
using System;

namespace System.Data.CData.QuickBooks {
  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  sealed public class CandidateValueAttribute : Attribute {
    private string _value;
    public string Value {
      get { return _value; }
    }
    public CandidateValueAttribute(string value) {
      _value = value;
    }
  }
}
