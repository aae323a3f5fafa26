/*
 * Keeps parameters in insertion order and answers the name-based lookups of DbParameterCollection
 * by comparing unprefixed names, ignoring case. The name-keyed getter, setter and RemoveAt go
 * through IndexOfExisting and throw IndexOutOfRangeException for an unknown name, while IndexOf
 * and Contains by name return -1 or false instead. Add, Insert, Remove and SetParameter cast to
 * QuickBooksParameter, so any other non-null parameter type fails with InvalidCastException.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace System.Data.CData.QuickBooks {
  /// <summary>
  /// The parameters of a QuickBooksCommand. Names match with or without the "@" prefix, in any case.
  /// </summary>
  public class QuickBooksParameterCollection : DbParameterCollection {
    private readonly List<QuickBooksParameter> items = new List<QuickBooksParameter>();

    public QuickBooksParameter AddWithValue(string parameterName, object value) {
      QuickBooksParameter parameter = new QuickBooksParameter(parameterName, value);
      items.Add(parameter);
      return parameter;
    }

    public override int Add(object value) {
      items.Add((QuickBooksParameter) value);
      // The appended item is last, so its index is Count - 1.
      return items.Count - 1;
    }

    public override void AddRange(Array values) {
      foreach (object value in values) {
        Add(value);
      }
    }

    public override void Clear() {
      items.Clear();
    }

    public override bool Contains(object value) {
      return IndexOf(value) >= 0;
    }

    public override bool Contains(string value) {
      return IndexOf(value) >= 0;
    }

    public override void CopyTo(Array array, int index) {
      ((ICollection) items).CopyTo(array, index);
    }

    public override int Count {
      get { return items.Count; }
    }

    public override IEnumerator GetEnumerator() {
      return items.GetEnumerator();
    }

    protected override DbParameter GetParameter(int index) {
      return items[index];
    }

    protected override DbParameter GetParameter(string parameterName) {
      return items[IndexOfExisting(parameterName)];
    }

    public override int IndexOf(object value) {
      // 'as' turns an object of another type into null, so it is found only if a null entry was
      // added.
      return items.IndexOf(value as QuickBooksParameter);
    }

    public override int IndexOf(string parameterName) {
      // "@Name" becomes "Name", and this matches a parameter named "@NAME" or "name". A null name
      // stays null and equals no non-null name.
      string name = parameterName != null && parameterName.StartsWith("@") ? parameterName.Substring(1) : parameterName;
      return items.FindIndex(p => string.Equals(p.GetUnprefixedName(), name, StringComparison.OrdinalIgnoreCase));
    }

    public override void Insert(int index, object value) {
      items.Insert(index, (QuickBooksParameter) value);
    }

    public override void Remove(object value) {
      items.Remove((QuickBooksParameter) value);
    }

    public override void RemoveAt(int index) {
      items.RemoveAt(index);
    }

    public override void RemoveAt(string parameterName) {
      items.RemoveAt(IndexOfExisting(parameterName));
    }

    protected override void SetParameter(int index, DbParameter value) {
      items[index] = (QuickBooksParameter) value;
    }

    protected override void SetParameter(string parameterName, DbParameter value) {
      items[IndexOfExisting(parameterName)] = (QuickBooksParameter) value;
    }

    public override object SyncRoot {
      get { return ((ICollection) items).SyncRoot; }
    }

    /// <summary>
    /// The exception message is the name that was asked for.
    /// </summary>
    private int IndexOfExisting(string parameterName) {
      int index = IndexOf(parameterName);
      if (index < 0) {
        throw new IndexOutOfRangeException(parameterName);
      }
      return index;
    }
  }
}
