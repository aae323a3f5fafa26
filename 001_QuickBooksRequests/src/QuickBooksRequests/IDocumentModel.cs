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

    void SetValue(string name, string value, int index);

    void Remove(string name);

    IPropertyMap CreateItem();

    void Clear();

    void Append(string name, string value);

    string GetText(string name);

    object GetObject(string name);

    IPropertyMap[] Select(string query, IPropertyMap item, IPropertyMap condition);

    void Load(ISessionContext session);

    void Load(ISessionContext session, IPropertyMap item);

    void Query(ISessionContext session, IPropertyMap item, IRecordConsumer consumer);

    void Query(ISessionContext session, IPropertyMap item, IRecordConsumer consumer, IPropertyMap filter);

    IPropertyMap[] QueryAll(ISessionContext session, IPropertyMap item);

    IPropertyMap[] Select(ISessionContext session, IPropertyMap item, IPropertyMap condition);

    IEntryCollection Open(ISessionContext session, IPropertyMap item);

    IEntryCollection Open(string name, IPropertyMap item);
  }
}
