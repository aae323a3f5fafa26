/*
 * Multi-valued property map: each name can hold several string values reached by index, next to a
 * separate attribute table, positional access, copying from another map and a read-only flag.
 */
using System.Collections;

namespace QuickBooksRequests
{
  internal interface IPropertyMap
  {
    string GetAttribute(string name);

    void SetAttribute(string name, string value);

    string GetValue(string name);

    /// <summary>
    /// The index picks one value among those stored under the same name.
    /// </summary>
    string GetValue(string name, int index);

    int GetCount(string name);

    string[] GetNames();

    string[] GetValues(string name);

    void AddValue(string name, string value);

    void SetValue(string name, string value);

    void SetValue(string name, string value, int index);

    void Remove(string name);

    void CopyFrom(IPropertyMap other);

    void SetReadOnly(bool readOnly);

    bool IsReadOnly();

    /// <summary>
    /// Attributes and entries are exposed as non-generic Hashtable and ArrayList.
    /// </summary>
    Hashtable GetAttributes();

    void SetAttributes(Hashtable attributes);

    int IndexOf(string name);

    ArrayList GetEntries();

    void SetEntries(ArrayList entries);

    void AppendValue(string name, string value);

    void SetValues(string name, ArrayList values);

    /// <summary>
    /// These members address entries by position; because GetCount and GetValue are overloaded on
    /// string and int, passing an int selects the positional forms.
    /// </summary>
    string GetName(int index);

    string GetValue(int index, int valueIndex);

    int GetCount(int index);

    // the names callers use
    string PX(string name);

    string GetProperty(string name);

    string GetString(string name);

    void Po(string name, string value);

    void SetString(string name, string value);

    int Pk(string name);

    int GetIndexCount(string name);

    int CountKEY(string name);

    int GetValueCount(string name);

    int getCount(string name);

    string[] Pg(string pattern);

    string[] FindNames(string pattern);

    string[] FindKeys(string pattern);

    string[] ListKEY(string pattern);

    string[] getNames(string pattern);

    string Pg(string name, int index);

    string[] PA();

    void Pu(IPropertyMap other);

    void T(string name, string value, int index);

    bool PL();

    Hashtable PT();

    ArrayList PC();
  }
}
