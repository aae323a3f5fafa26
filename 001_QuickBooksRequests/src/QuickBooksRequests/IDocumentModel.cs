/*
 * Describes a document of property maps with root, input and output sections, string values
 * addressed by name and optionally by index, per-name counts, and session-bound loading, querying,
 * selecting and opening of items. The commented groups below gather several method names for the
 * same kinds of work: reading input values, writing output values, reaching items, emitting the
 * current output item as a row and starting a fresh output item. Two-part names such as Yh or Ps
 * are used as they stand.
 */
namespace QuickBooksRequests
{
  internal interface IDocumentModel
  {
    IPropertyMap GetRoot();

    IPropertyMap GetInput();

    IPropertyMap GetOutput();

    int GetCount(string name);

    string GetValue(string name);

    string GetValue(string name, int index);

    void SetValue(string key, string value);

    /// <summary>
    /// Indexed counterpart of SetValue; the index comes last, after the value.
    /// </summary>
    void SetValue(string name, string value, int index);

    void Remove(string name);

    IPropertyMap CreateItem();

    void Clear();

    void Append(string name, string value);

    string GetText(string name);

    object GetObject(string name);

    /// <summary>
    /// Query-string form of Select; the overload further down takes a session instead of a query.
    /// </summary>
    IPropertyMap[] Select(string query, IPropertyMap item, IPropertyMap condition);

    void Load(ISessionContext session);

    void Load(ISessionContext session, IPropertyMap item);

    void Query(ISessionContext session, IPropertyMap item, IRecordConsumer consumer);

    /// <summary>
    /// Same as the Query overload above with one more property map passed as a filter.
    /// </summary>
    void Query(ISessionContext session, IPropertyMap item, IRecordConsumer consumer, IPropertyMap filter);

    IPropertyMap[] QueryAll(ISessionContext session, IPropertyMap item);

    IPropertyMap[] Select(ISessionContext session, IPropertyMap item, IPropertyMap condition);

    IEntryCollection Open(ISessionContext session, IPropertyMap item);

    IEntryCollection Open(string name, IPropertyMap item);

    // the names callers use: input values
    string Yh(string name);

    string GetInput(string name);

    string Get(string name);

    string GetParamValueString(string name);

    string getString(string name);

    string property(string name);

    string GetProperty(string name);

    string GetAttribute(string name);

    /// <summary>
    /// Indexed input reads: each of the following takes a name and an integer index and returns a
    /// string.
    /// </summary>
    string Ym(string name, int index);

    string GetItem(string name, int index);

    string GetIndexedValue(string name, int index);

    string GetValueAt(string name, int index);

    string GetInputAt(string name, int index);
    string GetInput(string name, int index);
    string GetParamValueString(string name, int index);
    string getString(string name, int index);

    /// <summary>
    /// Count group: each of these takes a name and returns an int, and FindParamIndex has the same
    /// shape.
    /// </summary>
    int Yd(string name);

    int Count(string name);

    int GetValueCount(string name);

    int GetInputCount(string name);

    int getCount(string name);

    int FindParamIndex(string name);

    // output values
    void Yw(string name, string value);

    void SetOutput(string name, string value);

    void Set(string name, string value);

    void SetTextParamValue(string name, string value);

    void setLocalProperty(string name, string value);

    /// <summary>
    /// Indexed output writes take the index as the last parameter, after the value.
    /// </summary>
    void w(string name, string value, int index);

    void SetOutputAt(string name, string value, int index);

    // items
    IPropertyMap Pi();

    IPropertyMap Pg();

    IPropertyMap GetProperties();

    IPropertyMap GetPropertyMap();

    IPropertyMap getPropertyMap();

    IPropertyMap Po();

    IPropertyMap GetOutputRecord();

    IPropertyMap Pu();

    /// <summary>
    /// Returns an object for a name, the same shape as GetObject.
    /// </summary>
    object Yq(string name);

    // emit the current output item as a row
    void Ps();

    void PushOutput();

    void PushItem();

    void PushRow();

    void PushResults();

    void PushRecord();

    void NextRow();

    void AddRow();

    void CommitRow();

    void EmitRow();

    void AddOutputRow();

    void Next();

    void next();

    // start a fresh output item (copying the given item, if any)
    void Yr(IPropertyMap item);

    void SetCurrentInput(IPropertyMap item);

    void BeginItem(IPropertyMap item);

    void ClearOutput(IPropertyMap item);

    void ResetOutput(IPropertyMap item);

    void SetItem(IPropertyMap item);

    // status message
    void Yf(string subject, string message);
  }
}
